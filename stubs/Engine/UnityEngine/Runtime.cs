// Stand-in for Unity's player loop: life cycle messages, coroutines, Invoke, destruction and scene switches.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Runtime
    {
        internal static readonly object NextFrame = new object();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(float at, Action action)> timers = new List<(float, Action)>();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        internal static int building;
        internal static string pendingScene;

        /// <summary>Called once a frame after the coroutines (the tween stand-in hooks in here).</summary>
        public static event Action LateFrame;
        /// <summary>Set by Application.Quit: the player ends.</summary>
        public static bool QuitRequested { get; set; }
        public static int FrameCount { get; private set; }

        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float at, repeat; }

        /// <summary>Queues work from another thread (sockets) to run in the next frame.</summary>
        public static void Post(Action a) => mainThread.Enqueue(a);
        internal static void After(float seconds, Action a) => timers.Add((Time.time + seconds, a));
        internal static bool IsTemplate(GameObject go) => go.isTemplate;
        internal static IEnumerable<MonoBehaviour> AllBehaviours() => behaviours.Where(b => !b.destroyed).ToList();

        internal static void Register(Component c) { if (c is MonoBehaviour m) behaviours.Add(m); }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });

        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methodCache[(t, name)] = m;
        }

        /// <summary>Calls a message such as Awake on a script, logging what it throws, as Unity does.</summary>
        internal static object Call(object target, string method, params object[] args)
        {
            var m = Find(target.GetType(), method);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        /// <summary>Sends Awake, OnEnable and OnDisable to the scripts under go as their active state now asks, and resets the inactive Animators.</summary>
        internal static void RefreshActivation(GameObject go)
        {
            if (building > 0 || go == null) return;
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true).ToList())
            {
                if (mb.destroyed) continue;
                bool active = mb.gameObject.activeInHierarchy;
                if (active && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
                if (mb.destroyed) continue;
                if (active && mb.enabled && !mb.enabledCalled) { mb.enabledCalled = true; Call(mb, "OnEnable"); }
                else if ((!active || !mb.enabled) && mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
            }
            // as in Unity, an Animator whose object goes inactive goes back to its default parameters and state
            foreach (var animator in go.GetComponentsInChildren<Animator>(true))
                if (!animator.gameObject.activeInHierarchy) animator.parameters.Clear();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyNow(c);
                if (go.transform.parentField != null) go.transform.parentField.children.Remove(go.transform);
                roots.Remove(go);
                go.destroyed = true;
                return;
            }
            if (obj is MonoBehaviour mb)
            {
                if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                coroutines.RemoveAll(c => c.owner == mb);
                invokes.RemoveAll(i => i.owner == mb);
            }
            if (obj is Component comp && comp.gameObject != null && !(obj is Transform)) comp.gameObject.components.Remove(comp);
            obj.destroyed = true;
        }

        /// <summary>Sends a message to every active script (OnApplicationFocus and the like).</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (var mb in AllBehaviours()) if (mb.isActiveAndEnabled) Call(mb, method, args);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance();
            FrameCount++;
            while (mainThread.TryDequeue(out var a))
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var mb in AllBehaviours())
            {
                if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                if (Call(mb, "Start") is System.Collections.IEnumerator e) mb.StartCoroutine(e);
            }
            foreach (var mb in AllBehaviours()) if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Call(mb, "Update");
            foreach (var c in coroutines.ToList()) if (!c.done && !c.endOfFrame) c.Resume();
            foreach (var inv in invokes.ToList())
            {
                if (Time.time < inv.at || !invokes.Contains(inv)) continue;
                if (inv.repeat >= 0) inv.at += Math.Max(inv.repeat, 0.0001f); else invokes.Remove(inv);
                Call(inv.owner, inv.method);
            }
            foreach (var t in timers.Where(t => Time.time >= t.at).ToList()) { timers.Remove(t); t.action(); }
            LateFrame?.Invoke();
            Input.EndFrame();
            foreach (var c in coroutines.Where(c => c.endOfFrame).ToList()) { c.endOfFrame = false; c.Resume(); }
            foreach (var o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                SceneFiles.Build(scene);
            }
        }
    }
}
