/*
 * Power-up that upgrades the player one step through Bernie.PowerUp and removes itself. If the
 * player is already above Small when its AI is created, it appears as a stationary rose instead of
 * a moving cheese.
 */
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class Cheese : PowerUp
    {
        public Cheese(string data, Franca.Rectangle area)
            : this(data, Entity.PositionFromArea(area))
        {
        }

        public Cheese(string data, Franca.Vector2 pos)
            : base(Assets.Get<Sprite>(AssetType.CheeseSprite), data, pos)
        {
        }

		public override void PickedUp(Bernie player)
        {
            player.PowerUp();
            Dead = true;
		}

        /// <summary>
        /// The player state is read once, when the AI is created, and not when the item is picked
        /// up; either form still calls PowerUp on pickup.
        /// </summary>
        protected override BaseAI CreateAI()
        {
            var ai =  new AIShroom(this);
            if (Core.BernieState > BernieState.Small)
            {
                ai.Moves = false;
                SetSprite(Assets.Get<Sprite>(AssetType.RoseSprite));
            }
            return ai;
        }

        public override Entity Clone()
        {
            return new Cheese(data, new Franca.Vector2(X, Y));
        }
	}
}
