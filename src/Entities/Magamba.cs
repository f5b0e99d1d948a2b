/*
 * Walking enemy driven by AIMeander. A stomp does not call Die: it sets Dying, adds Points, and
 * starts a deathCo that yields every frame for 1.5 s of game time, after which Entity.Update marks
 * it Dead. ApplyDeathPhysics is not set here, so Physics leaves it where it is during that time,
 * and GetTex shows the crouching frames.
 */
using Coroutines;
using Franca;
using SuperBernieWorld.Sprites;
using System;
using System.Collections.Generic;

namespace SuperBernieWorld.Entities
{
    public class Magamba : Entity
    {
        public Magamba(string data, Rectangle area) : this(data, PositionFromArea(area))
        { }
        public Magamba(string data, Vector2 pos) : base(Assets.Get<Sprite>(AssetType.MagambaSprite), data, pos)
        {}

        public override bool ApplyMovementPhysics => false;
        public override int Points => 75;

        private bool flattened;

        protected override SubTexture GetTex()
        {
            if (Dying && flattened)
                return Sprite.GetCrouching(frame);
            return base.GetTex();
        }

        public override bool Stomped()
        {
            this.deathCo = Coroutine.Create<int>(this.Flattened(), false);
            this.Dying = true;
            this.flattened = true;
            Score.Value += Points;
            return true;
        }

        IEnumerable<int> Flattened()
        {
            var time = Time.Game;
            while (Time.Game - time < TimeSpan.FromSeconds(1.5))
            {
                yield return 1;
            }
        }

        protected override BaseAI CreateAI() => new AIMeander(this);
        public override Entity Clone() => new Magamba(this.data, new Vector2(this.X, this.Y));
    }
}
