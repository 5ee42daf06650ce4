// Stand-in for the engine's MonoBehaviour: scripts driven by the frame loop, coroutines and Invoke.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Invocation> invocations = new List<Invocation>();

        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Lifecycle.Call(this, methodName, null));
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return StartCoroutine((IEnumerator)Lifecycle.Call(this, methodName, value));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.routine == routine).ToArray())
                c.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in coroutines.Where(c => c.methodName == methodName).ToArray())
                c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray())
                c.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            invocations.Add(new Invocation { method = methodName, due = Time.time + time, repeat = -1f });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invocations.Add(new Invocation { method = methodName, due = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke()
        {
            invocations.Clear();
        }

        public void CancelInvoke(string methodName)
        {
            invocations.RemoveAll(i => i.method == methodName);
        }

        public bool IsInvoking()
        {
            return invocations.Count > 0;
        }

        public bool IsInvoking(string methodName)
        {
            return invocations.Any(i => i.method == methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal void RunInvocations()
        {
            foreach (var invocation in invocations.Where(i => i.due <= Time.time).ToArray())
            {
                if (invocation.repeat > 0f)
                    invocation.due += invocation.repeat;
                else
                    invocations.Remove(invocation);
                // A name with no matching method is skipped silently here, whereas Unity logs an
                // error that the method couldn't be called.
                Lifecycle.Call(this, invocation.method, null);
            }
        }

        internal class Invocation
        {
            public string method;
            public float due;
            public float repeat;
        }
    }
}
