/*
 * Ground enemy that waits until it has been rendered by a camera, then each frame either steps
 * toward the player on the X/Z grid or attacks once the player is within weapon range, turning to
 * face them throughout. Attacks, range and health come from the CombatEntity base.
 */
using UnityEngine;

public class BaseEnemy : CombatEntity
{
    [SerializeField] protected float _moveSpeed = 0.05f;

    [SerializeField] private Rigidbody _rb;

    [SerializeField] protected LayerMask playerMask;

    protected Renderer _renderer;
    
    //so the enemy only starts moving once player is seen
    private bool _seen = false;

    [SerializeField]
    private bool _onMainHallway;

    protected Vector3 playerPosition
    {
        get => MonoSingleton<PlayerController>.Instance.GetBodyPosition();
    }

    protected override void Start()
    {
        Physics.IgnoreLayerCollision(7, 8);
        _renderer = GetComponent<Renderer>();

        // A rigidbody set in the inspector is kept, otherwise one on this object is used; with
        // neither, the enemy removes itself at once.
        if (_rb == null && !TryGetComponent(out _rb))
        {
            Debug.LogError("Base Enemy does not have rigidbody");
            DestroyImmediate(gameObject);
            return;
        }

        if (_heldWeapon)
        {
            TryHoldItem(_heldWeapon);
        }
        base.Start();
    }


    protected override void Update()
    {
        // Think runs before the visibility check, so the first frame the renderer is seen still
        // moves nothing; base.Update expires damage multipliers.
        Think();

        //enemy starts moving once player has been seen
        if (!_seen && _renderer.isVisible)
        {
            _seen = true;
        }
        base.Update();
    }

    protected virtual void Think()
    {
        if (MonoSingleton<PlayerController>.Instance == null) return;

        if (MonoSingleton<PlayerController>.Instance.HasFlag(PlayerController.Flags.Sidescroll))
        {
            _rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        }
        else if (!_onMainHallway)
        {
            _rb.constraints = RigidbodyConstraints.FreezeRotation;
        }

        if (CanMove() && !PlayerInRange())
        {
            var difference = transform.position - playerPosition;
            var differenceNormalized = difference.normalized;

            // Each axis of the unit direction to the player is rounded to -1, 0 or 1. Example:
            // player offset (0.8, 0, -0.6) gives difference (-0.8, 0, 0.6), so directionX 1,
            // directionZ -1 and a step of (1, 0, -1) times _moveSpeed, applied per frame without
            // deltaTime.
            var directionX = -Mathf.RoundToInt(differenceNormalized.x);
            var directionZ = -Mathf.RoundToInt(differenceNormalized.z);

            var moveTo = (Vector3.right * directionX) + (Vector3.forward * directionZ).normalized;

            _rb.MovePosition(transform.position + moveTo * _moveSpeed);
        }
        else if (PlayerInRange()) // within attack range
        {
            Attack(playerMask);
        }

        transform.LookAt(new Vector3(playerPosition.x, transform.position.y, playerPosition.z));
    }

    protected bool CanMove()
    {
        return _seen && !HasFlag(Flags.Swinging);
    }

    protected bool PlayerInRange()
    {
        // Either axis alone counts: X distance within range always does, Z distance only in
        // freeroam. With range 2, a player 1.5 away on X is in range however far off on Z.
        return Mathf.Abs(transform.position.x - playerPosition.x) <= GetWeaponRange() || (
            MonoSingleton<PlayerController>.Instance.HasFlag(PlayerController.Flags.Freeroam) &&
            Mathf.Abs(transform.position.z - playerPosition.z) <= GetWeaponRange());
    }
}
