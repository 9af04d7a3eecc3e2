/*
 * Stationary boss that keeps turning toward the player and decides what to do on a timer: it
 * attacks while the player is in range and the attack is ready, otherwise heals when low or may
 * summon armed minions, then waits five seconds before deciding again. Any damage cancels the
 * pending heal, its death shows a victory message through InteractionController, and its swing
 * picks one of three box heights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class BossEnemy : BaseEnemy
{
    [Header("Healing")]
    [SerializeField] private float _healTime = 3;

    [Header("Healing")]
    [SerializeField] private float _healAmount = 20;

    [SerializeField] private GameObject _summonEnemy;
    [SerializeField] private int _maxMinionCount = 3;

    [SerializeField] private List<WeaponItemDefinition> _summonedEnemyWeapons;

    private List<CombatEntity> _minions = new List<CombatEntity>();

    private Coroutine _healCoroutine;

    [Header("Attacking")]
    [SerializeField] private float _bossRange = 5.0f;

    [Header("Attacking")]
    [SerializeField] private float _bossDamage = 10.0f;

    [Header("Attacking")]
    [SerializeField] private float _bossExtraWindUp = 0;

    private int _minionCount => _minions.Count;

    protected override void Start()
    {
        _renderer = GetComponent<Renderer>();
        OnEntityDamaged += CancelHeal;

        OnEntityDeath += entity =>
        {
            MonoSingleton<InteractionController>.Instance.SetText("You have defeated the goblin shaman and completed your journey!");
        };
        base.Start();
    }

    private float _nextThinkTime = 0;
    protected override void Update()
    {
        // Update does not call base.Update, so BaseEnemy's visibility tracking and the
        // CombatEntity multiplier expiry never run for the boss.
        if (Time.time >= _nextThinkTime)
        {
            Think();
        }

        transform.LookAt(new Vector3(playerPosition.x, transform.position.y, playerPosition.z));
    }

    protected override void Think()
    {
        // The attack branch leaves _nextThinkTime alone, so while the player stays in range the
        // boss decides again every frame.
        if (_canAttack && PlayerInRange())
        {
            Attack(playerMask);

            return;
        }
        
        // Only an out-of-range player leads to healing or summoning and the five-second wait; in
        // range but not ready, nothing happens this frame.
        if (!PlayerInRange())
        {
            // Low means a quarter of max or less: with max 100, healing starts at 25.
            var isNearDeath = _health <= _maxHealth / 4;

            FightAction action = isNearDeath ? FightAction.Heal : FightAction.Summon;

            switch (action)
            {
                case FightAction.Heal:
                    // Each heal decision starts a new delayed heal, and _healCoroutine keeps the
                    // latest one for CancelHeal.
                    _healCoroutine = StartCoroutine(StartHeal());
                    break;
                case FightAction.Summon:
                    // Half of summon decisions do nothing, and a full minion list skips as well;
                    // both still start the five-second wait.
                    if (UnityEngine.Random.Range(0.0f, 100.0f) < 50)
                    {
                        break;
                    }

                    if (_minionCount >= _maxMinionCount)
                    {
                        break;
                    }

                    if (!_summonEnemy)
                    {
                        Debug.LogWarning("Boss tried to summon but summon enemy is not set");
                        return;
                    }

                    var spawnedObj = Instantiate(_summonEnemy, transform.position + transform.forward, Quaternion.identity);

                    var minion = spawnedObj.GetComponent<CombatEntity>();
                    // Integer Random.Range excludes its upper bound, so any listed weapon can be
                    // picked.
                    minion.TryHoldItem(_summonedEnemyWeapons[UnityEngine.Random.Range(0, _summonedEnemyWeapons.Count)]);

                    _minions.Add(minion);

                    // Removing the minion on its death frees a slot under _maxMinionCount.
                    minion.OnEntityDeath += (entity) =>
                    {
                        _minions.Remove(minion);
                    };
                    break;
            }

            _nextThinkTime = Time.time + 5.0f;
        }
    }

    public enum AttackType
    {
        Normal,
        Under,
        Over,
    }

    protected override void Swing(LayerMask targetMask, float damage)
    {
        // Rounding a value from 0 to 2 gives Normal below 0.5, Under from 0.5 to 1.5 and Over
        // above, so Under comes about half the time.
        AttackType attackType = (AttackType)Mathf.RoundToInt(UnityEngine.Random.Range(0.0f, 2.0f));

        Vector3 overlapBoxPosition;

        float height;
        switch (attackType)
        {
            case AttackType.Under:
                overlapBoxPosition = transform.position;
                overlapBoxPosition.y = _renderer.bounds.min.y;
                height = 1.0f;
                break;
            case AttackType.Over:

                overlapBoxPosition = transform.position;
                overlapBoxPosition.y = _renderer.bounds.max.y;
                height = 1.0f;
                break;
            default:
                overlapBoxPosition = transform.position;
                height = _renderer.bounds.size.y * 2;
                break;
        }

        // OverlapBox takes half extents, so Under and Over boxes are 2 units tall at the bottom or
        // top of the renderer bounds and the Normal box is four times the renderer height; unlike
        // the base swing, hits get no knockback.
        var hits = Physics.OverlapBox(overlapBoxPosition + transform.forward, new Vector3(transform.localScale.x, height, GetWeaponRange()), transform.rotation, targetMask);

        foreach (var hit in hits)
        {
            if (hit.TryGetComponent<CombatEntity>(out var entity))
            {
                entity.Hurt(damage);
            }
        }

        SetFlag(Flags.Swinging, false);
    }

    protected override float GetWeaponDamage()
    {
        // The boss bonus is added to the weapon roll, which is 0 with no weapon held.
        return base.GetWeaponDamage() + _bossDamage;
    }

    protected override float GetWeaponRange()
    {
        return _bossRange;
    }

    protected override float GetWeaponWindUp()
    {
        return base.GetWeaponWindUp() + _bossExtraWindUp;
    }

    private IEnumerator StartHeal()
    {
        yield return new WaitForSeconds(_healTime);
        Heal(_healAmount);
    }

    private void CancelHeal(CombatEntity entity, ref float damage)
    {
        if (_healCoroutine != null)
        {
            StopCoroutine(_healCoroutine);
        }
    }

    public enum FightAction
    {
        Heal,
        Summon
    }
}
