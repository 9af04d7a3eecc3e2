// Stand-in for Unity: physics, rendering, camera and animation components, with only the members that
// the game calls. Nothing is drawn and no physics step runs: colliders report overlaps, and a
// rigidbody moves only when told to.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>A unit box at the object's position, scaled by its local scale.</summary>
        public Bounds bounds => new(transform.position, transform.localScale);
    }

    public class BoxCollider : Collider { }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionZ = 8,
        FreezeRotation = 112,
    }

    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public RigidbodyConstraints constraints;
        public Vector3 velocity;

        public void MovePosition(Vector3 position)
        {
            if (constraints.HasFlag(RigidbodyConstraints.FreezePositionZ))
            {
                position.z = transform.position.z;
            }
            transform.position = position;
        }

        /// <summary>An impulse changes the velocity at once, for a mass of one.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (mode == ForceMode.Impulse)
            {
                velocity += force;
            }
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
    }

    public static class Physics
    {
        internal static readonly HashSet<(int, int)> ignoredLayers = new();

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignoredLayers.Add((layer1, layer2));
            ignoredLayers.Add((layer2, layer1));
        }

        /// <summary>Each collider's bounds are tested in the box's own axes.</summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, LayerMask layerMask) =>
            Host.Colliders().Where(collider =>
                (layerMask & (1 << collider.gameObject.layer)) != 0 &&
                Host.Overlaps(Quaternion.Inverse(orientation) * (collider.bounds.center - center), halfExtents + collider.bounds.extents)).ToArray();
    }

    public class Renderer : Component
    {
        /// <summary>Set by the host, as if a camera saw the object.</summary>
        public bool isVisible { get; internal set; }
        public Bounds bounds => new(transform.position, transform.localScale);
    }

    public class Camera : Behaviour { }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new();
        public void SetBool(string name, bool value) => _bools[name] = value;
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;
        public AnimatorStateInfo(string name, float length) => (_name, this.length) = (name, length);
        public float length { get; }
        public bool IsName(string name) => _name == name;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        [SerializeField] private float _value;
        public float value { get => _value; set => _value = Mathf.Clamp(value, 0, 1); }
        public float normalizedValue => _value;
    }

    public class Image : Behaviour
    {
        public Color color;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
    }
}

namespace Cinemachine
{
    public class CinemachineConfiner : UnityEngine.Behaviour
    {
        public UnityEngine.Collider m_BoundingVolume;
    }
}
