// Stand-in for Unity: the engine's loop and the host's part. The game never calls the public members
// here; the example and the tests use them to play the engine: run frames, press keys, register and
// load scenes, make prefabs, set and read serialized fields as a scene file and the inspector would,
// switch to edit mode, show a renderer to the camera, enter an animation state and clear the world.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        private const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Scene> scenes = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<(GameObject obj, float time)> destroyQueue = new();
        internal static readonly HashSet<KeyCode> keysDown = new();
        internal static readonly Scene persistentScene = new() { name = "DontDestroyOnLoad" };
        private static readonly HashSet<KeyCode> _keysNext = new();
        private static readonly Dictionary<string, Action> _builders = new();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new();
        private static HashSet<(Collider, Collider)> _touching = new();

        /// <summary>Objects made while a scene, a prefab or a clone is built, which wake only once it is whole.</summary>
        private static List<GameObject> _building;
        private static bool _buildingPrefab;
        private static Scene _buildingScene;

        static Host() => Reset();

        public static void RegisterScene(string name, Action build) => _builders[name] = build;

        public static void LoadFirstScene(string name) => SceneManager.SetActiveScene(Load(name));

        /// <summary>Builds an object outside every scene that runs nothing until it is instantiated.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            GameObject prefab = null;
            Build(() => prefab = build(), true);
            return prefab;
        }

        /// <summary>Sets a serialized field by name, as a scene file does.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
            return target;
        }

        /// <summary>Reads a field by name, as the inspector shows it.</summary>
        public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

        private static FieldInfo Field(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                if (type.GetField(field, Members) is FieldInfo info)
                {
                    return info;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>The key counts as pressed down during the next frame.</summary>
        public static void Press(KeyCode key) => _keysNext.Add(key);

        public static void SetVisible(Renderer renderer, bool visible) => renderer.isVisible = visible;

        public static void EditMode() => Application.isPlaying = false;

        public static void EnterState(Animator animator, string state, float length, params StateMachineBehaviour[] behaviours)
        {
            foreach (var behaviour in behaviours)
            {
                Call(behaviour, "OnStateEnter", animator, new AnimatorStateInfo(state, length), 0);
            }
        }

        public static void Run(float seconds)
        {
            for (int frame = (int)MathF.Round(seconds / Time.deltaTime); frame > 0; frame--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            keysDown.Clear();
            keysDown.UnionWith(_keysNext);
            _keysNext.Clear();

            foreach (var behaviour in Behaviours().Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }

            if (Application.isPlaying)
            {
                Triggers();
            }

            foreach (var behaviour in Behaviours().Where(behaviour => behaviour.started))
            {
                Call(behaviour, "Update");
            }

            if (Application.isPlaying)
            {
                Resume(false);
                Resume(true);
            }

            foreach (var (obj, time) in destroyQueue.Where(entry => entry.time <= Time.time).ToList())
            {
                destroyQueue.Remove((obj, time));
                DestroyNow(obj);
            }
        }

        public static void Reset()
        {
            objects.ToList().ForEach(obj => Destroyed(obj, false));
            objects.Clear();
            scenes.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            keysDown.Clear();
            _keysNext.Clear();
            _builders.Clear();
            _touching.Clear();
            Physics.ignoredLayers.Clear();
            SceneManager.Reset();
            Application.isPlaying = true;
            Time.time = 0;
            Time.frameCount = 0;
            // Random restarts from seed 0 on every reset, so runs repeat; Unity seeds its
            // generator differently at each start.
            Random.Generator = new(0);
            scenes.Add(SceneManager.active = new Scene { name = "Untitled" });
        }

        internal static Scene Load(string name)
        {
            var scene = new Scene { name = name };
            scenes.Add(scene);
            Build(_builders[name], false, scene);
            return scene;
        }

        private static void Build(Action build, bool prefab, Scene scene = null)
        {
            var outer = (_building, _buildingPrefab, _buildingScene);
            var built = _building = new();
            (_buildingPrefab, _buildingScene) = (prefab, scene);
            try
            {
                build();
            }
            finally
            {
                (_building, _buildingPrefab, _buildingScene) = outer;
            }

            built.ForEach(obj => obj.sleeping = false);
            built.ForEach(Wake);
        }

        internal static void Created(GameObject obj)
        {
            obj.ownScene = _buildingScene ?? SceneManager.active;
            if (_building != null)
            {
                _building.Add(obj);
                obj.sleeping = true;
                obj.isPrefab = _buildingPrefab;
            }

            if (!obj.isPrefab)
            {
                objects.Add(obj);
            }
        }

        /// <summary>Awake for the scripts of an active object that have not woken yet, and its children's.</summary>
        internal static void Wake(GameObject obj)
        {
            if (obj.sleeping || obj.isPrefab || !obj || !obj.activeInHierarchy)
            {
                return;
            }

            foreach (var behaviour in obj.components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.awoken && (Application.isPlaying || behaviour.GetType().IsDefined(typeof(ExecuteInEditMode), true)))
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
            }

            obj.transform.children.ToList().ForEach(child => Wake(child.gameObject));
        }

        /// <summary>Copies an object with its children and the serialized fields of their components;
        /// references inside the original point at the copy's own parts.</summary>
        internal static GameObject Clone(GameObject original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = null;
            Build(() =>
            {
                copy = Copy(original, copies);
                foreach (var (from, to) in copies.Where(pair => pair.Key is Component and not Transform))
                {
                    for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                    {
                        foreach (var field in type.GetFields(Members).Where(field => field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        {
                            var value = field.GetValue(from);
                            // A value that is not a copied Object, such as a List, is assigned as
                            // the same reference, so the original and the copy share it, whereas
                            // Unity's Instantiate gives the copy its own serialized lists and
                            // objects.
                            field.SetValue(to, value is Object obj && copies.TryGetValue(obj, out var own) ? own : value);
                        }
                    }
                }

                copy.transform.SetParent(parent, false);
                if (placed)
                {
                    (copy.transform.position, copy.transform.rotation) = (position, rotation);
                }
            }, false);
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            // The copy keeps the original's name; Unity's Instantiate adds "(Clone)" to the name
            // of the top copied object.
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            (copy.transform.localPosition, copy.transform.localRotation, copy.transform.localScale) =
                (original.transform.localPosition, original.transform.localRotation, original.transform.localScale);

            foreach (var component in original.components.Where(component => component is not Transform))
            {
                copies[component] = copy.AddComponent(component.GetType());
            }

            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>The enabled scripts of an active object and its children that have woken.</summary>
        internal static IEnumerable<MonoBehaviour> LiveBehaviours(GameObject obj) =>
            obj.components.OfType<MonoBehaviour>().Where(behaviour => behaviour.awoken && behaviour.enabled && obj.activeInHierarchy)
                .Concat(obj.transform.children.SelectMany(child => LiveBehaviours(child.gameObject)));

        private static List<MonoBehaviour> Behaviours() =>
            objects.SelectMany(obj => obj.components.OfType<MonoBehaviour>()).ToList()
                .Where(behaviour => behaviour && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy).ToList();

        internal static void DestroyNow(GameObject obj)
        {
            if (!obj)
            {
                return;
            }

            LiveBehaviours(obj).ToList().ForEach(behaviour => Call(behaviour, "OnDisable"));
            obj.transform.parent?.children.Remove(obj.transform);
            Destroyed(obj, true);
        }

        private static void Destroyed(GameObject obj, bool notify)
        {
            obj.transform.children.ForEach(child => Destroyed(child.gameObject, notify));
            foreach (var component in obj.components)
            {
                if (notify && component is MonoBehaviour { awoken: true })
                {
                    Call(component, "OnDestroy");
                }
                component.destroyed = true;
            }
            obj.destroyed = true;
            objects.Remove(obj);
        }

        internal static IEnumerable<Collider> Colliders() =>
            objects.Where(obj => obj.activeInHierarchy).SelectMany(obj => obj.components.OfType<Collider>()).Where(collider => collider.enabled);

        internal static bool Overlaps(Vector3 offset, Vector3 reach) =>
            Mathf.Abs(offset.x) <= reach.x && Mathf.Abs(offset.y) <= reach.y && Mathf.Abs(offset.z) <= reach.z;

        /// <summary>Sends OnTriggerEnter and OnTriggerExit to both objects when two colliders, one a
        /// trigger, start or stop overlapping. A collider that is switched off or destroyed sends no exit.</summary>
        private static void Triggers()
        {
            var colliders = Colliders().ToList();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // A pair counts here even when neither object has a Rigidbody, whereas Unity
                    // sends trigger messages only when at least one of the two carries one.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject &&
                        !Physics.ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer)) &&
                        Overlaps(a.bounds.center - b.bounds.center, a.bounds.extents + b.bounds.extents))
                    {
                        touching.Add((a, b));
                    }
                }
            }

            foreach (var (a, b) in touching.Except(_touching).ToList())
            {
                Send(a, b, "OnTriggerEnter");
            }

            foreach (var (a, b) in _touching.Except(touching).Where(pair => colliders.Contains(pair.Item1) && colliders.Contains(pair.Item2)))
            {
                Send(a, b, "OnTriggerExit");
            }
            _touching = touching;
        }

        private static void Send(Collider a, Collider b, string message)
        {
            a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(behaviour => Call(behaviour, message, b));
            b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(behaviour => Call(behaviour, message, a));
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutine.done = true;
                }

                var ready = coroutine.wait is WaitForEndOfFrame ? endOfFrame : !endOfFrame && coroutine.wait switch
                {
                    WaitForSeconds wait => Time.time >= coroutine.waitTime + wait.seconds,
                    WaitUntil wait => wait.predicate(),
                    AsyncOperation operation => operation.isDone,
                    Coroutine other => other.done,
                    _ => coroutine.waitFrame < Time.frameCount,
                };

                if (!coroutine.done && ready)
                {
                    coroutine.Step();
                }
            }
            coroutines.RemoveAll(coroutine => coroutine.done);
        }

        /// <summary>Calls a script's message by name, as the engine does; an exception is logged and the frame goes on.</summary>
        internal static void Call(object target, string name, params object[] args)
        {
            var key = (target.GetType(), name);
            if (!_methods.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != null; type = type.BaseType)
                {
                    method = type.GetMethod(name, Members);
                }
                _methods[key] = method;
            }

            try
            {
                method?.Invoke(target, args);
            }
            catch (TargetInvocationException exception)
            {
                LogException(exception.InnerException);
            }
        }

        internal static void LogException(Exception exception) => Debug.LogError($"{exception.GetType().Name}: {exception.Message}");
    }
}
