/*
 * Registers builders for four scenes and loads Main. It then asks the DungeonLevelManager to load
 * level 0 and drives a fixed walk by moving the player and running frames: to the trader, a press
 * of E, equipping the sword and attacking the goblin, then into the door. After each step Report
 * prints one line. That line gives the active scene, the prompt text, the inventory, both health
 * values (read by reflection) and the static staircase parameters.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does the engine's part: builds the scenes, starts the game and plays a short fixed walk, printing
/// what the scripts produce after each step.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Main is built by Scenes.First with the level names in this order, so the first entry of
        // the level list names Level0.
        Host.RegisterScene("Main", () => Scenes.First("Staircase", "Level0", "Level1"));
        Host.RegisterScene("Level0", Scenes.Level0);
        Host.RegisterScene("Level1", () => Scenes.Confiner());
        Host.RegisterScene("Staircase", () => Scenes.Confiner());
        Host.LoadFirstScene("Main");

        MonoSingleton<DungeonLevelManager>.Instance.LoadLevel(0, true);
        Host.Run(2);
        var player = MonoSingleton<PlayerController>.Instance.player;
        // First throws unless Level0 has loaded by now with a root object named Goblin.
        var enemy = SceneManager.GetSceneByName("Level0").GetRootGameObjects().First(obj => obj.name == "Goblin").GetComponent<BaseEnemy>();
        Report("Level 0 loaded", enemy);

        player.transform.position = new Vector3(3, 0, 0);
        Host.Frame();
        Report("At the trader", enemy);

        Host.Press(KeyCode.E);
        Host.Frame();
        Report("Pressed E", enemy);

        MonoSingleton<PlayerInventory>.Instance.Find("Sword", out var sword);
        player.TryHoldItem(sword);
        player.transform.position = new Vector3(7, 0, 0);
        // The goblin's renderer is marked visible by hand, as a camera seeing it would.
        Host.SetVisible(enemy.GetComponent<Renderer>(), true);
        // A destroyed goblin tests false and ends the loop early; otherwise it stops after 20
        // half-second turns.
        for (int turn = 0; enemy && turn < 20; turn++)
        {
            player.transform.LookAt(enemy.transform.position);
            // The mask holds only the enemy layer's bit: 1 << 7 = 128.
            player.Attack(1 << Scenes.EnemyLayer);
            Host.Run(0.5f);
            Report("Attacking the goblin", enemy);
        }

        player.transform.position = new Vector3(20, 0, 0);
        Host.Run(2);
        Report("Walked into the door", enemy);
    }

    private static void Report(string step, BaseEnemy enemy)
    {
        var inventory = MonoSingleton<PlayerInventory>.Instance;
        Console.WriteLine($"-- {step}: scene {SceneManager.GetActiveScene().name}; " +
            $"label \"{MonoSingleton<InteractionController>.Instance.GetComponent<TMP_Text>().text}\"; " +
            $"coin {inventory.Find("Coin", out _)}, sword {inventory.Find("Sword", out _)}; " +
            $"player health {Host.Get<float>(MonoSingleton<PlayerController>.Instance.player, "_health")}, " +
            $"goblin health {(enemy ? Host.Get<float>(enemy, "_health") : "dead")}; " +
            $"staircase {StaircaseParameter.UpperLevel}, {StaircaseParameter.LowerLevel}, {StaircaseParameter.StartingAtUpperLevel}");
    }
}
