// Stand-in for the Unity engine's native core (the engine is not available here): the objects of the world, the frame loop,
// messages, coroutines, invokes, destruction, scenes and the Java bridge, driven by the player (stubs/UnityPlayer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    internal class EngineOptions
    {
        public string DataPath, ScenesPath, ResourcesPath, User, Zone;
        public Dictionary<string, string> Hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    internal static class EngineHost
    {
        internal const float FrameTime = 1f / 30f;
        internal static EngineOptions Options = new EngineOptions();
        internal static TextWriter Output = Console.Out;
        internal static bool NetworkOn = true;
        internal static bool QuitRequested;

        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        private static List<Action> nextFrame = new List<Action>(), endOfFrame = new List<Action>();
        private static readonly object gate = new object();
        private static readonly Dictionary<string, Func<string, object[], object>> javaClasses = new Dictionary<string, Func<string, object[], object>>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        private class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due, repeat;
        }

        // Forgets every object, timer and setting: the state of an engine that has just started.
        internal static void Reset()
        {
            foreach (GameObject go in GameObjects)
                foreach (Component c in go.components)
                    c.destroyed = true;
            foreach (GameObject go in GameObjects)
                go.destroyed = true;
            GameObjects.Clear();
            Behaviours.Clear();
            startQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            lock (gate)
                nextFrame.Clear();
            endOfFrame.Clear();
            javaClasses.Clear();
            RegisterJavaClass("com.unity3d.player.UnityPlayer", (member, args) => member == "currentActivity" ? new AndroidJavaObject("android.app.Activity", null) : null);
            Options = new EngineOptions();
            NetworkOn = true;
            QuitRequested = false;
            Time.Reset();
            // Every reset seeds the generator with 0, so each run repeats the same random
            // sequence, while Unity seeds it differently at each start.
            Random.InitState(0);
            Input.Reset();
            GUI.Reset();
            Screen.SetResolution(1280, 720, true);
            Resources.Reset();
            PlayerPrefs.Reset();
            Application.loadedLevelName = "";
        }

        // One frame of 1/30 s: later-frame work, Start, physics, Update, coroutines, Invoke, LateUpdate, Destroy, OnGUI, end of frame.
        internal static void RunFrame()
        {
            Time.Advance();
            Input.NextFrame();
            RunActions(ref nextFrame);
            RunStarts();
            PhysicsWorld.Step();
            SendToStarted("Update");
            ResumeCoroutines(false);
            RunInvokes();
            SendToStarted("LateUpdate");
            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
            GUI.BeginPass();
            // OnGUI gets exactly one call per frame here, with no layout or input events, while
            // Unity calls it at least twice a frame (layout and repaint) and again for each input
            // event.
            SendToStarted("OnGUI");
            GUI.EndPass();
            ResumeCoroutines(true);
            RunActions(ref endOfFrame);
        }

        // A frame's message to every started, enabled script of an active object.
        private static void SendToStarted(string name)
        {
            foreach (MonoBehaviour b in Behaviours.ToArray())
                if (b.started && b.live && !b.destroyed && b.go.activeInHierarchy)
                    Send(b, name, null, false);
        }

        // UnitySendMessage may come from another thread.
        internal static void NextFrame(Action action) { lock (gate) nextFrame.Add(action); }
        internal static void EndOfFrame(Action action) { endOfFrame.Add(action); }

        private static void RunActions(ref List<Action> actions)
        {
            List<Action> run;
            lock (gate)
            {
                run = actions;
                actions = new List<Action>();
            }
            foreach (Action a in run)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] run = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour b in run)
                {
                    if (b.started || !b.live || b.destroyed || !b.go.activeInHierarchy)
                        continue;
                    b.started = true;
                    Send(b, "Start", null, false);
                }
            }
        }

        // ---- messages by name, found by reflection on the runtime type ----

        private static MethodInfo FindMethod(Type type, string name, bool hasArg)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name, hasArg), out found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name != name || count > (hasArg ? 1 : 0) || m.IsGenericMethodDefinition)
                        continue;
                    if (found == null || count == 1)
                        found = m;
                }
            }
            methods[(type, name, hasArg)] = found;
            return found;
        }

        // Calls the method and gives back what it returned; an exception is logged as Unity does.
        internal static object Call(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = FindMethod(b.GetType(), name, arg != null);
            return m == null ? null : Run(m, b, arg);
        }

        private static object Run(MethodInfo m, MonoBehaviour b, object arg)
        {
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // A message that returns an IEnumerator runs as a coroutine. Tells whether the script has the method.
        internal static bool Send(MonoBehaviour b, string name, object arg, bool hasArg)
        {
            MethodInfo m = FindMethod(b.GetType(), name, hasArg);
            if (m == null)
                return false;
            // Any message that returns an IEnumerator starts a coroutine here, Update and Awake
            // included, while Unity does not let Awake, Update, LateUpdate, OnEnable, OnDisable or
            // OnGUI run as coroutines.
            if (Run(m, b, arg) is IEnumerator routine)
                StartCoroutine(b, routine, null);
            return true;
        }

        // Sends a message to every script of every active object.
        internal static void Broadcast(string name, object arg, bool hasArg)
        {
            foreach (MonoBehaviour b in Behaviours.ToArray())
                if (!b.destroyed && b.go.activeInHierarchy)
                    Send(b, name, arg, hasArg);
        }

        // ---- activation ----

        // Called after a change that may have turned the object's activeInHierarchy.
        internal static void Activation(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now != was)
                Propagate(go, now);
        }

        private static void Propagate(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed || go.activeInHierarchy != active)
                    continue;
                if (active)
                    Wake(b);
                else
                    Sleep(b);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.go.activeSelfValue && !child.destroyed && child.parentValue == go.transform)
                    Propagate(child.go, active);
        }

        // Awake the first time the object is active, then OnEnable when the script is enabled.
        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake", null, false);
            }
            Refresh(b);
        }

        private static void Sleep(MonoBehaviour b)
        {
            if (b.live)
            {
                b.live = false;
                Send(b, "OnDisable", null, false);
            }
            StopCoroutines(b, null);
        }

        // Brings OnEnable / OnDisable in line with enabled and the object's state.
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed || (object)b.go == null)
                return;
            bool on = b.enabled && b.awoken && b.go.activeInHierarchy;
            if (on && !b.live)
            {
                b.live = true;
                if (!b.started)
                    startQueue.Add(b);
                Send(b, "OnEnable", null, false);
            }
            else if (!on && b.live)
            {
                b.live = false;
                Send(b, "OnDisable", null, false);
            }
        }

        // A hierarchy built outside the scene (a copy, a scene file) comes in and wakes up.
        internal static void Enter(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                t.go.template = false;
            if (root.activeInHierarchy)
                Propagate(root, true);
        }

        // ---- destruction ----

        internal static void DestroyLater(Object obj, float delay)
        {
            if (Object.Alive(obj))
                destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj))
                return;
            if (obj is GameObject go)
            {
                go.transform.parentValue?.children.Remove(go.transform);
                Teardown(go);
            }
            else if (obj is Transform)
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (obj is Component c)
            {
                Remove(c);
                c.go.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        private static void Teardown(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Remove(c);
            foreach (Transform child in go.transform.children.ToArray())
                Teardown(child.go);
            go.transform.destroyed = true;
            go.destroyed = true;
            GameObjects.Remove(go);
        }

        private static void Remove(Component c)
        {
            if (c.destroyed)
                return;
            if (c is MonoBehaviour b)
            {
                Sleep(b);
                if (b.awoken)
                    Send(b, "OnDestroy", null, false);
                Behaviours.Remove(b);
                invokes.RemoveAll(i => i.owner == b);
            }
            c.destroyed = true;
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, method = method };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string method)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner && (method == null || c.method == method))
                    c.done = true;
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (c.done)
                return;
            if (!more)
            {
                c.done = true;
                Coroutine waiter = c.waiter;
                if (waiter != null && !waiter.done && waiter.wait == c && !waiter.owner.destroyed && waiter.owner.go.activeInHierarchy)
                    Step(waiter);
                return;
            }
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds s)
                c.until = Time.time + s.seconds;
            else if (c.wait is Coroutine child)
                child.waiter = c;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                    continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                bool later = Time.frameCount > c.frame;
                bool ready;
                if (c.wait is WaitForEndOfFrame)
                    ready = endOfFrame;
                else if (endOfFrame)
                    ready = false;
                else if (c.wait is WaitForSeconds)
                    ready = later && Time.time >= c.until;
                else if (c.wait is Coroutine child)
                    ready = child.done;
                else if (c.wait is AsyncOperation op)
                    ready = op.isDone;
                else if (c.wait is WWW www)
                    ready = www.isDone;
                else
                    ready = later;
                if (ready)
                    Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }

        private static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.owner.destroyed || i.due > Time.time || !invokes.Contains(i))
                    continue;
                if (i.repeat > 0f)
                    i.due += i.repeat;
                else
                    invokes.Remove(i);
                if (!Send(i.owner, i.method, null, false))
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        // ---- finding objects ----

        // Components (or GameObjects) of the type, on active objects of the scene or, with all, on every object and loaded prefab.
        internal static List<Object> FindAll(Type type, bool all)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObjects)
            {
                if (!all && !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                        found.Add(c);
            }
            return found;
        }

        // ---- scenes ----

        // Destroys every root not kept, reads <scenes>/<name>.scene when it exists, then sends OnLevelWasLoaded.
        internal static void LoadScene(string name, int index)
        {
            // Every root that is neither kept nor a template is destroyed before the file is
            // looked for, so an unknown scene name leaves an empty scene and logs nothing, while
            // Unity logs an error for a scene that is not in the build and keeps the current one.
            foreach (GameObject go in GameObjects.ToArray())
                if (!go.template && !go.keep && go.transform.parentValue == null)
                    DestroyNow(go);
            Application.loadedLevelName = name;
            string file = Options.ScenesPath == null ? null : Path.Combine(Options.ScenesPath, name + ".scene");
            if (file != null && File.Exists(file))
                foreach (GameObject root in PlainForm.ReadScene(File.ReadAllText(file)))
                    Enter(root);
            Broadcast("OnLevelWasLoaded", index, true);
        }

        internal static string[] SceneNames()
        {
            if (Options.ScenesPath == null || !Directory.Exists(Options.ScenesPath))
                return new string[0];
            string[] files = Directory.GetFiles(Options.ScenesPath, "*.scene");
            // Scene names come back sorted by file name in ordinal order, while Unity orders
            // scenes by its build settings list.
            Array.Sort(files, StringComparer.Ordinal);
            return Array.ConvertAll(files, f => Path.GetFileNameWithoutExtension(f));
        }

        // ---- Java bridge ----

        // A stand-in for a Java class: it gets each CallStatic (args) and GetStatic (args null) by member name.
        internal static void RegisterJavaClass(string className, Func<string, object[], object> callStatic)
        {
            javaClasses[className] = callStatic;
        }

        internal static Func<string, object[], object> JavaClass(string className)
        {
            Func<string, object[], object> handler;
            if (!javaClasses.TryGetValue(className, out handler))
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            return handler;
        }

        // What the Java side sends back: delivered on a later frame to the active object of that name.
        internal static void UnitySendMessage(string gameObjectName, string methodName, string text)
        {
            NextFrame(() =>
            {
                GameObject go = GameObject.Find(gameObjectName);
                if (go == null)
                    Debug.LogError("SendMessage: object " + gameObjectName + " not found!");
                else
                    go.Deliver(methodName, text, true);
            });
        }
    }
}
