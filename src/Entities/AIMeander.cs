/*
 * Walks the parent left or right every frame, turning around after a horizontal collision, a true
 * Flip, or, with WalkOffLedges false, at a ledge edge.
 */
using System;
using System.Collections.Generic;
using Franca;

namespace SuperBernieWorld.Entities
{
	public class AIMeander : BaseAI
	{
		private bool flip;

		public bool WalkOffLedges { get; set; }
		public bool FlipOnTouch { get; set; }
		public bool Flip { get { return flip; } set { flip = value; } }
		public Action OnFlip { get; set; }

		public AIMeander(Entity parent) : base(parent)
		{
			Parent.SpeedScalar = 0.5;
			WalkOffLedges = true;
			FlipOnTouch = true;
		}

		protected override IEnumerable<int> Routine()
		{
			while (true)
			{
				// Only checked while on the ground, so falling or jumping never triggers a ledge
				// turn.
				if (!WalkOffLedges && Parent.OnGround && !HasFloor())
					flip = true;

				if (flip)
				{
					// The flag is consumed here, so a flip requested by OnCollideH or the setter
					// applies once, on the next step.
					flip = false;
					Parent.Flip();
					if (OnFlip != null) OnFlip();
				}

				if (Parent.Mirror)
					Parent.Move(InputDirection.Left);
				else
					Parent.Move(InputDirection.Right);

				yield return 1;
			}
		}

		/// <summary>
		/// Probes a point 0.33 below the hard bounds at the leading soft-bounds edge; any map
		/// collision rectangle containing it counts as floor.
		/// </summary>
		private bool HasFloor()
		{
			Rectangle mapBounds;
			RectangleF softBounds, hardBounds;
			Parent.GetCollisionInfo(out mapBounds, out softBounds, out hardBounds);
			mapBounds = mapBounds.Inflate(0, 0, 0, 1);
			var x = Parent.Mirror ? softBounds.Left : softBounds.Right;
			const double offset = 0.33;
			var probeY = hardBounds.Bottom + offset;

			var result = false;
			
			foreach (var c in Physics.GetCollisions(mapBounds))
			{
				if (c.Contains(x, probeY))
					result = true;
			}

			return result;
		}

		public override void OnCollideH()
		{
			flip = true;
		}
	}
}
