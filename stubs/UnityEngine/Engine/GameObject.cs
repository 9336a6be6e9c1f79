// Stand-in for the Unity engine (not served by any registry): GameObject (components, active state, Find, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal SceneManagement.Scene m_Scene;
        internal bool m_IsAsset;          // a prefab made by Resources.Load: out of every scene, never active
        internal Type m_RecipeType;       // for a prefab: the root component type Instantiate builds afresh
        internal string[] m_Recipe;       // for a prefab from a .prefab file: its lines (root type, then children)
        bool m_ActiveSelf = true;
        readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Scene = SceneManagement.SceneManager.GetActiveScene();
            // Every object gets a RectTransform in this stub, whereas Unity gives a plain
            // Transform and a RectTransform only to UI objects.
            m_Transform = new RectTransform();
            Attach(m_Transform);
            s_All.Add(this);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public SceneManagement.Scene scene { get { return transform.root.gameObject.m_Scene; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get
            {
                var t = m_Transform;
                for (; ; t = t.parent) { if (!t.gameObject.m_ActiveSelf) return false; if (t.parent == null) break; }
                return !m_Destroyed && !t.gameObject.m_IsAsset;
            }
        }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            var parentActive = m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy;
            m_ActiveSelf = value;
            if (parentActive) Lifecycle.ActiveChanged(this, value);
        }

        internal void SetActiveSilently(bool value) { m_ActiveSelf = value; }
        internal void Attach(Component c) { c.m_GameObject = this; m_Components.Add(c); }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return Lifecycle.AddComponent(this, componentType); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return Own(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return Own(type).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Own(typeof(T)).Cast<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return InChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return InChildren(type, includeInactive).ToArray(); }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type) { return InParents(type, false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return InParents(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return InParents(type, includeInactive).ToArray(); }

        IEnumerable<Component> Own(Type type) { return m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToList(); }

        // Depth first, parent before children (lazy, so a single lookup stops at the first hit).
        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            var stack = new Stack<Transform>();
            stack.Push(m_Transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (!includeInactive && !t.gameObject.m_ActiveSelf) continue;
                foreach (var c in t.gameObject.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }
        IEnumerable<Component> InParents(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            for (var t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.Own(type));
            return found;
        }
        // Depth first, parent before children; visit returns false to skip a subtree.
        internal static void Walk(Transform t, Func<Transform, bool> visit)
        {
            if (!visit(t)) return;
            foreach (var c in t.m_Children.ToArray()) Walk(c, visit);
        }

        // ---- lookups ----
        /// <summary>The first active object of that name; a name with '/' is a path from a root.</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            var path = name.TrimStart('/');
            foreach (var root in Roots())
            {
                if (!root.m_ActiveSelf) continue;
                if (name.Contains("/"))
                {
                    var i = path.IndexOf('/');
                    var first = i < 0 ? path : path.Substring(0, i);
                    if (root.name != first) continue;
                    var t = i < 0 ? root.transform : root.transform.Find(path.Substring(i + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    continue;
                }
                GameObject hit = null;
                Walk(root.transform, t =>
                {
                    if (hit != null || !t.gameObject.m_ActiveSelf) return false;
                    if (t.gameObject.name == name) { hit = t.gameObject; return false; }
                    return true;
                });
                if (hit != null) return hit;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        /// <summary>
        /// A tag that is not defined gives an empty array here, and null from FindWithTag, unlike
        /// Unity, which throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return s_All.Where(g => Alive(g) && g.activeInHierarchy && g.tag == tag).ToArray(); }
        internal static IEnumerable<GameObject> Roots() { return s_All.Where(g => Alive(g) && g.transform.parent == null && !g.m_IsAsset).ToList(); }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Lifecycle.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored, so nothing is logged when no object has a receiver;
            // Unity logs an error for RequireReceiver. SendMessageUpwards below ignores it the
            // same way.
            Walk(transform, t => { if (t.gameObject.activeInHierarchy) Lifecycle.Send(t.gameObject, methodName, value); return true; });
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (var t = transform; t != null; t = t.parent) Lifecycle.Send(t.gameObject, methodName, value);
        }

        internal override void DestroyNow() { Lifecycle.DestroyGameObject(this); }
    }
}
