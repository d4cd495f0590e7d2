// Stand-in for the engine's player loop: the host steps frames of 0.02 s and the scheduler sends the
// script messages (Awake, Start, FixedUpdate, Update, LateUpdate, OnDestroy, OnApplicationPause), runs
// coroutines and Invokes, moves the 2D bodies and loads levels through the host's builder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const float FrameSeconds = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Delayed> delayed = new List<Delayed>();
        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
        static bool anyDestroyed;
        static int pendingLevel = -1;

        class Delayed
        {
            public MonoBehaviour owner;
            public string methodName;
            public float due;
        }

        class Messages
        {
            public bool filled;
            public MethodInfo awake, start, update, lateUpdate, fixedUpdate, onDestroy;
            public readonly Dictionary<string, MethodInfo> byName = new Dictionary<string, MethodInfo>();
        }

        /// <summary>Builds scene n; set by the host; Application.LoadLevel(n) calls it after destroying every object.</summary>
        public static Action<int> SceneBuilder;

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Every live object.</summary>
        public static IEnumerable<GameObject> GameObjects
        {
            get { return objects.Where(go => !go.destroyed).ToArray(); }
        }

        /// <summary>One frame of 0.02 s.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = FrameSeconds * Time.timeScale;
            Time.Advance(0.02 * Time.timeScale, 0.02);
            Input.BeginFrame();

            // Exactly one fixed step runs per frame whenever timeScale is above zero. Unity
            // instead runs as many fixed steps as the elapsed scaled time covers, which can be
            // none or several in one frame.
            if (Time.timeScale > 0)
                FixedStep();

            RunStarts();

            foreach (Component c in components.ToArray())
            {
                if (Runs(c))
                    Call(c, Cache(c.GetType()).update, null);
            }

            foreach (Coroutine co in routines.ToArray())
            {
                if (!co.finished && ((co.resumeFrame > 0 && Time.frameCount >= co.resumeFrame)
                    || (co.resumeTime >= 0 && Reached(co.resumeTime))))
                    Advance(co);
            }
            RunDelayed();

            foreach (Component c in components.ToArray())
            {
                if (Runs(c))
                    Call(c, Cache(c.GetType()).lateUpdate, null);
            }

            foreach (Coroutine co in routines.ToArray())
            {
                if (!co.finished && co.waitEndOfFrame)
                    Advance(co);
            }

            Cleanup();
            if (pendingLevel >= 0)
            {
                int level = pendingLevel;
                pendingLevel = -1;
                DestroyAll();
                if (SceneBuilder != null)
                    SceneBuilder(level);
            }
            Input.EndFrame();
        }

        /// <summary>Frames for that many seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameSeconds, MidpointRounding.AwayFromZero);
            for (int i = 0; i < frames; i++)
                Step();
        }

        /// <summary>Destroys every object and clears the scheduler, input, time, dialogs; PlayerPrefs reload.</summary>
        public static void Reset()
        {
            DestroyAll();
            objects.Clear();
            components.Clear();
            routines.Clear();
            delayed.Clear();
            anyDestroyed = false;
            pendingLevel = -1;
            QuitRequested = false;
            Input.Clear();
            Time.frameCount = 0;
            Time.deltaTime = 0;
            Time.Rewind();
            Time.timeScale = 1;
            // The screen is fixed at 640 by 1136 after a reset, where Unity reports the device's
            // actual resolution.
            Screen.width = 640;
            Screen.height = 1136;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            RenderTexture.active = null;
            AudioListener.volume = 1;
            StandInDialog.Clear();
            PlayerPrefs.Reload();
        }

        /// <summary>OnApplicationPause(paused) to the scripts of active objects.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && c.gameObject.activeInHierarchy)
                    CallMessage(c, "OnApplicationPause", paused);
            }
        }

        /// <summary>realtimeSinceStartup jumps (the app was in the background).</summary>
        public static void AdvanceRealtime(float seconds)
        {
            Time.Advance(0f, seconds);
        }

        internal static void LoadLevel(int level)
        {
            pendingLevel = level;
        }

        // Time.time has reached t (frames of 0.02 s do not add up exactly in floats).
        static bool Reached(float t)
        {
            return Time.time >= t - 1e-4f;
        }

        static bool Runs(Component c)
        {
            MonoBehaviour m = c as MonoBehaviour;
            return m != null && !m.destroyed && m.started && m.enabled && m.gameObject.activeInHierarchy;
        }

        static void FixedStep()
        {
            foreach (Component c in components.ToArray())
            {
                if (Runs(c))
                    Call(c, Cache(c.GetType()).fixedUpdate, null);
            }
            foreach (Component c in components.ToArray())
            {
                Rigidbody2D body = c as Rigidbody2D;
                if (body != null && !body.destroyed && body.gameObject.activeInHierarchy)
                    body.Simulate(Time.fixedDeltaTime);
            }
            foreach (Coroutine co in routines.ToArray())
            {
                if (!co.finished && co.waitFixed)
                    Advance(co);
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    if (m == null || m.destroyed || !m.awoken || m.started || !m.enabled || !m.gameObject.activeInHierarchy)
                        continue;
                    m.started = true;
                    any = true;
                    Call(m, Cache(m.GetType()).start, null);
                }
                if (!any)
                    break;
            }
        }

        // ---- activation and destruction ----

        internal static void AwakeComponent(Component c)
        {
            if (c.awoken)
                return;
            c.awoken = true;
            // Only Awake is sent. Unity calls OnEnable right after Awake on an enabled script, but
            // no OnEnable follows it here.
            if (c is MonoBehaviour)
                Call(c, Cache(c.GetType()).awake, null);
        }

        internal static void AwakeSubtree(GameObject root)
        {
            foreach (Component c in components.ToArray())
            {
                if (!c.awoken && !c.destroyed && IsUnder(c.gameObject, root) && c.gameObject.activeInHierarchy)
                    AwakeComponent(c);
            }
        }

        internal static void StopSubtree(GameObject root)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (!co.finished && IsUnder(co.owner.gameObject, root))
                    Stop(co);
            }
        }

        static bool IsUnder(GameObject go, GameObject root)
        {
            for (Transform t = go.transform; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t.gameObject, root))
                    return true;
            }
            return false;
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj) || obj.dying)
                return;
            obj.dying = true;
            anyDestroyed = true;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    c.dying = false;
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                if (c.awoken && c is MonoBehaviour)
                    Call(c, Cache(c.GetType()).onDestroy, null);
                c.destroyed = true;
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed)
                return;
            go.dying = true;
            // OnDestroy is sent without an OnDisable before it, whereas Unity first calls
            // OnDisable on scripts that are enabled on an active object.
            foreach (Component c in go.comps.ToArray())
            {
                if (c.awoken && !c.destroyed && !c.dying && c is MonoBehaviour)
                {
                    c.dying = true;
                    Call(c, Cache(c.GetType()).onDestroy, null);
                }
            }
            foreach (Component c in go.comps)
                c.destroyed = true;
            go.destroyed = true;
            foreach (Transform child in go.transform.children.ToArray())
                DestroyGameObject(child.gameObject);
        }

        static void DestroyAll()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentTransform == null)
                    DestroyNow(go);
            }
            foreach (GameObject go in objects.ToArray())
                DestroyNow(go);
            routines.Clear();
            delayed.Clear();
            anyDestroyed = true;
            Cleanup();
        }

        // Removes destroyed objects from the lists and their parents (the engine does it at the frame's end).
        static void Cleanup()
        {
            if (!anyDestroyed)
                return;
            anyDestroyed = false;
            foreach (GameObject go in objects)
            {
                go.comps.RemoveAll(c => c.destroyed);
                go.transform.children.RemoveAll(t => t.destroyed);
            }
            objects.RemoveAll(go => go.destroyed);
            components.RemoveAll(c => c.destroyed);
            routines.RemoveAll(co => co.finished || co.owner.destroyed);
            delayed.RemoveAll(d => d.owner.destroyed);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
        {
            delayed.Add(new Delayed { owner = owner, methodName = methodName, due = Time.time + time });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName)
        {
            delayed.RemoveAll(d => ReferenceEquals(d.owner, owner) && (methodName == null || d.methodName == methodName));
        }

        static void RunDelayed()
        {
            foreach (Delayed d in delayed.OrderBy(x => x.due).ToArray())
            {
                if (!Reached(d.due) || !delayed.Contains(d))
                    continue;
                if (d.owner.destroyed)
                {
                    delayed.Remove(d);
                    continue;
                }
                if (!d.owner.gameObject.activeInHierarchy)
                    continue;
                delayed.Remove(d);
                MethodInfo m = FindMethod(d.owner.GetType(), d.methodName, 0);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + d.owner.GetType().Name + "." + d.methodName + " couldn't be called.");
                else
                    Call(d.owner, m, null);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, body = body, methodName = methodName };
            routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (!co.finished && ReferenceEquals(co.owner, owner) && (methodName == null || co.methodName == methodName))
                    Stop(co);
            }
        }

        // A stopped coroutine ends without resuming those that wait for it.
        static void Stop(Coroutine co)
        {
            co.finished = true;
            routines.Remove(co);
        }

        static void Finish(Coroutine co)
        {
            if (co.finished)
                return;
            Stop(co);
            foreach (Coroutine waiter in routines.ToArray())
            {
                if (!waiter.finished && ReferenceEquals(waiter.waitFor, co))
                    Advance(waiter);
            }
        }

        static void Advance(Coroutine co)
        {
            if (co.finished)
                return;
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
            {
                Stop(co);
                return;
            }
            co.resumeFrame = 0;
            co.resumeTime = -1f;
            co.waitFixed = false;
            co.waitEndOfFrame = false;
            co.waitFor = null;
            bool more;
            try
            {
                more = co.body.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (co.finished)
                return;
            if (!more)
            {
                Finish(co);
                return;
            }
            object y = co.body.Current;
            WaitForSeconds seconds = y as WaitForSeconds;
            Coroutine other = y as Coroutine;
            IEnumerator nested = y as IEnumerator;
            if (seconds != null)
                co.resumeTime = Time.time + seconds.seconds;
            else if (y is WaitForFixedUpdate)
                co.waitFixed = true;
            else if (y is WaitForEndOfFrame)
                co.waitEndOfFrame = true;
            else if (other != null || nested != null)
            {
                if (nested != null)
                    other = StartRoutine(co.owner, nested, null);
                if (other == null || other.finished)
                    co.resumeFrame = Time.frameCount + 1;
                else
                    co.waitFor = other;
            }
            else
                co.resumeFrame = Time.frameCount + 1;
        }

        // ---- messages ----

        static Messages Entry(Type t)
        {
            Messages m;
            if (!messageCache.TryGetValue(t, out m))
            {
                m = new Messages();
                messageCache[t] = m;
            }
            return m;
        }

        static Messages Cache(Type t)
        {
            Messages m = Entry(t);
            if (!m.filled)
            {
                m.filled = true;
                m.awake = FindMethod(t, "Awake", 0);
                m.start = FindMethod(t, "Start", 0);
                m.update = FindMethod(t, "Update", 0);
                m.lateUpdate = FindMethod(t, "LateUpdate", 0);
                m.fixedUpdate = FindMethod(t, "FixedUpdate", 0);
                m.onDestroy = FindMethod(t, "OnDestroy", 0);
            }
            return m;
        }

        /// <summary>The instance method of that name with that many parameters, any visibility, in the class or a base class.</summary>
        internal static MethodInfo FindMethod(Type t, string name, int parameterCount)
        {
            Messages cache = Entry(t);
            string key = name + "/" + parameterCount;
            MethodInfo found;
            if (cache.byName.TryGetValue(key, out found))
                return found;
            MethodInfo result = null;
            for (Type type = t; type != null && result == null; type = type.BaseType)
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                    {
                        result = m;
                        break;
                    }
                }
            }
            cache.byName[key] = result;
            return result;
        }

        internal static void CallMessage(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name, args.Length);
            if (m != null)
                Call(c, m, args);
        }

        static void Call(Component c, MethodInfo m, object[] args)
        {
            if (m == null)
                return;
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        static void LogException(Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
}
