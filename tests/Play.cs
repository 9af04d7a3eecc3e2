using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Starts the game on the stand-in as the example does: a first scene with the game's persistent
/// objects, and level scenes under names of their own, since loaded scene names are kept for the
/// whole process.
/// </summary>
public static class Play
{
    private static int _scenes;

    public static string Staircase { get; private set; }

    public static string[] Start(Action first, params Action[] levels)
    {
        Host.Reset();
        var names = levels.Select(Register).ToArray();
        Staircase = Register(() => Scenes.Confiner());
        Host.RegisterScene("First", () =>
        {
            Scenes.First(Staircase, names);
            first?.Invoke();
        });
        Host.LoadFirstScene("First");
        return names;
    }

    private static string Register(Action build)
    {
        var name = "Scene" + ++_scenes;
        Host.RegisterScene(name, build);
        return name;
    }

    public static DungeonLevelManager Levels => MonoSingleton<DungeonLevelManager>.Instance;
    public static CombatEntity Player => MonoSingleton<PlayerController>.Instance.player;
    public static string Label => MonoSingleton<InteractionController>.Instance.GetComponent<TMP_Text>().text;
    public static float Health(CombatEntity entity) => Host.Get<float>(entity, "_health");

    /// <summary>What the engine and the scripts log while the action runs.</summary>
    public static string Log(Action action)
    {
        var (log, console) = (new StringWriter(), Console.Out);
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
