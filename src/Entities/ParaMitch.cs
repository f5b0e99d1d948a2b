/*
 * Flying Mitch driven by AIFlyer. Color raises FlightSpeedScalar by the same 1 + 0.33 factor, and
 * SpeedScalar becomes half of that. The first stomp turns it into a walking Mitch with physics on,
 * Mitch's AIMeander and the plain Mitch sprite. Every stomp, including the first, then goes to the
 * shell.
 */
using Franca;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class ParaMitch : Mitch
    {
        public ParaMitch(Mitch.Color color, string data, Rectangle area) : this(color, data, PositionFromArea(area))
        { }
        public ParaMitch(Mitch.Color color, string data, Vector2 pos) : base(color, data, pos)
        {
            this.SetSprite(Assets.Get<Sprite>(AssetType.ParaMitchSpriteGreen + (int)color));
        }

        public override bool ApplyMovementPhysics => false;
        public override int Points => 250;
        
        private bool stomped;

        public override bool Stomped()
        {
            if (!stomped)
            {
                this.ApplyPhysics = true;
                // Base.CreateAI multiplies SpeedScalar by the color factor again, on top of the
                // half flight speed set earlier.
                this.SetAI(base.CreateAI());
                this.SetSprite(Assets.Get<Sprite>(AssetType.MitchSpriteGreen + (int)color));
            }
            stomped = true;

            return base.Stomped();
        }

        public override void TickAI()
        {
            base.TickAI();
        }

        protected override BaseAI CreateAI()
        {
            var ai = new AIFlyer(this);
            ai.FlightSpeedScalar *= 1 + (int)color * .33;
            SpeedScalar = ai.FlightSpeedScalar / 2;
            return ai;
        }

        public override Entity Clone() => new ParaMitch(this.color, this.data, new Vector2(this.X, this.Y));
    }
}
