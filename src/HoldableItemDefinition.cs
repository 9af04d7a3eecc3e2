using UnityEngine;

/// <summary>
/// An item that an entity can hold, shown by its world model at the hold point.
/// </summary>
public class HoldableItemDefinition : ItemDefinition
{
    [SerializeField] private GameObject _worldModel;
    [SerializeField] private Vector3 _heldPositionOffset;

    /// <summary>
    /// Euler angles of the held model.
    /// </summary>
    [SerializeField] private Vector3 _heldRotation;

    public GameObject WorldModel => _worldModel;
    public Vector3 HeldPositionOffset => _heldPositionOffset;
    public Vector3 HeldRotation => _heldRotation;
}
