/*
 * A serializable entry naming the scene of one level.
 */
using System;
using UnityEngine;

[Serializable]
public class Level
{
    [SerializeField] private string _sceneName;

    public string SceneName => _sceneName;
}
