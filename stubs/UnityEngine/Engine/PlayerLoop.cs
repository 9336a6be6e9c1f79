// Stand-in for the Unity engine (not served by any registry): the player loop and coroutines (yield instructions).
//
// Host-facing API (the engine's own host is absent, so a program drives the loop itself):
//   PlayerLoop.RunFrame()                 one frame: posted work, Start, WaitForFixedUpdate, Update, coroutines, LateUpdate,
//                                         WaitForEndOfFrame, due Destroy calls, a pending SceneManager.LoadScene.
//   PlayerLoop.Run(seconds) / Run(until)  frames at TargetFrameRate (Application.targetFrameRate, else 60) until the time has
//                                         passed / the predicate holds / Application.Quit; returns false if it stopped on quit.
//   PlayerLoop.SimulatedTime              true: frames don't sleep and time advances one frame length a frame (fast, repeatable).
//   PlayerLoop.Post(Action)               thread-safe; runs on the main-loop thread at the start of the next frame.
//   PlayerLoop.IsMainThread               whether the caller is on the thread that runs the frames.
//   PlayerLoop.Update / LateUpdate / EndOfFrame   per-frame hooks (events), raised after the scripts' phase of that name.
//   PlayerLoop.Quit(), PlayerLoop.Pause(bool), PlayerLoop.Focus(bool)   send OnApplicationQuit / OnApplicationPause / OnApplicationFocus.
//   SceneManager.Register(name, build)    see SceneManager.cs.
//   Input.PressKey(key)                   a key pressed between frames: Input.GetKeyDown reports it until the next frame ends.
//   Settings (settable statics): Application.persistentDataPath (default env UNITY_PERSISTENT_DATA_PATH, else a temp folder;
//   PlayerPrefs live there), Application.platform (WindowsPlayer), .version, .internetReachability, .targetFrameRate,
//   Screen.width/height (1280x720), Resources.Roots (text asset folders), Debug.WriteToConsole; Application.OpenedUrls records OpenURL, which prints the address.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static readonly List<(Object obj, float at)> s_Destroy = new List<(Object, float)>();
        static int s_MainThread = Thread.CurrentThread.ManagedThreadId;
        static double s_LastFrame = -1, s_SimTime;
        internal static float s_LevelLoadTime;

        public static event Action Update, LateUpdate, EndOfFrame;
        public static bool SimulatedTime { get; set; }
        public static bool HasQuit { get; private set; }
        public static int TargetFrameRate { get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 60; } }
        public static bool IsMainThread { get { return s_MainThread == Thread.CurrentThread.ManagedThreadId; } }
        internal static float RealTime { get { return SimulatedTime ? (float)s_SimTime : (float)s_Clock.Elapsed.TotalSeconds; } }

        public static void Post(Action action) { if (action != null) s_Posted.Enqueue(action); }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            lock (s_Destroy) s_Destroy.Add((obj, Time.time + Math.Max(0, delay)));
        }

        public static void RunFrame()
        {
            s_MainThread = Thread.CurrentThread.ManagedThreadId;
            AdvanceTime();
            for (int n = s_Posted.Count; n > 0 && s_Posted.TryDequeue(out var a); n--) Safe(a);
            Lifecycle.RunStarts();
            Coroutines.Resume(Coroutines.Phase.Fixed);
            Lifecycle.RunPhase(i => i.FixedUpdate);
            Lifecycle.RunPhase(i => i.Update);
            Raise(Update);
            Coroutines.Resume(Coroutines.Phase.Update);
            Lifecycle.RunPhase(i => i.LateUpdate);
            Raise(LateUpdate);
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            Raise(EndOfFrame);
            FlushDestroy();
            SceneManagement.SceneManager.FinishLoad();
        }

        static void AdvanceTime()
        {
            if (SimulatedTime && s_LastFrame >= 0) s_SimTime += 1.0 / TargetFrameRate;
            double now = SimulatedTime ? s_SimTime : s_Clock.Elapsed.TotalSeconds;
            float dt = s_LastFrame < 0 ? 0 : (float)Math.Min(now - s_LastFrame, Time.maximumDeltaTime);
            s_LastFrame = now;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledTime += dt;
            Time.time += Time.deltaTime;
            Time.frameCount++;
        }

        static void FlushDestroy()
        {
            List<Object> due = new List<Object>();
            lock (s_Destroy)
                for (int i = s_Destroy.Count - 1; i >= 0; i--)
                    if (s_Destroy[i].at <= Time.time) { due.Insert(0, s_Destroy[i].obj); s_Destroy.RemoveAt(i); }
            foreach (var o in due) if (Object.Alive(o)) o.DestroyNow();
        }

        /// <summary>Runs frames for that many seconds (of Time.realtimeSinceStartup); false if the application quit.</summary>
        public static bool Run(float seconds)
        {
            var end = RealTime + seconds;
            return Run(() => RealTime >= end);
        }
        /// <summary>Runs frames until the predicate holds (checked after each frame); false if the application quit.</summary>
        public static bool Run(Func<bool> until)
        {
            while (!HasQuit)
            {
                var start = RealTime;
                RunFrame();
                if (until()) return !HasQuit;
                var left = 1.0 / TargetFrameRate - (RealTime - start);
                if (!SimulatedTime && left > 0) Thread.Sleep(TimeSpan.FromSeconds(left));
            }
            return false;
        }

        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            Lifecycle.Broadcast(i => i.OnApplicationQuit);
            Application.isPlaying = false;
        }
        public static void Pause(bool paused) { Lifecycle.Broadcast(i => i.OnApplicationPause, paused); }
        public static void Focus(bool focus) { Application.isFocused = focus; Lifecycle.Broadcast(i => i.OnApplicationFocus, focus); }

        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList()) Safe(h);
        }
        static void Safe(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_P; public WaitUntil(Func<bool> predicate) { m_P = predicate; }
        public override bool keepWaiting { get { return !m_P(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_P; public WaitWhile(Func<bool> predicate) { m_P = predicate; }
        public override bool keepWaiting { get { return m_P(); } }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
        public float progress { get { return isDone ? 1 : 0; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName, m_InvokeName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;           // what the top routine yielded
        internal float m_WaitUntil;
        internal int m_Frame;             // the frame it yielded in: only end-of-frame waits end in that same frame
        internal bool m_Done;
        internal Coroutines.Phase m_Phase;
    }

    /// <summary>Runs coroutines: the first step at once, then each at the phase its yielded value asks for.</summary>
    internal static class Coroutines
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy || owner.m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            Step(c);
            if (!c.m_Done) s_Running.Add(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in owner.m_Coroutines.ToArray())
                if (which(c)) { c.m_Done = true; owner.m_Coroutines.Remove(c); }
        }

        internal static void Resume(Phase phase)
        {
            foreach (var c in s_Running.ToArray())
                if (!c.m_Done && c.m_Phase == phase && (phase == Phase.EndOfFrame || c.m_Frame != Time.frameCount) && Ready(c)) Step(c);
            s_Running.RemoveAll(c => c.m_Done);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.m_Wait)
            {
                case WaitForSeconds _: return Time.time >= c.m_WaitUntil;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case Coroutine inner: return inner.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        // Runs the routine until its next wait that is not already over.
        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                var top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                c.m_Wait = y;
                c.m_Phase = Phase.Update;
                c.m_Frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: c.m_WaitUntil = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: c.m_Phase = Phase.EndOfFrame; return;
                    case WaitForFixedUpdate _: c.m_Phase = Phase.Fixed; return;
                    case CustomYieldInstruction _: return;
                    case IEnumerator nested: c.m_Stack.Push(nested); continue;
                    case Coroutine inner: if (inner.m_Done) continue; return;
                    case AsyncOperation op: if (op.isDone) continue; return;
                    default: return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Owner.m_Coroutines.Remove(c);
        }
    }
}
