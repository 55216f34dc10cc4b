// Plain stand-in for Unity's scene objects: objects, game objects, components, behaviours and transforms.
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

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            if (!a || !b)
            {
                return !a && !b;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return base.Equals(o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Destruction takes effect during the call here: children, components and OnDestroy are
        /// all handled at once. In Unity, Destroy waits until the end of the current frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is GameObject go)
            {
                DestroyObject(go);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
            }
            else if (o)
            {
                o.destroyed = true;
            }
        }

        /// <summary>
        /// In this stub this does the same as Destroy, which already acts at once.
        /// </summary>
        public static void DestroyImmediate(Object o)
        {
            Destroy(o);
        }

        static void DestroyObject(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyObject(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
            go.transform.Detach();
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                Engine.Stop(b);
                if (b.awoken)
                {
                    Engine.Call(b, "OnDestroy");
                }
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        // Clones into the scene as a new root named "<name>(Clone)"; a component clones its whole object.
        public static Object Instantiate(Object original)
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            GameObject copy = Clone(source, null);
            copy.name = source.name + "(Clone)";
            Engine.Wake(copy);
            if (original is Component)
            {
                return copy.components[source.components.IndexOf((Component)original)];
            }
            return copy;
        }

        static GameObject Clone(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.activeSelf = source.activeSelf;
            copy.layer = source.layer;
            copy.components.Clear();
            foreach (Component c in source.components)
            {
                Component cc = (Component)c.MemberwiseClone();
                cc.gameObject = copy;
                cc.Rebind();
                copy.components.Add(cc);
                if (cc is Transform t)
                {
                    copy.transform = t;
                }
            }
            if (parent != null)
            {
                copy.transform.parentT = parent;
                parent.children.Add(copy.transform);
            }
            else
            {
                Engine.roots.Add(copy);
                copy.inScene = true;
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject, copy.transform);
            }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        // An object made with inScene false is a prefab: not in the scene, never woken or updated.
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (inScene)
            {
                Engine.roots.Add(this);
            }
        }

        public Transform transform { get; internal set; }
        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.parentT;
                return activeSelf && !destroyed && (p != null ? p.gameObject.activeInHierarchy : inScene);
            }
        }

        // Finds an active root object of the scene by name.
        public static GameObject Find(string name)
        {
            // Only root objects are searched and a name containing slashes matches nothing here,
            // unlike Unity, whose GameObject.Find looks through every active object in the
            // hierarchy and reads slashes as a path.
            return Engine.roots.Find(go => go.name == name && go.activeSelf);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Awake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        // This object and all below it; inactive ones only when asked, as in Unity.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Gather(this, includeInactive, list);
            return list.ToArray();
        }

        static void Gather<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
            {
                Gather(child.gameObject, includeInactive, list);
            }
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        public void SendMessage(string methodName)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                Engine.Call(c, methodName);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        // Resets what a memberwise clone must not share.
        internal virtual void Rebind()
        {
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public void SendMessage(string methodName)
        {
            gameObject.SendMessage(methodName);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Changing enabled calls no OnEnable or OnDisable here, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal override void Rebind()
        {
            awoken = false;
            started = false;
            // Unity copies only public fields into a clone: a script's private fields start anew.
            object fresh = Activator.CreateInstance(GetType());
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    f.SetValue(this, f.GetValue(fresh));
                }
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.Start(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.Stop(this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        // Plain translation: no rotation or scale from the parents.
        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        // Setting it keeps the world position, as in Unity.
        public Transform parent
        {
            get { return parentT; }
            set
            {
                Vector3 world = position;
                Transform root = this;
                while (root.parentT != null)
                {
                    root = root.parentT;
                }
                bool inScene = root.gameObject.inScene;
                Detach();
                parentT = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                else if (inScene)
                {
                    gameObject.inScene = true;
                    Engine.roots.Add(gameObject);
                }
                position = world;
                Engine.Wake(gameObject);
            }
        }

        public void SetParent(Transform p)
        {
            parent = p;
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // A direct child by name, or a "a/b/c" path of children; inactive ones too, as in Unity.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal void Detach()
        {
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            else
            {
                Engine.roots.Remove(gameObject);
            }
            parentT = null;
        }

        internal override void Rebind()
        {
            parentT = null;
            children = new List<Transform>();
        }
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }

    public class Renderer : Component
    {
        Material mat;

        public Material material
        {
            // A renderer with no material set gets a new blank Material here and keeps it; no
            // shared material stands behind it as in Unity.
            get { return mat ?? (mat = new Material()); }
            set { mat = value; }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            offsets[propertyName] = offset;
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            offsets.TryGetValue(propertyName, out Vector2 offset);
            return offset;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get; internal set; }
    }
}
