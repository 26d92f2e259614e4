// Stand-in for Unity's coroutines and yield instructions, resumed by the frame loop (Engine.Step).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Yield instructions and AsyncOperation do only what the frame loop's coroutine pass needs,
    /// and a load finishes after a set number of frames.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal bool endOfFrame;
        internal bool done;
        internal string methodName;
        internal int startedFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;
        public float waitTime { get; set; }
        /// <summary>
        /// The deadline is fixed here when the object is built, so setting waitTime later changes
        /// nothing; Unity starts timing at the first check.
        /// </summary>
        public WaitForSecondsRealtime(float time) { waitTime = time; _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine, startedFrame = Engine.Frame };
            c.stack.Push(routine);
            all.Add(c);
            Advance(c);
            return c;
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.endOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            object w = c.waitingOn;
            if (w == null) return Time.time >= c.resumeAt;
            if (w is Coroutine co) return co.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            return true;
        }

        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in all.ToList())
            {
                if (c.done) { all.Remove(c); continue; }
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            all.Remove(c);
        }

        private static void Advance(Coroutine c)
        {
            c.waitingOn = null;
            c.resumeAt = 0;
            c.endOfFrame = false;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is WaitForSeconds ws) { c.resumeAt = Time.time + ws.seconds; c.waitingOn = null; return; }
                if (y is WaitForEndOfFrame) { c.endOfFrame = true; return; }
                if (y is CustomYieldInstruction || y is Coroutine || y is AsyncOperation) { c.waitingOn = y; return; }
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.resumeAt = Time.time + 0.00001f;
                return;
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.owner == (object)owner) Finish(routine);
        }
        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in all.Where(x => x.owner == (object)owner && x.root == routine).ToList()) Finish(c);
        }
        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in all.Where(x => x.owner == (object)owner && x.methodName == methodName).ToList()) Finish(c);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in all.Where(x => x.owner == (object)owner).ToList()) Finish(c);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;
        private Action _work;
        private int _startFrame;
        internal int framesToComplete = 1;

        public bool isDone { get { return _isDone; } }
        public float progress { get; protected set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// This is a plain event, so a handler added after completion never runs; Unity calls such
        /// a handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal AsyncOperation(Action work)
        {
            _work = work;
            _startFrame = Engine.Frame;
            Engine.pendingOperations.Add(this);
        }

        internal void Tick()
        {
            if (_isDone) return;
            // Progress here is a placeholder: it reads 0.5 while the frames pass, 0.9 while
            // activation is held back, then 1, and does not follow any real loading work.
            if (Engine.Frame - _startFrame < framesToComplete) { progress = 0.5f; return; }
            if (!allowSceneActivation) { progress = 0.9f; return; }
            Engine.pendingOperations.Remove(this);
            if (_work != null) _work();
            Complete();
        }

        protected void Complete()
        {
            progress = 1f;
            _isDone = true;
            completed?.Invoke(this);
        }
    }
}
