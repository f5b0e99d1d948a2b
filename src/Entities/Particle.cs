/*
 * Short-lived animation that is not an Entity. Each Render draws the current standing frame with
 * its bottom centre at the screen point, rounded down to whole pixels, then advances Frame by 30
 * per second of game time. Once the floored frame exceeds the frame count from GetStanding, it is
 * marked Dead instead of being drawn.
 */
using Franca;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public class Particle
    {
        public Sprite Sprite;
        public double Frame;
        public bool Dead;
        public Vector2 Position;
        public double Speed;

        public Particle(Sprite sprite, Vector2 position)
        {
            this.Sprite = sprite;
            this.Position = position;
            this.Speed = 30;
        }

        public void Render(SpriteBatch batch, Vector2 screen)
        {
            var tex = this.Sprite.GetStanding(this.Frame, out var frames);
            screen = (screen - new Vector2(tex.Width / 2f, tex.Height)).Floor();
            if (Calc.Floor(this.Frame) > frames)
            {
                this.Dead = true;
            }
            else
            {
                batch.Draw(tex, screen, Color.White);
            }
            this.Frame += Time.GameElapsed.TotalSeconds * this.Speed;
        }
    }
}
