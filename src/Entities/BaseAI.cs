/*
 * Base class for entity behaviours written as iterator coroutines. The constructor wraps the
 * subclass's Routine in a coroutine, each Tick resumes it one step until it ends, and Done then
 * reports true.
 */
using System.Collections.Generic;
using Coroutines;

namespace SuperBernieWorld.Entities
{
    public abstract class BaseAI
    {
        public readonly Entity Parent;

        private Coroutine<int> co;
        protected abstract IEnumerable<int> Routine();

        public bool Done
        {
            get { return co == null ? true : co.Status == CoStatus.Ended; }
        }

        public BaseAI(Entity parent)
        {
            this.Parent = parent;
            // Routine() runs here, before the derived constructor body. An iterator's body does
            // not execute when it is called, so fields the subclass sets in its constructor are in
            // place by the time the routine runs.
            co = Coroutine.Create<int>(Routine(), false);
        }

        public void Tick()
        {
            // Ticking an ended coroutine does nothing.
            if (co.Status != CoStatus.Ended)
                co.Resume(null);
        }

        public virtual void OnLand() { }
        public virtual void OnCollideH() { }
        public virtual void OnActivate() { }
    }
}
