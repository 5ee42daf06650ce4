/*
 * Tracks elapsed time against a duration for balance objects. SimpleLifeTime accumulates elapsed
 * seconds through Update, or jumps through remainTime, and serves as its own factory.
 * TimeSpanLifeTime only builds a SimpleLifeTime from a serialized TimeSpan.
 */
using System;
using UnityEngine;
using FullInspector;
using FullSerializer;

namespace Balance
{
    public class SimpleLifeTime : ILifeTime, ILifeTimeGetter
    {
        [HideInInspector]
        [SerializeField]
        double elapsedTime = 0;

        [HideInInspector]
        [SerializeField]
        double prevActTime = 0;

        public SimpleLifeTime() { }

        public SimpleLifeTime(double time)
        {
            this.time = time;
        }

        public bool isCompleted
        {
            // An infinite lifetime never completes, even once elapsed time passes the duration.
            get { return remainTime == 0 && !this.Infinite; }
        }

        [SerializeField]
        public bool Infinite { get; set; }

        public double NormalizedTime
        {
            // A zero or negative duration reads as fully elapsed (1).
            get { return time > 0 ? elapsedTime / time : 1; }
            set { elapsedTime = time * value; }
        }

        public double activeTime
        {
            get { return elapsedTime; }
        }

        public double prevActiveTime
        {
            get { return prevActTime; }
        }

        public double remainTime
        {
            get { return MathfExt.ClampToZero(time - elapsedTime); }
            set
            {
                value = MathfExt.ClampToZero(value);
                // Moves elapsed so the remainder equals the new value: duration 10, elapsed 4 and
                // setting 2 give elapsed 8. prevActiveTime follows, so the jump leaves no
                // previous-to-current span.
                elapsedTime += remainTime - value;
                prevActTime = elapsedTime;
            }
        }

        [InspectorShowIf("Infinite", false)]
        public double time { get; set; }

        public void Update(double dt)
        {
            prevActTime = elapsedTime;
            elapsedTime += dt;
        }

        public ILifeTime Create()
        {
            // The copy starts with zero elapsed time.
            return new SimpleLifeTime()
            {
                time = this.time,
                Infinite = this.Infinite
            };
        }

        public void Reset()
        {
            elapsedTime = 0;
        }
    }

    public class TimeSpanLifeTime : ILifeTimeGetter
    {
        [SerializeField]
        TimeSpan time;

        public ILifeTime Create()
        {
            return new SimpleLifeTime(time.TotalSeconds);
        }
    }
}
