/*
 * Power-up that starts the player's temporary fist effect when collected and then removes itself.
 * Its movement comes from AIFist.
 */
namespace SuperBernieWorld.Entities
{
    public class BernieFist : PowerUp
    {
        public BernieFist(string data, Franca.Rectangle area)
            : this(data, Entity.PositionFromArea(area))
        {
        }

        public BernieFist(string data, Franca.Vector2 pos)
            : base(SuperBernieWorld.Assets.Get<SuperBernieWorld.Sprites.Sprite>(AssetType.FistSprite), data, pos)
        {
        }

        public override void PickedUp(Bernie player)
        {
            player.BernieFist();
            // Marked dead right after its effect, so each instance is collected once.
            Dead = true;
        }

        protected override BaseAI CreateAI()
        {
            return new AIFist(this);
        }

        public override Entity Clone()
        {
            return new BernieFist(data, new Franca.Vector2(X, Y));
        }
    }
}
