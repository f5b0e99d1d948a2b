// Part of the headless stand-in for the Franca engine: tweens. They run on real time: Tween.Update
// advances every started tween by the change in the real total since the last update.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Franca.Tweening
{
    public enum TweenState
    {
        Idle,
        Running,
        Completed,
        Finished = Completed,
        Cancelled
    }

    /// <summary>Anything a sequence or parallel group can hold.</summary>
    public abstract class TweenItem
    {
        internal bool fresh;

        public TweenState State { get; internal set; }

        internal virtual void Reset()
        {
            State = TweenState.Running;
        }

        /// <summary>Advances by dt seconds; returns the time left over once finished, else -1.</summary>
        internal abstract double Advance(double dt);

        internal void Begin()
        {
            Reset();
            fresh = true;
            Tween.Add(this);
        }
    }

    public static class Tween
    {
        static readonly List<TweenItem> active = new List<TweenItem>();
        static TimeSpan lastReal;

        public static BaseTween<double> Double()
        {
            return new BaseTween<double>((a, b, t) => a + (b - a) * t);
        }

        /// <summary>A tween with nothing to tick: it only takes its time.</summary>
        public static TweenItem Pause(double seconds)
        {
            return Double().Duration(seconds);
        }

        public static TweenSequence Sequence(params TweenItem[] items)
        {
            return new TweenSequence(items);
        }

        /// <summary>Runs the items together until all have finished.</summary>
        public static TweenItem Parallel(params TweenItem[] items)
        {
            return new ParallelTween(items);
        }

        /// <summary>A tween started since the last update gets its first step (at From) with no time.</summary>
        public static void Update(TimeSpan gameTotal, TimeSpan realTotal)
        {
            double dt = Math.Max(0, (realTotal - lastReal).TotalSeconds);
            lastReal = realTotal;
            foreach (TweenItem item in active.ToList())
            {
                if (item.State != TweenState.Running)
                {
                    continue;
                }
                double step = item.fresh ? 0 : dt;
                item.fresh = false;
                item.Advance(step);
            }
            active.RemoveAll(i => i.State != TweenState.Running);
        }

        internal static void Add(TweenItem item)
        {
            if (!active.Contains(item))
            {
                active.Add(item);
            }
        }

        internal static void Remove(TweenItem item)
        {
            active.Remove(item);
        }

        internal static void Reset()
        {
            active.Clear();
            lastReal = TimeSpan.Zero;
        }

        class ParallelTween : TweenItem
        {
            readonly TweenItem[] items;

            public ParallelTween(TweenItem[] items)
            {
                this.items = items;
            }

            internal override void Reset()
            {
                base.Reset();
                foreach (TweenItem item in items)
                {
                    item.Reset();
                }
            }

            internal override double Advance(double dt)
            {
                double left = dt;
                foreach (TweenItem item in items.Where(i => i.State == TweenState.Running))
                {
                    double rest = item.Advance(dt);
                    if (rest >= 0)
                    {
                        left = Math.Min(left, rest);
                    }
                }
                if (items.Any(i => i.State == TweenState.Running))
                {
                    return -1;
                }
                State = TweenState.Completed;
                return left;
            }
        }
    }

    /// <summary>A value going linearly from From to To over Duration seconds; it ends exactly at To.</summary>
    public class BaseTween<T> : TweenItem
    {
        readonly Func<T, T, double, T> lerp;
        T from;
        T to;
        double duration;
        double elapsed;
        Action<T> onTick;
        Action onFinish;

        internal BaseTween(Func<T, T, double, T> lerp)
        {
            this.lerp = lerp;
        }

        public BaseTween<T> From(T value)
        {
            from = value;
            return this;
        }

        public BaseTween<T> To(T value)
        {
            to = value;
            return this;
        }

        public BaseTween<T> Duration(double seconds)
        {
            duration = seconds;
            return this;
        }

        public BaseTween<T> Duration(TimeSpan time)
        {
            return Duration(time.TotalSeconds);
        }

        public BaseTween<T> OnTick(Action<T> action)
        {
            onTick = action;
            return this;
        }

        public BaseTween<T> OnFinish(Action action)
        {
            onFinish = action;
            return this;
        }

        public BaseTween<T> Start()
        {
            Begin();
            return this;
        }

        internal override void Reset()
        {
            base.Reset();
            elapsed = 0;
        }

        internal override double Advance(double dt)
        {
            elapsed += dt;
            if (elapsed < duration)
            {
                onTick?.Invoke(lerp(from, to, elapsed / duration));
                return -1;
            }
            onTick?.Invoke(to);
            State = TweenState.Completed;
            onFinish?.Invoke();
            return elapsed - duration;
        }
    }

    /// <summary>Runs its items one after another; with Loop(true) it starts over forever.</summary>
    public class TweenSequence : TweenItem
    {
        readonly TweenItem[] items;
        int index;
        bool loop;

        internal TweenSequence(TweenItem[] items)
        {
            this.items = items;
        }

        public TweenSequence Start()
        {
            Begin();
            return this;
        }

        /// <summary>Stops without OnFinish.</summary>
        public void Cancel()
        {
            State = TweenState.Cancelled;
            Tween.Remove(this);
        }

        public TweenSequence Loop(bool loop)
        {
            this.loop = loop;
            return this;
        }

        internal override void Reset()
        {
            base.Reset();
            index = 0;
            if (items.Length > 0)
            {
                items[0].Reset();
            }
        }

        internal override double Advance(double dt)
        {
            while (index < items.Length)
            {
                dt = items[index].Advance(dt);
                if (dt < 0)
                {
                    return -1;
                }
                index++;
                if (index == items.Length && loop)
                {
                    index = 0;
                }
                if (index < items.Length)
                {
                    items[index].Reset();
                }
            }
            State = TweenState.Completed;
            return dt;
        }
    }

    /// <summary>Held by the game, never used.</summary>
    public class RenderTweenManager
    {
    }
}
