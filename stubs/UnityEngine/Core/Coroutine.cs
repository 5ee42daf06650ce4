// Stand-in for the engine's coroutines and yield instructions, resumed by the frame loop.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool finished;
        object waitingOn;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            methodName = routine == null ? null : Lifecycle.IteratorMethodName(routine);
            Headless.coroutines.Add(this);
        }

        internal void Stop()
        {
            finished = true;
            owner.coroutines.Remove(this);
            Headless.coroutines.Remove(this);
        }

        internal bool AtEndOfFrame
        {
            get { return waitingOn is WaitForEndOfFrame; }
        }

        internal bool Ready
        {
            get
            {
                switch (waitingOn)
                {
                    case null:
                        return true;
                    case WaitForSeconds w:
                        return Time.time >= resumeTime;
                    case CustomYieldInstruction c:
                        return !c.keepWaiting;
                    case Coroutine c:
                        return c.finished;
                    case AsyncOperation a:
                        return a.isDone;
                    // WaitForFixedUpdate lands here and counts as ready at once, unlike the
                    // engine, which holds it until the next physics step.
                    default:
                        return true;
                }
            }
        }

        internal void Step()
        {
            if (finished)
                return;
            bool more;
            try
            {
                more = routine != null && routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                Stop();
                return;
            }
            waitingOn = routine.Current;
            if (waitingOn is WaitForSeconds seconds)
                resumeTime = Time.time + seconds.seconds;
            else if (waitingOn is IEnumerator nested && !(waitingOn is CustomYieldInstruction))
            {
                var child = new Coroutine(owner, nested);
                waitingOn = child;
                child.Step();
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < until; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action onActivate;
        bool activated;

        public bool allowSceneActivation { get; set; } = true;

        public float progress
        {
            // Reads 0.9 from the start, with no gradual load; the engine's value climbs from 0 and
            // also halts at 0.9 while activation is held back.
            get { return activated ? 1f : 0.9f; }
        }

        public bool isDone
        {
            get { return activated; }
        }

        public int priority { get; set; }

        /// <summary>
        /// A handler added after activation is never called here, whereas the engine calls a late
        /// handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal bool TryActivate()
        {
            if (activated || !allowSceneActivation)
                return activated;
            activated = true;
            onActivate?.Invoke();
            completed?.Invoke(this);
            return true;
        }
    }
}
