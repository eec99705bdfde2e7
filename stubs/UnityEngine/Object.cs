// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour and
// MonoBehaviour, with the members the game's scripts call. Unity's rules for destroyed objects,
// activity, hierarchy and component look-ups are kept; the engine loop is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Object's id and destroyed flag drive bool, == and Equals, so a destroyed object compares
    /// equal to null. A GameObject's constructor adds its Transform as component zero. SetActive,
    /// SetParent, AddComponent and Behaviour.enabled report their changes to Engine, which also
    /// takes the coroutines.
    /// </summary>
    public class Object
    {
        static int lastId;
        internal int id = NextId();
        internal bool destroyed;

        public string name { get; set; }

        // A destroyed object counts as null, as in Unity.
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aLive = a, bLive = b;
            if (!aLive || !bLive)
            {
                return aLive == bLive;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is null ? !this : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return id;
        }

        /// <summary>
        /// Only a GameObject reaches Engine.Clone: for a component the as-cast passes null, whereas
        /// Unity clones the component's whole object and returns the copy of that component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)Engine.Clone(original as GameObject);
        }

        /// <summary>
        /// Likewise only a GameObject reaches Engine.Destroy and a component passes null, whereas
        /// Unity removes just that component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj as GameObject);
        }

        // Components of that type on active objects, in an array of that element type.
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Engine.LiveObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray();
            var result = Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return (Object[])result;
        }

        internal static int NextId()
        {
            return ++lastId;
        }

        internal Object MemberwiseCopy()
        {
            return (Object)MemberwiseClone();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal Engine.Scene scene;
        internal bool asset;
        bool active = true;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            scene = Engine.SceneForNewObjects;
            AddComponent(typeof(Transform));
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            Engine.ActivityChanged(this, was);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return transform.GetComponentInChildren<T>();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            // The component keeps a copy of the name as it was when added; in Unity a component's
            // name is its GameObject's name, so a later rename shows on the component there but
            // not here.
            component.name = name;
            components.Add(component);
            Engine.Added(component);
            return component;
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public static GameObject Find(string name)
        {
            return Engine.LiveObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public bool CompareTag(string value)
        {
            return gameObject.CompareTag(value);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        // Self first, then the children depth first; only active objects count.
        public T GetComponentInChildren<T>()
        {
            return Find<T>(transform);
        }

        static T Find<T>(Transform t)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return default(T);
            }
            T found = t.GetComponent<T>();
            for (int i = 0; found == null && i < t.childCount; i++)
            {
                found = Find<T>(t.GetChild(i));
            }
            return found;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null && t.gameObject.activeInHierarchy)
                {
                    return found;
                }
            }
            return default(T);
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 position
        {
            get { return parent is null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition); }
            set { localPosition = parent is null ? value : Vector3.Unscale(Quaternion.Inverse(parent.rotation) * (value - parent.position), parent.lossyScale); }
        }

        public Quaternion rotation
        {
            get { return parent is null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        /// <summary>
        /// localScale is left unchanged, so the world scale takes on the new parent's scale; Unity
        /// keeps the world scale as well as the world position and rotation.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            bool was = gameObject.activeInHierarchy;
            if (parentTransform is not null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent is not null)
            {
                newParent.children.Add(this);
            }
            position = worldPosition;
            rotation = worldRotation;
            Engine.ActivityChanged(gameObject, was);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Transform target)
        {
            rotation = Quaternion.LookRotation(target.position - position);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    Engine.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && gameObject.activeInHierarchy; }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double until;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(b => b == this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
