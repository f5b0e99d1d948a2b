/*
 * Pops the parent out of a block, then meanders at 0.67 speed only if Moves is true.
 */
using System.Collections.Generic;

namespace SuperBernieWorld.Entities
{
	public class AIShroom : AIMeander
	{
		public bool Moves { get; set; }

		public AIShroom(Entity parent) : base(parent)
		{
			Moves = true;
			Parent.SpeedScalar = 0.67;
			FlipOnTouch = false;
		}

		protected override IEnumerable<int> Routine()
		{
			foreach (var step in PowerUp.PopOutOfBlock(Parent))
				yield return step;

			// With Moves false the routine ends after the pop.
			if (Moves)
			{
				foreach (var step in base.Routine())
					yield return step;
			}
		}
	}
}
