// Stand-in for the Unity engine (not served by any registry): Object.Instantiate. A live object is cloned: the same component
// types on a copy of its hierarchy, with the serialized (public or [SerializeField]) fields of the project's scripts copied
// (and the plain-valued fields of the engine stand-in's own components), references into the copied hierarchy pointed at the copies. A prefab from Resources.Load is built afresh from its root component type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> at)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) { var copy = original.CloneAsset(); copy.name = original.name + "(Clone)"; return copy; }

            var map = new Dictionary<Object, Object>();
            GameObject clone;
            if (src.m_IsAsset && src.m_RecipeType != null)
            {
                clone = new GameObject(src.name + "(Clone)");
                clone.SetActiveSilently(false);
                Place(clone, null, parent, worldStays, at);
                var root = src.m_RecipeType == typeof(void) ? null : clone.AddComponent(src.m_RecipeType);
                if (src.m_Recipe != null) Resources.Build(clone, src.m_Recipe);
                if (original is Component oc) map[oc] = oc.GetType() == src.m_RecipeType ? root : clone.GetComponent(oc.GetType());
            }
            else
            {
                clone = Copy(src, map);
                clone.name = src.name + "(Clone)";
                clone.SetActiveSilently(false);
                Place(clone, src, parent, worldStays, at);
                foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            }
            if (src.activeSelf) { clone.SetActiveSilently(true); if (clone.activeInHierarchy) Lifecycle.ActiveChanged(clone, true); }
            return original is GameObject ? clone : (Object)(map.TryGetValue(original, out var m) ? m : null);
        }

        static void Place(GameObject clone, GameObject src, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> at)
        {
            var t = clone.transform;
            if (parent != null) t.SetParent(parent, false);
            if (at != null) { t.position = at.Item1; t.rotation = at.Item2; }
            else if (src != null && (parent == null || worldStays) && !src.m_IsAsset) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
        }

        static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.SetActiveSilently(src.activeSelf);
            map[src] = g; map[src.transform] = g.transform;
            CopyTransform(src.transform, g.transform);
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var n = Lifecycle.Create(g, c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                map[c] = n;
            }
            foreach (var child in src.transform.m_Children) Copy(child.gameObject, map).transform.SetParent(g.transform, false);
            return g;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            if (s is RectTransform sr && d is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
            }
            d.localPosition = s.localPosition; d.localRotation = s.localRotation; d.localScale = s.localScale;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_EngineFields = new Dictionary<Type, FieldInfo[]>();
        // The stand-in's own components keep their state in plain fields: those of value, string or object types are copied too.
        static FieldInfo[] EngineFields(Type t)
        {
            lock (s_EngineFields)
            {
                if (s_EngineFields.TryGetValue(t, out var r)) return r;
                var list = new List<FieldInfo>();
                for (var x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(object); x = x.BaseType)
                    if (x.Assembly == typeof(Object).Assembly)
                        list.AddRange(x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(f => !f.IsInitOnly && Plain(f.FieldType)));
                return s_EngineFields[t] = list.ToArray();
            }
        }
        static bool Plain(Type t)
        {
            if (t.IsArray) return Plain(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Plain(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            var t = src.GetType();
            foreach (var f in depth == 0 ? Lifecycle.SerializedFields(t).Union(EngineFields(t)) : Lifecycle.SerializedFields(t))
            {
                var v = CopyValue(f.GetValue(src), f.FieldType, map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            // A null stays null in the copy; Unity's serializer instead gives a null serializable
            // class, array or list field a new empty value.
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            // The runtime type is copied, so a derived object in a field keeps its type; Unity's
            // serializer, without SerializeReference, stores a plain class by its declared field
            // type.
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Delegate || depth > 10 || (type != null && typeof(Delegate).IsAssignableFrom(type))) return Skip;
            if (v is Array a)
            {
                if (typeof(Delegate).IsAssignableFrom(t.GetElementType())) return Skip;
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), null, map, depth + 1); r.SetValue(e == Skip ? null : e, i); }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0])) return Skip;
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var c = CopyValue(e, null, map, depth + 1); r.Add(c == Skip ? null : c); }
                return r;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || t.GetConstructor(Type.EmptyTypes) == null) return Skip;
            var copy = Activator.CreateInstance(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
