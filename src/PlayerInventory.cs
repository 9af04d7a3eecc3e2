/*
 * Keeps the player's items in a serialized list that survives scene loads. Items are looked up by
 * name, so when two share a name, the one added first is found.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persists across scenes so the items survive level loads.
/// </summary>
public class PlayerInventory : MonoSingleton<PlayerInventory>
{
    [SerializeField] private List<ItemDefinition> _items = new List<ItemDefinition>();

    public bool Find(string itemName, out ItemDefinition item)
    {
        // With no match, item is null and Find returns false.
        item = _items.Find(candidate => candidate.ItemName == itemName);
        return item != null;
    }

    public void Add(ItemDefinition item)
    {
        _items.Add(item);
    }

    public void Remove(ItemDefinition item)
    {
        _items.Remove(item);
    }

    protected override bool ShouldPersistAcrossScenes { get; } = true;
}
