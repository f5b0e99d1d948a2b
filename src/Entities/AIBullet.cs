/*
 * Moves the parent horizontally in fixed sub-steps, leftward when Mirror is set and rightward
 * otherwise, at a speed scaled by SpeedScalar.
 */
using System;
using System.Collections.Generic;
using Franca;

namespace SuperBernieWorld.Entities
{
	public class AIBullet : BaseAI
	{
		public AIBullet(Entity parent) : base(parent)
		{
		}

		protected override IEnumerable<int> Routine()
		{
			var accumulator = TimeSpan.Zero;
			var frameTime = TimeSpan.FromSeconds(1d / 60d);
			while (true)
			{
				accumulator += Time.GameElapsed;
				// One step per (1/60 s ÷ Physics.TicksPerFrame) of game time; the leftover stays
				// in the accumulator, so distance covered doesn't depend on frame rate.
				while (accumulator >= frameTime.Divide(Physics.TicksPerFrame))
				{
					accumulator -= frameTime.Divide(Physics.TicksPerFrame);

					if (Parent.Mirror)
						Parent.X -= 0.018750000000000003 * Parent.SpeedScalar;
					else
						Parent.X += 0.018750000000000003 * Parent.SpeedScalar;
				}

				yield return 1;
			}
		}
	}
}
