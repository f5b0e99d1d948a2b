/*
 * Loads the game's assets once at startup and hands them out by enum key. Init must run first: it
 * stores the content manager and audio context, then fills one dictionary with effects, textures,
 * tilesets, maps, sprites cut from a single spritesheet, fonts, music and sound effects, and sets
 * the starting volumes. Get looks up a key and casts the stored object, throwing on a missing,
 * null or wrongly typed entry; PlaySound wraps Get and only logs a failure. Loaded reads four
 * fonts through Get, so it depends on Init having stored them. The two castle tilesets pass
 * through a load callback that turns their lava tiles into four-frame animations.
 */
using Franca;
using Franca.Audio;
using System;
using System.Collections.Generic;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Sprites;


namespace SuperBernieWorld

{
    public static class Assets
    {
        static ContentManager content;
        /// <summary>
        /// Values are stored as object, so Get must cast them back. Init creates a fresh
        /// dictionary, so calling it again discards earlier entries. One object can sit under
        /// several keys, as the castle backgrounds do.
        /// </summary>
        static Dictionary<AssetType, object> assets;

        /// <summary>
        /// Assigned in Init from the context it is passed; Init sets its master volume.
        /// </summary>
        public static AudioContext Audio;
        /// <summary>
        /// Both are taken from SuperBernieWorld.Audio in Init, before any music or sound is loaded
        /// with them.
        /// </summary>
        public static AudioManager SoundManager, MusicManager;

        /// <summary>
        /// Holds twelve entries, as many as the Maps list that Init loads.
        /// </summary>
        public static List<string> MapNames = new List<string> { "New Mexico", "Louisiana", "Texas",
            "Pennsylvania", "Michigan", "Ohio", "Illinois", "Missouri", "Kentucky", "Florida", "New York", "D.C."};

        /// <summary>
        /// Same length and order as MapNames, so one index picks either the long or the short form
        /// of a name.
        /// </summary>
        public static List<string> MapNamesShort = new List<string> { "New Mex.", "Louisiana", "Texas",
            "Penn.", "Michigan", "Ohio", "Illinois", "Missouri", "Kentucky", "Florida", "New York", "D.C."};

        public static List<string> GopNames = new List<string> { "Ted Cruz", "Jim Jordan", "Mitch McConnell", "Donald Trump"};

        /// <summary>
        /// Filled by Init in stage order from 1-1 to 4-3, three stages per world. Index is (world -
        /// 1) * 3 + (stage - 1); for example, 2-3 gives 1 * 3 + 2 = 5.
        /// </summary>
        public static List<Map> Maps;

        #region Asset Loaded handlers
        /// <summary>
        /// Passes the four font variants to Core in a fixed order. It must run after Init. Before
        /// Init the dictionary is null and Get fails. If a font key is absent, Get throws.
        /// </summary>
        public static void Loaded()
        {
            Core.InitFonts(Get<PixelFont>(AssetType.MainFontKeyboard),
                Get<PixelFont>(AssetType.MainFontXbox),
                Get<PixelFont>(AssetType.MainFontNintendo),
                Get<PixelFont>(AssetType.MainFontPlayStation));
        }
        /// <summary>
        /// Turns one lava tile into a four-frame animated tile. Each frame keeps the tile's top,
        /// width and height and shifts its left edge by a multiple of 16 pixels. The frames step
        /// through the four columns of its lava group, starting from the tile's own column and
        /// wrapping around. The tile keeps its ID and tileset, so it can replace the original at
        /// the same index.
        /// </summary>
        static Tile AnimateLavaTile(Tile tile)
        {
            Rectangle source = tile.Source;
            // The remainder gives the tile's column within its group, and rows 32 IDs apart share
            // a pattern. For example, 194 gives (194 - 162) % 32 = 0 and 227 gives 65 % 32 = 1.
            // All sixteen IDs passed in by AnimateCastleTileset fall into cases 0 to 3.
            switch ((tile.ID - 162) % 32)
            {
                // This is the first column. Frames run right through offsets 0, +16, +32 and +48,
                // covering columns 0, 1, 2 and 3.
                case 0:
                    return new Tile(tile.ID, tile.Tileset, new[] { source,
                    new Rectangle(source.Left + 16, source.Top, source.Width, source.Height),
                    new Rectangle(source.Left + 32, source.Top, source.Width, source.Height),
                    new Rectangle(source.Left + 48, source.Top, source.Width, source.Height) });
                // This is the second column. Frames go through +16 and +32, then -16 wraps back to
                // the first column, giving columns 1, 2, 3 and 0.
                case 1:
                    return new Tile(tile.ID, tile.Tileset, new[] { source,
                    new Rectangle(source.Left + 16, source.Top, source.Width, source.Height),
                    new Rectangle(source.Left + 32, source.Top, source.Width, source.Height),
                    new Rectangle(source.Left - 16, source.Top, source.Width, source.Height) });
                // This is the third column. After +16 the frames wrap to -32 and then -16, giving
                // columns 2, 3, 0 and 1.
                case 2:
                    return new Tile(tile.ID, tile.Tileset, new[] { source,
                    new Rectangle(source.Left + 16, source.Top, source.Width, source.Height),
                    new Rectangle(source.Left - 32, source.Top, source.Width, source.Height),
                    new Rectangle(source.Left - 16, source.Top, source.Width, source.Height) });
                // This is the fourth column, for example ID 165, 197, 229 or 261. Every later
                // frame lies to the left, at -48, -32 and -16, giving columns 3, 0, 1 and 2.
                default: //3
                    return new Tile(tile.ID, tile.Tileset, new[] { source,
                    new Rectangle(source.Left - 48, source.Top, source.Width, source.Height),
                    new Rectangle(source.Left - 32, source.Top, source.Width, source.Height),
                    new Rectangle(source.Left - 16, source.Top, source.Width, source.Height) });
            }
        }
        /// <summary>
        /// This is the load callback for the castle tilesets. Because of the as cast, an asset that
        /// is not a Tileset is left untouched. It replaces a block of sixteen tiles: IDs 162 to 165
        /// in four rows, each row 32 IDs after the last. Each index is read once and then
        /// overwritten with its animated version.
        /// </summary>
        static void AnimateCastleTileset(IAsset asset)
        {
            Tileset castle = asset as Tileset;
            if (castle != null)
            {
                // Each right-hand side reads the original tile before the assignment replaces it.
                // The frames are therefore built from the unanimated source rectangle.
                castle[162] = AnimateLavaTile(castle[162]);
                castle[194] = AnimateLavaTile(castle[194]);
                castle[226] = AnimateLavaTile(castle[226]);
                castle[258] = AnimateLavaTile(castle[258]);
                castle[163] = AnimateLavaTile(castle[163]);
                castle[195] = AnimateLavaTile(castle[195]);
                castle[227] = AnimateLavaTile(castle[227]);
                castle[259] = AnimateLavaTile(castle[259]);
                castle[164] = AnimateLavaTile(castle[164]);
                castle[196] = AnimateLavaTile(castle[196]);
                castle[228] = AnimateLavaTile(castle[228]);
                castle[260] = AnimateLavaTile(castle[260]);
                castle[165] = AnimateLavaTile(castle[165]);
                castle[197] = AnimateLavaTile(castle[197]);
                castle[229] = AnimateLavaTile(castle[229]);
                castle[261] = AnimateLavaTile(castle[261]);
            }
        }

        #endregion

        /// <summary>
        /// Must be called before Get, Loaded or PlaySound. The content manager must be ready,
        /// because its graphics device is queried first. Entries are added in this order, and a key
        /// written twice keeps the last value.
        /// </summary>
        public static void Init(ContentManager content, AudioContext audio)
        {

            // This is only logged to the console; nothing below uses the value.
            int maxTextureSize = content.GraphicsDevice.MaxTextureSize;
            Console.WriteLine("Maximum texture size is: " + maxTextureSize);

            Core.CoinTile = new TileID(65535, 65535);

            // The class name qualifies the static field because the parameter has the same name
            // and would otherwise hide it.
            Assets.content = content;
            Audio = audio;

            // Replaces any earlier dictionary, so assets from a previous Init are no longer
            // reachable through Get.
            assets = new Dictionary<AssetType, object>();

            assets[AssetType.FxPalette] = content.Load<Effect>("palette.json");
            assets[AssetType.TexPalette] = content.LoadTexture("palette.png", true, false, true);
            // Only the two castle tilesets get the lava callback; the four outdoor tilesets load
            // unchanged.
            assets[AssetType.TilesetCastle1] = content.Load<Tileset>("world1_castle.json", AnimateCastleTileset);
            assets[AssetType.TilesetCastle4] = content.Load<Tileset>("world4_castle.json", AnimateCastleTileset);
            assets[AssetType.TilesetOutdoor1] = content.Load<Tileset>("world1_outdoor.json");
            assets[AssetType.TilesetOutdoor2] = content.Load<Tileset>("world2_outdoor.json");
            assets[AssetType.TilesetOutdoor3] = content.Load<Tileset>("world3_outdoor.json");
            assets[AssetType.TilesetOutdoor4] = content.Load<Tileset>("world4_outdoor.json");
            // The list literal keeps the file order, so each map's position encodes its world and
            // stage as described on the Maps field.
            Maps = new List<Map> { content.Load<Map>("1-1.json"), content.Load<Map>("1-2.json"), content.Load<Map>("1-3.json"),
                content.Load<Map>("2-1.json"), content.Load<Map>("2-2.json"), content.Load<Map>("2-3.json"),
                content.Load<Map>("3-1.json"), content.Load<Map>("3-2.json"), content.Load<Map>("3-3.json"),
                content.Load<Map>("4-1.json"), content.Load<Map>("4-2.json"), content.Load<Map>("4-3.json")};
            assets[AssetType.World1ParallaxBg] = content.Load<Map>("bg-world1.json");
            assets[AssetType.World2ParallaxBg] = content.Load<Map>("bg-world2.json");
            assets[AssetType.World3ParallaxBg] = content.Load<Map>("bg-world3.json");
            assets[AssetType.World4ParallaxBg] = content.Load<Map>("bg-world4.json");
            // The chained assignment stores one Map instance under three keys. Worlds 1 to 3 share
            // the same castle background object, so a change made through one key shows through
            // the other two. World 4 gets its own.
            assets[AssetType.World1CastleBg] = assets[AssetType.World2CastleBg] =
                assets[AssetType.World3CastleBg] =
                content.Load<Map>("bg-castle1.json");
            assets[AssetType.World4CastleBg] = content.Load<Map>("bg-castle4.json");
            // The lambda builds every sprite from the spritesheet texture and writes them into the
            // same dictionary. Those sprite keys exist only once the loader has run the callback.
            // The value stored under Spritesheet is whatever LoadTexture returns. Each frame is
            // cut by MakeFrame. The lists after the two leading integers follow the order of
            // Sprite's constructor parameters, with null for a slot a sprite leaves empty.
            assets[AssetType.Spritesheet] = content.LoadTexture("spritesheet.png", ai =>
            {
                // This is a direct cast, not an as cast, so a non-Texture argument throws
                // InvalidCastException here instead of yielding null.
                Texture texture = (Texture)ai;
                // Holds nine frames: the three cells at 10, 11 and 12 on row 0, repeated three
                // times. Both Bernie sprites below receive this same list instance, so changing it
                // affects both.
                List<SubTexture> bernieClimbingFrames = new List<SubTexture> {
                    Sprite.MakeFrame(texture, 10, 0, 1, 2),
                    Sprite.MakeFrame(texture, 11, 0, 1, 2),
                    Sprite.MakeFrame(texture, 12, 0, 1, 2),
                    Sprite.MakeFrame(texture, 10, 0, 1, 2),
                    Sprite.MakeFrame(texture, 11, 0, 1, 2),
                    Sprite.MakeFrame(texture, 12, 0, 1, 2),
                    Sprite.MakeFrame(texture, 10, 0, 1, 2),
                    Sprite.MakeFrame(texture, 11, 0, 1, 2),
                    Sprite.MakeFrame(texture, 12, 0, 1, 2)};


                // BERNIE SMALL
                assets[AssetType.BernieSpriteSmall] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 0, 0, 1, 2) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 2, 0, 1, 2),
                    Sprite.MakeFrame(texture, 3, 0, 1, 2),
                    Sprite.MakeFrame(texture, 4, 0, 1, 2),
                    Sprite.MakeFrame(texture, 5, 0, 1, 2) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 6, 0, 1, 2) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 7, 0, 1, 2) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 8, 0, 1, 2) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 9, 0, 1, 2) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 1, 0, 1, 2) },
                null, bernieClimbingFrames);

                // BERNIE LARGE
                assets[AssetType.BernieSpriteLarge] = new Sprite(1, 2,
                new List<SubTexture> { Sprite.MakeFrame(texture, 0, 2, 1, 2) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 3, 2, 1, 2),
                    Sprite.MakeFrame(texture, 4, 2, 1, 2),
                    Sprite.MakeFrame(texture, 5, 2, 1, 2),
                    Sprite.MakeFrame(texture, 6, 2, 1, 2),
                    Sprite.MakeFrame(texture, 7, 2, 1, 2),
                    Sprite.MakeFrame(texture, 8, 2, 1, 2) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 9, 2, 1, 2) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 10, 2, 1, 2) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 11, 2, 1, 2) },
                null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 1, 2, 1, 2) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 2, 2, 1, 2) }, bernieClimbingFrames);

                //Magamba
                assets[AssetType.MagambaSprite] = new Sprite(1, 1, null,
                new List<SubTexture> {
                    Sprite.MakeFrame(texture, 0, 4, 1, 1),
                    Sprite.MakeFrame(texture, 1, 4, 1, 1) },
                    null, null, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 3, 4, 1, 1) }, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 2, 4, 1, 1) }, null);

                // Mitch Green
                assets[AssetType.MitchSpriteGreen] = new Sprite(1, 2, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 0, 5, 1, 2),
                    Sprite.MakeFrame(texture, 1, 5, 1, 2) },
                    null, null, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 7, 5, 1, 2) },
                null, new List<SubTexture> {
                    Sprite.MakeFrame(texture, 2, 6, 1, 1),
                    Sprite.MakeFrame(texture, 6, 6, 1, 1) }, null);

                // Mitch Red
                assets[AssetType.MitchSpriteRed] = new Sprite(1, 2, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 0, 7, 1, 2),
                    Sprite.MakeFrame(texture, 1, 7, 1, 2) },
                    null, null, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 7, 7, 1, 2) },
                null, null, null);

                // Para Mitch Green
                assets[AssetType.ParaMitchSpriteGreen] = new Sprite(1, 2, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 0, 9, 1, 2),
                    Sprite.MakeFrame(texture, 1, 9, 1, 2) },
                    null, null, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 7, 9, 1, 2) },
                null, null, null);

                // Para Mitch Red
                assets[AssetType.ParaMitchSpriteRed] = new Sprite(1, 2, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 0, 11, 1, 2),
                    Sprite.MakeFrame(texture, 1, 11, 1, 2) },
                    null, null, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 7, 11, 1, 2) },
                null, null, null);

                // Green Shell
                assets[AssetType.GreenShellSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 2, 6, 1, 1), Sprite.MakeFrame(texture, 6, 6, 1, 1) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 2, 6, 1, 1),
                Sprite.MakeFrame(texture,3, 6, 1, 1),
                Sprite.MakeFrame(texture, 4, 6, 1, 1),
                Sprite.MakeFrame(texture, 5, 6, 1, 1) },
                null, null, null, null, null, null, null);

                // Red Shell
                assets[AssetType.RedShellSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 2, 8, 1, 1), Sprite.MakeFrame(texture, 6, 8, 1, 1)},
                new List<SubTexture> { Sprite.MakeFrame(texture, 2, 8, 1, 1),
                Sprite.MakeFrame(texture, 3, 8, 1, 1),
                Sprite.MakeFrame(texture, 4, 8, 1, 1),
                Sprite.MakeFrame(texture, 5, 8, 1, 1) },
                null, null, null, null, null, null, null);

                // Trashman
                assets[AssetType.TrashmanSprite] = new Sprite(2, 2,
                new List<SubTexture> { Sprite.MakeFrame(texture, 0, 13, 2, 2),
                Sprite.MakeFrame(texture, 2, 13, 2, 2) },
                null, null, null, null, null, null, null, null);

                // Gopoboo
                assets[AssetType.GopobooSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 6, 15, 1, 1),
                Sprite.MakeFrame(texture, 7, 15, 1, 1)},
                null, null, null, null, null, null, null, null);

                // Boss
                assets[AssetType.TikiTorcherSprite] = new Sprite(1, 2,
                new List<SubTexture> { Sprite.MakeFrame(texture, 23, 12, 1, 2),
                Sprite.MakeFrame(texture, 24, 12, 1, 2) },
                null, null, null, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 29, 12, 1, 2) },
                null, null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 25, 12, 1, 2),
                Sprite.MakeFrame(texture, 26, 12, 1, 2),
                Sprite.MakeFrame(texture, 27, 12, 1, 2),
                Sprite.MakeFrame(texture, 28, 12, 1, 2) });

                // Cheese Block Normal
                assets[AssetType.CheeseSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 0, 15, 1, 1) },
                null, null, null, null, null, null, null, null);

                // Rose Block Normal
                assets[AssetType.RoseSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 1, 15, 1, 1) },
                null, null, null, null, null, null, null, null);

                // Ice Block Normal
                assets[AssetType.IceSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 4, 15, 1, 1) },
                null, null, null, null, new List<SubTexture> { Sprite.MakeFrame(texture, 5, 15, 1, 1) }, null, null, null);

                // Fire Block Normal
                assets[AssetType.FireSprite] = new Sprite(2, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 28, 11, 2, 1),
                Sprite.MakeFrame(texture, 30, 11, 2, 1)},
                null, null, null, null, null, null, null, null);

                // Lever
                assets[AssetType.LeverSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 30, 0, 1, 1) },
                new List<SubTexture> { Sprite.MakeFrame(texture, 31, 0, 1, 1) },
                 null, null, null, null, null, null, null);


                // lavaSplash
                assets[AssetType.LavaSplashSprite] = new Sprite(3, 2,
                new List<SubTexture> { Sprite.MakeFrame(texture, 8, 14, 3, 2),
                Sprite.MakeFrame(texture, 11, 14, 3, 2),
                Sprite.MakeFrame(texture, 14, 14, 3, 2),
                Sprite.MakeFrame(texture, 17, 14, 3, 2),
                Sprite.MakeFrame(texture, 20, 14, 3, 2),
                Sprite.MakeFrame(texture, 23, 14, 3, 2),
                Sprite.MakeFrame(texture, 26, 14, 3, 2),
                Sprite.MakeFrame(texture, 29, 14, 3, 2)},
                null, null, null, null, null, null, null, null);

                // Bus
                assets[AssetType.BusSprite] = new Sprite(4, 2,
                new List<SubTexture> { Sprite.MakeFrame(texture, 8, 10, 4, 2),
                Sprite.MakeFrame(texture, 8, 12, 4, 2)},
                null, null, null, null, null, null, null, null);

                // Trump Sprite
                assets[AssetType.RepublicanSprite] = new Sprite(2, 2,
                new List<SubTexture>
                {
                    Sprite.MakeFrame(texture, 20, 8, 2, 2),
                    Sprite.MakeFrame(texture, 22, 8, 2, 2),
                },
                null,
                null,
                null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 28, 8, 2, 2) },
                null,
                null,
                null,
                new List<SubTexture>
                {
                    Sprite.MakeFrame(texture, 24, 8, 2, 2),
                    Sprite.MakeFrame(texture, 26, 8, 2, 2),
                });

                // Para Trump Sprite
                assets[AssetType.CheetoSprite] = new Sprite(2, 2,
                new List<SubTexture>
                {
                    Sprite.MakeFrame(texture, 26, 6, 2, 2),
                },
                null,
                null,
                null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 28, 6, 2, 2) },
                null,
                null,
                new List<SubTexture> { Sprite.MakeFrame(texture, 30, 6, 2, 2) },
                new List<SubTexture>
                {
                    Sprite.MakeFrame(texture, 28, 6, 2, 2),
                    Sprite.MakeFrame(texture, 30, 6, 2, 2),
                });

                // Coin
                assets[AssetType.CoinSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 28, 1, 1, 1),
                Sprite.MakeFrame(texture, 29, 1, 1, 1),
                Sprite.MakeFrame(texture, 30, 1, 1, 1),
                Sprite.MakeFrame(texture, 31, 1, 1, 1),
                Sprite.MakeFrame(texture, 28, 2, 1, 1),
                Sprite.MakeFrame(texture, 29, 2, 1, 1),
                Sprite.MakeFrame(texture, 30, 2, 1, 1),
                    Sprite.MakeFrame(texture, 31, 2, 1, 1) },
                  null, null, null, null, null, null, null, null);

                // Fist
                assets[AssetType.FistSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 28, 3, 1, 1),
                Sprite.MakeFrame(texture, 29, 3, 1, 1),
                Sprite.MakeFrame(texture, 30, 3, 1, 1),
                    Sprite.MakeFrame(texture, 31, 3, 1, 1) },
                   null, null, null, null, null, null, null, null);

                // Rose
                assets[AssetType.RoseProjectileSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 30, 4, 1, 1),
                Sprite.MakeFrame(texture, 31, 4, 1, 1),
                Sprite.MakeFrame(texture, 30, 5, 1, 1),
                    Sprite.MakeFrame(texture, 31, 5, 1, 1) },
                   null, null, null, null, null, null, null, null);

                // Money Bag
                assets[AssetType.MoneyBagSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 30, 8, 1, 1),
                Sprite.MakeFrame(texture, 31, 8, 1, 1),
                Sprite.MakeFrame(texture, 30, 9, 1, 1),
                Sprite.MakeFrame(texture, 31, 9, 1, 1) },
                  null, null, null, null, null, null, null, null);

                // Tiki Torch
                assets[AssetType.TikiTorchSprite] = new Sprite(1, 1,
                new List<SubTexture> { Sprite.MakeFrame(texture, 30, 12, 1, 1),
                Sprite.MakeFrame(texture, 31, 12, 1, 1),
                Sprite.MakeFrame(texture, 30, 13, 1, 1),
                    Sprite.MakeFrame(texture, 31, 13, 1, 1) },
                   null, null, null, null, null, null, null, null);

            }, true, false, true);
            // The remaining textures use the same three flags as palette.png. They are loaded
            // after the spritesheet call has returned.
            assets[AssetType.TopPanel] = content.LoadTexture("toppanel.png", true, false, true);
            assets[AssetType.Logo] = content.LoadTexture("logo.png", true, false, true);
            assets[AssetType.Cursor] = content.LoadTexture("cursor.png", true, false, true);
            assets[AssetType.PortraitBernie] = content.LoadTexture("portrait-bernie.png", true, false, true);
            assets[AssetType.PortraitTrump] = content.LoadTexture("portrait-donaldtrump.png", true, false, true);
            assets[AssetType.PortraitJordan] = content.LoadTexture("portrait-jimjordan.png", true, false, true);
            assets[AssetType.PortraitMcConnell] = content.LoadTexture("portrait-mitchmcconnell.png", true, false, true);
            assets[AssetType.PortraitCruz] = content.LoadTexture("portrait-tedcruz.png", true, false, true);
            // The fonts take the file base name and extension as separate arguments. These four
            // keys are the ones Loaded reads, so Loaded works only after these lines have run.
            assets[AssetType.MainFontKeyboard] = content.LoadPixelFont("font-keyboard", "png", true, false, true);
            assets[AssetType.MainFontXbox] = content.LoadPixelFont("font-xbox", "png", true, false, true);
            assets[AssetType.MainFontNintendo] = content.LoadPixelFont("font-nintendo", "png", true, false, true);
            assets[AssetType.MainFontPlayStation] = content.LoadPixelFont("font-sony", "png", true, false, true);

            // Inside this class the simple name Audio means the AudioContext field. The
            // namespace-qualified name is needed to reach the other Audio type's Music and
            // Effects.
            MusicManager = SuperBernieWorld.Audio.Music;
            SoundManager = SuperBernieWorld.Audio.Effects;
            // Sets master to 0.5, music to 0.325 and effects to 0.25. Both managers get their
            // volume before any track or sound is loaded with them.
            Audio.MasterVolume = 0.5;
            MusicManager.Volume = 0.325;
            SoundManager.Volume = 0.25;
            // Each track is loaded with MusicManager, the manager whose volume was set just above.
            // All seven music keys go through the same call with a different base name.
            assets[AssetType.MusVictory] = content.LoadMusic("victory", MusicManager);
            assets[AssetType.MusDeath] = content.LoadMusic("death", MusicManager);
            assets[AssetType.MusInvincible] = content.LoadMusic("invincibility", MusicManager);
            assets[AssetType.MusOverworld] = content.LoadMusic("overworld", MusicManager);
            assets[AssetType.MusOverworldFast] = content.LoadMusic("overworld-fast", MusicManager);
            assets[AssetType.MusCastle] = content.LoadMusic("castle", MusicManager);
            assets[AssetType.MusCastleFast] = content.LoadMusic("castle-fast", MusicManager);

            // The sound effects mirror the music: each is loaded with SoundManager, so effects and
            // music get separate managers.
            assets[AssetType.SfxChat] = content.LoadSound("chat", SoundManager);
            assets[AssetType.SfxCoin] = content.LoadSound("coin", SoundManager);
            assets[AssetType.SfxFlag] = content.LoadSound("flag", SoundManager);
            assets[AssetType.SfxJump] = content.LoadSound("jump", SoundManager);
            assets[AssetType.SfxPowDown] = content.LoadSound("powdown", SoundManager);
            assets[AssetType.SfxPowUp] = content.LoadSound("powup", SoundManager);
            assets[AssetType.SfxStomp] = content.LoadSound("stomp", SoundManager);
            assets[AssetType.SfxBounce] = content.LoadSound("bounce", SoundManager);
            assets[AssetType.SfxFire] = content.LoadSound("fire", SoundManager);
            assets[AssetType.SfxShoot] = content.LoadSound("shoot", SoundManager);
            assets[AssetType.SfxReveal] = content.LoadSound("reveal", SoundManager);
        }

       
        /// <summary>
        /// Uses three checks, and each one throws a plain Exception naming the key. The first
        /// catches a key that was never stored, the second a stored null, and the third an object
        /// that is not a T. The third message also gives the requested and actual type names. The
        /// class constraint is what allows the as cast below. Because of that cast, an object of a
        /// type derived from T passes.
        /// </summary>
        public static T Get<T>(AssetType asset) where T : class
        {
            // Before Init the dictionary is null. Here this call fails with a
            // NullReferenceException rather than the not-found message.
            if (!assets.TryGetValue(asset, out object value))
                throw new Exception("Asset not found: " + asset.GetName<AssetType>());
            if (value == null)
                throw new Exception("Asset " + asset.GetName<AssetType>() + " was null");
            // An as cast yields null instead of throwing, which lets the next check report both
            // type names in its message.
            T result = value as T;
            if (result == null)
                throw new Exception("Asset " + asset.GetName<AssetType>() + " was not an instance of type " + typeof(T).Name + " but of type " + value.GetType().Name);
             return result;
        }
        /// <summary>
        /// Catches every exception from Get or Play and writes only its message to the console. A
        /// missing, null or non-Sound key, or a failing playback, never stops the caller. Volume
        /// and pitch both default to 1.0 and are passed straight through to Play.
        /// </summary>
        public static void PlaySound(AssetType asset, double volume = 1.0, double pitch = 1.0)
        {
            try
            {
                Get<Sound>(asset)?.Play(volume, pitch, 0.0, false);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
