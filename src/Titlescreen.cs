/*
 * Runs the title mode. A GameRenderer draws a fresh instance of the first map over the world-1
 * parallax background and is scrolled each frame by real time. The logo and a three-entry menu are
 * drawn over it. Navigate and Accept are passed on to the MenuStack, and every other input is
 * ignored. The volume entry steps Audio.MasterVolume, saves it and rewrites its own label, which
 * is why that entry is kept in a field.
 */
using SuperBernieWorld.Maps;
using System;
using System.Linq;
using Franca;

namespace SuperBernieWorld
{
    /// <summary>
    /// The first map scrolling behind the logo, with a menu to start the game, set the volume or
    /// open the credits.
    /// </summary>
    public class Titlescreen : Mode
    {
        private GameRenderer renderer;
        private double scroll;
        private MenuStack menu;
        private MenuOption volumeOption;

        public Titlescreen(Container parent) : base(parent)
        {
            Console.WriteLine("Creating 'Titlescreen' mode");
            renderer = new GameRenderer
            {
                Map = Assets.Maps.First().MakeInstance(),
                Background = Assets.Get<Map>(AssetType.World1ParallaxBg),
            };

            // The first action is empty, and the next two step the volume by plus and minus ten
            // percent.
            volumeOption = new MenuOption(VolumeText(), 128, 156, HAlign.Center, () => { }, () => ChangeVolume(10), () => ChangeVolume(-10), false);
            menu = new MenuStack();
            menu.Open(new Menu(
                new MenuOption("Start", 128, 140, HAlign.Center, () => Parent.StartGame()),
                volumeOption,
                new MenuOption("Credits", 128, 172, HAlign.Center, () => Parent.ChangeMode(new Credits(Parent))))
            {
                CanClose = false
            });
        }

        public override void Start()
        {
            Console.WriteLine("Starting 'Titlescreen' mode");
        }

        private static string VolumeText()
        {
            // The label shows the volume rounded to a whole percent, matching the steps
            // ChangeVolume stores.
            return "Volume " + (Audio.MasterVolume * 100).Round().ToStringInvariant() + "%";
        }

        /// <summary>
        /// Steps the volume in whole percents within 0 to 100 and stores it.
        /// </summary>
        private void ChangeVolume(int percent)
        {
            // The volume is rounded to an integer percent before the step, then clamped, and
            // divided by 100.0 so the result stays fractional. For example, 0.37 becomes 37, then
            // 47, then 0.47; 0.95 plus 10 gives 105, which is clamped to 100 and stored as 1.0.
            Audio.MasterVolume = Math.Clamp((Audio.MasterVolume * 100).Round() + percent, 0, 100) / 100.0;
            Core.SaveVolume();
            volumeOption.Text = VolumeText();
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
            menu.Move(dir);
        }

        public override void Accept(bool primaryButton)
        {
            menu.Accept();
        }

        public override void Cancel(bool primaryButton)
        {

        }

        public override void OpenUrl(InputDevice device)
        {

        }

        public override void Update()
        {
            // Scrolls 60 pixels per real second, as in the credits.
            scroll += Time.RealElapsed.TotalSeconds * 60.0;
            // The renderer gets whole pixels, but scroll keeps the fraction, so short frames still
            // add up: a 1/60 s frame adds exactly one pixel.
            renderer.Scroll = scroll.Floor();
        }

        public override void Render(SpriteBatch batch)
        {
            // Drawing order sets the layers: the map first, then the logo, then the menu on top.
            renderer.Render(batch, null, null, true);
            Texture logo = Assets.Get<Texture>(AssetType.Logo);
            batch.Begin();
            // The logo is centred horizontally, 24 pixels below the top edge.
            batch.Draw(logo, new Vector2((Core.ScreenWidth - logo.Width) / 2, 24), Color.White);
            batch.End();
            menu.Render(batch);
        }
    }
}
