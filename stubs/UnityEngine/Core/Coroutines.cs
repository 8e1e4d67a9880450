// Stand-in for the Unity engine: coroutines and yield instructions (run by the stand-in's frame loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Fixed, Update, EndOfFrame }
        enum Wait { NextFrame, Seconds, Fixed, EndOfFrame, Coroutine, Operation }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool finished;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Wait wait;
        int yieldFrame, yieldFixedStep;
        float resumeTime;
        object waitedFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            finished = true;
            owner.coroutines.Remove(this);
        }

        internal bool IsReady(Phase phase)
        {
            switch (wait)
            {
                case Wait.Fixed: return phase == Phase.Fixed && Engine.fixedSteps > yieldFixedStep;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Update) return false;
            switch (wait)
            {
                case Wait.Seconds: return Time.frameCount > yieldFrame && Time.time >= resumeTime;
                case Wait.Coroutine: return ((Coroutine)waitedFor).finished;
                case Wait.Operation: return ((AsyncOperation)waitedFor).isDone;
                default: return Time.frameCount > yieldFrame;
            }
        }

        /// <summary>Runs the routine (and the nested ones it yields) up to its next yield.</summary>
        internal void Step()
        {
            while (!finished)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (finished) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var yielded = top.Current;
                yieldFrame = Time.frameCount;
                yieldFixedStep = Engine.fixedSteps;
                waitedFor = yielded;
                switch (yielded)
                {
                    case WaitForSeconds seconds: wait = Wait.Seconds; resumeTime = Time.time + seconds.seconds; return;
                    case WaitForFixedUpdate _: wait = Wait.Fixed; return;
                    case WaitForEndOfFrame _: wait = Wait.EndOfFrame; return;
                    case Coroutine coroutine:
                        if (coroutine.finished) continue;
                        wait = Wait.Coroutine;
                        return;
                    case AsyncOperation _: wait = Wait.Operation; return;
                    case IEnumerator nested: stack.Push(nested); continue;
                    default: wait = Wait.NextFrame; return;
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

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
        float resumeTime = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (resumeTime < 0f) resumeTime = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < resumeTime) return true;
                resumeTime = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    /// <summary>An operation a coroutine can wait for; subclasses override isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool done = true;

        public virtual bool isDone { get { return done; } }
        /// <summary>
        /// progress is only 0 or 1 here, taken from isDone, whereas Unity's AsyncOperation can
        /// report values in between while an operation runs.
        /// </summary>
        public virtual float progress { get { return isDone ? 1f : 0f; } }
    }
}
