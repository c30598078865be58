// Stand-in for the Unity engine (UnityEngine): objects, components and the transform hierarchy.
// A plain stand-in, not a rebuilt engine: only the members that the project's scripts call.
// Every object carries a RectTransform; the rotations and scales of parents do not move their children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj);

        // Copies the object (or the object holding the component) with its children and components.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = source.Copy(parent);
            return original is GameObject ? copy as T : copy.components[source.components.IndexOf(original as Component)] as T;
        }

        internal Object MemberwiseCopy() => (Object)MemberwiseClone();

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Unlike the == operator above, and unlike Unity's Equals, a destroyed object here is
        /// never equal to null through Equals.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new RectTransform());
            EngineLoop.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)Attach((Component)Activator.CreateInstance(typeof(T)));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy)
                EngineLoop.Activate(this, !wasActive);
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                EngineLoop.Register(behaviour);
            return component;
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.activeSelf = false;
            copy.transform.SetParent(parent);
            ((RectTransform)copy.transform).CopyPose((RectTransform)transform);
            foreach (Component component in components.Skip(1))
                copy.Attach((Component)component.MemberwiseCopy());
            foreach (Transform child in transform)
                child.gameObject.Copy(copy.transform);
            copy.SetActive(activeSelf);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // The components of the active objects from this one down.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform node, List<T> found)
        {
            if (!node.gameObject.activeInHierarchy)
                return;
            found.AddRange(node.gameObject.components.OfType<T>());
            foreach (Transform child in node)
                Collect(child, found);
        }
    }

    // Toggling enabled sends no message here.
    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartRoutine(this, routine);

        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopRoutine(routine);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool endOfFrame, done;
        internal int frame;
    }

    public sealed class WaitForEndOfFrame { }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform is null ? value : value - parentTransform.position;
        }

        public Vector3 eulerAngles
        {
            get => parentTransform is null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles;
            set => localEulerAngles = parentTransform is null ? value : value - parentTransform.eulerAngles;
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        // Keeps the world position, as Unity does by default.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position, worldAngles = eulerAngles;
            bool wasActive = gameObject.activeInHierarchy;
            Detach();
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            eulerAngles = worldAngles;
            if (wasActive != gameObject.activeInHierarchy)
                EngineLoop.Activate(gameObject, !wasActive);
        }

        internal void Detach() => parentTransform?.children.Remove(this);

        // A copy: children may be destroyed on the way.
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
        /// <summary>
        /// Unity derives rect from the anchors, pivot and sizeDelta, so its x and y are usually
        /// negative (for a centred pivot, minus half the width and height); here it always starts
        /// at (0, 0) and takes its size from sizeDelta alone.
        /// </summary>
        public Rect rect => new Rect(0f, 0f, sizeDelta.x, sizeDelta.y);

        internal void CopyPose(RectTransform source)
        {
            localPosition = source.localPosition;
            localEulerAngles = source.localEulerAngles;
            localScale = source.localScale;
            sizeDelta = source.sizeDelta;
            anchoredPosition = source.anchoredPosition;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteAlwaysAttribute : Attribute { }
}
