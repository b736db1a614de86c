// Stand-in for Unity's coroutine yield types (Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation), run by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal double resumeAt;      // WaitForSeconds target (scaled time)
        internal int readyFrame;       // frame from which a plain `yield return null` resumes
        internal bool done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Subclasses either call SetDone() when their work ends or override isDone.
    public class AsyncOperation : YieldInstruction
    {
        bool doneFlag;
        public virtual bool isDone => doneFlag;
        protected internal void SetDone() => doneFlag = true;
    }
}
