/*
 * A ScriptableObject asset whose only data is a serialized item name.
 */
using UnityEngine;

public class ItemDefinition : ScriptableObject
{
    [SerializeField] private string _itemName;

    public string ItemName => _itemName;
}
