/*
 * Entity that Physics.Resolve does not move (ApplyPhysics is off) and that projectile and shell
 * hits cannot kill. On activation it gets an AIBullet and plays the fire sound once. Clone builds
 * a fresh instance from the same data at the current position.
 */
using Franca;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class Fire : Entity
    {
        private bool playedSound;

        public Fire(string data, Rectangle area) : this(data, PositionFromArea(area))
        { }
        public Fire(string data, Vector2 pos) : base(Assets.Get<Sprite>(AssetType.FireSprite), data, pos)
        {
            base.ApplyPhysics = false;
            base.CanBeKilled = false;
        }

        public override bool ApplyMovementPhysics => false;
        public override int Points => 1000;

        public override void Activate()
        {
            base.Activate();
            // PlayedSound keeps repeated Activate calls from replaying the sound.
            if (!playedSound && Sprite != null)
            {
                playedSound = true;
                Audio.PlaySound(AssetType.SfxFire, 1, 1);
            }
        }

        protected override BaseAI CreateAI() => new AIBullet(this);
        public override Entity Clone() => new Fire(this.data, new Vector2(this.X, this.Y));
    }
}
