/*
 * Boss entity with no AI of its own and no movement physics. It is fixed facing one way, moves at
 * half speed without gravity, and its drawn texture can be replaced by a callback assigned from
 * outside.
 */
using Franca;
using SuperBernieWorld.Sprites;
using System;

namespace SuperBernieWorld.Entities
{
    public class Cheeto : Entity, IBoss
    {
        public override bool ApplyMovementPhysics { get { return false; } }
        public override int Points { get { return 25000; } }

        /// <summary>
        /// When set, this is called on every texture lookup. A null result falls back to the
        /// sprite's normal frame.
        /// </summary>
        public Func<SubTexture> TextureOverride { get; set; }

        public Cheeto(string data, Rectangle area) : this(data, PositionFromArea(area)) { }
        public Cheeto(string data, Vector2 pos) : base(Assets.Get<Sprite>(AssetType.CheetoSprite), data, pos)
        {
            // Mirror is set and CanMirror is cleared, so the facing chosen here does not change.
            this.Mirror = true;
            SpeedScalar = 0.5;
            CanMirror = false;
            GravityScalar = 0;
        }

        protected override SubTexture GetTex()
        {
            // A null callback and a null result both fall back to base.GetTex().
            if (TextureOverride != null)
                return TextureOverride() ?? base.GetTex();
            else
                return base.GetTex();
        }

        protected override BaseAI CreateAI()
        {
            return null;
        }

        public override Entity Clone()
        {
            // The clone keeps only data and position, not TextureOverride.
            return new Cheeto(data, new Vector2(X, Y));
        }

        public void SetDifficulty(int n)
        {
        }

        public bool IsFlamingHotCheeto { get { return true; } }
    }
}
