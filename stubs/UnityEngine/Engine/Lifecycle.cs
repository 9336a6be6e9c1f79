// Stand-in for the Unity engine (not served by any registry): the script lifecycle (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy),
// AddComponent with the scene loader's part (filling object fields with fresh children) and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal const int MaxFillDepth = 8, MaxFillObjects = 4000;
        static int s_Filled;

        internal sealed class Info
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus;
            public FieldInfo[] Fill;
            public Type[] Required;
        }
        static readonly Dictionary<Type, Info> s_Info = new Dictionary<Type, Info>();
        static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<Behaviour> s_StartQueue = new List<Behaviour>();
        static readonly List<Type> s_Building = new List<Type>();

        internal static Info Of(Type t)
        {
            lock (s_Info)
            {
                if (s_Info.TryGetValue(t, out var i)) return i;
                i = new Info
                {
                    Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), Start = FindMethod(t, "Start", 0),
                    Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0), FixedUpdate = FindMethod(t, "FixedUpdate", 0),
                    OnDisable = FindMethod(t, "OnDisable", 0), OnDestroy = FindMethod(t, "OnDestroy", 0), OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0),
                    OnApplicationPause = FindMethod(t, "OnApplicationPause", 1), OnApplicationFocus = FindMethod(t, "OnApplicationFocus", 1),
                    Fill = SerializedFields(t).Where(f => Fillable(f.FieldType)).ToArray(),
                    Required = t.GetCustomAttributes<RequireComponent>(true).SelectMany(r => new[] { r.m_Type0, r.m_Type1, r.m_Type2 }).Where(x => x != null).ToArray(),
                };
                return s_Info[t] = i;
            }
        }

        /// <summary>The fields the engine serializes: public or [SerializeField], not static, readonly or [NonSerialized], inherited ones too.</summary>
        internal static FieldInfo[] SerializedFields(Type t)
        {
            lock (s_Serialized)
            {
                if (s_Serialized.TryGetValue(t, out var r)) return r;
                var list = new List<FieldInfo>();
                for (var x = t; x != null && x != typeof(object) && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(Object); x = x.BaseType)
                    list.InsertRange(0, x.GetFields(Declared).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsLiteral));
                return s_Serialized[t] = list.ToArray();
            }
        }
        static bool Fillable(Type t)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return true;
            if (!typeof(Object).IsAssignableFrom(t)) return t.IsClass && !t.IsAbstract && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && Ctor(t) != null;   // a [Serializable] class field is never null
            if (t.IsAbstract || t == typeof(Object)) return false;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) return true;
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>A message method by name, declared anywhere below the engine's base classes (most derived first).</summary>
        internal static MethodInfo FindMethod(Type t, string name) { return FindMethod(t, name, -1); }
        internal static MethodInfo FindMethod(Type t, string name, int paramCount)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((t, name + paramCount), out var m)) return m;
                for (var x = t; m == null && x != null && x != typeof(MonoBehaviour) && x != typeof(object); x = x.BaseType)
                    m = x.GetMethods(Declared).Where(mi => mi.Name == name && !mi.IsGenericMethod && (paramCount < 0 ? mi.GetParameters().Length <= 1 : mi.GetParameters().Length == paramCount))
                        .OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
                return s_Methods[(t, name + paramCount)] = m;
            }
        }

        internal static object Call(Object target, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args == null || args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (var c in go.m_Components.OfType<MonoBehaviour>().ToArray())
            {
                var m = FindMethod(c.GetType(), name);
                if (m == null) continue;
                any = true;
                Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            return any;
        }

        // ---- adding ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("AddComponent asking for invalid type " + type);
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            if (type.IsAbstract || type.IsInterface) { Debug.LogError("Cannot add component of abstract type " + type.Name); return null; }
            var info = Of(type);
            foreach (var r in info.Required) if (go.GetComponent(r) == null && !r.IsAbstract) AddComponent(go, r);
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null) return null;

            var c = Create(go, type);
            // Unity's AddComponent creates no child objects for a new script's fields. This stub
            // gives each null GameObject, Transform or component field a fresh child named after
            // the field, carrying the component the field's type names. It stops at MaxFillDepth
            // nested script types and at MaxFillObjects filled fields per outermost call; the rest
            // stay null.
            FillFields(c, info);
            if (c is Behaviour b2 && go.activeInHierarchy) Activate(b2);
            return c;
        }

        /// <summary>A new component on the object, with no fields filled and no messages sent.</summary>
        internal static Component Create(GameObject go, Type type)
        {
            var c = (Component)(Ctor(type) != null ? Activator.CreateInstance(type, true) : Uninitialized(type));
            go.Attach(c);
            if (c is Behaviour b) lock (s_Behaviours) s_Behaviours.Add(b);
            return c;
        }

        static ConstructorInfo Ctor(Type t) { return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null); }
        /// <summary>As the engine does, a script without a parameterless constructor is made without running one (only the engine's base part is built).</summary>
        static object Uninitialized(Type type)
        {
            var c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            var t = type.BaseType;
            while (Ctor(t) == null) t = t.BaseType;
            Ctor(t).Invoke(c, null);
            return c;
        }

        /// <summary>The scene loader's part: each null object field gets a fresh child named after the field.</summary>
        static void FillFields(Component c, Info info)
        {
            if (info.Fill.Length == 0 || s_Building.Count >= MaxFillDepth) return;
            if (s_Building.Count == 0) s_Filled = 0;
            s_Building.Add(c.GetType());
            foreach (var f in info.Fill)
            {
                if (!ReferenceEquals(f.GetValue(c), null)) continue;
                if (++s_Filled > MaxFillObjects) { if (s_Filled == MaxFillObjects + 1) Debug.LogWarning("AddComponent(" + s_Building[0].Name + "): over " + MaxFillObjects + " fields filled; the rest stay null."); break; }
                var ft = f.FieldType;
                if (s_Building.Contains(ft)) continue;
                try
                {
                    object value;
                    if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);   // a serialized list is never null
                    else if (ft.IsGenericType) value = Activator.CreateInstance(ft);
                    else if (ft == typeof(GameObject)) value = Child(c, f.Name);
                    else if (typeof(Transform).IsAssignableFrom(ft)) value = Child(c, f.Name).transform;
                    else if (typeof(Component).IsAssignableFrom(ft))
                    {
                        var child = Child(c, f.Name);
                        if (ft.Name == "TextExtension") AddComponent(child, typeof(UI.Text));   // the game's text wrapper comes with the Text it wraps
                        value = AddComponent(child, ft);
                    }
                    else if (!typeof(Object).IsAssignableFrom(ft)) value = Activator.CreateInstance(ft, true);
                    else { var asset = (Object)Activator.CreateInstance(ft, true); asset.name = f.Name; value = asset; }
                    f.SetValue(c, value);
                }
                catch (Exception e) { Debug.LogException(e); }
            }
            s_Building.RemoveAt(s_Building.Count - 1);
        }
        static GameObject Child(Component owner, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go;
        }

        // ---- activation ----
        static void Activate(Behaviour b)
        {
            var info = Of(b.GetType());
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, info.Awake);
                if (b.m_Destroyed || !b.gameObject.activeInHierarchy) return;
            }
            if (b.enabled && !b.m_EnabledCalled)
            {
                b.m_EnabledCalled = true;
                Call(b, info.OnEnable);
            }
            // Also when turned off before its first frame (Start skipped) and on again.
            if (b.enabled && !b.m_Started && !b.m_StartQueued) { b.m_StartQueued = true; lock (s_StartQueue) s_StartQueue.Add(b); }
        }
        static void Deactivate(Behaviour b, bool stopCoroutines)
        {
            if (b.m_EnabledCalled) { b.m_EnabledCalled = false; Call(b, Of(b.GetType()).OnDisable); }
            if (stopCoroutines && b is MonoBehaviour mb) Coroutines.Stop(mb, c => true);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            GameObject.Walk(go.transform, t =>
            {
                var g = t.gameObject;
                if ((!g.activeSelf && g != go) || g.m_Destroyed) return false;   // the object turned off itself is disabled too
                foreach (var c in g.m_Components.ToArray())
                {
                    if (!(c is Behaviour b) || b.m_Destroyed) continue;
                    if (active) { if (g.activeInHierarchy) Activate(b); }
                    else Deactivate(b, true);
                }
                return true;
            });
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed) return;
            if (b.isActiveAndEnabled) Activate(b);
            else Deactivate(b, false);
        }

        // ---- frame phases ----
        internal static void RunStarts()
        {
            for (int round = 0; round < 16; round++)
            {
                Behaviour[] q;
                lock (s_StartQueue) { if (s_StartQueue.Count == 0) return; q = s_StartQueue.ToArray(); s_StartQueue.Clear(); }
                foreach (var b in q)
                {
                    b.m_StartQueued = false;
                    if (b.m_Destroyed || b.m_Started || !b.isActiveAndEnabled) continue;
                    b.m_Started = true;
                    var r = Call(b, Of(b.GetType()).Start);
                    if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            }
        }
        internal static void RunPhase(Func<Info, MethodInfo> pick)
        {
            Behaviour[] all;
            lock (s_Behaviours) all = s_Behaviours.ToArray();
            foreach (var b in all)
            {
                var m = pick(Of(b.GetType()));
                if (m != null && b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled) Call(b, m);
            }
        }
        internal static void Broadcast(Func<Info, MethodInfo> pick, params object[] args)
        {
            Behaviour[] all;
            lock (s_Behaviours) all = s_Behaviours.ToArray();
            foreach (var b in all)
            {
                var m = pick(Of(b.GetType()));
                if (m != null && !b.m_Destroyed && b.m_Awoken) Call(b, m, args);
            }
        }

        // ---- destruction ----
        internal static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
            if (c is Behaviour b) { EndBehaviour(b); lock (s_Behaviours) s_Behaviours.Remove(b); }
            c.m_Destroyed = true;
            c.gameObject?.m_Components.Remove(c);
        }
        static void EndBehaviour(Behaviour b)
        {
            Deactivate(b, true);
            if (b.m_Awoken) Call(b, Of(b.GetType()).OnDestroy);
            if (b is MonoBehaviour mb) Coroutines.Stop(mb, x => true);
        }
        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            var tree = new List<GameObject>();
            GameObject.Walk(go.transform, t => { tree.Add(t.gameObject); return true; });
            if (go.activeInHierarchy)
                foreach (var g in tree) foreach (var c in g.m_Components.ToArray()) if (c is Behaviour b) Deactivate(b, true);
            foreach (var g in tree)
            {
                foreach (var c in g.m_Components.ToArray()) if (c is Behaviour b && !b.m_Destroyed) EndBehaviour(b);
                foreach (var c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
            go.transform.parent?.m_Children.Remove(go.transform);
            GameObject.s_All.RemoveAll(g => g.m_Destroyed);
            lock (s_Behaviours) s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }
    }
}
