// Stand-in for the Unity engine's coroutines: IEnumerator steps that wait for the next frame
// (null), for seconds of game time, for the fixed step, or for a nested IEnumerator or Coroutine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A coroutine keeps its nested IEnumerators on one stack and moves at most one step per frame;
    /// an exception inside it is logged and stops it, as in Unity.
    /// </summary>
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

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private float resumeTime;
        private int lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Routine = routine;
            stack.Push(routine);
        }

        internal IEnumerator Routine { get; private set; }

        internal bool Finished { get; private set; }

        internal void Stop()
        {
            Finished = true;
            stack.Clear();
        }

        /// <summary>
        /// Moves the routine on when what it waits for has come: the fixed step when fixedStep is
        /// set, otherwise anything but WaitForFixedUpdate.
        /// </summary>
        internal void Step(bool fixedStep)
        {
            if (Finished || lastFrame == Time.frameCount)
            {
                return;
            }
            if (waitingFor is WaitForFixedUpdate != fixedStep)
            {
                return;
            }
            if (waitingFor is WaitForSeconds && Time.time < resumeTime)
            {
                return;
            }
            if (waitingFor is Coroutine && !((Coroutine)waitingFor).Finished)
            {
                return;
            }
            waitingFor = null;
            lastFrame = Time.frameCount;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    break;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    stack.Push((IEnumerator)current);
                    continue;
                }
                waitingFor = current;
                if (current is WaitForSeconds)
                {
                    resumeTime = Time.time + ((WaitForSeconds)current).seconds;
                }
                return;
            }
            Finished = true;
            owner.coroutines.Remove(this);
        }
    }

}
