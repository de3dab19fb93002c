// Stand-in-only class: the engine's frame loop that the start program and the tests drive. It calls Awake, OnEnable,
// Start, Update, coroutines, LateUpdate, advances animation and audio time, destroys objects at the end of the frame
// and loads scenes through the builders that the start registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> behaviours = new List<Component>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int loading;
        static int? pendingScene;

        /// <summary>Every line the game printed (Debug, Analytics, scene loads).</summary>
        public static readonly List<string> Output = new List<string>();
        /// <summary>Exceptions thrown by scripts; the loop logs them and goes on, as the engine does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool Echo = true;
        /// <summary>The objects without a parent.</summary>
        public static IEnumerable<GameObject> Roots => objects.Where(g => g.transform.parent == null).ToList();

        public static void Print(string line)
        {
            Output.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        /// <summary>Destroys every object and clears the engine's state, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); scenes.Clear();
            Output.Clear(); Errors.Clear(); pendingScene = null;
            Time.time = 0; Time.frameCount = 0;
            Random.rng = new System.Random(1);
            Input.Reset(); PlayerPrefs.DeleteAll(); Resources.Clear();
        }

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        /// <summary>Replaces the scene's objects (those kept by DontDestroyOnLoad stay) with the registered builder's.</summary>
        public static void LoadScene(int index)
        {
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(go);
            Print("Scene loaded: " + index);
            BeginLoad();
            try { scenes[index](); }
            finally { EndLoad(); }
        }
        internal static void RequestScene(int index) => pendingScene = index;

        /// <summary>While loading, Awake waits until the whole scene stands, as when the engine loads a scene.</summary>
        public static void BeginLoad() => loading++;
        public static void EndLoad()
        {
            if (--loading > 0) return;
            foreach (var go in objects.Where(g => g.transform.parent == null).ToList()) Activated(go);
        }

        internal static void Activated(GameObject go)
        {
            if (loading > 0 || !go.activeInHierarchy) return;
            var comps = go.transform.Walk(false).SelectMany(g => g.components).OfType<Behaviour>().ToList();
            foreach (var c in comps)
            {
                if (!c.IsAlive || !c.gameObject.activeInHierarchy) continue;
                if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
                if (c.enabledField && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
            }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (var c in go.transform.Walk(true).SelectMany(g => g.components).OfType<Behaviour>().ToList())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.awoken && c.enabledField) Call(c, "OnDisable");
            }
        }

        internal static void Call(Component c, string method)
        {
            var key = (c.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
            {
                for (Type t = c.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Fail(e.InnerException); }
        }

        static void Fail(Exception e)
        {
            Errors.Add(e);
            Print("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        }

        internal static void Resume(MonoBehaviour owner, Coroutine c)
        {
            while (!c.done && c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Fail(e); c.done = true; return; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: c.resumeAt = Time.time + w.seconds; return;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case Coroutine other: c.waitFor = other; return;
                    default: c.resumeAt = Time.time + Time.deltaTime / 2; return;
                }
            }
            c.done = true;
        }

        /// <summary>One frame: input, Start, Update, coroutines, animation and audio time, LateUpdate, destroys, scene load.</summary>
        public static void Step()
        {
            Input.BeginFrame();
            var live = behaviours.Where(b => b.IsAlive && b.awoken && ((Behaviour)b).enabledField && b.gameObject.activeInHierarchy).ToList();
            foreach (MonoBehaviour mb in live.OfType<MonoBehaviour>().Where(m => !m.started))
                if (mb.IsAlive && mb.gameObject.activeInHierarchy && mb.enabledField) { mb.started = true; Call(mb, "Start"); }
            foreach (var b in live)
                if (b.IsAlive && ((Behaviour)b).enabledField && b.gameObject.activeInHierarchy && (!(b is MonoBehaviour m) || m.started)) Call(b, "Update");
            foreach (MonoBehaviour mb in behaviours.OfType<MonoBehaviour>().ToList())
            {
                if (!mb.IsAlive) continue;
                foreach (var c in mb.coroutines.ToList())
                {
                    if (c.done || (c.waitFor != null && !c.waitFor.done) || Time.time + 1e-4f < c.resumeAt) continue;
                    c.waitFor = null;
                    Resume(mb, c);
                }
                mb.coroutines.RemoveAll(c => c.done);
            }
            foreach (var b in behaviours.ToList())
                if (b.IsAlive && b.gameObject.activeInHierarchy)
                {
                    if (b is Animation a) a.Advance(Time.deltaTime);
                    else if (b is AudioSource s) s.Advance(Time.deltaTime);
                }
            foreach (var b in live)
                if (b.IsAlive && ((Behaviour)b).enabledField && b.gameObject.activeInHierarchy) Call(b, "LateUpdate");
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            behaviours.RemoveAll(b => !b.IsAlive);
            if (pendingScene is int index) { pendingScene = null; LoadScene(index); }
            Input.EndFrame();
            // Time grows by one deltaTime each Step, whatever the real time spent, unlike Unity,
            // whose time follows the real length of each frame.
            Time.time += Time.deltaTime;
            Time.frameCount++;
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.deltaTime);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>
        /// OnDestroy runs on each awoken behaviour, but OnDisable is not called before it. Unity
        /// calls OnDisable and then OnDestroy on an enabled behaviour of an active object.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.transform.parentField?.children.Remove(go.transform);
                go.transform.parentField = null;
                foreach (var g in go.transform.Walk(true).ToList())
                {
                    foreach (var c in g.components.ToList())
                    {
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                        if (c is Behaviour b && b.awoken) Call(c, "OnDestroy");
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb) mb.StopAllCoroutines();
                if (comp is Behaviour b && b.awoken) Call(comp, "OnDestroy");
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }
    }
}
