// Stand-in for the Unity 4 engine (no engine can be had here): the object model that the game's
// scripts use - objects, components, scripts, game objects and transforms. See Engine.cs for the
// frame loop that drives them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // The original is cast to GameObject, so passing a component throws
            // InvalidCastException here, while Unity clones that component's object and returns
            // the copied component.
            GameObject clone = ((GameObject)original).Clone(null);
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Wake(clone);
            return clone;
        }

        public static void Destroy(Object obj)
        {
            if (obj) Engine.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.keepOnLoad = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

        public Camera camera { get { return gameObject.camera; } }

        public GUIText guiText { get { return gameObject.guiText; } }

        public Renderer renderer { get { return gameObject.renderer; } }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object routine = Engine.Invoke(this, methodName, value);
            return StartCoroutine((IEnumerator)routine, methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine(routine, methodName);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in coroutines)
                if (co.methodName == methodName) co.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines) co.done = true;
        }
    }

    public class GameObject : Object
    {
        string objectName;
        internal bool keepOnLoad;
        bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";

        public GameObject() : this("New Game Object", true) { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            objectName = name;
            components.Add(new Transform { gameObject = this });
            if (inScene) Engine.objects.Add(this);
        }

        public override string name { get { return objectName; } set { objectName = value; } }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            // Only Awake reaches scripts on activation; OnEnable and OnDisable, which Unity sends
            // when an object's activity changes, are never called here.
            if (value) Engine.Wake(this);
            else
                foreach (MonoBehaviour b in EveryBehaviour())
                    b.StopAllCoroutines();
        }

        /// <summary>The behaviours of this object and of all its descendants, in creation order.</summary>
        internal IEnumerable<MonoBehaviour> EveryBehaviour()
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour) yield return (MonoBehaviour)c;
            foreach (Transform child in transform.children.ToArray())
                foreach (MonoBehaviour b in child.gameObject.EveryBehaviour())
                    yield return b;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // An abstract Renderer or Collider2D is swapped for a sprite renderer or box collider,
            // so GetComponent<Renderer>() on a bare object yields a new SpriteRenderer where Unity
            // would return null.
            if (type == typeof(Renderer)) type = typeof(SpriteRenderer);
            if (type == typeof(Collider2D)) type = typeof(BoxCollider2D);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) Engine.Added(b);
            return c;
        }

        /// <summary>
        /// The attached component of that type; where none is attached, this object is taken to carry
        /// what the script expects, so one is added.
        /// </summary>
        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return AddComponent(type);
        }

        internal T Find<T>() where T : Component
        {
            foreach (Component c in components)
                if (c is T && !c.destroyed) return (T)c;
            return null;
        }

        public Camera camera { get { return GetComponent<Camera>(); } }

        public GUIText guiText { get { return GetComponent<GUIText>(); } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        /// <summary>Calls the named method on every script of this object; a coroutine method is started.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A message that no script answers is dropped silently; Unity's default,
            // SendMessageOptions.RequireReceiver, logs an error instead.
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || !Engine.Has(b, methodName)) continue;
                IEnumerator routine = Engine.Invoke(b, methodName, value) as IEnumerator;
                if (routine != null) b.StartCoroutine(routine);
            }
        }

        /// <summary>
        /// The object whose path ends with these names. Scenes are not written, so where none exists
        /// yet a blank placeholder is made at that path and returned.
        /// </summary>
        public static GameObject Find(string path)
        {
            // The leading slash is trimmed, so "/A/B" also matches an A that has a parent, whereas
            // in Unity a leading slash requires A to be a root object.
            string[] names = path.Trim('/').Split('/');
            GameObject found = Lookup(names, names.Length);
            if (found != null) return found;
            Transform parent = null;
            int made = 0;
            for (int n = names.Length - 1; n > 0 && parent == null; n--)
            {
                GameObject head = Lookup(names, n);
                if (head != null) { parent = head.transform; made = n; }
            }
            for (int i = made; i < names.Length; i++)
            {
                GameObject go = new GameObject(names[i]);
                go.transform.SetParent(parent);
                parent = go.transform;
            }
            return parent.gameObject;
        }

        /// <summary>The live object matching the first count names, an active one before an inactive one.</summary>
        internal static GameObject Lookup(string[] names, int count)
        {
            GameObject inactive = null;
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.Matches(names, count)) continue;
                // Unity's GameObject.Find ignores inactive objects; here an inactive match is
                // returned when no active one exists.
                if (go.activeInHierarchy) return go;
                if (inactive == null) inactive = go;
            }
            return inactive;
        }

        bool Matches(string[] names, int count)
        {
            Transform t = transform;
            for (int i = count - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.gameObject.name != names[i]) return false;
            return true;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An unknown tag simply matches nothing, while Unity throws for a tag that is not
            // defined.
            return Engine.objects.FindAll(go => go.tag == tag && go.activeInHierarchy && !go.destroyed).ToArray();
        }

        static readonly System.Reflection.MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, active = active };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.rotation = transform.rotation;
            foreach (Component c in components)
            {
                if (c is Transform || c.GetType().Name == "iTween") continue;
                // This is a shallow copy: reference fields and lists stay shared with the
                // original, and references into the original hierarchy are not redirected to the
                // clone as Unity's Instantiate does.
                Component k = (Component)memberwiseClone.Invoke(c, null);
                k.gameObject = copy;
                copy.components.Add(k);
                MonoBehaviour b = k as MonoBehaviour;
                if (b != null) { b.awoken = false; b.started = false; b.coroutines = new List<Coroutine>(); Engine.behaviours.Add(b); }
            }
            foreach (Transform child in transform.children)
                child.gameObject.Clone(copy.transform);
            return copy;
        }
    }

    /// <summary>
    /// Position, scale and rotation. A child's world position is its parent's plus its local one;
    /// parent rotation and scale are left out.
    /// </summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local;
        Quaternion rot = Quaternion.Euler(0, 0, 0);

        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public void SetParent(Transform value)
        {
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = value;
            if (value != null) value.children.Add(this);
            position = world;
        }

        public Vector3 localPosition { get { return local; } set { local = value; } }

        public Vector3 position
        {
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set { local = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Quaternion rotation { get { return rot; } set { rot = value; } }

        public Vector3 eulerAngles { get { return rot.eulerAngles; } set { rot = Quaternion.Euler(value); } }

        /// <summary>The scale in the world: this one's times its parents'.</summary>
        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                for (Transform p = parentTransform; p != null; p = p.parentTransform)
                    s = new Vector3(s.x * p.localScale.x, s.y * p.localScale.y, s.z * p.localScale.z);
                return s;
            }
        }
    }
}
