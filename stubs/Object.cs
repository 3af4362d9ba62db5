// Stand-in for Unity: UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour, written
// from how the game's scripts use them. Nothing is drawn; objects keep their state.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// This stub throws the header text away; Unity's HeaderAttribute keeps it in its public
        /// header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    public class Object
    {
        static int lastId;
        // Creation order: Find, tags, Start and Update follow it.
        internal readonly int id = ++lastId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public override string ToString()
        {
            // This stub prints the short type name, as in "Cube (GameObject)", while Unity prints
            // the full name, "Cube (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        // A destroyed object counts as null, as in Unity.
        static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b))
                return Alive(a) == Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Engine.Instantiate(original, parent);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in Engine.ComponentsOf(typeof(T)))
                return (T)(Object)c;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Component c in Engine.ComponentsOf(typeof(T)))
                found.Add((T)(Object)c);
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        internal bool activeFlag = true;
        string tagName = "Untagged";

        /// <summary>
        /// A scene object; the host makes prefabs through Engine.NewPrefab.
        /// </summary>
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool scene)
        {
            inScene = scene;
            // Every object made here gets a RectTransform, while in Unity a new GameObject gets a
            // plain Transform unless a RectTransform is added.
            transform = new RectTransform();
            transform.owner = this;
            components.Add(transform);
            if (scene)
                Engine.objects.Add(this);
            this.name = name;
        }

        public Transform transform { get; }

        public override string name
        {
            get { return base.name; }
            set { Engine.Rename(this, base.name, value); base.name = value; }
        }

        public string tag
        {
            get { return tagName; }
            // This stub accepts any string as a tag, while Unity throws when the tag is not
            // defined in the project.
            set { tagName = value; }
        }

        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get { return activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            Engine.SetActive(this, value);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.AddComponent(this, typeof(T));
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    return t;
            return default(T);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>
        /// Self first, then active children depth first, as Unity does without includeInactive.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy && go.inScene)
                return;
            foreach (Component c in go.components)
                if (c is T t && !c.destroyed)
                    found.Add(t);
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, found);
        }

        /// <summary>
        /// This stub also returns components from inactive objects, while Unity's
        /// GetComponentInParent without includeInactive returns components only from active
        /// GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            return Engine.Find(name);
        }

        /// <summary>
        /// This stub gives an empty array for an unknown tag, while Unity throws when the tag is
        /// not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Engine.objects)
                if (go.tag == tag && !go.destroyed && go.activeInHierarchy)
                    found.Add(go);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public bool TryGetComponent<T>(out T component) { return owner.TryGetComponent(out component); }

        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }

        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set { Engine.SetEnabled(this, value); }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledFlag && !destroyed && owner.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName));
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.IsInvoking(this, methodName);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour behaviour;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int resumeFrame;
        internal bool done;
    }
}
