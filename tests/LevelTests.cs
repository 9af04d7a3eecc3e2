using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// The overlay that covers fades is the parent object of the blackscreen controller's image.
    /// </summary>
    private static GameObject Overlay =>
        Host.Get<UnityEngine.UI.Image>(MonoSingleton<BlackscreenController>.Instance, "_image").transform.parent.gameObject;

    [Fact]
    public void LoadLevel_FadesHidesTheOldSceneAndMakesTheLevelActive()
    {
        GameObject lamp = null;
        var levels = Play.Start(() => lamp = new GameObject("Lamp"), () => Scenes.Confiner());

        // Right after the call the overlay shows and IsLoading is set, and StartingLeft takes the
        // false that was passed in.
        Play.Levels.LoadLevel(0, false);
        Assert.True(Overlay.activeSelf);
        Assert.True(AdditiveSceneLoader.IsLoading);
        Assert.False(LevelParameters.StartingLeft);

        Host.Run(2);
        Assert.Equal(levels[0], SceneManager.GetActiveScene().name);
        Assert.False(lamp.activeSelf);
        Assert.False(Overlay.activeSelf);
        Assert.False(AdditiveSceneLoader.IsLoading);
        // Only level 0 exists, so both 1 and -1 are out of range.
        Assert.Throws<ArgumentOutOfRangeException>(() => Play.Levels.LoadLevel(1, true));
        Assert.Throws<ArgumentOutOfRangeException>(() => Play.Levels.LoadLevel(-1, true));
    }

    [Fact]
    public void LoadLevel_ASecondVisitFindsTheLevelAsItWasLeft()
    {
        int builds = 0;
        GameObject crate = null;
        Play.Start(null, () => { builds++; crate = new GameObject("Crate"); }, () => Scenes.Confiner());

        Play.Levels.LoadLevel(0, true);
        Host.Run(2);
        crate.transform.position = new Vector3(4, 0, 0);
        Play.Levels.LoadLevel(1, true);
        Host.Run(2);
        Assert.False(crate.activeSelf);

        Play.Levels.LoadLevel(0, true);
        Host.Run(2);
        // The level builder runs once across both visits. The crate comes back active and still at
        // the place it was moved to.
        Assert.Equal(1, builds);
        Assert.True(crate.activeSelf);
        Assert.Equal(new Vector3(4, 0, 0), crate.transform.position);

        var starts = 0;
        Host.Reset();
        // Here the first scene is itself level 0, so going back to it reactivates it without
        // building it again.
        Host.RegisterScene("Start", () => { starts++; Scenes.First(Play.Staircase, "Start", "Crypt"); });
        Host.RegisterScene("Crypt", () => Scenes.Confiner());
        Host.LoadFirstScene("Start");
        Play.Levels.LoadLevel(1, true);
        Host.Run(2);
        Play.Levels.LoadLevel(0, true);
        Host.Run(2);
        Assert.Equal(1, starts);
        Assert.Equal("Start", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Transitions_SetTheStaircaseAndLoadIt_ButNotPastTheEnds()
    {
        Play.Start(null, () => { }, () => { });
        // Going up throws before any level is entered. From the last level, going down throws.
        Assert.Throws<InvalidOperationException>(() => Play.Levels.StartTransitionUp());

        Play.Levels.StartTransitionDown();
        Host.Run(2);
        Assert.Equal(Play.Staircase, SceneManager.GetActiveScene().name);
        Assert.Equal((0, 1, true), (StaircaseParameter.UpperLevel, StaircaseParameter.LowerLevel, StaircaseParameter.StartingAtUpperLevel));

        Play.Levels.LoadLevel(1, true);
        Host.Run(2);
        Assert.Throws<InvalidOperationException>(() => Play.Levels.StartTransitionDown());
        Play.Levels.StartTransitionUp();
        // StartTransitionUp changes the parameters at once: from level 1 it starts at the lower
        // end.
        Assert.Equal((0, 1, false), (StaircaseParameter.UpperLevel, StaircaseParameter.LowerLevel, StaircaseParameter.StartingAtUpperLevel));
    }

    [Fact]
    public void Door_ThePlayerWalkingInTakesTheStairs_OthersDoNothing()
    {
        var levels = Play.Start(null, () => { Scenes.Door(new Vector3(5, 0, 0), true); Scenes.Door(new Vector3(-5, 0, 0), false); }, () => { });
        Play.Levels.LoadLevel(0, true);
        Host.Run(2);
        // LowerLevel is cleared so that any later change by a door shows.
        StaircaseParameter.LowerLevel = 0;

        // An enemy walking onto the door at x 5 changes neither the scene nor the parameters.
        var enemy = Scenes.Body<CombatEntity>("Goblin", new Vector3(5, 0, 0), Scenes.EnemyLayer, null);
        Host.Run(2);
        Assert.Equal(levels[0], SceneManager.GetActiveScene().name);
        Assert.Equal(0, StaircaseParameter.LowerLevel);

        Play.Player.transform.position = new Vector3(-5, 0, 0);
        // The door at x -5 tries to go up from the top level. The exception is only logged, and
        // the level stays.
        Assert.Contains("Error: InvalidOperationException: Already on top layer", Play.Log(() => Host.Run(2)));
        Assert.Equal(levels[0], SceneManager.GetActiveScene().name);

        Play.Player.transform.position = new Vector3(5, 0, 0);
        Host.Run(2);
        Assert.Equal(Play.Staircase, SceneManager.GetActiveScene().name);
        Assert.Equal((0, 1, true), (StaircaseParameter.UpperLevel, StaircaseParameter.LowerLevel, StaircaseParameter.StartingAtUpperLevel));
    }
}
