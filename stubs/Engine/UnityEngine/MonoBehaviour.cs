// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;
        public bool useGUILayout;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (gameObject != null && !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Runtime.coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var c in Runtime.coroutines.ToArray()) if (c.owner == this && c.Holds(routine)) c.Stop();
        }
        public void StopAllCoroutines() { foreach (var c in Runtime.coroutines.ToArray()) if (c.owner == this) c.Stop(); }

        public void Invoke(string methodName, float time) => Runtime.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Runtime.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Runtime.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Runtime.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public bool IsInvoking(string methodName) => Runtime.invokes.Exists(i => i.owner == this && i.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float s) { until = Time.realtimeSinceStartup + s; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> p;
        public WaitUntil(Func<bool> p) { this.p = p; }
        public override bool keepWaiting => !p();
    }
    public class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> p;
        public WaitWhile(Func<bool> p) { this.p = p; }
        public override bool keepWaiting => p();
    }
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 here, while Unity reports values in between, such as up to 0.9 while loading
        /// a scene.
        /// </summary>
        public float progress => isDone ? 1 : 0;
    }

    /// <summary>A running coroutine: a stack of enumerators stepped by the frame loop.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitingOn;
        float waitUntil;
        internal bool endOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal bool Holds(IEnumerator e) => stack.Contains(e);
        internal void Stop() { done = true; Runtime.coroutines.Remove(this); }

        internal bool Ready()
        {
            if (ReferenceEquals(waitingOn, Runtime.NextFrame)) return false;
            switch (waitingOn)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= waitUntil;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        /// <summary>Runs the routine up to its next yield that is not met at once.</summary>
        internal void Step()
        {
            while (!done)
            {
                if (owner != null && owner.gameObject != null && (owner.destroyed || !owner.gameObject.activeInHierarchy)) { Stop(); return; }
                if (!Ready()) return;
                waitingOn = null;
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case null: waitingOn = Runtime.NextFrame; return;
                    case WaitForSeconds w: waitingOn = w; waitUntil = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: endOfFrame = true; waitingOn = Runtime.NextFrame; return;
                    case Coroutine c: waitingOn = c; if (!c.done) return; break;
                    case AsyncOperation op: waitingOn = op; return; // as in Unity, resumed at a later frame even when already done
                    case IEnumerator e: stack.Push(e); break;
                    // WaitForFixedUpdate lands here and waits one frame, while Unity resumes it
                    // after the next physics step.
                    default: waitingOn = Runtime.NextFrame; return;
                }
            }
        }

        internal void Resume()
        {
            if (ReferenceEquals(waitingOn, Runtime.NextFrame)) waitingOn = null;
            Step();
        }
    }
}
