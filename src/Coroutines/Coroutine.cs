using System;
using System.Collections.Generic;

namespace Coroutines
{
    public enum CoStatus
    {
        Suspended,
        Running,
        Ended
    }

    /// <summary>
    /// Steps an iterator body one yield per Resume. Creating one does not run the body, and
    /// resuming an ended one does nothing.
    /// </summary>
    public abstract class Coroutine : IDisposable
    {
        public CoStatus Status { get; protected set; }

        /// <summary>
        /// A pooled coroutine is also resumed every frame by Core.Coroutines.
        /// </summary>
        public static Coroutine<T> Create<T>(IEnumerable<T> body, bool pooled = false)
        {
            var co = new Coroutine<T>(body);
            if (pooled)
            {
                SuperBernieWorld.Core.Coroutines.Add(co);
            }
            return co;
        }

        internal abstract void Step();

        public abstract void Dispose();
    }

    public class Coroutine<T> : Coroutine
    {
        IEnumerator<T> body;

        /// <summary>
        /// The last value the body yielded.
        /// </summary>
        public T ReturnValue { get; private set; }

        internal Coroutine(IEnumerable<T> body)
        {
            this.body = body.GetEnumerator();
        }

        /// <summary>
        /// Status is Ended during the resume whose step finds the end of the body. A body that
        /// throws ends the coroutine; the exception is rethrown only when Core.ThrowCoroutines.
        /// </summary>
        public Coroutine<T> Resume(object arg = null)
        {
            if (Status == CoStatus.Ended)
            {
                return this;
            }
            Status = CoStatus.Running;
            try
            {
                if (body.MoveNext())
                {
                    ReturnValue = body.Current;
                    Status = CoStatus.Suspended;
                }
                else
                {
                    Dispose();
                }
            }
            catch (Exception e)
            {
                Dispose();
                if (SuperBernieWorld.Core.ThrowCoroutines)
                {
                    throw;
                }
                Console.WriteLine("Coroutine failed: " + e);
            }
            return this;
        }

        internal override void Step()
        {
            Resume();
        }

        public override void Dispose()
        {
            Status = CoStatus.Ended;
            body.Dispose();
        }
    }

    /// <summary>
    /// Resumes every coroutine added to it once per ResumeAll, and drops the ones that ended.
    /// </summary>
    public class CoroutinePool
    {
        List<Coroutine> coroutines = new List<Coroutine>();

        public void Add(Coroutine co)
        {
            coroutines.Add(co);
        }

        public void ResumeAll()
        {
            foreach (var co in coroutines.ToArray())
            {
                co.Step();
            }
            coroutines.RemoveAll(co => co.Status == CoStatus.Ended);
        }
    }
}
