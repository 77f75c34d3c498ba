// Stand-in for Unity's coroutines: Coroutine, the yield instructions and the scheduler that resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal float resumeAt = float.NegativeInfinity;
        internal bool realtime;
        internal Coroutine waitingFor;
        internal int yieldFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            Running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            Running.Remove(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in Running.ToArray())
                if (ReferenceEquals(co.owner, owner)) Stop(co);
        }

        internal static void Clear() => Running.Clear();

        /// <summary>Resumes every coroutine whose wait is over; runs once a frame, after Update.</summary>
        internal static void Tick()
        {
            foreach (var co in Running.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { Stop(co); continue; }
                if (co.waitingFor != null && !co.waitingFor.done) continue;
                float now = co.realtime ? Time.unscaledTime : Time.time;
                if (now < co.resumeAt || co.yieldFrame == Time.frameCount) continue;
                Advance(co);
            }
        }

        private static void Advance(Coroutine co)
        {
            co.waitingFor = null;
            co.resumeAt = float.NegativeInfinity;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(co);
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Stop(co); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.done) continue;
                        co.waitingFor = other;
                        return;
                    case WaitForSeconds w:
                        co.realtime = false;
                        co.resumeAt = Time.time + w.seconds;
                        return;
                    case WaitForSecondsRealtime w:
                        co.realtime = true;
                        co.resumeAt = Time.unscaledTime + w.seconds;
                        return;
                    // Every other yielded value, null included, waits one frame in this stub;
                    // Unity waits longer for some, such as an AsyncOperation, which holds the
                    // coroutine until the operation completes.
                    default:
                        co.yieldFrame = Time.frameCount;
                        return;
                }
            }
        }
    }
}
