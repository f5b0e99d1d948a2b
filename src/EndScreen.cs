/*
 * Victory screen that builds a menu of thank-you lines and links, then moves on to the credits on
 * any input except a URL request. Every button, movement and navigation handler calls Next, which
 * creates Credits with fromEndGame set to true. The finished flag makes that mode change happen
 * only once. Update does nothing, and Render clears the screen and draws a fixed message.
 */
using System;
using Franca;

namespace SuperBernieWorld
{
    public class EndScreen : Mode
    {
        private MenuStack menu;

        private bool finished;

        public EndScreen(Container parent) : base(parent)
        {
            Console.WriteLine("Creating 'EndScreen' mode");
            menu = new MenuStack();
            // Options without an action serve as plain text lines. The link options pass the
            // requesting device to Parent.TryOpenUrl, and the final option calls Next.
            var thanks = new Menu()
            {
                CanClose = false
            };

            thanks.Add(new MenuOption("Congratulations!", new Point(128, 24), HAlign.Center, sound: AssetType.SfxChat));
            thanks.Add(new MenuOption("You've helped Bernie defeat the GOP and", new Point(128, 40), HAlign.Center, sound: AssetType.SfxChat));
            thanks.Add(new MenuOption("win the Presidency in Super Bernie World!", new Point(128, 56), HAlign.Center, sound: AssetType.SfxChat));
            thanks.Add(new MenuOption("Help Bernie in the real world?", new Point(128, 88), HAlign.Center, sound: AssetType.SfxChat));
            thanks.Add(new MenuOption("Donate through ActBlue", 128, 112, HAlign.Center, sound: AssetType.SfxChat, openUrl: device => Parent.TryOpenUrl("https://secure.actblue.com/donate/bernie-2020-splash?refcode=website-bar-200219", device)));
            thanks.Add(new MenuOption("Install the Bern app", 128, 128, HAlign.Center, sound: AssetType.SfxChat, openUrl: device => Parent.TryOpenUrl("https://berniesanders.com/bern-to-win/?_branch_match_id=744910863656416627&utm_medium=marketing", device)));
            thanks.Add(new MenuOption("Texting for Bernie", 128, 144, HAlign.Center, sound: AssetType.SfxChat, openUrl: device => Parent.TryOpenUrl("https://berniesanders.com/text/", device)));
            thanks.Add(new MenuOption("Phone banking for Bernie", 128, 160, HAlign.Center, sound: AssetType.SfxChat, openUrl: device => Parent.TryOpenUrl("https://berniesanders.com/call/", device)));
            thanks.Add(new MenuOption("Organize with students for Bernie", 128, 176, HAlign.Center, sound: AssetType.SfxChat, openUrl: device => Parent.TryOpenUrl("https://act.berniesanders.com/signup/im-student-and-i-support-bernie-sanders-president/", device)));
            thanks.Add(new MenuOption("Credits", 128, 200, HAlign.Center, () => Next(), sound: AssetType.SfxChat));

            menu.Open(thanks);
        }

        public override void Start()
        {
            Console.WriteLine("Starting 'EndScreen' mode");
        }

        /// <summary>
        /// Passing true makes Credits draw the CheetoSprite entry with its power-up animation.
        /// </summary>
        private void Next()
        {
            if (!finished)
            {
                Parent.ChangeMode(new Credits(Parent, true));
                finished = true;
            }
        }

        /// <summary>
        /// Accept and every other input go straight to Next without involving the menu; only
        /// OpenUrl is ignored.
        /// </summary>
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

            // The message is drawn centred and top-aligned in a box inset 32 pixels from each
            // edge, after the screen is cleared.
            string msg = "Congratulations!\r\nYou've helped Bernie defeat the GOP and win the Presidency in Super Bernie World!\r\n\r\nPlease support Bernie in the real world, by voting for him.\r\n\r\nAlso please join us in helping by donating, texting, phone banking, or volunteering for Bernie. You can learn more on the Bernie Sanders campaign website.\r\n\r\nThank you.";

            Core.MainFont.DrawInto(msg, Rectangle.FromLTRB(32, 32, Core.ScreenWidth - 32, Core.ScreenHeight - 32), Color.White, HAlign.Center, VAlign.Top);
        }
    }
}
