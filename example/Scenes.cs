/*
 * Builds every scene's objects in code, the way the scene files would. Host.Set writes private
 * serialized fields by reflection and returns its target, so the builders chain it. Weapon,
 * HealthBar and Body make the shared pieces. First builds the player, inventory, prompt, fade
 * overlay and level manager; Level0 lays out a trader, a goblin and a downward door along the x
 * axis; Confiner gives the other scenes their camera box. Objects made through Host.Prefab stay
 * outside every scene and run nothing until instantiated.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes' objects in code, as the scene files would. Models are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These are layer numbers, not masks; they become masks as 1 &lt;&lt; layer, as Body and
    /// Program do.
    /// </summary>
    public const int EnemyLayer = 7;
    public const int PlayerLayer = 8;

    /// <summary>
    /// Creates a blank asset of type T and sets its private _itemName, returning the asset itself.
    /// </summary>
    public static T Item<T>(string name) where T : ItemDefinition, new() =>
        Host.Set(ScriptableObject.CreateInstance<T>(), "_itemName", name);

    public static WeaponItemDefinition Weapon(string name, float minDamage, float maxDamage, float windUpTime, float range)
    {
        var weapon = Item<WeaponItemDefinition>(name);
        // The world model is made as a prefab, so the blank object belongs to no scene and wakes
        // only when instantiated.
        Host.Set(weapon, "_worldModel", Host.Prefab(() => new GameObject(name + " model")));
        Host.Set(weapon, "_minDamage", minDamage);
        Host.Set(weapon, "_maxDamage", maxDamage);
        Host.Set(weapon, "_windUpTime", windUpTime);
        return Host.Set(weapon, "_range", range);
    }

    /// <summary>The health bar prefab: red at no health, green at full.</summary>
    public static GameObject HealthBar() => Host.Prefab(() =>
    {
        var bar = new GameObject("Health bar");
        var fill = new GameObject("Fill");
        fill.transform.SetParent(bar.transform);
        // Each call makes a new prefab, so every body built by Body gets its own health bar
        // prefab.
        var healthBar = bar.AddComponent<HealthBar>();
        Host.Set(healthBar, "_slider", bar.AddComponent<Slider>());
        Host.Set(healthBar, "_fillBar", fill.AddComponent<Image>());
        Host.Set(healthBar, "_gradient", new Gradient
        {
            colorKeys = new[] { new GradientColorKey(new Color(1, 0, 0, 1), 0), new GradientColorKey(new Color(0, 1, 0, 1), 1) },
        });
        return bar;
    });

    /// <summary>A fighting body with a collider, a rigidbody, a renderer, a hold point and the health bar.</summary>
    public static T Body<T>(string name, Vector3 position, int layer, WeaponItemDefinition weapon) where T : CombatEntity
    {
        var body = new GameObject(name) { layer = layer };
        body.transform.position = position;
        body.AddComponent<BoxCollider>();
        body.AddComponent<Rigidbody>();
        body.AddComponent<Renderer>();
        var holdPoint = new GameObject("Hold point");
        // With worldPositionStays false the hold point keeps a zero local position, so it sits
        // exactly at the body's position.
        holdPoint.transform.SetParent(body.transform, false);

        var entity = body.AddComponent<T>();
        Host.Set(entity, "_healthBarPrefab", HealthBar());
        Host.Set(entity, "_holdPoint", holdPoint.transform);
        Host.Set(entity, "_heldWeapon", weapon);
        // Only enemies get a player mask, holding the player layer's bit: 1 << 8 = 256, converted
        // to LayerMask implicitly.
        if (entity is BaseEnemy)
        {
            Host.Set(entity, "playerMask", (LayerMask)(1 << PlayerLayer));
        }
        return entity;
    }

    /// <summary>The first scene: fade overlay, prompts, levels, the player with a coin, and the camera.</summary>
    public static void First(string staircaseScene, params string[] levelScenes)
    {
        var blackscreen = new GameObject("Blackscreen");
        var overlay = new GameObject("Overlay");
        overlay.transform.SetParent(blackscreen.transform);
        overlay.SetActive(false);
        var image = new GameObject("Image");
        image.transform.SetParent(overlay.transform);
        Host.Set(blackscreen.AddComponent<BlackscreenController>(), "_image", image.AddComponent<Image>());

        var prompt = new GameObject("Interaction");
        Host.Set(prompt.AddComponent<InteractionController>(), "_interactionText", prompt.AddComponent<TMP_Text>());

        var levels = new GameObject("Dungeon").AddComponent<DungeonLevelManager>();
        Host.Set(levels, "_staircaseSceneName", staircaseScene);
        // Each name becomes a Level with its private _sceneName set, in the order given, so index
        // 0 is the first level name.
        Host.Set(levels, "_levels", levelScenes.Select(scene => Host.Set(new Level(), "_sceneName", scene)).ToArray());

        var controller = new GameObject("Player").AddComponent<PlayerController>();
        // The player body holds no weapon and, not being a BaseEnemy, gets no player mask.
        controller.player = Body<CombatEntity>("Body", Vector3.zero, PlayerLayer, null);
        controller.player.gameObject.tag = Tags.Player;
        // Parenting the body and camera under the controller's object lets them go along when the
        // controller's Awake marks that object to persist across scene loads.
        controller.player.transform.SetParent(controller.transform);
        var camera = new GameObject("Camera");
        camera.transform.SetParent(controller.transform);
        camera.transform.position = new Vector3(0, 2, -10);
        camera.AddComponent<CinemachineConfiner>();
        camera.AddComponent<CameraConfiner>();
        controller.activeCamera = camera.AddComponent<Camera>();

        var inventory = new GameObject("Inventory").AddComponent<PlayerInventory>();
        // The player starts with one Coin; it is a separate asset from the trader's payment, and
        // the two share only the name.
        Host.Set(inventory, "_items", new List<ItemDefinition> { Item<ItemDefinition>("Coin") });
    }

    /// <summary>The box that bounds the camera in a level.</summary>
    public static GameObject Confiner()
    {
        // Level1 and Staircase consist of this box alone, tagged so the camera confiner can find
        // it.
        var box = new GameObject("Confiner") { tag = Tags.CameraConfiner };
        box.AddComponent<BoxCollider>();
        return box;
    }

    /// <summary>A trigger area with a rigidbody, as Interactable requires.</summary>
    public static BoxCollider Area(string name, Vector3 position)
    {
        var area = new GameObject(name);
        area.transform.position = position;
        // The unit box is scaled by 2, so the area reaches one unit each way from its position.
        area.transform.localScale = new Vector3(2, 2, 2);
        area.AddComponent<Rigidbody>();
        var collider = area.AddComponent<BoxCollider>();
        collider.isTrigger = true;
        return collider;
    }

    public static Trader Trader(Vector3 position, string payment, ItemDefinition sale)
    {
        var area = Area("Trader", position);
        var trader = area.gameObject.AddComponent<Trader>();
        // The trader's interaction collider is the trigger area itself.
        Host.Set(trader, "_interactCollider", area);
        Host.Set(trader, "_payment", Item<ItemDefinition>(payment));
        Host.Set(trader, "_sale", sale);
        // E is the key that Program presses while standing at the trader.
        return Host.Set(trader, "_key", KeyCode.E);
    }

    /// <summary>
    /// The private _down flag picks the direction: true makes StaircaseDoor call
    /// StartTransitionDown, false StartTransitionUp.
    /// </summary>
    public static StaircaseDoor Door(Vector3 position, bool down) =>
        Host.Set(Area("Door", position).gameObject.AddComponent<StaircaseDoor>(), "_down", down);

    /// <summary>Level 0: a trader selling a sword for a coin, a goblin with a club, and the way down.</summary>
    public static void Level0()
    {
        Confiner();
        // The trader stands at x = 3, where Program places the player, and sells a sword doing 30
        // to 40 damage with a 0.2 s wind-up and a range of 2.
        Trader(new Vector3(3, 0, 0), "Coin", Weapon("Sword", 30, 40, 0.2f, 2));
        // The goblin stands at x = 10 on the enemy layer and holds a club doing 4 to 6 damage with
        // a range of 1.5.
        Body<BaseEnemy>("Goblin", new Vector3(10, 0, 0), EnemyLayer, Weapon("Club", 4, 6, 0.3f, 1.5f));
        // This downward door at x = 20 is the spot Program walks the player into at the end.
        Door(new Vector3(20, 0, 0), true);
    }
}
