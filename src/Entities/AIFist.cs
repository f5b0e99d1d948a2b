/*
 * Runs the shared PowerUp.PopOutOfBlock sequence for the parent, then the routine ends.
 */
using System.Collections.Generic;
using Franca;

namespace SuperBernieWorld.Entities
{
	public class AIFist : BaseAI
	{
		public AIFist(Entity parent) : base(parent)
		{
			
		}

		protected override IEnumerable<int> Routine()
		{
			foreach (var step in PowerUp.PopOutOfBlock(Parent))
				yield return step;
		}
	}
}
