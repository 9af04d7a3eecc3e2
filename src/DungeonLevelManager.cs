/*
 * Tracks the current dungeon level and starts scene changes through AdditiveSceneLoader: moving
 * between levels loads the staircase scene with the two level indices stored in
 * StaircaseParameter, and LoadLevel switches to a level's scene and records it as current.
 */
using System;
using UnityEngine;

public class DungeonLevelManager : MonoSingleton<DungeonLevelManager>
{
    [SerializeField] private string _staircaseSceneName;

    [SerializeField] private Level[] _levels;
    [SerializeField] private int _currentLevel;

    private void StartTransition(int upperLevel, int lowerLevel, bool startingAtUpperLevel)
    {
        StaircaseParameter.UpperLevel = upperLevel;
        StaircaseParameter.LowerLevel = lowerLevel;

        StaircaseParameter.StartingAtUpperLevel = startingAtUpperLevel;

        StartCoroutine(AdditiveSceneLoader.LoadLevelCoroutine(_staircaseSceneName));
    }

    public void StartTransitionDown()
    {
        if (_currentLevel == _levels.Length - 1)
        {
            throw new InvalidOperationException("Already on bottom layer");
        }

        // Going down from level 2 of 5 passes upper 2, lower 3 and starts at the upper end; the
        // current index only changes in LoadLevel.
        StartTransition(_currentLevel, _currentLevel + 1, true);
    }

    public void StartTransitionUp()
    {
        if (_currentLevel == 0)
        {
            throw new InvalidOperationException("Already on top layer");
        }

        StartTransition(_currentLevel - 1, _currentLevel, false);
    }

    public void LoadLevel(int levelIndex, bool startLeft)
    {
        if (levelIndex < 0 || levelIndex >= _levels.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(levelIndex));
        }

        // Set before the load starts, so the index and start side are recorded while the scene is
        // still fading in.
        _currentLevel = levelIndex;
        LevelParameters.StartingLeft = startLeft;

        StartCoroutine(AdditiveSceneLoader.LoadLevelCoroutine(_levels[_currentLevel].SceneName));
    }

    protected override bool ShouldPersistAcrossScenes { get; } = true;
}
