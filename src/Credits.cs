/*
 * Runs the credits screen: the first map scrolls in a loop, drawn by several renderers that use
 * different tilesets and backgrounds and cross-fade on a timer, while pairs of enemy names and
 * sprites slide across black bars at the top and bottom, under a menu of contributor lines whose
 * last option returns to the title screen. The constructor builds the renderers and the menu. The
 * first Update starts two looping tweens that write styleIndex/styleAlpha and
 * enemyIndex/enemyPositionAlpha, and Render reads those fields every frame. Stop cancels both
 * tweens. Cancel leaves at once, while navigation, accept and URL input go to the menu only while
 * it reports it is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Franca;
using Franca.Audio;
using Franca.Tweening;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld
{
    public class Credits : Mode
    {
        /// <summary>
        /// Display entry for one credits slot: a label and one or more sprites drawn side by side,
        /// in array order, 16 pixels apart.
        /// </summary>
        private struct EnemyInfo
        {
            public readonly AssetType[] SpriteTypes;
            public readonly string Name;

            /// <summary>
            /// The sprite types are stored as passed, so an entry given several types shows all of
            /// them in one row.
            /// </summary>
            public EnemyInfo(string name, params AssetType[] spriteTypes)
            {
                this.SpriteTypes = spriteTypes;
                this.Name = name;
            }
        }

        private Map map;
        /// <summary>
        /// Five slots but four distinct renderers: slot 4 holds the same object as slot 2, so each
        /// pass of the cross-fade shows variant 2 twice (order 0, 1, 2, 3, 2).
        /// </summary>
        private GameRenderer[] renderers;

        /// <summary>
        /// Pixel scroll shared by every renderer, advanced at 60 per real second and floored before
        /// use.
        /// </summary>
        private double scroll;

        private MenuStack menu;

        private bool playingMusic;

        /// <summary>
        /// styleIndex picks the renderer drawn underneath and styleAlpha is how strongly the next
        /// one is laid over it; only styleTween callbacks write them.
        /// </summary>
        private TweenSequence styleTween;
        private int styleIndex;
        private double styleAlpha;

        /// <summary>
        /// enemyIndex is the top-row entry and the entry after it is the bottom row;
        /// enemyPositionAlpha runs from 0 to 1 over one slide in and out.
        /// </summary>
        private int enemyIndex;
        private TweenSequence enemyTween;
        private double enemyPositionAlpha;

        /// <summary>
        /// When true, the entry whose sprite is CheetoSprite is drawn with its power-up animation
        /// instead of its standing frame.
        /// </summary>
        private bool fromEndGame;

        public Credits(Container parent, bool fromEndGame = false) : base(parent)
        {
            Console.WriteLine("Creating 'Credits' mode");
            // Every renderer shows the first map in Assets.Maps; slot 0 keeps the original
            // tilesets and the first parallax background.
            map = Assets.Maps.First();
            this.fromEndGame = fromEndGame;

            renderers = new GameRenderer[5];
            renderers[0] = new GameRenderer
            {
                Map = map.MakeInstance(),
                Background = Assets.Get<Map>(AssetType.World1ParallaxBg),
            };

            // Slots 1 to 3 each get their own map instance with TilesetOutdoor1 replaced by the
            // asset at TilesetOutdoor1 + index, and the background at World1ParallaxBg + index, so
            // they depend on those assets following in enum order.
            AddTilesetSwappedMap(1);
            AddTilesetSwappedMap(2);
            AddTilesetSwappedMap(3);
            renderers[4] = renderers[2];

            menu = new MenuStack();
            var thanks = new Menu()
            {
                CanClose = false
            };

            // The heading and the contributor lines are menu options too; the contributor options
            // carry an openUrl callback that passes the requesting device to Parent.TryOpenUrl.
            thanks.Add(new MenuOption("CREDITS", new Point(128, 64), HAlign.Center, sound: AssetType.SfxChat));

            thanks.Add(new MenuOption("Alex Porter: Lead Dev, Producer", 128, 85, HAlign.Center, sound: AssetType.SfxChat, openUrl: device => Parent.TryOpenUrl("https://profiles.example/alexporter", device)));
            thanks.Add(new MenuOption("Sam Rivera: Writer, Producer", 128, 101, HAlign.Center, sound: AssetType.SfxChat, openUrl: device => Parent.TryOpenUrl("https://profiles.example/samrivera", device)));
            thanks.Add(new MenuOption("Jordan Blake: Lead Artist", 128, 117, HAlign.Center, sound: AssetType.SfxChat, openUrl: device => Parent.TryOpenUrl("https://profiles.example/jordanblake", device)));
            thanks.Add(new MenuOption("Casey Morgan: Level Designer", 128, 133, HAlign.Center, sound: AssetType.SfxChat, openUrl: device => Parent.TryOpenUrl("https://profiles.example/caseymorgan", device)));
            thanks.Add(new MenuOption("Robin Hale: Portraits & Logo", 128, 149, HAlign.Center, sound: AssetType.SfxChat, openUrl: device => Parent.TryOpenUrl("https://profiles.example/robinhale", device)));
            // This is the only option given an accept action, and it leaves for the title screen.
            thanks.Add(new MenuOption("Continue", 128, 168, HAlign.Center, () => Next(), sound: AssetType.SfxChat));

            menu.Open(thanks);
        }

        public override void Start()
        {
            Console.WriteLine("Starting 'Credits' mode");
        }

        /// <summary>
        /// Shared exit for the Continue option and Cancel; each call builds a new Titlescreen.
        /// </summary>
        private void Next()
        {
            Parent.ChangeMode(new Titlescreen(Parent));
        }

        /// <summary>
        /// The tweens are created lazily in Update, so either can still be null if the mode stops
        /// before its first update.
        /// </summary>
        public override void Stop()
        {
            if (styleTween != null) styleTween.Cancel();
            if (enemyTween != null) enemyTween.Cancel();
        }

        /// <summary>
        /// Ten entries shown two at a time: enemyIndex starts at 0 and steps by 2, so the pairs are
        /// (0,1), (2,3) and so on to (8,9), then wrap to (0,1).
        /// </summary>
        private List<EnemyInfo> enemyInfo = new List<EnemyInfo>()
        {
            new EnemyInfo("Magamba", AssetType.MagambaSprite),
            new EnemyInfo("Trashman", AssetType.TrashmanSprite),
            new EnemyInfo("Mitch Troopa", AssetType.MitchSpriteGreen, AssetType.MitchSpriteRed),
            new EnemyInfo("Mitch Paratroopa", AssetType.ParaMitchSpriteGreen, AssetType.ParaMitchSpriteRed),
            new EnemyInfo("Tiki Torcher", AssetType.TikiTorcherSprite),
            new EnemyInfo("ICE Bullet", AssetType.IceSprite),
            new EnemyInfo("Republican", AssetType.RepublicanSprite),
            new EnemyInfo("Gopoboo", AssetType.GopobooSprite),
            new EnemyInfo("Flaming Hot Cheeto", AssetType.FireSprite),
            new EnemyInfo("Trump", AssetType.CheetoSprite),
        };

        /// <summary>
        /// styleTween loops every 5.5 seconds: a 3.5-second hold on the current renderer, then a
        /// 2-second fade-in of the next. When the fade ends, styleIndex advances and alpha drops to
        /// 0, so the screen stays the same because the renderer that was faded in is now the base.
        /// enemyTween loops every 6.25 seconds: a 0.25-second pause, 1 second to slide to the
        /// middle (0.5), a 4-second hold, 1 second to slide out, then the next pair.
        /// </summary>
        private void StartTweening()
        {
            styleTween = Tween.Sequence(
                Tween.Pause(3.5),
                Tween.Double().From(0.0).To(1.0).Duration(2.0)
                    .OnTick(v => styleAlpha = v)
                    .OnFinish(() =>
                    {
                        styleIndex++;
                        styleAlpha = 0.0;
                    })
            );
            styleTween.Loop(true);
            styleTween.Start();

            enemyTween = Tween.Sequence(
                Tween.Pause(0.25),
                Tween.Double().From(0.0).To(0.5).Duration(1.0)
                    .OnTick(v => enemyPositionAlpha = v),
                Tween.Pause(4.0),
                Tween.Double().From(0.5).To(1.0).Duration(1.0)
                    .OnTick(v => enemyPositionAlpha = v)
                    .OnFinish(() =>
                    {
                        // Stepping by 2 moves past both entries on screen, the top row's and the
                        // bottom row's.
                        enemyIndex = (enemyIndex + 2) % enemyInfo.Count;
                    })
            );
            enemyTween.Loop(true);
            enemyTween.Start();
        }

        /// <summary>
        /// Only tileset slots that hold TilesetOutdoor1 are replaced. Each replacement keeps its
        /// FirstGlobalID, so the map's tile IDs index into the new tileset at the same offsets.
        /// </summary>
        private void AddTilesetSwappedMap(int index)
        {
            var tilesetSwappedMap = map.MakeInstance();
            for (int i = 0; i < tilesetSwappedMap.Tilesets.Count; i++)
            {
                if (tilesetSwappedMap.Tilesets[i].Tileset == Assets.Get<Tileset>(AssetType.TilesetOutdoor1))
                {
                    tilesetSwappedMap.Tilesets[i] = new TilesetInfo(tilesetSwappedMap.Tilesets[i].FirstGlobalID, Assets.Get<Tileset>(AssetType.TilesetOutdoor1 + index));
                }
            }

            renderers[index] = new GameRenderer
            {
                Map = tilesetSwappedMap,
                Background = Assets.Get<Map>(AssetType.World1ParallaxBg + index),
            };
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

        /// <summary>
        /// Navigate, Accept and OpenUrl forward to the menu only while it reports it is open; Move
        /// and the two button handlers do nothing in this mode.
        /// </summary>
        public override void Navigate(InputDirection dir)
        {
            if (menu.InMenu())
                menu.Move(dir);
        }

        public override void Accept(bool primaryButton)
        {
            if (menu.InMenu())
                menu.Accept();
        }

        public override void OpenUrl(InputDevice device)
        {
            if (menu.InMenu())
                menu.OpenUrl(device);
        }

        /// <summary>
        /// Cancel bypasses the menu and leaves straight away.
        /// </summary>
        public override void Cancel(bool primaryButton)
        {
            Next();
        }

        public override void Update()
        {
            // The tweens start on the first update rather than in Start, which is why Stop checks
            // them for null.
            if (styleTween == null) StartTweening();

            // Scroll follows real elapsed time at 60 units per second. For example, after 2.5
            // seconds it is 150, and every renderer receives 150.
            scroll += Time.RealElapsed.TotalSeconds * 60.0;
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].Scroll = scroll.Floor();
            }

            // playingMusic makes the looping overworld track start only once, on the first update.
            if (!playingMusic)
            {
                playingMusic = true;
                Audio.PlayMusic(AssetType.MusOverworld, true);
            }
        }

        public override void Render(SpriteBatch batch)
        {
            // The next style's renderer draws first into a swapped render target. After switching
            // back, the current style draws to the screen and Core.LastTarget is drawn over it,
            // tinted by styleAlpha. With styleIndex 4 the pair is slot 4 over slot 0, so variant 2
            // fades into variant 0.
            using (batch.GraphicsDevice.SetRenderTarget(Core.SwitchRenderTargets(null), true))
            {
                renderers[Calc.Mod(styleIndex + 1, renderers.Length)].Render(batch, null, null, true);
            }
            Core.SwitchRenderTargets(null);

            renderers[Calc.Mod(styleIndex, renderers.Length)].Render(batch, null, null, true);
            batch.Begin();
            batch.Draw(Core.LastTarget, Vector2.Zero, Color.White * styleAlpha);

            // Two 56-pixel black bars, at the top and bottom of the 256 by 240 area, hold the
            // enemy names and sprites.
            int size = 56;
            batch.DrawRectangle(new RectangleF(0.0, 0.0, 256.0, size), Color.Black);
            batch.DrawRectangle(new RectangleF(0.0, 240.0 - size, 256.0, size), Color.Black);

            batch.End();

            // The bottom-row index wraps with the modulo. Because enemyIndex stays even and the
            // count is 10, that entry is always enemyIndex + 1.
            EnemyInfo left = enemyInfo[enemyIndex];
            EnemyInfo right = enemyInfo[(enemyIndex + 1) % enemyInfo.Count];

            // Sprite animation runs at five times game time, and the power-up frames use half of
            // that.
            double secs = Time.Game.TotalSeconds * 5.0;

            // Top-row x is -64 + 384 * alpha: -64 at 0, 128 (the screen centre) during the hold at
            // 0.5, and 320 at 1, so the name and sprites cross from left to right. The bottom row
            // uses 320 - 384 * alpha and crosses the other way.
            Core.MainFont.DrawAligned(left.Name, new Vector2(-64.0 + 384.0 * enemyPositionAlpha, 12.0), Color.White, HAlign.Center, VAlign.Top);
            batch.Begin();

            // Row width is the sum of the standing frame widths plus 16 between each pair. For
            // example, two 16-pixel sprites give 48, so drawing starts 24 pixels left of the
            // centre x.
            int width = 0;
            for (int i = 0; i < left.SpriteTypes.Length; i++)
            {
                if (i > 0) width += 16;
                var sprite = Assets.Get<Sprite>(left.SpriteTypes[i]);
                width += (int)sprite.GetStanding(secs).Width;
            }

            double x = -64.0 + 384.0 * enemyPositionAlpha;
            x -= width / 2;
            for (int i = 0; i < left.SpriteTypes.Length; i++)
            {
                var sprite = Assets.Get<Sprite>(left.SpriteTypes[i]);
                var image = left.SpriteTypes[i] == AssetType.CheetoSprite && fromEndGame ? sprite.GetPowerUp(secs / 2.0) : sprite.GetStanding(secs);
                // Each sprite is centred vertically in the bar area below the 14-pixel name line.
                // A 16-pixel image gives (56 - 14 - 16) / 2 + 14 = 27.
                double y = (size - 14 - image.Height) / 2.0 + 14.0;
                batch.Draw(image, new Vector2(x, y).Floor(), Color.White);
                x += image.Width + 16;
            }

            batch.End();

            Core.MainFont.DrawAligned(right.Name, new Vector2(320.0 - 384.0 * enemyPositionAlpha, 240.0 - size + 12.0), Color.White, HAlign.Center, VAlign.Top);
            batch.Begin();

            width = 0;
            for (int i = 0; i < right.SpriteTypes.Length; i++)
            {
                if (i > 0) width += 16;
                var sprite = Assets.Get<Sprite>(right.SpriteTypes[i]);
                width += (int)sprite.GetStanding(secs).Width;
            }

            x = 320.0 - 384.0 * enemyPositionAlpha;
            x -= width / 2;
            for (int i = 0; i < right.SpriteTypes.Length; i++)
            {
                var sprite = Assets.Get<Sprite>(right.SpriteTypes[i]);
                var image = right.SpriteTypes[i] == AssetType.CheetoSprite && fromEndGame ? sprite.GetPowerUp(secs / 2.0) : sprite.GetStanding(secs);
                double y = (size - 14 - image.Height) / 2.0 + 14.0;
                // Bottom-row sprites are mirrored horizontally and moved down by 240 - size into
                // the lower bar.
                batch.Draw(image, new Vector2(x, 240 - size + y).Floor(), Color.White, SpriteEffects.FlipHorizontally);
                x += image.Width + 16;
            }

            batch.End();

            // The menu is drawn last, on top of the bars and the background.
            menu.Render(batch);
        }
    }
}
