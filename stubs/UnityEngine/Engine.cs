// Stand-in for Unity's player loop: the host calls Engine.Step() once per frame. Awake, OnEnable,
// Start, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame destruction and scene loads
// run in Unity's order. Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Invocation { public string method; public float time; public float repeat; }
        sealed class PendingDestroy { public Object target; public float time; }
        sealed class State { public bool awoken, enabledCalled, started; }

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<Component, State> states = new Dictionary<Component, State>();
        static readonly List<PendingDestroy> destroyQueue = new List<PendingDestroy>();
        static double fixedAccumulator;

        // While true, new GameObjects are assets (prefabs): not in the scene, no messages.
        public static bool creatingAssets;
        public static readonly List<Action> onFrameEnd = new List<Action>();

        public static IEnumerable<GameObject> SceneObjects()
        {
            return gameObjects.Where(go => !go.destroyed && go.inScene).ToArray();
        }

        internal static void Register(GameObject go) { gameObjects.Add(go); }

        // Puts a root built while creatingAssets was set into the scene: it wakes like a loaded scene.
        public static void AddToScene(GameObject root)
        {
            root.isAsset = false;
            EnteredScene(root);
        }

        static State StateOf(Component c)
        {
            if (!states.TryGetValue(c, out State s)) states[c] = s = new State();
            return s;
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.destroyed) return;
            State s = StateOf(c);
            if (!s.awoken)
            {
                s.awoken = true;
                behaviours.Add(mb);
                Lifecycle.Call(mb, "Awake");
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (mb.enabled && !s.enabledCalled)
            {
                s.enabledCalled = true;
                Lifecycle.Call(mb, "OnEnable");
            }
        }

        static void Deactivate(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            State s = StateOf(c);
            if (s.enabledCalled)
            {
                s.enabledCalled = false;
                Lifecycle.Call(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled) Activate(b);
            else Deactivate(b);
        }

        internal static void EnteredScene(GameObject go)
        {
            if (go.activeInHierarchy) HierarchyActiveChanged(go, true);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (active) Activate(c);
                else
                {
                    Deactivate(c);
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) HierarchyActiveChanged(child.gameObject, active);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new PendingDestroy { target = obj, time = Time.time + delay });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                Transform parent = go.transform.parent;
                if (parent != null) parent.children.Remove(go.transform);
                gameObjects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                State s = StateOf(c);
                Deactivate(c);
                mb.StopAllCoroutines();
                if (s.awoken) Lifecycle.Call(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            states.Remove(c);
            c.destroyed = true;
        }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && mb.gameObject.inScene; }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!Runs(mb)) continue;
                State s = StateOf(mb);
                if (s.started) continue;
                s.started = true;
                object result = Lifecycle.Call(mb, "Start");
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Runs(mb) && StateOf(mb).started) Lifecycle.Call(mb, message);
        }

        static void RunCoroutines(bool endOfFrame, bool fixedStep)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                foreach (Coroutine co in mb.coroutines.ToArray())
                    if (co.Ready(endOfFrame, fixedStep)) co.Advance();
            }
        }

        static void RunInvocations()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                foreach (Invocation inv in mb.invocations.ToArray())
                {
                    if (Time.time < inv.time) continue;
                    if (inv.repeat > 0f) inv.time += inv.repeat; else mb.invocations.Remove(inv);
                    Lifecycle.Call(mb, inv.method);
                }
            }
        }

        // One frame of the player loop.
        public static void Step()
        {
            Time.Advance();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6 && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallAll("FixedUpdate");
                Physics.RunTriggers();
                RunCoroutines(false, true);
                Time.inFixedStep = false;
            }
            RunStarts();
            CallAll("Update");
            RunInvocations();
            RunCoroutines(false, false);
            Animator.StepAll();
            CallAll("LateUpdate");
            RunCoroutines(true, false);
            foreach (Action a in onFrameEnd.ToArray()) a();
            Input.EndFrame();
            // Unity destroys objects before the frame renders, so its end-of-frame coroutines no
            // longer find them. Here those coroutines and onFrameEnd run first and still see them
            // alive.
            foreach (PendingDestroy d in destroyQueue.ToArray())
            {
                if (d.time > Time.time) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.target);
            }
            SceneManagement.SceneManager.LoadPending();
        }

        // Destroys every scene root not marked DontDestroyOnLoad (a Single scene load).
        internal static void UnloadScene()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && go.inScene && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
        }

        // Forgets everything: tests start each scene from nothing.
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            gameObjects.Clear(); behaviours.Clear(); states.Clear(); destroyQueue.Clear(); onFrameEnd.Clear();
            fixedAccumulator = 0;
            creatingAssets = false;
            Time.ResetClock();
            Input.ResetAll();
            Application.quitRequested = false;
            Screen.Reset();
            QualitySettings.Reset();
            SceneManagement.SceneManager.Clear();
        }
    }

    // Finds and calls Unity's message methods (public or private, declared on the type or a base).
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                if (m != null) break;
            }
            cache[(type, name)] = m;
            return m;
        }

        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            object[] pass = m.GetParameters().Length == 0 ? null : new[] { args.Length > 0 ? args[0] : null };
            try
            {
                return m.Invoke(mb, pass);
            }
            catch (TargetInvocationException e)
            {
                // Like Unity, an exception in one script is logged and the frame goes on.
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
