/*
 * Moves its entity left every tick with a small upward start and reduced gravity, giving a shallow
 * falling arc. The routine never ends by itself.
 */
using System.Collections.Generic;
using Franca;

namespace SuperBernieWorld.Entities
{
    public class AIThrownProjectile : BaseAI
    {
        public AIThrownProjectile(Entity parent)
            : base(parent)
        {
            Parent.SpeedScalar = 1.33;
            Parent.GravityScalar = 0.45;
        }

        protected override IEnumerable<int> Routine()
        {
            Parent.SpeedY = -0.05;
            while (true)
            {
                Parent.Move(InputDirection.Left);
                yield return 1;
            }
        }
    }
}
