// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built by code that the host registers
// under their names, with only the members that the game calls.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public class Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects() =>
            Host.objects.Where(obj => !obj.transform.parent && obj.scene == this).ToArray();
    }

    public static class SceneManager
    {
        internal static Scene active;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => active;

        /// <summary>The scene is built at once, so the operation is done when it is returned.</summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            Host.Load(name);
            return new AsyncOperation { isDone = true };
        }

        public static Scene GetSceneByName(string name) => Host.scenes.FirstOrDefault(scene => scene.name == name);

        public static void SetActiveScene(Scene scene)
        {
            var previous = active;
            active = scene;
            activeSceneChanged?.Invoke(previous, scene);
        }

        internal static void Reset() => activeSceneChanged = null;
    }
}
