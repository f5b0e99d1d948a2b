/*
 * Moves the parent horizontally at 2.8× speed under reduced gravity, bouncing upward on every
 * landing and dying when it hits a wall.
 */
using System.Collections.Generic;

namespace SuperBernieWorld.Entities
{
	public class AIRoseProjectile : BaseAI
	{
		public AIRoseProjectile(Entity parent) : base(parent)
		{
			Parent.SpeedScalar = 2.8;
			Parent.GravityScalar = 0.67;
		}

		protected override IEnumerable<int> Routine()
		{
			Parent.SpeedY = 0.010000000000000002;
			while (true)
			{
				if (Parent.Mirror)
					Parent.Move(InputDirection.Left);
				else
					Parent.Move(InputDirection.Right);

				yield return 1;
			}
		}

		public override void OnCollideH()
		{
			Parent.Die();
		}

		public override void OnLand()
		{
			// Negative SpeedY is upward, giving the bounce.
			Parent.SpeedY = -0.033;
		}
	}
}
