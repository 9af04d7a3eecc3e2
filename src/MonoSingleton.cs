using UnityEngine;

/// <summary>
/// Keeps the one instance of T in Instance, set when the object wakes.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public static T Instance { get; private set; }

    /// <summary>
    /// When true the object is kept out of scene loads, so a level load never hides it.
    /// </summary>
    protected virtual bool ShouldPersistAcrossScenes { get; } = false;

    private void Awake()
    {
        Instance = (T)this;

        if (ShouldPersistAcrossScenes)
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
