/*
 * Shows a level's title card, then hands control to the mode it was given once three seconds of
 * real time have passed. The constructor builds the "World W-L" line and looks up the map name,
 * counting three levels per world. Update adds up Time.RealElapsed and asks the parent to change
 * mode. Render clears the screen and draws both lines centred on x 128. Every input override is
 * empty, so input does nothing while the card is shown.
 */
using System;
using Franca;

namespace SuperBernieWorld
{
    /// <summary>
    /// The card before a level: "World W-L" and the state's name for 3 seconds of real time, then
    /// the next mode. World and level are 1-based.
    /// </summary>
    public class PreLevel : Mode
    {
        private Mode next;
        private string title;
        private string name;
        private TimeSpan shown;
        /// <summary>
        /// Set on the first Update that reaches three seconds, so ChangeMode is called only once
        /// even if Update keeps running afterwards.
        /// </summary>
        private bool finished;

        public PreLevel(Container parent, Mode next, int world, int level) : base(parent)
        {
            Console.WriteLine("Creating 'PreLevel' mode");
            this.next = next;
            title = "World " + world.ToStringInvariant() + "-" + level.ToStringInvariant();
            // World and level are flattened to a zero-based index: world 2, level 1 gives
            // (2-1)*3+1-1 = 3, the fourth name.
            name = Assets.MapNames[(world - 1) * 3 + level - 1];
        }

        public override void Start()
        {
            Console.WriteLine("Starting 'PreLevel' mode");
        }

        public override void AltButton(bool held)
        {

        }

        public override void MainButton(bool held)
        {

        }

        public override void Move(InputDirection dir)
        {

        }

        public override void Navigate(InputDirection dir)
        {

        }

        public override void Accept(bool primaryButton)
        {

        }

        public override void Cancel(bool primaryButton)
        {

        }

        public override void OpenUrl(InputDevice device)
        {

        }

        public override void Update()
        {
            shown += Time.RealElapsed;
            if (shown.TotalSeconds >= 3 && !finished)
            {
                finished = true;
                Parent.ChangeMode(next);
            }
        }

        public override void Render(SpriteBatch batch)
        {
            Parent.GraphicsDevice.Clear();
            Core.MainFont.DrawAligned(title, new Vector2(128, 96), Color.White, HAlign.Center, VAlign.Top);
            Core.MainFont.DrawAligned(name, new Vector2(128, 120), Color.White, HAlign.Center, VAlign.Top);
        }
    }
}
