/*
 * Exercises the game's user interface in play: the black screen fade, the camera confiner picked
 * up per level, the trader's interaction prompt and trade, and the enemy health bar. Each test
 * starts a fresh session through Play.Start and drives frames and time through Host, then reads
 * private fields by name to check the results. The trader tests share StartAtTrader, which leaves
 * the player standing on the trader before any assertion.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests
{
    [Fact]
    public void Fade_ShowsTheOverlayFadesToBlackAndBackThenHidesIt()
    {
        Play.Start(null);
        var blackscreen = MonoSingleton<BlackscreenController>.Instance;
        var image = Host.Get<Image>(blackscreen, "_image");

        blackscreen.StartCoroutine(blackscreen.FadeToBlack(0.5f));
        Assert.True(image.transform.parent.gameObject.activeSelf);
        // With a linear fade over 0.5 s, 0.26 s gives an alpha of about 0.52, inside the asserted
        // range.
        Host.Run(0.26f);
        Assert.InRange(image.color.a, 0.4f, 0.6f);
        Host.Run(0.3f);
        Assert.True(image.color.a > 0.9f);

        blackscreen.StartCoroutine(blackscreen.FadeToTransparent(0.5f));
        Host.Run(0.6f);
        Assert.True(image.color.a < 0.1f);
        // After fading out, the overlay's parent object is hidden again, not just left
        // transparent.
        Assert.False(image.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void CameraConfiner_TakesEachLevelsBox_OrWarnsAndDisablesItself()
    {
        // The three level factories line up with the checks below: level 0 has a tagged confiner
        // with a box collider, level 1 has none, and level 2 has a tagged object with no collider.
        Play.Start(null, () => Scenes.Confiner(), () => { }, () => new GameObject { tag = Tags.CameraConfiner });
        var camera = MonoSingleton<PlayerController>.Instance.activeCamera;

        Play.Levels.LoadLevel(0, true);
        Host.Run(2);
        Assert.Same(GameObject.FindGameObjectWithTag(Tags.CameraConfiner).GetComponent<BoxCollider>(), camera.GetComponent<CinemachineConfiner>().m_BoundingVolume);

        Play.Levels.LoadLevel(1, true);
        Assert.Contains("Warning: There is no camera confiner in this scene", Play.Log(() => Host.Run(2)));
        // A missing confiner logs a warning and also turns the component off.
        Assert.False(camera.GetComponent<CameraConfiner>().enabled);
        Play.Levels.LoadLevel(2, true);
        Assert.Contains("Warning: Camera confiner does not have a collider", Play.Log(() => Host.Run(2)));
    }

    private static List<ItemDefinition> Items => Host.Get<List<ItemDefinition>>(MonoSingleton<PlayerInventory>.Instance, "_items");

    /// <summary>
    /// Trader and player share the point (3, 0, 0), and one frame passes so the prompt is already
    /// showing when the caller asserts.
    /// </summary>
    private static Trader StartAtTrader(string payment)
    {
        Trader trader = null;
        // The trader is captured inside the setup callback because Play.Start builds the scene
        // itself.
        Play.Start(() => trader = Scenes.Trader(new Vector3(3, 0, 0), payment, Scenes.Item<ItemDefinition>("Ring")));
        Play.Player.transform.position = new Vector3(3, 0, 0);
        Host.Frame();
        return trader;
    }

    [Fact]
    public void Prompt_ShowsOnEnteringAndClearsOnLeaving()
    {
        StartAtTrader("Gem");
        Assert.Equal("Trade Gem for Ring (Press E)", Play.Label);

        Play.Player.transform.position = Vector3.zero;
        Host.Frame();
        Assert.Equal("", Play.Label);
    }

    [Fact]
    public void Prompt_ClearsWhenTheObjectIsDestroyed_AndSetTextKeepsTheAction()
    {
        var trader = StartAtTrader("Coin");
        // SetText replaces only the label: pressing E afterwards still completes the Coin trade.
        MonoSingleton<InteractionController>.Instance.SetText("Psst");
        Assert.Equal("Psst", Play.Label);
        Host.Press(KeyCode.E);
        Host.Frame();
        Assert.Equal("Ring", Items[0].ItemName);

        // A second session with the unaffordable Gem payment keeps the prompt up, so clearing it
        // can only come from destroying the trader.
        trader = StartAtTrader("Gem");
        Object.Destroy(trader.gameObject);
        Host.Frame();
        Assert.Equal("", Play.Label);
    }

    [Fact]
    public void Trader_SwapsThePaymentForTheSaleOnce()
    {
        var trader = StartAtTrader("Coin");
        Host.Press(KeyCode.E);
        Host.Frame();
        Assert.Equal(new[] { "Ring" }, Items.ConvertAll(item => item.ItemName));
        // Turning off the trader's collider is what stops the prompt and any second trade.
        Assert.False(trader.GetComponent<BoxCollider>().enabled);
        Assert.Equal("", Play.Label);

        // Pressing E again with a fresh Coin in hand leaves that Coin untouched, which shows the
        // trade runs once only.
        Items.Add(Scenes.Item<ItemDefinition>("Coin"));
        Host.Press(KeyCode.E);
        Host.Frame();
        Assert.Equal(new[] { "Ring", "Coin" }, Items.ConvertAll(item => item.ItemName));
    }

    [Fact]
    public void Trader_WithoutThePaymentChangesNothing()
    {
        StartAtTrader("Gem");
        Host.Press(KeyCode.E);
        Host.Frame();
        // The player starts with one Coin, so a Gem trade finds nothing to pay with.
        Assert.Equal(new[] { "Coin" }, Items.ConvertAll(item => item.ItemName));
        Assert.Equal("Trade Gem for Ring (Press E)", Play.Label);
    }

    [Fact]
    public void HealthBar_ShowsHealthInTheGradientsColour_AndFacesTheCamera()
    {
        CombatEntity enemy = null;
        Play.Start(() => enemy = Scenes.Body<CombatEntity>("Goblin", new Vector3(5, 0, 0), Scenes.EnemyLayer, null));
        Host.Frame();
        var bar = Host.Get<HealthBar>(enemy, "_healthBar");

        enemy.Hurt(25);
        Host.Frame();
        // 25 damage leaving 0.75 fits a health of 75 out of 100.
        Assert.Equal(0.75f, Host.Get<Slider>(bar, "_slider").value);
        Assert.Equal(new Color(0.25f, 0.75f, 0, 1), Host.Get<Image>(bar, "_fillBar").color);
        var away = (bar.transform.position - MonoSingleton<PlayerController>.Instance.activeCamera.transform.position).normalized;
        // The bar's forward axis must point from the camera toward the bar, within 0.001.
        Assert.True((bar.transform.forward - away).magnitude < 1e-3f);
    }

    [Fact]
    public void HealthBar_TurnsMagentaForThePlayerAloneWhileAMultiplierLasts()
    {
        CombatEntity enemy = null;
        Play.Start(() => enemy = Scenes.Body<CombatEntity>("Goblin", new Vector3(5, 0, 0), Scenes.EnemyLayer, null));
        Host.Frame();
        Color Fill(CombatEntity entity) => Host.Get<Image>(Host.Get<HealthBar>(entity, "_healthBar"), "_fillBar").color;

        Play.Player.AddDamageMultiplier(2, 1);
        enemy.AddDamageMultiplier(2, 1);
        Assert.Equal(Color.magenta, Fill(Play.Player));
        Assert.Equal(new Color(0, 1, 0, 1), Fill(enemy));

        // The multiplier lasts 1 s: it is still active at 0.9 s and gone by 1.1 s.
        Host.Run(0.9f);
        Assert.True(Play.Player.HasFlag(CombatEntity.Flags.DamageMultiplied));
        Host.Run(0.2f);
        Assert.False(Play.Player.HasFlag(CombatEntity.Flags.DamageMultiplied));
        Assert.Equal(new Color(0, 1, 0, 1), Fill(Play.Player));
    }
}
