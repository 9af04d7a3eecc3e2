// Stand-in for Unity: objects, components, scripts, coroutines and the engine's small statics, with
// only the members that the game calls. The engine loop that drives them is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// Both types are ignored and nothing is added, unlike Unity, which adds the required
    /// components along with the script.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type type, Type type2) { } }

    public class Object
    {
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => a ? b is not null && ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Transform parent) => Host.Clone(original, parent, false, default, default);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Host.Clone(original, null, true, position, rotation);

        /// <summary>The object goes at the end of the frame, or once t seconds have passed.</summary>
        public static void Destroy(GameObject obj, float t = 0) => Host.destroyQueue.Add((obj, Time.time + t));
        public static void DestroyImmediate(GameObject obj) => Host.DestroyNow(obj);
        public static void DontDestroyOnLoad(GameObject target) => target.ownScene = Host.persistentScene;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new();
        internal SceneManagement.Scene ownScene;
        internal bool isPrefab, sleeping;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.Created(this);
        }

        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        internal SceneManagement.Scene scene => transform.parent ? transform.parent.gameObject.scene : ownScene;

        public void SetActive(bool value)
        {
            var live = Host.LiveBehaviours(this).ToList();
            activeSelf = value;
            if (value)
            {
                Host.Wake(this);
            }
            else
            {
                live.ForEach(behaviour => Host.Call(behaviour, "OnDisable"));
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (transform)
            {
                Host.Wake(this);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Host.objects.FirstOrDefault(obj => obj.tag == tag && obj.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new(1, 1, 1);

        public Transform parent => _parent;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>A child's place is turned and moved by its parent's; scale is left out.</summary>
        public Vector3 position
        {
            get => _parent ? _parent.position + _parent.rotation * localPosition : localPosition;
            set => localPosition = _parent ? Quaternion.Inverse(_parent.rotation) * (value - _parent.position) : value;
        }

        public Quaternion rotation
        {
            get => _parent ? _parent.rotation * localRotation : localRotation;
            set => localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value;
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var (worldPosition, worldRotation) = (position, rotation);
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                (position, rotation) = (worldPosition, worldRotation);
            }
        }

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            // Turning a live script off calls OnDisable. Turning it on calls no OnEnable, unlike
            // Unity, which does.
            set
            {
                var wasLive = this is MonoBehaviour { awoken: true } && _enabled && gameObject.activeInHierarchy;
                _enabled = value;
                if (wasLive && !value)
                {
                    Host.Call(this, "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutine.Step();
            if (!coroutine.done)
            {
                Host.coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) => coroutine.done = true;
    }

    /// <summary>Runs its routine, and any routine it yields, in place, up to the next wait.</summary>
    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> _routines = new();
        internal object wait;
        internal int waitFrame;
        internal float waitTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _routines.Push(routine);
        }

        internal void Step()
        {
            try
            {
                while (_routines.Count > 0)
                {
                    var routine = _routines.Peek();
                    if (!routine.MoveNext())
                    {
                        _routines.Pop();
                    }
                    else if (routine.Current is IEnumerator nested)
                    {
                        _routines.Push(nested);
                    }
                    else
                    {
                        (wait, waitFrame, waitTime) = (routine.Current, Time.frameCount, Time.time);
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                Host.LogException(exception);
            }
            done = true;
        }
    }

    public class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
    public class WaitForEndOfFrame { }
    public class WaitUntil { internal readonly Func<bool> predicate; public WaitUntil(Func<bool> predicate) => this.predicate = predicate; }
    public class AsyncOperation { public bool isDone { get; internal set; } public bool allowSceneActivation { get; set; } }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Every frame counts as 0.02 s, unlike Unity, where the value is measured for each frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        internal static int frameCount;
    }

    public enum KeyCode { None = 0, E = 101 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; } = true;
    }

    /// <summary>
    /// Messages go to standard output, with a Warning or Error prefix, instead of to Unity's
    /// console. Play.Log captures them from there.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");
        public static void LogError(object message) => Console.WriteLine($"Error: {message}");
    }
}
