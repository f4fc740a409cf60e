// Stand-in for Unity's MonoBehaviour and coroutines (yield null, WaitForSeconds in scaled time, nested routines).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal Coroutine waitFor;
        internal bool done;

        /// <summary>Runs the routine until its next wait; nested routines run to their end first.</summary>
        internal void Advance()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    stack.Push((IEnumerator)y);
                    continue;
                }
                // Any yield that is not WaitForSeconds or a Coroutine only sets resumeAt to 0.
                // That includes WaitForEndOfFrame and WaitForFixedUpdate, so neither gets the
                // end-of-frame or fixed-step timing Unity gives it.
                if (y is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                else if (y is Coroutine) waitFor = (Coroutine)y;
                else resumeAt = 0f;
                return;
            }
            done = true;
        }

        internal bool Ready
        {
            get
            {
                if (waitFor != null)
                {
                    if (!waitFor.done) return false;
                    waitFor = null;
                }
                return Time.time >= resumeAt;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Host.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public Coroutine StartCoroutine(string method) { return StartCoroutine((IEnumerator)Host.Invoke(this, method, null)); }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Host.coroutines)
                if (c.owner == (object)this) c.done = true;
        }

        public void Invoke(string method, float time) { Host.invokes.Add(new Host.Invocation { target = this, method = method, at = Time.time + time, repeat = -1f }); }
        public void InvokeRepeating(string method, float time, float rate) { Host.invokes.Add(new Host.Invocation { target = this, method = method, at = Time.time + time, repeat = rate }); }
        public void CancelInvoke() { Host.invokes.RemoveAll(i => i.target == (object)this); }
        public void CancelInvoke(string method) { Host.invokes.RemoveAll(i => i.target == (object)this && i.method == method); }

        public static void print(object message) { Debug.Log(message); }
    }
}
