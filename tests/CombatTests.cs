using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CombatTests
{
    /// <summary>
    /// The knight stands at z 10 with a sword, and the goblin stands two units ahead at z 12
    /// without a weapon. The half second of running lets both finish starting up before a test
    /// acts.
    /// </summary>
    private static (CombatEntity attacker, CombatEntity target) StartDuel()
    {
        CombatEntity attacker = null, target = null;
        Play.Start(() =>
        {
            attacker = Scenes.Body<CombatEntity>("Knight", new Vector3(0, 0, 10), Scenes.PlayerLayer, Scenes.Weapon("Sword", 10, 20, 0.2f, 1));
            target = Scenes.Body<CombatEntity>("Goblin", new Vector3(0, 0, 12), Scenes.EnemyLayer, null);
        });
        Host.Run(0.5f);
        return (attacker, target);
    }

    [Fact]
    public void Attack_HitsAfterTheWindUpWithKnockback_ThenWaitsForTheCooldown()
    {
        var (attacker, target) = StartDuel();

        // The mask is a layer bit set, so only bodies on the enemy layer can be struck.
        attacker.Attack(1 << Scenes.EnemyLayer);
        Host.Run(0.1f);
        // There is no damage 0.1 s after Attack, but by 0.3 s health has dropped from 100 to
        // between 80 and 90. So the hit lands in between and deals 10 to 20.
        Assert.Equal(100, Play.Health(target));
        Host.Run(0.2f);
        Assert.InRange(Play.Health(target), 80, 90);
        // The knockback pushes the goblin along +z, away from the knight behind it.
        Assert.Equal(new Vector3(0, 0, 10), target.GetComponent<Rigidbody>().velocity);

        var health = Play.Health(target);
        // This second Attack comes only 0.3 s after the first, so it changes nothing and shows the
        // cooldown. The later Attack with the player's layer mask excludes the goblin, so health
        // stays the same as well.
        attacker.Attack(1 << Scenes.EnemyLayer);
        Host.Run(0.3f);
        Assert.Equal(health, Play.Health(target));
        attacker.Attack(1 << Scenes.PlayerLayer);
        Host.Run(0.6f);
        Assert.Equal(health, Play.Health(target));
    }

    [Fact]
    public void TryHoldItem_HoldsTheWeaponsModelAtTheHoldPoint()
    {
        var (attacker, target) = StartDuel();
        // The axe has no wind-up, and one frame is enough to place its model under the hold point.
        attacker.TryHoldItem(Scenes.Weapon("Axe", 1, 2, 0, 1));
        Host.Frame();

        var holdPoint = Host.Get<Transform>(attacker, "_holdPoint");
        Assert.Equal(1, holdPoint.childCount);
        Assert.Equal("Axe model", holdPoint.GetChild(0).gameObject.name);
        Assert.Equal(2, Host.Get<WeaponItemDefinition>(attacker, "_heldWeapon").MaxDamage);

        // Holding an item that is not a weapon empties the hold point, and the attack that follows
        // deals no damage.
        attacker.TryHoldItem(Scenes.Item<ItemDefinition>("Coin"));
        attacker.Attack(1 << Scenes.EnemyLayer);
        Host.Run(0.5f);
        Assert.Equal(0, holdPoint.childCount);
        Assert.Equal(100, Play.Health(target));
    }

    [Fact]
    public void Hurt_IsStoppedByBlocking_ChangedByHandlers_ClampedByHeal_AndKillsAtZero()
    {
        var (_, target) = StartDuel();
        target.SetFlag(CombatEntity.Flags.Blocking, true);
        target.Hurt(30);
        Assert.Equal(100, Play.Health(target));

        target.SetFlag(CombatEntity.Flags.Blocking, false);
        // The handler gets the amount by ref and halves it, so Hurt(40) costs 20 and leaves 80.
        // Heal(50) would give 130 but stops at 100.
        target.OnEntityDamaged += (CombatEntity entity, ref float amount) => amount /= 2;
        target.Hurt(40);
        Assert.Equal(80, Play.Health(target));
        target.Heal(50);
        Assert.Equal(100, Play.Health(target));

        var deaths = new List<CombatEntity>();
        target.OnEntityDeath += deaths.Add;
        // The death event fires exactly once with the target. The object is gone only after the
        // next frame.
        target.Hurt(200);
        Assert.Equal(new[] { target }, deaths);
        Host.Frame();
        Assert.False(target);
    }

    /// <summary>
    /// Setting the player's _flags before time runs chooses the movement mode that the enemy
    /// follows.
    /// </summary>
    private static BaseEnemy StartEnemy(PlayerController.Flags flags)
    {
        BaseEnemy enemy = null;
        Play.Start(() => enemy = Scenes.Body<BaseEnemy>("Goblin", new Vector3(3, 0, -4), Scenes.EnemyLayer, Scenes.Weapon("Club", 5, 5, 0.1f, 1)));
        Host.Set(MonoSingleton<PlayerController>.Instance, "_flags", flags);
        Host.Run(0.2f);
        return enemy;
    }

    [Fact]
    public void Enemy_OnceSeenChasesInEightDirectionsAndAttacksInRange()
    {
        var enemy = StartEnemy(PlayerController.Flags.Freeroam);
        // The enemy has not yet been seen, so it has not moved from its start.
        Assert.Equal(new Vector3(3, 0, -4), enemy.transform.position);

        Host.SetVisible(enemy.GetComponent<Renderer>(), true);
        Host.Run(0.2f);
        var step = enemy.transform.position - new Vector3(3, 0, -4);
        // A step with x falling and x + z near zero has equal parts on x and z of opposite signs:
        // a diagonal, one of the eight allowed directions.
        Assert.True(step.x < 0 && Mathf.Abs(step.x + step.z) < 1e-4f);

        Host.Run(3);
        Assert.True(Play.Health(Play.Player) < 100);
    }

    [Fact]
    public void Enemy_InSidescrollModeKeepsItsZ()
    {
        var enemy = StartEnemy(PlayerController.Flags.Sidescroll);
        Host.SetVisible(enemy.GetComponent<Renderer>(), true);
        Host.Run(0.5f);
        Assert.True(enemy.transform.position.x < 3);
        // In sidescroll mode only x changes, and z stays at -4.
        Assert.Equal(-4, enemy.transform.position.z);
    }

    /// <summary>
    /// The boss gets a minion prefab, an optional weapon list for minions and at most two minions.
    /// Each caller runs time itself.
    /// </summary>
    private static BossEnemy StartBoss(float x, List<WeaponItemDefinition> weapons = null)
    {
        BossEnemy boss = null;
        Play.Start(() =>
        {
            boss = Scenes.Body<BossEnemy>("Shaman", new Vector3(x, 0, 0), Scenes.EnemyLayer, null);
            Host.Set(boss, "_summonEnemy", Host.Prefab(() => Scenes.Body<BaseEnemy>("Minion", Vector3.zero, Scenes.EnemyLayer, null).gameObject));
            Host.Set(boss, "_summonedEnemyWeapons", weapons);
            Host.Set(boss, "_maxMinionCount", 2);
        });
        return boss;
    }

    [Fact]
    public void Boss_SwingsWithoutKnockbackAndShowsTheDefeatMessage()
    {
        var boss = StartBoss(3);
        Host.Run(0.8f);
        // At x 3 the boss reaches the player and hits once within 0.8 s, taking health from 100 to
        // 90. The player's velocity stays zero.
        Assert.Equal(90, Play.Health(Play.Player));
        Assert.Equal(Vector3.zero, Play.Player.GetComponent<Rigidbody>().velocity);

        boss.Hurt(1000);
        Assert.Equal("You have defeated the goblin shaman and completed your journey!", Play.Label);
    }

    [Fact]
    public void Boss_SummonsArmedMinionsUpToItsMaximum_AndADeadOneFreesAPlace()
    {
        var weapons = new List<WeaponItemDefinition> { Scenes.Weapon("Club", 1, 2, 0.1f, 1) };
        var boss = StartBoss(20, weapons);
        // This list is read live, so later asserts see minions being added and removed.
        var minions = Host.Get<List<CombatEntity>>(boss, "_minions");

        Host.Run(60);
        Assert.Equal(2, minions.Count);
        // A minion holds the same weapon instance that is in the list given to the boss.
        Assert.Same(weapons[0], Host.Get<WeaponItemDefinition>(minions[0], "_heldWeapon"));

        minions[0].Hurt(1000);
        // A killed minion leaves the list within the Hurt call, before any frame runs. That frees
        // a place for the next summon.
        Assert.Single(minions);
        Host.Run(60);
        Assert.Equal(2, minions.Count);
    }

    [Fact]
    public void Boss_HealsNearDeathAfterTheDelay_UnlessHurtMeanwhile()
    {
        var boss = StartBoss(20);
        Host.Set(boss, "_health", 20f);
        Host.Run(3.1f);
        // From 20 health, 3.1 s of calm heals 20 points.
        Assert.Equal(40, Play.Health(boss));

        Host.Set(boss, "_health", 20f);
        Host.Run(2);
        boss.Hurt(5);
        Host.Run(3.5f);
        // Because of the hurt at 2 s, health is 20 - 5 = 15 with no heal even 3.5 s later.
        Assert.Equal(15, Play.Health(boss));
    }

    [Fact]
    public void DestroyOnAnimationEnd_DestroysTheObjectAfterTheClip()
    {
        Animator panel = null;
        Play.Start(() => panel = new GameObject("Panel").AddComponent<Animator>());
        Assert.Contains("True", Play.Log(() => Host.EnterState(panel, "ClosePanel", 1, ScriptableObject.CreateInstance<DestroyOnAnimationEnd>())));

        // The clip lasts 1 s: the object still exists at 0.9 s and is gone by 1.1 s.
        Host.Run(0.9f);
        Assert.True(panel.gameObject);
        Host.Run(0.2f);
        Assert.False(panel.gameObject);
    }
}
