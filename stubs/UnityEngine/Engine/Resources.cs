// Stand-in for the Unity engine (not served by any registry): Resources (prefab recipes, text assets from files, placeholder assets) and AssetBundle.
//
// Host-facing: Resources.Roots lists the folders searched for text assets (default: every folder named "Resources" under
// AppContext.BaseDirectory). Load<TextAsset>("Data/x") reads the first Roots/Data/x.* file (names matched ignoring case),
// else a resource embedded from a Resources folder (manifest name ending ".Resources.Data.x.<ext>").
// A prefab path gives a prefab whose root component is the type named by the last path segment
// ("UI/Popup/Lobby/SubPageMain" -> SubPageMain), or by the text of a Roots/<path>.prefab file where the two differ
// (on a mobile platform Roots/<path>.mobile.prefab comes first: where the builds look up different assets on one path);
// Instantiate builds a fresh object from it. Further lines of a .prefab file add children before anything wakes:
// "PATH: Type Type" (an object at PATH below the root, or the root where PATH is empty, with those components; "Slot*3" makes Slot0..Slot2, "Row*2/Slot*3" six) and
// "PATH.Field: Name Name*3" (the list or array field of a component on PATH gets those children, or their components, or of
// an asset type blank assets by those names, e.g. "Card.m_Animations: Flip Shade" gives an Animation its clips;
// a component property or field, e.g. InputField.placeholder, gets the one child's component, or with a leading "/" the object at that
// path from the root, "/" the root itself, and failing both the prefab at that resource path, as a template; a plain field, e.g. an enum's, gets the value), and "PATH@Trigger: Event" (the Animator on PATH sends Event to its object's scripts at the
// end of the clip Trigger starts; the controller is art), or "PATH@Clip: +Child -Child" (the Animation on PATH turns those objects below it on (+) or off (-) at the end of its clip).
// A "-" before the first line's type makes a prefab whose root starts hidden.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static List<string> s_Roots;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        public static List<string> Roots
        {
            get
            {
                if (s_Roots == null)
                {
                    var b = AppContext.BaseDirectory;
                    s_Roots = Directory.Exists(b) ? Directory.EnumerateDirectories(b, "Resources", SearchOption.AllDirectories).ToList() : new List<string>();
                }
                return s_Roots;
            }
            set { s_Roots = value; lock (s_Cache) s_Cache.Clear(); }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            var type = systemTypeInstance ?? typeof(Object);
            var key = type.FullName + "|" + path.ToLowerInvariant();
            lock (s_Cache) if (s_Cache.TryGetValue(key, out var hit) && Object.Alive(hit)) return hit;
            var result = LoadNew(path, type);
            if (result != null) lock (s_Cache) s_Cache[key] = result;
            return result;
        }

        static Object LoadNew(string path, Type type)
        {
            var file = FindFile(path);
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null && TextExtensions.Contains(Path.GetExtension(file).ToLowerInvariant())))
            {
                var bytes = file != null ? File.ReadAllBytes(file) : Embedded(path);
                return bytes == null ? null : new TextAsset(bytes) { name = LastSegment(path) };
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = Prefab(path);
                return type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                var tex = new Texture2D(2, 2) { name = LastSegment(path) };
                if (file != null) tex.LoadImage(File.ReadAllBytes(file));
                return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)).Named(tex.name) : tex;
            }
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = LastSegment(path);
            return asset;
        }
        static Object Named(this Object o, string name) { o.name = name; return o; }
        static string LastSegment(string path) { var i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

        /// <summary>A prefab: an object out of every scene carrying the root component named by the path, its fields filled.</summary>
        static GameObject Prefab(string path)
        {
            var name = LastSegment(path);
            var go = new GameObject(name) { m_IsAsset = true };
            var type = FindComponentType(name);
            var file = (Application.isMobilePlatform ? FindFile(path + ".mobile") : null) ?? FindFile(path);
            if (file != null && file.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
            {
                go.m_Recipe = File.ReadAllLines(file).Select(l => l.Split('#')[0].Trim()).Where(l => l.Length > 0).ToArray();
                type = FindComponentType(go.m_Recipe[0].TrimStart('-'));
                if (go.m_Recipe[0].StartsWith("-")) go.SetActiveSilently(false);
            }
            go.m_RecipeType = type ?? typeof(void);
            if (type != null) go.AddComponent(type);
            else Debug.LogWarning("Resources.Load(\"" + path + "\"): no component type named " + name + "; the prefab is an empty object.");
            return go;
        }

        /// <summary>Adds the children a .prefab recipe names (lines after the first) to a fresh instance.</summary>
        internal static void Build(GameObject root, string[] recipe)
        {
            foreach (var line in recipe.Skip(1))
            {
                var colon = line.IndexOf(':');
                string left = line.Substring(0, colon).Trim(), field = null, trigger = null;
                var items = line.Substring(colon + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (left.Contains('@')) { trigger = left.Substring(left.IndexOf('@') + 1); left = left.Substring(0, left.IndexOf('@')); }
                if (left.Contains('.')) { field = left.Substring(left.IndexOf('.') + 1); left = left.Substring(0, left.IndexOf('.')); }
                foreach (var path in Expand(left))
                {
                    var t = root.transform;
                    foreach (var part in path.Split('/'))
                        t = t.Find(part) ?? new GameObject(part).transform.With(c => c.SetParent(t, false));
                    if (trigger != null && t.gameObject.GetComponent<Animation>() is Animation clips) { clips.m_EndActive[trigger] = items; continue; }
                    if (trigger != null) { t.gameObject.GetComponent<Animator>().m_EndEvents[trigger] = items[0]; continue; }
                    if (field == null) { foreach (var n in items) if (t.gameObject.GetComponent(FindComponentType(n)) == null) t.gameObject.AddComponent(FindComponentType(n)); continue; }
                    var one = t.gameObject.GetComponents<Component>().Select(x => new { x, p = x.GetType().GetProperty(field) }).FirstOrDefault(x => x.p != null && typeof(Component).IsAssignableFrom(x.p.PropertyType));
                    if (one != null) { one.p.SetValue(one.x, (items[0].StartsWith("/") ? root.transform : t).Find(items[0]).GetComponent(one.p.PropertyType)); continue; }
                    var c = t.gameObject.GetComponents<Component>().Select(x => new { x, f = x.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) }).First(x => x.f != null);
                    if (typeof(Component).IsAssignableFrom(c.f.FieldType))
                    {
                        // The child filled in for the field goes once the recipe places the field elsewhere, as a prefab holds one.
                        Component was = c.f.GetValue(c.x) as Component, to = ((items[0].StartsWith("/") ? root.transform : t).Find(items[0]) ?? Load<GameObject>(items[0]).transform).GetComponent(c.f.FieldType);
                        if (was != null && was != to && was.transform.parent == t && was.name == field) Object.DestroyImmediate(was.gameObject);
                        c.f.SetValue(c.x, to); continue;
                    }
                    if (!c.f.FieldType.IsArray && !typeof(System.Collections.IList).IsAssignableFrom(c.f.FieldType)) { c.f.SetValue(c.x, c.f.FieldType.IsEnum ? Enum.Parse(c.f.FieldType, items[0]) : Convert.ChangeType(items[0], c.f.FieldType)); continue; }
                    var et = c.f.FieldType.IsArray ? c.f.FieldType.GetElementType() : c.f.FieldType.GetGenericArguments()[0];
                    var values = items.SelectMany(Expand).Select(n => et == typeof(GameObject) ? (object)t.Find(n).gameObject
                        : typeof(Component).IsAssignableFrom(et) ? t.Find(n).GetComponent(et) : ((Object)Activator.CreateInstance(et, true)).Named(n)).ToList();
                    var list = c.f.FieldType.IsArray ? (System.Collections.IList)Array.CreateInstance(et, values.Count) : (System.Collections.IList)Activator.CreateInstance(c.f.FieldType);
                    for (int i = 0; i < values.Count; i++) if (list.IsFixedSize) list[i] = values[i]; else list.Add(values[i]);
                    c.f.SetValue(c.x, list);
                }
            }
        }
        static IEnumerable<string> Expand(string name)
        {
            var star = name.LastIndexOf('*');
            if (star < 0) return new[] { name };
            var end = star + 1;
            while (end < name.Length && char.IsDigit(name[end])) end++;
            return Expand(name.Substring(0, star)).SelectMany(head => Enumerable.Range(0, int.Parse(name.Substring(star + 1, end - star - 1))).Select(i => head + i + name.Substring(end)));
        }
        static T With<T>(this T o, Action<T> a) { a(o); return o; }

        internal static Type FindComponentType(string name)
        {
            lock (s_Types) if (s_Types.TryGetValue(name, out var t)) return t;
            Type found = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1))
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                found = types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition);
                if (found != null) break;
            }
            if (found != null) lock (s_Types) s_Types[name] = found;
            return found;
        }

        static string FindFile(string path)
        {
            var parts = path.Split('/');
            foreach (var root in Roots)
            {
                var dir = root;
                for (int i = 0; i < parts.Length - 1 && dir != null; i++)
                    dir = Directory.Exists(dir) ? Directory.EnumerateDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
                if (dir == null || !Directory.Exists(dir)) continue;
                var last = parts[parts.Length - 1];
                var file = Directory.EnumerateFiles(dir).Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase));
                if (file != null) return file;
            }
            return null;
        }

        // Failing a file, a resource embedded in a loaded assembly from a "Resources" folder (name "....Resources.Data.x.txt").
        static byte[] Embedded(string path)
        {
            var tail = ".Resources." + path.Replace('/', '.') + ".";
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                var n = asm.GetManifestResourceNames().FirstOrDefault(r => r.IndexOf(tail, StringComparison.OrdinalIgnoreCase) >= 0 && r.LastIndexOf('.') == r.IndexOf(tail, StringComparison.OrdinalIgnoreCase) + tail.Length - 1);
                if (n == null) continue;
                using (var s = asm.GetManifestResourceStream(n)) { var ms = new MemoryStream(); s.CopyTo(ms); return ms.ToArray(); }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        /// <summary>Text assets, or sprites (blank placeholders named after the image files under the folder), can be listed.</summary>
        public static Object[] LoadAll(string path, Type type)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            if (type == typeof(Sprite)) return Roots.Select(r => Path.Combine(r, path)).Where(Directory.Exists).SelectMany(Directory.EnumerateFiles)
                .Where(f => new[] { ".png", ".jpg" }.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(path + "/" + Path.GetFileNameWithoutExtension(f), type)).ToArray();
            if (type != typeof(TextAsset) && type != typeof(Object)) return new Object[0];
            var list = new List<Object>();
            foreach (var root in Roots)
            {
                var dir = Path.Combine(root, path);
                if (!Directory.Exists(dir)) continue;
                foreach (var f in Directory.EnumerateFiles(dir).Where(f => TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())))
                    list.Add(Load((path.Length == 0 ? "" : path + "/") + Path.GetFileNameWithoutExtension(f), typeof(TextAsset)));
            }
            return list.Where(o => o != null).ToArray();
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public sealed class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    /// <summary>Opens real files; their contents are not readable here, so no asset is ever found in one (callers fall back to Resources).</summary>
    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        byte[] m_Data;
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var b = new AssetBundle { m_Data = File.ReadAllBytes(path), name = Path.GetFileName(path) };
            lock (s_Loaded) s_Loaded.Add(b);
            return b;
        }
        public static AssetBundle LoadFromMemory(byte[] binary) { var b = new AssetBundle { m_Data = binary, name = "" }; lock (s_Loaded) s_Loaded.Add(b); return b; }
        public static AssetBundle[] GetAllLoadedAssetBundles() { lock (s_Loaded) return s_Loaded.ToArray(); }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { lock (s_Loaded) { foreach (var b in s_Loaded) b.m_Destroyed = true; s_Loaded.Clear(); } }
        public bool isStreamedSceneAssetBundle { get { return false; } }
        public T LoadAsset<T>(string name) where T : Object { return null; }
        public Object LoadAsset(string name) { return null; }
        public Object LoadAsset(string name, Type type) { return null; }
        public T[] LoadAllAssets<T>() where T : Object { return new T[0]; }
        public Object[] LoadAllAssets() { return new Object[0]; }
        public bool Contains(string name) { return false; }
        public string[] GetAllAssetNames() { return new string[0]; }
        public string[] GetAllScenePaths() { return new string[0]; }
        public void Unload(bool unloadAllLoadedObjects) { m_Data = null; m_Destroyed = true; lock (s_Loaded) s_Loaded.Remove(this); }
    }

    public sealed class AssetBundleManifest : Object
    {
        public string[] GetAllAssetBundles() { return new string[0]; }
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
        public string[] GetDirectDependencies(string assetBundleName) { return new string[0]; }
        public Hash128 GetAssetBundleHash(string assetBundleName) { return new Hash128(); }
    }
    public struct Hash128 { public bool isValid { get { return false; } } public override string ToString() { return "00000000000000000000000000000000"; } }
}
