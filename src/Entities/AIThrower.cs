/*
 * Drives an entity that paces between MinX and MaxX, and at random intervals makes a scripted
 * sine-shaped jump or throws a burst of projectiles. Routine is the coroutine body, and each pass
 * through its loop is one tick. In a tick it picks a new target when the old one is reached,
 * starts a jump or a burst when its scheduled game time arrives, walks toward the target, advances
 * the throw animation and writes Y along the jump curve. SetJumpFallHeight is called once at the
 * start of each jump, and subclasses override it to reshape the jump. Setting BossDefeat stops
 * targeting, walking, new jumps and all throwing, but a jump already in progress still finishes.
 */
using System;
using Franca;
using SuperBernieWorld.Sprites;
using Coroutines;

namespace SuperBernieWorld.Entities
{
    public class AIThrower : BaseAI
    {
        public bool Jumping { get { return jumping; } }
        public bool BossDefeat { get; set; }

        public double ThrowPeriodScalar { get; set; }
        public double JumpPeriodScalar { get; set; }

        public int ThrowAnimFrames { get; set; }

        public Sprite ProjectileSprite { get; set; }
        private int projectileMinCount = 1;
        public int ProjectileMinCount
        {
            get { return projectileMinCount; }
            set { this.projectileMinCount = value; }
        }
        private int projectileMaxCount = 3;
        public int ProjectileMaxCount
        {
            get { return projectileMaxCount; }
            set { this.projectileMaxCount = value; }
        }

        /// <summary>
        /// The setters recompute range so it stays equal to maxX - minX; code that writes the
        /// fields directly, as the constructor does, must also update range.
        /// </summary>
        private double minX, maxX;
        public double MinX
        {
            get { return minX; }
            set { minX = value; range = maxX - minX; }
        }
        public double MaxX
        {
            get { return maxX; }
            set { maxX = value; range = maxX - minX; }
        }

        /// <summary>
        /// The midpoint used by PickTarget is minX + range / 2.
        /// </summary>
        private double range;
        /// <summary>
        /// True while walking toward lower X. It is also the side PickTarget chose, so the arrival
        /// test knows which way "reached" means.
        /// </summary>
        private bool left;
        private double target;
        /// <summary>
        /// nextJumpTime and nextThrowTime are absolute game times. jumpTime is the scheduled start
        /// of the current jump and is the origin of the jump curve.
        /// </summary>
        private TimeSpan nextJumpTime;
        private TimeSpan jumpTime;
        private bool jumping;
        private double jumpBaseY;
        private TimeSpan nextThrowTime;
        /// <summary>
        /// Game time accumulated in the current burst. It is consumed in steps of six 60 Hz frames,
        /// each of which may start a throw animation.
        /// </summary>
        private TimeSpan throwTime;
        private bool throwing;
        /// <summary>
        /// throwCount is the number of projectiles planned for this burst, and thrown counts the
        /// ones released so far. The burst ends when they are equal.
        /// </summary>
        private int throwCount;
        private int thrown;
        private TimeSpan throwAnimElapsed;
        /// <summary>
        /// throwAnim is true while a throw animation plays. throwAnimThrown makes sure that
        /// animation releases only one projectile.
        /// </summary>
        private bool throwAnim;
        private bool throwAnimThrown;

        /// <summary>
        /// A jump always lasts one second, however high it is; only the split between rising and
        /// falling changes.
        /// </summary>
        const double jumpSeconds = 1;
        /// <summary>
        /// Y decreases upward, so jumpHeight is subtracted from the start Y and fallHeight is added
        /// back. The jump lands at start Y - jumpHeight + fallHeight.
        /// </summary>
        protected double jumpHeight;
        protected double fallHeight;
        protected const double defaultJumpHeight = 3.25;
        const double throwSeconds = 0.75;

        public AIThrower(Entity parent)
            : base(parent)
        {
            // Gravity is zeroed because the jump code writes Parent.Y directly.
            Parent.SpeedScalar = 0.5;
            Parent.CanMirror = false;
            Parent.GravityScalar = 0;
            // By default the entity paces over the 4 units to the left of where it spawned.
            maxX = Parent.X;
            minX = Parent.X - 4;
            range = maxX - minX;
            JumpPeriodScalar = 1;
            ThrowPeriodScalar = 1;
            ThrowAnimFrames = 12;
        }

        /// <summary>
        /// Picks a random point in the half of the range opposite the entity and walks toward it.
        /// Example: with minX 0 and maxX 4 the midpoint is 2, so at X = 3 the target is 2 - r*2 for
        /// r in [0, 1), which lies in (0, 2], and left is set to true.
        /// </summary>
        private void PickTarget()
        {
            if (Parent.X >= minX + range / 2)
            {
                target = minX + range / 2 - Core.Random.NextDouble() * (range / 2);
                left = true;
            }
            else
            {
                target = minX + range / 2 + Core.Random.NextDouble() * (range / 2);
                left = false;
            }
        }

        /// <summary>
        /// The default jump is symmetric, so it lands at the height it started from.
        /// </summary>
        protected virtual void SetJumpFallHeight()
        {
            jumpHeight = defaultJumpHeight;
            fallHeight = defaultJumpHeight;
        }

        protected override System.Collections.Generic.IEnumerable<int> Routine()
        {
            // The first jump and the first throw each come at a random delay of up to 0.67 s.
            nextJumpTime = Time.Game + TimeSpan.FromSeconds(Core.Random.NextDouble() * 0.67);
            nextThrowTime = Time.Game + TimeSpan.FromSeconds(Core.Random.NextDouble() * 0.67);
            PickTarget();

            while (true)
            {
                if (!BossDefeat)
                {
                    // Reaching or passing the target flips the walk to the other half of the
                    // range.
                    if ((left && Parent.X <= target) || (!left && Parent.X >= target))
                        PickTarget();

                    if (!jumping && Time.Game >= nextJumpTime)
                    {
                        jumping = true;
                        // The curve starts from the scheduled time, not the current time. If a
                        // tick arrives late, the jump starts a little way along its curve; the
                        // clamp at the curve keeps pct within 0 to 1.
                        jumpTime = nextJumpTime;
                        // The next jump is scheduled from this one's start, at least jumpSeconds
                        // later. The gap is 1 s plus up to 3 s times JumpPeriodScalar, so a new
                        // jump can never begin before the current one has ended.
                        nextJumpTime += TimeSpan.FromSeconds(jumpSeconds + Core.Random.NextDouble() * 3 * JumpPeriodScalar);
                        jumpBaseY = Parent.Y;
                        SetJumpFallHeight();
                    }

                    if (!throwing && Time.Game >= nextThrowTime)
                    {
                        throwing = true;
                        throwTime = TimeSpan.Zero;
                        // Bursts start 0.75 s plus up to 1.5 s times ThrowPeriodScalar apart,
                        // measured from the previous scheduled start.
                        nextThrowTime += TimeSpan.FromSeconds(throwSeconds + Core.Random.NextDouble() * 1.5 * ThrowPeriodScalar);
                        // Random.Next excludes its upper bound, so adding 1 makes
                        // ProjectileMaxCount inclusive. The defaults give 1 to 3 projectiles.
                        throwCount = Core.Random.Next(projectileMinCount, projectileMaxCount + 1);
                        thrown = 0;
                    }

                    if (left)
                        Parent.Move(InputDirection.Left);
                    else
                        Parent.Move(InputDirection.Right);

                    // Throwing
                    if (throwing)
                    {
                        // One frame at 60 Hz. The animation length and the throw-chance step are
                        // both measured in these frames.
                        TimeSpan frameTime = TimeSpan.FromSeconds(1.0 / 60);
                        throwTime += Time.GameElapsed;

                        if (throwAnim)
                        {
                            throwAnimElapsed += Time.GameElapsed;
                            // The fraction of the throw animation elapsed. With ThrowAnimFrames at
                            // 12 the animation lasts 0.2 s, and its projectile is released at pct
                            // 0.5, about 0.1 s in.
                            double pct = Calc.Clamp(throwAnimElapsed.Divide(frameTime.Multiply(ThrowAnimFrames)), 0.0, 1.0);

                            if (pct >= 0.5 && !throwAnimThrown)
                            {
                                Throw();
                                thrown++;
                                throwAnimThrown = true;
                            }
                            
                            // Clearing throwAnimThrown here lets the next animation release its
                            // own projectile. The parent entity still receives pct 1.0 on this
                            // tick.
                            if (pct >= 1.0)
                            {
                                throwAnim = false;
                                throwAnimThrown = false;
                            }

                            (Parent as IThrower)?.Throw(pct);
                        }
                        else
                        {
                            // Every 0.1 s of burst time there is a 33% chance to start a throw
                            // animation. Subtracting the step, instead of resetting, carries any
                            // leftover time forward.
                            if (throwTime >= frameTime.Multiply(6))
                            {
                                throwTime -= frameTime.Multiply(6);
                                if (Core.Random.NextDouble() < 0.33)
                                {
                                    throwAnim = true;
                                    throwAnimElapsed = TimeSpan.Zero;
                                }
                            }

                            // This check sits in the non-animating branch, so a burst ends only
                            // after the animation that released the last projectile has finished.
                            if (thrown == throwCount)
                            {
                                throwing = false;
                            }
                        }
                    }
                }

                // Jumping
                if (jumping)
                {
                    // pct is the fraction of the one-second jump elapsed. upPct is the share of
                    // that second spent rising, in proportion to the rise and fall heights.
                    var jumpElapsed = (Time.Game - jumpTime).TotalSeconds;
                    double pct = Calc.Clamp(jumpElapsed / jumpSeconds, 0.0, 1.0);
                    // Convert from time to a height based on our approx sine wave
                    double upPct = jumpHeight / (jumpHeight + fallHeight);
                    double downPct = fallHeight / (jumpHeight + fallHeight);

                    // Rising follows a quarter sine from 0 to the full jumpHeight. Example with
                    // 3.25 and 3.25: upPct is 0.5, so at pct 0.25 Y = base - sin(pi/4)*3.25, about
                    // base - 2.30.
                    if (pct <= upPct)
                        Parent.Y = jumpBaseY - Math.Sin(((pct / upPct) / 2) * Math.PI) * jumpHeight;
                    else
                    {
                        // sin(pi/2) is 1, so highY is jumpBaseY - jumpHeight, the peak.
                        var highY = jumpBaseY - Math.Sin((1.0 / 2) * Math.PI) * jumpHeight;
                        // Falling runs the sine from pi/2 to pi, so Y goes from the peak down by
                        // fallHeight.
                        Parent.Y = highY + (1 - Math.Sin((((pct - upPct) / downPct) / 2 + 0.5) * Math.PI)) * fallHeight;
                    }
                    // The last tick snaps Y to the end of the curve, because the loop does not
                    // reach pct 1 on its own, then ends the jump.
                    if (pct >= 1)
                    {
                        var highY = jumpBaseY - Math.Sin((1.0 / 2) * Math.PI) * jumpHeight;
                        Parent.Y = highY + (1 - Math.Sin(Math.PI)) * fallHeight;
                        jumping = false;
                    }
                }

                yield return 1;
            }
        }

        /// <summary>
        /// Spawns a TikiTorch half a unit toward lower X and 2 units above the entity's Y.
        /// ProjectileSprite, when set, replaces the torch's default sprite.
        /// </summary>
        private void Throw()
        {
            var proj = new TikiTorch(null, new Vector2(Parent.X - 0.5, Parent.Y - 2));
            if (ProjectileSprite != null)
            {
                proj.SetSprite(ProjectileSprite);
            }
            Core.SpawnEntity(proj);
        }
    }
}
