/*
 * Shell-capable walking enemy in two colors. The color is added to the green sprite and shell
 * asset ids, so Red picks the asset after Green. While shell.InShell is true, ShellState takes
 * over: Update goes to the shell instead of the base, and the AI ticks only while the shell is
 * bouncing. Stomps always go to the shell.
 */
using Franca;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class Mitch : Entity, IShellEntity
    {
        public enum Color
        {
            Green,
            Red,
        }

        protected Color color;
        protected ShellState shell;

        public Mitch(Color color, string data, Rectangle area) : this(color, data, PositionFromArea(area))
        { }
        public Mitch(Color color, string data, Vector2 pos) : base(Assets.Get<Sprite>(AssetType.MitchSpriteGreen + (int)color), data, pos)
        {
            this.color = color;
            this.shell = new ShellState(this, AssetType.GreenShellSprite + (int)this.color);
        }
        public override bool ApplyMovementPhysics => false;
        public ShellState ShellState => shell;
        public override int Points => 125;

        protected override SubTexture GetTex()
        {
            // The shell may change the animation frame through the ref argument, so a copy is
            // passed and written back. The lambda gives the shell the base texture choice.
            var frame = this.frame;
            var ret = shell.GetTex(() => base.GetTex(), ref frame);
            this.frame = frame;
            return ret;
        }

        public override bool Stomped()
        {
            shell.Stomped();
            return true;
        }

        public override void Update()
        {
            if (shell.InShell)
            {
                shell.Update();
                return;
            }

            base.Update();
        }

        public override void TickAI()
        {
            if (Dead || Dying)
                return;
            if (shell.InShell && !shell.Bouncing)
                return;
            base.TickAI();
        }

        protected override BaseAI CreateAI()
        {
            var ai = new AIMeander(this)
            {
                WalkOffLedges = false,
            };
            // Color scales speed: Green keeps 1 and Red gets 1.33. Each call multiplies again.
            this.SpeedScalar *= 1 + (int)color * .33;
            return ai;
        }

        public override Entity Clone() => new Mitch(this.color, this.data, new Vector2(this.X, this.Y));
    }
}
