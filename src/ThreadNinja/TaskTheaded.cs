using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace ThreadNinja
{
    /// <summary>
    /// Runs a coroutine partly on a worker thread: it starts in the background, yielding
    /// Ninja.JumpToUnity moves it to the main thread and Ninja.JumpToBackground moves it back. Any
    /// other yielded value is handed to the engine, and the routine then continues where it was.
    /// </summary>
    public class TaskTheaded : IEnumerator
    {
        private enum RunningState
        {
            Init,
            ToBackground,
            RunningAsync,
            RunningSync,
            PendingYield,
            Done,
            Error
        }

        private readonly IEnumerator innerRoutine;
        private volatile RunningState state = RunningState.Init;
        private RunningState previousState = RunningState.Init;
        private object pendingCurrent;
        private object current;

        public TaskTheaded(IEnumerator routine)
        {
            this.innerRoutine = routine;
        }

        public object Current
        {
            get { return this.current; }
        }

        public bool MoveNext()
        {
            if (this.innerRoutine == null)
            {
                return false;
            }
            this.current = null;
            while (true)
            {
                switch (this.state)
                {
                    case RunningState.Init:
                        this.GotoState(RunningState.ToBackground);
                        break;
                    case RunningState.ToBackground:
                        this.GotoState(RunningState.RunningAsync);
                        ThreadPool.QueueUserWorkItem(this.RunInBackground);
                        return true;
                    case RunningState.RunningAsync:
                        // The worker still runs; the engine asks again next frame.
                        return true;
                    case RunningState.RunningSync:
                        this.Step(false);
                        break;
                    case RunningState.PendingYield:
                        if (this.pendingCurrent == Ninja.JumpToBackground)
                        {
                            this.GotoState(RunningState.ToBackground);
                        }
                        else if (this.pendingCurrent == Ninja.JumpToUnity)
                        {
                            this.GotoState(RunningState.RunningSync);
                        }
                        else
                        {
                            this.current = this.pendingCurrent;
                            this.GotoState(this.previousState == RunningState.RunningAsync ? RunningState.ToBackground : RunningState.RunningSync);
                            return true;
                        }
                        break;
                    default:
                        return false;
                }
            }
        }

        public void Reset()
        {
            throw new NotSupportedException("TaskTheaded cannot be reset.");
        }

        private void RunInBackground(object unused)
        {
            while (this.Step(true))
            {
            }
        }

        /// <summary>
        /// Moves the routine one yield on. In the background a jump to the background just goes on
        /// (returns true) and is never published, so the main thread cannot start a second worker.
        /// </summary>
        private bool Step(bool inBackground)
        {
            try
            {
                if (!this.innerRoutine.MoveNext())
                {
                    this.GotoState(RunningState.Done);
                    return false;
                }
                var yielded = this.innerRoutine.Current;
                if (inBackground && yielded == Ninja.JumpToBackground)
                {
                    return true;
                }
                this.pendingCurrent = yielded;
                this.GotoState(RunningState.PendingYield);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                this.GotoState(RunningState.Error);
            }
            return false;
        }

        private void GotoState(RunningState next)
        {
            if (this.state == next)
            {
                return;
            }
            this.previousState = this.state;
            this.state = next;
        }
    }
}
