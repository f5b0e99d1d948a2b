/*
 * Entity drawn beneath others (DrawUnder), not killable by projectiles or shells because
 * CanBeKilled is off, and driven by AIJump once activated.
 */
using Franca;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class Gopoboo : Entity
    {
        public Gopoboo(string data, Rectangle area) : this(data, PositionFromArea(area))
        { }
        public Gopoboo(string data, Vector2 pos) : base(Assets.Get<Sprite>(AssetType.GopobooSprite), data, pos)
        {
            DrawUnder = true;
            CanBeKilled = false;
        }
        
        public override int Points => 800;
        public override bool ApplyMovementPhysics => false;

        protected override BaseAI CreateAI() => new AIJump(this);
        public override Entity Clone() => new Gopoboo(this.data, new Vector2(this.X, this.Y));

        public override void Die()
        {
            // Gravity returns to normal for the death fall, whatever scale was in use before.
            GravityScalar = 1;
            base.Die();
        }
    }
}
