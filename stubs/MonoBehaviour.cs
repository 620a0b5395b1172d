// Stand-in for the Unity engine, not the engine: behaviours and coroutines, run by Host (see README).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> routines = new List<Coroutine>();
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs the routine at once up to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            routines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            routines.Remove(routine);
        }

        internal void StopAllRoutines()
        {
            foreach (var c in routines) c.done = true;
            routines.Clear();
        }

        internal override Component Clone()
        {
            var c = (MonoBehaviour)base.Clone();
            c.routines = new List<Coroutine>();
            c.awoken = false;
            c.started = false;
            return c;
        }
    }

    public class Coroutine
    {
        readonly IEnumerator routine;
        internal bool done;
        object waitingOn;
        double resumeAt;
        long yieldFrame;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        /// <summary>
        /// Resumes on a later frame than it yielded: null after one frame, WaitForSeconds once its
        /// time has come, a Coroutine once that one has ended.
        /// </summary>
        internal bool Ready()
        {
            if (done || yieldFrame >= Host.frame) return false;
            if (waitingOn is Coroutine other) return other.done;
            // The small margin keeps float steps such as 3 x 0.05 from missing a 0.15 s wait.
            return Host.time + 1e-5 >= resumeAt;
        }

        internal void Advance()
        {
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            waitingOn = routine.Current;
            yieldFrame = Host.frame;
            resumeAt = waitingOn is WaitForSeconds w ? Host.time + w.seconds : Host.time;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
