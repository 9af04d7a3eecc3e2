using System;
using UnityEngine;

/// <summary>
/// Persists across scenes, since a level load hides the active scene's objects.
/// </summary>
public class PlayerController : MonoSingleton<PlayerController>
{
    [Flags]
    public enum Flags
    {
        Sidescroll = 1,
        Freeroam = 2,
    }

    [SerializeField] private Flags _flags;

    public CombatEntity player;
    public Camera activeCamera;

    public bool HasFlag(Flags flag)
    {
        // Compares all bits, so a combined mask is true only when every bit in it is set.
        return (_flags & flag) == flag;
    }

    public Vector3 GetBodyPosition()
    {
        return player.transform.position;
    }

    protected override bool ShouldPersistAcrossScenes { get; } = true;
}
