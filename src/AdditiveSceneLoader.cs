/*
 * Switches between scenes that stay loaded side by side. The coroutine fades to black, hides the
 * active scene by deactivating its root objects, loads the target additively only on its first
 * visit, then reactivates the target's roots, makes it active and fades back in. The static name
 * set and IsLoading flag are shared by all callers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class AdditiveSceneLoader
{
    private static HashSet<string> _loadedScenes = new();

    public static bool IsLoading { get; private set; } = false;

    public static IEnumerator LoadLevelCoroutine(string name)
    {
        IsLoading = true;
        yield return MonoSingleton<BlackscreenController>.Instance.FadeToBlack(0.5f);

        var loadedScene = SceneManager.GetActiveScene();
        // The scene the game started in was never loaded here, so it is recorded on leaving it.
        _loadedScenes.Add(loadedScene.name);

        foreach (GameObject rootGameObject in loadedScene.GetRootGameObjects())
        {
            rootGameObject.SetActive(false);
        }

        if (!_loadedScenes.Contains(name))
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
            operation.allowSceneActivation = true;

            yield return new WaitUntil(() => operation.isDone);

            _loadedScenes.Add(name);
        }

        var nextScene = SceneManager.GetSceneByName(name);

        // Needed for a revisited scene, whose roots were deactivated when it was left; a fresh
        // load already has them active.
        foreach (var rootGameObject in nextScene.GetRootGameObjects())
        {
            rootGameObject.SetActive(true);
        }

        SceneManager.SetActiveScene(nextScene);

        yield return MonoSingleton<BlackscreenController>.Instance.FadeToTransparent(1.0f);

        IsLoading = false;
    }
}
