/*
 * A holdable item that adds serialized damage bounds, a wind-up time and a range, each exposed
 * read-only.
 */
using UnityEngine;

public class WeaponItemDefinition : HoldableItemDefinition
{
    [SerializeField] private float _minDamage;
    [SerializeField] private float _maxDamage;
    [SerializeField] private float _windUpTime;
    [SerializeField] private float _range;

    public float MinDamage => _minDamage;
    public float MaxDamage => _maxDamage;
    public float WindUpTime => _windUpTime;
    public float Range => _range;
}
