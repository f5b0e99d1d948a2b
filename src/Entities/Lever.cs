/*
 * Switch with no AI, no physics, no score, no enemy role, and DoNotAutoActivate set. FlipLever
 * latches a flipped state that nothing here resets, after which GetTex draws the sprite's moving
 * frames instead of its standing ones. A clone starts unflipped because only data and position are
 * copied.
 */
using Franca;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class Lever : Entity
    {
        public Lever(string data, Rectangle area) : this(data, PositionFromArea(area))
        { }
        public Lever(string data, Vector2 pos) : base(Assets.Get<Sprite>(AssetType.LeverSprite), data, pos)
        {
            base.ApplyPhysics = false;
            base.CanBeKilled = false;
            base.DoNotAutoActivate = true;
        }

        public override bool ApplyMovementPhysics => false;
        public override int Points => 0;
        public override bool IsEnemy => false;

        private bool flipped;

        public void FlipLever()
        {
            flipped = true;
        }

        protected override SubTexture GetTex() => flipped ? Sprite.GetMoving(frame) : Sprite.GetStanding(frame);

        protected override BaseAI CreateAI() => null;
        public override Entity Clone() => new Lever(this.data, new Vector2(this.X, this.Y));
    }
}
