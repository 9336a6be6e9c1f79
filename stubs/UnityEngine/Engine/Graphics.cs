// Stand-in for the Unity engine (not served by any registry): Canvas, CanvasGroup, CanvasRenderer, Camera, Animator, Animation, AudioSource (plain: nothing drawn or played).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public float scaleFactor { get; set; } = 1;
        public float referencePixelsPerUnit { get; set; } = 100;
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas { get { Canvas c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
        /// <summary>
        /// This does nothing in the stub, while Unity recalculates canvas layouts here.
        /// </summary>
        public static void ForceUpdateCanvases() { }
        // A root canvas covers the screen.
        void Awake() { if (transform.parent == null && transform is RectTransform rt) { rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.zero; rt.sizeDelta = new Vector2(Screen.width, Screen.height); rt.anchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f); } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public bool cull { get; set; }
        public void SetColor(Color c) { m_Color = c; }
        public Color GetColor() { return m_Color; }
        public void SetAlpha(float a) { m_Color.a = a; }
        public float GetAlpha() { return m_Color.a; }
        public void Clear() { }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// This returns any Camera found, ignoring its tag, while Unity returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        public static Camera current { get { return main; } }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
        public float orthographicSize { get; set; } = 5;
        public bool orthographic { get; set; }
        public float depth { get; set; }
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public Color backgroundColor { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        /// <summary>
        /// Both conversions give back the point unchanged, while Unity projects it through the
        /// camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
        /// <summary>
        /// The viewport mapping divides by the whole screen and ignores rect and the camera's
        /// projection, unlike Unity.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return WorldToViewportPoint(p); }
        public void Render() { }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Always empty in this stub, whatever the controller holds.
        /// </summary>
        public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name; internal float m_Time;
        public bool IsName(string name) { return Animator.StringToHash(name) == m_Name; }
        public int fullPathHash { get { return m_Name; } }
        public int shortNameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_Time; } }
        /// <summary>
        /// Fixed values here: length is always 0 and loop is always false, while Unity reports the
        /// state's clip.
        /// </summary>
        public float length { get { return 0; } }
        public bool loop { get { return false; } }
    }

    /// <summary>Keeps its parameters and the state last asked to play; no clips are run (a trigger's clip ends at once).</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        int m_State;
        float m_Time = 1;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1;
        public bool applyRootMotion { get; set; }
        public int layerCount { get { return 1; } }
        public bool isInitialized { get { return true; } }
        /// <summary>
        /// This hash is not Unity's, so its numbers differ from the ones Unity gives for the same
        /// name.
        /// </summary>
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (var c in name ?? "") h = h * 31 + c; return h; } }

        internal readonly Dictionary<string, string> m_EndEvents = new Dictionary<string, string>();   // trigger -> the event its clip sends at its end (from a recipe)
        public void SetTrigger(string name) { m_Params[StringToHash(name)] = true; if (isActiveAndEnabled && m_EndEvents.TryGetValue(name, out var e)) gameObject.SendMessage(e); }
        public void SetTrigger(int id) { m_Params[id] = true; }
        public void ResetTrigger(string name) { m_Params[StringToHash(name)] = false; }
        public void ResetTrigger(int id) { m_Params[id] = false; }
        public void SetBool(string name, bool v) { m_Params[StringToHash(name)] = v; }
        public void SetBool(int id, bool v) { m_Params[id] = v; }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public void SetInteger(string name, int v) { m_Params[StringToHash(name)] = v; }
        public void SetInteger(int id, int v) { m_Params[id] = v; }
        public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
        public void SetFloat(string name, float v) { m_Params[StringToHash(name)] = v; }
        public void SetFloat(int id, float v) { m_Params[id] = v; }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        T Get<T>(int id) { return m_Params.TryGetValue(id, out var v) && v is T t ? t : default(T); }
        public void SetLayerWeight(int layer, float w) { m_LayerWeights[layer] = w; }
        public float GetLayerWeight(int layer) { return m_LayerWeights.TryGetValue(layer, out var w) ? w : layer == 0 ? 1 : 0; }
        public void Play(string stateName, int layer = -1, float normalizedTime = 0) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) { m_State = stateNameHash; m_Time = normalizedTime; }
        /// <summary>
        /// The fade duration and the layer are ignored, and the state is switched at once.
        /// </summary>
        public void CrossFade(string stateName, float duration, int layer = -1) { Play(stateName); }
        public void Rebind() { m_Params.Clear(); m_State = 0; }
        public void SetTime(double time) { m_Time = (float)time; }
        public void Update(float deltaTime) { }
        public void Stop() { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Name = m_State, m_Time = m_Time }; }
        /// <summary>
        /// Always true here, while Unity returns false for a state the layer does not have.
        /// </summary>
        public bool HasState(int layer, int stateID) { return true; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
    }

    public sealed class AnimationState : TrackedReference
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1;
        public float length { get { return clip == null ? 0 : clip.length; } }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1;
        public WrapMode wrapMode { get; set; }
    }
    public class TrackedReference { }

    /// <summary>Legacy animation: keeps its clips; playing one finishes at once, with the objects its clip turns on and off.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        [SerializeField] AnimationClip[] m_Animations;   // the clips set in the prefab, in their order
        internal readonly Dictionary<string, string[]> m_EndActive = new Dictionary<string, string[]>();   // clip -> "+Path"/"-Path": the objects on or off at its end (from a recipe)
        void Awake() { foreach (var c in m_Animations) AddClip(c, c.name); }
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// Always false in this stub; Unity reports true while a clip is running.
        /// </summary>
        public bool isPlaying { get { return false; } }
        public int GetClipCount() { return m_States.Count; }
        public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }
        public void AddClip(AnimationClip c, string newName) { m_States.Add(new AnimationState { name = newName, clip = c }); }
        public void RemoveClip(string name) { m_States.RemoveAll(s => s.name == name); }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }
        /// <summary>
        /// No clip is played, and nothing is turned on or off; only whether a default clip is set
        /// is returned.
        /// </summary>
        public bool Play() { return clip != null; }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation)
        {
            if (this[animation] != null && m_EndActive.TryGetValue(animation, out var ends))
                foreach (var e in ends) transform.Find(e.Substring(1)).gameObject.SetActive(e[0] == '+');
            return this[animation] != null;
        }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }
        public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }
        public AnimationState PlayQueued(string animation) { return this[animation]; }
        public bool IsPlaying(string name) { return false; }
        public void Stop() { }
        public void Stop(string name) { }
        public void Rewind() { }
        public void Rewind(string name) { }
        public void Sample() { }
        public IEnumerator GetEnumerator() { return m_States.GetEnumerator(); }
    }

    /// <summary>Plays nothing: keeps the clip and settings; a clip "plays" for its length.</summary>
    public sealed class AudioSource : Behaviour
    {
        float m_PlayUntil = -1;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public bool isPlaying { get { return m_PlayUntil >= 0 && (loop || Time.realtimeSinceStartup < m_PlayUntil); } }
        public void Play() { m_PlayUntil = Time.realtimeSinceStartup + (clip == null ? 0 : clip.length); }
        public void Play(ulong delay) { Play(); }
        /// <summary>
        /// The delay is ignored and playback starts at once; the ulong overload above ignores its
        /// delay the same way.
        /// </summary>
        public void PlayDelayed(float delay) { Play(); }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { m_PlayUntil = -1; }
        /// <summary>
        /// Pause is the same as Stop in this stub, and UnPause does nothing, while Unity resumes a
        /// paused clip.
        /// </summary>
        public void Pause() { m_PlayUntil = -1; }
        public void UnPause() { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }
}
