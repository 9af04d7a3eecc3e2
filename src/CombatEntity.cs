/*
 * Shared combat base for the player and enemies: health with a health bar, timed attacks,
 * blocking, temporary damage multipliers and a held weapon that sets damage, wind-up and range. An
 * attack sets Swinging, waits the wind-up in a coroutine, then Swing hurts every CombatEntity in a
 * box ahead and clears the flag. Hurt runs the damage event, applies knockback and calls Die at
 * zero health; states live in bit flags read and written by HasFlag and SetFlag.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class CombatEntity : MonoBehaviour
{
    [SerializeField]
    [Header("Health")] 
    protected float _health = 100;

    [SerializeField]
    [Header("Health")]
    protected float _maxHealth = 100;

    public delegate void OnDeath(CombatEntity entity);
    public event OnDeath OnEntityDeath;

    /// <summary>
    /// Handlers get the amount by reference and can change it before Hurt applies it.
    /// </summary>
    public delegate void OnHurt(CombatEntity entity, ref float amount);
    public event OnHurt OnEntityDamaged;

    [SerializeField]
    [Header("Attack")]
    protected float _attackCooldown = 0.5f;
    [SerializeField]
    [Header("Attack")]
    protected float _lastAttack = 0;

    protected float _multiplier = 1;
    private float _multiplierDuration;
    private float _multiplierStartTime;

    private Rigidbody _rb;

    [SerializeField]
    [Header("Item Holding")]
    private Transform _holdPoint;
    protected GameObject _currentHeldItemModel;
    [SerializeField] protected WeaponItemDefinition _heldWeapon;

    [SerializeField]
    [Header("Health Bar")]
    protected GameObject _healthBarPrefab;
    protected HealthBar _healthBar;
    private bool useHealthbar = true;

    [SerializeField]
    private Animator _animator;
    public Animator Animator { get => _animator; }

    [SerializeField]
    protected Flags _flags;
    [System.Flags]
    public enum Flags
    {
        Swinging = 1,
        Blocking = 2,
        DamageMultiplied = 4,
        SpeedMultiplied = 8,
    }

    [SerializeField]
    [Header("")]
    protected float _blockCooldown = 1f;
    protected float _lastBlock = 0;

    protected bool _canBlock => Time.time - _lastBlock >= _blockCooldown;
    /// <summary>
    /// Cooldown counts from when the last attack started. With cooldown 0.5 and wind-up 0.3, an
    /// attack at 0 hits at about 0.3 and the next can start at 0.5.
    /// </summary>
    protected bool _canAttack => Time.time - _lastAttack >= _attackCooldown &&
        !HasFlag(Flags.Swinging) && !HasFlag(Flags.Blocking);


    protected virtual void Start()
    {
        _rb = GetComponent<Rigidbody>();

        // useHealthbar is never changed, so every entity spawns the prefab as its child, starting
        // from current health; the Player tag selects the player coloring.
        if (useHealthbar)
        {
            var spawnedhealthbar = Instantiate(_healthBarPrefab, transform);
            _healthBar = spawnedhealthbar.GetComponent<HealthBar>();
            _healthBar.Initialize(_health, _maxHealth, CompareTag(Tags.Player));
        }
    }

    protected virtual void Update()
    {
        // Expiry is checked only while DamageMultiplied is set; RemoveMultiplier then clears
        // SpeedMultiplied too.
        if (HasFlag(Flags.DamageMultiplied))
        {
            if (Time.time - _multiplierStartTime >= _multiplierDuration)
            {
                RemoveMultiplier();
            }
        }
    }

    public void Attack(LayerMask targetMask)
    {
        if (!_canAttack) return;

        StartCoroutine(StartAttack(targetMask, GetWeaponWindUp(), GetWeaponDamage()));

        _lastAttack = Time.time;
    }

    private IEnumerator StartAttack(LayerMask targetMask, float windUpTime, float damage)
    {
        SetFlag(Flags.Swinging, true);

        var startTime = Time.time;
        while (true)
        {
            if (Time.time - startTime >= windUpTime)
            {
                Swing(targetMask, damage);
                break;
            }

            yield return null;
        }
    }

    protected virtual void Swing(LayerMask targetMask, float damage)
    {
        // OverlapBox takes half extents: the box is centered one unit ahead, twice the scale wide
        // and tall, and reaches the weapon range each way along forward.
        var hits = Physics.OverlapBox(transform.position + transform.forward, new Vector3(transform.localScale.x, transform.localScale.y, GetWeaponRange()), transform.rotation, targetMask);

        foreach (var hit in hits)
        {
            if (hit.TryGetComponent<CombatEntity>(out var entity))
            {
                // Every hit takes the same rolled damage and an impulse of 10 along this entity's
                // forward.
                entity.Hurt(damage, transform.forward * 10);
            }
        }

        SetFlag(Flags.Swinging, false);
    }

    public void AddDamageMultiplier(float multiplier, float duration)
    {
        _multiplier = multiplier;
        _multiplierDuration = duration;
        _multiplierStartTime = Time.time;

        SetFlag(Flags.DamageMultiplied, true);

        // Refreshing the bar redraws its color, which for the player shows the multiplier.
        _healthBar.UpdateBar(_health);
    }

    public void RemoveMultiplier()
    {
        _multiplier = 1;

        SetFlag(Flags.DamageMultiplied, false);
        SetFlag(Flags.SpeedMultiplied, false);

        _healthBar.UpdateBar(_health);
    }

    protected virtual float GetWeaponDamage()
    {
        if (_heldWeapon == null)
        {
            return 0;
        }

        // Float Random.Range includes both ends: a 5 to 10 weapon with multiplier 2 deals 10 to
        // 20.
        return UnityEngine.Random.Range(_heldWeapon.MinDamage, _heldWeapon.MaxDamage) * (HasFlag(Flags.DamageMultiplied) ? _multiplier : 1);
    }

    protected virtual float GetWeaponWindUp()
    {
        if (_heldWeapon == null)
        {
            return 0;
        }

        // The speed flag shortens wind-up by 0.05 seconds, e.g. 0.3 becomes 0.25.
        return _heldWeapon.WindUpTime - (HasFlag(Flags.SpeedMultiplied) ? 0.05f : 0);
    }

    protected virtual float GetWeaponRange()
    {
        if (_heldWeapon == null)
        {
            return 0;
        }

        return _heldWeapon.Range;
    }

    protected void Block(bool toggle)
    {
        // Raising the block needs the cooldown since the last release; lowering is always allowed
        // and stamps that release time.
        if (toggle && !_canBlock)
        {
            return;
        }

        SetFlag(Flags.Blocking, toggle);
        if (!toggle)
        {
            _lastBlock = Time.time;
        }
    }

    public void TryHoldItem(ItemDefinition item)
    {
        if (_currentHeldItemModel)
        {
            Destroy(_currentHeldItemModel);
        }

        // A null item also matches here, so passing null clears the weapon.
        if (item is not HoldableItemDefinition)
        {
            _heldWeapon = null;

            if (_animator)
            {
                _animator.SetBool("isHoldingItem", false);
            }
            return;
        }

        HoldItem(item as HoldableItemDefinition);

            if (_animator)
            {
                _animator.SetBool("isHoldingItem", true);
            }
    }

    private void HoldItem(HoldableItemDefinition item)
    {
        if (_currentHeldItemModel)
        {
            Destroy(_currentHeldItemModel);
        }

        // A holdable that is not a weapon leaves _heldWeapon null, so damage, wind-up and range
        // fall back to 0.
        _heldWeapon = item as WeaponItemDefinition;

        if (!_holdPoint)
        {
            Debug.LogWarning("No hold point set, entity cannot hold item (at least show it anyway)");
            return;
        }

        if (item?.WorldModel == null)
        {
            Debug.LogWarning("Holdable item does not have world model, cannot be displayed");
            return;
        }

        // The offset is added in world space and the rotation is absolute, before the model is
        // parented to the hold point.
        _currentHeldItemModel = Instantiate(item.WorldModel, _holdPoint.position + item.HeldPositionOffset, Quaternion.Euler(item.HeldRotation));
        _currentHeldItemModel.transform.SetParent(_holdPoint);
    }

    public void Heal(float amount)
    {
        // Health stays between 0 and max: 90 of 100 healed by 20 gives 100.
        _health = Mathf.Clamp(_health + amount, 0, _maxHealth);

        if (_healthBar)
        {
            _healthBar.UpdateBar(_health);
        }
    }

    public void Hurt(float amount, Vector3 forceDirection = default)
    {
        // A block stops all damage, damage events and knockback, and so does death already dealt.
        if (HasFlag(Flags.Blocking) || _health <= 0)
        {
            return;
        }

        OnEntityDamaged?.Invoke(this, ref amount);

        // Lethal damage sets health to zero, and Die destroys the object after this call.
        if (_health - amount <= 0)
        {
            _health = 0;
            Die();
        }
        else
        {
            _health -= amount;
        }

        // Because Destroy takes effect later in the frame, knockback and the bar update still run
        // on a dying entity, leaving the bar at 0.
        if (_rb)
        {
            _rb.AddForce(forceDirection, ForceMode.Impulse);
        }

        if (_healthBar)
        {
            _healthBar.UpdateBar(_health);
        }

    }

    public virtual void Die()
    {
        OnEntityDeath?.Invoke(this);

        Destroy(gameObject);
    }

    public void SetFlag(Flags flag, bool value)
    {
        if (value && !HasFlag(flag))
        {
            _flags |= flag;
        }
        else if (!value && HasFlag(flag))
        {
            _flags = _flags & ~flag;
        }
    }

    public bool HasFlag(Flags flag)
    {
        // True only when every bit of flag is set, so a combined value needs all its parts.
        return (_flags & flag) == flag;
    }
}
