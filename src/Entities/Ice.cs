/*
 * Entity that Physics.Resolve leaves in place (ApplyPhysics is off), driven by AIBullet once
 * activated and worth 244 points. Clone copies only the data and the current position.
 */
using Franca;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class Ice : Entity
    {
        public Ice(string data, Rectangle area) : this(data, PositionFromArea(area))
        { }
        public Ice(string data, Vector2 pos) : base(Assets.Get<Sprite>(AssetType.IceSprite), data, pos)
        {
            base.ApplyPhysics = false;
        }

        public override bool ApplyMovementPhysics => false;
        public override int Points => 244;

        /// <summary>
        /// A stomp kills it; Die adds its Points once.
        /// </summary>
        public override bool Stomped()
        {
            this.Die();

            return true;
        }

        protected override BaseAI CreateAI() => new AIBullet(this);
        public override Entity Clone() => new Ice(this.data, new Vector2(this.X, this.Y));
    }
}
