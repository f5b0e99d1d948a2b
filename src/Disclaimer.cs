/*
 * Shows a fixed full-screen message and moves to the title screen on any input except a URL
 * request. Every other handler calls Next, and its finished flag makes Parent.StartTitle run only
 * once even when several inputs arrive in the same frame or later.
 */
using System;
using Franca;

namespace SuperBernieWorld
{
    public class Disclaimer : Mode
    {
        private bool finished;

        public Disclaimer(Container parent) : base(parent)
        {
            Console.WriteLine("Creating 'Disclaimer' mode");
        }

        public override void Start()
        {
            Console.WriteLine("Starting 'Disclaimer' mode");
        }

        private void Next()
        {
            if (!finished)
            {
                Parent.StartTitle();
                finished = true;
            }
        }

        public override void Accept(bool primaryButton)
        {
            Next();
        }

        public override void OpenUrl(InputDevice device)
        {
            
        }

        public override void AltButton(bool held)
        {
            Next();
        }

        public override void Cancel(bool primaryButton)
        {
            Next();
        }

        public override void MainButton(bool held)
        {
            Next();
        }

        public override void Move(InputDirection dir)
        {
            Next();
        }

        public override void Navigate(InputDirection dir)
        {
            Next();
        }

        public override void Update()
        {
            
        }

        public override void Render(SpriteBatch batch)
        {
            Parent.GraphicsDevice.Clear();

            // Lines are separated by CRLF pairs. The text is drawn centred and top-aligned in a
            // box inset 32 pixels from each screen edge.
            string msg = "This game is designed\r\nto get out the vote!\r\n\r\nNewsworthy persons are portrayed and their actual statements are provided to help educate voters and inspire political action.\r\n\r\nAfter you enjoy this game, please support the candidate of your choice in the real world.\r\n\r\nVOTE!";

            Core.MainFont.DrawInto(msg, Rectangle.FromLTRB(32, 32, Core.ScreenWidth - 32, Core.ScreenHeight - 32), Color.White, HAlign.Center, VAlign.Top);
        }
    }
}
