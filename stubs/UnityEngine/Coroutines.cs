// Stand-in for Unity (UnityEngine): coroutines and the instructions they yield, resumed by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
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

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        /// <summary>
        /// Only 0 or 1 here, whereas Unity reports fractional progress while the operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        internal void Complete()
        {
            isDone = true;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private float _resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame => _wait is WaitForEndOfFrame;

        internal bool Ready
        {
            get
            {
                switch (_wait)
                {
                    case WaitForSeconds _:
                        return Time.time >= _resumeAt;
                    case AsyncOperation op:
                        return op.isDone;
                    case Coroutine co:
                        return co.done;
                    default:
                        return true;
                }
            }
        }

        internal void Advance()
        {
            while (!done)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, owner);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    done = _stack.Count == 0;
                    continue;
                }
                _wait = top.Current;
                if (_wait is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                if (_wait is WaitForSeconds w)
                {
                    _resumeAt = Time.time + w.seconds;
                }
                return;
            }
        }
    }
}
