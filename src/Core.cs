/*
 * Holds the game's shared static state: the graphics device, container and content references that
 * Container.LoadContent sets, the current controller type that selects a prompt font, and the
 * random generator. It also owns a pair of screen-sized render targets that drawing cycles
 * through, and events that pass spawned entities and particles to their subscribers. It keeps the
 * master volume in local storage as a whole-number percentage. Init must run before Random or
 * volume storage is used, and CreateRenderTargets must run before SwitchRenderTargets.
 */
using Franca;
using Franca.Tweening;
using Coroutines;
using System;
using System.Collections.Generic;
using System.Linq;
using SuperBernieWorld.Entities;

namespace SuperBernieWorld
{
    public static class Core
    {
        public const bool ThrowCoroutines = false;

        static bool isRendering;

        static PixelFont mainFontXbox;
        static PixelFont mainFontKeyboard;
        static PixelFont mainFontNintendo;
        static PixelFont mainFontPlayStation;

        public static GraphicsDevice GraphicsDevice { get; set; }
        public static Container Container { get; set; }
        public static ContentManager Content { get; set; }

        public static BernieState BernieState { get; set; }

        public static RNG Random { get; set; }

        static CoroutinePool coroutines = new CoroutinePool();
        static RenderTweenManager renderTweens = new RenderTweenManager();

        /// <summary>
        /// Starts as Keyboard and changes only through SwitchControllerType, which Container calls
        /// on input.
        /// </summary>
        static ControllerType controllerType = ControllerType.Keyboard;

        public static Maps.TileID CoinTile { get; set; }

        public static bool GodMode { get; set; }

        public static bool AntiGrav { get; set; }

        public const int TileSize = 16;

        public const int ScreenWidth = 256;
        public const int ScreenHeight = 240;
        public const int DrawTilesX = 18;
        public const int KillPlaneY = 19;
        public const int StarBlockMinID = 32;
        public const int StarBlockMaxID = 35;

        /// <summary>
        /// Private-use characters mapped to prompt glyphs in the pixel fonts; each controller
        /// font can draw them differently.
        /// </summary>
        public const char ChrLeft = (char)0xE100;
        public const char ChrRight = (char)0xE101;
        public const char ChrDown = (char)0xE102;
        public const char ChrUp = (char)0xE103;
        public const char ChrAltBtn = (char)0xE104;
        public const char ChrMainBtn = (char)0xE105;
        public const char ChrAltBtn2 = (char)0xE106;
        public const char ChrMainBtn2 = (char)0xE107;
        public const char ChrLeft2 = (char)0xE108;
        public const char ChrRight2 = (char)0xE109;
        public const char ChrDown2 = (char)0xE10A;
        public const char ChrFullscreen = (char)0xE11F;

        public static Coroutines.CoroutinePool Coroutines { get { return coroutines; } }
        public static RenderTweenManager RenderTweens { get { return renderTweens; } }

        public static ControllerType ControllerType { get { return controllerType; } }

        /// <summary>
        /// Any controller type not listed falls back to the keyboard font; all four fonts stay null
        /// until InitFonts runs.
        /// </summary>
        public static PixelFont MainFont { 
            get
            {
                switch (controllerType)
                {
                    case ControllerType.Keyboard:
                    default:
                        return mainFontKeyboard;
                    case ControllerType.XInputGamepad:
                    case ControllerType.XboxGamepad:
                        return mainFontXbox;
                    case ControllerType.NintendoProGamepad:
                    case ControllerType.SnesUsbGamepad:
                        return mainFontNintendo;
                    case ControllerType.PlayStationGamepad:
                        return mainFontPlayStation;
                }
            }
        }

        /// <summary>
        /// Without local storage available, localStorage stays null, and LoadStoredVolume and
        /// SaveVolume then do nothing.
        /// </summary>
        public static void Init()
        {
            if (Franca.IO.LocalStorage.Available)
            {
                localStorage = new Franca.IO.Storage(localStorageRoot);
            }
            Random = new RNG();
        }

        public static event Action<Entity> OnSpawnEntity;

        /// <summary>
        /// Only raises OnSpawnEntity; with no subscriber the entity is dropped.
        /// </summary>
        public static void SpawnEntity(Entity entity)
        {
            OnSpawnEntity?.Invoke(entity);
        }

        public static event Action<Particle> OnSpawnParticle;

        public static void SpawnParticle(Particle p)
        {
            OnSpawnParticle?.Invoke(p);
        }

        public static void InitFonts(PixelFont mainKeyboard, PixelFont mainXbox, PixelFont mainNintendo, PixelFont mainPlayStation)
        {
            mainFontKeyboard = mainKeyboard;
            mainFontXbox = mainXbox;
            mainFontNintendo = mainNintendo;
            mainFontPlayStation = mainPlayStation;
        }

        public static void SwitchControllerType(ControllerType type)
        {
            controllerType = type;
        }

        static RenderTarget currentTarget;

        public static RenderTarget CurrentTarget { get { return currentTarget; } }

        static RenderTarget lastTarget;

        public static RenderTarget LastTarget { get { return lastTarget; } }

        static List<RenderTarget> renderTargets;
        static int renderTargetIndex;

        /// <summary>
        /// A target that fails to dispose is logged and skipped, so the rest are still disposed.
        /// </summary>
        public static void DisposeRenderTargets()
        {
            System.Console.WriteLine("Disposing fullscreen rendertargets");
            if (renderTargets != null)
            {
                foreach (var renderTarget in renderTargets)
                {
                    try
                    {
                        renderTarget.Dispose();
                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine("Could not dispose fullscreen rendertarget: " + e.ToStringInvariant());
                    }
                }
            }
        }

        public static void CreateRenderTargets(int width, int height)
        {
            // Frees the previous pair first, so calling this again at a new size replaces them
            // rather than leaving them undisposed.
            DisposeRenderTargets();

            System.Console.WriteLine("Creating new rendertargets at " + width.ToStringInvariant() + "x" + height.ToStringInvariant());

            renderTargetIndex = 0;
            renderTargets = new List<RenderTarget>(2);
            for (int i = 0; i < 2; i++)
            {
                renderTargets.Add(new RenderTarget(width, height));
            }
        }

        /// <summary>
        /// With no argument, returns the target at renderTargetIndex and advances the index,
        /// wrapped to the two targets: from 0 it returns target 0 and moves to 1, and the next call
        /// returns target 1 and moves back to 0. An explicit target becomes current without moving
        /// the index. In both cases lastTarget receives the previous current target.
        /// </summary>
        public static RenderTarget SwitchRenderTargets(RenderTarget target = null)
        {
            lastTarget = currentTarget;
            if (target == null)
            {
                var next = renderTargets[renderTargetIndex];
                renderTargetIndex = (renderTargetIndex + 1).Wrap(2);
                currentTarget = next;
            }
            else
            {
                currentTarget = target;
            }
            return currentTarget;
        }

        /// <summary>
        /// Clears only the two references; the index is kept, so the cycle carries on across
        /// frames.
        /// </summary>
        public static void ResetRenderTargets()
        {
            lastTarget = null;
            currentTarget = null;
        }

        static Franca.IO.Storage localStorage;
        const string localStorageRoot = "SuperBernieWorld";

        /// <summary>
        /// The volume is stored as a percentage, so a saved "75" sets MasterVolume to 0.75. Nothing
        /// changes when storage is missing, the key is absent or the text does not parse.
        /// </summary>
        public static void LoadStoredVolume()
        {
            double volume;
            if (localStorage != null && localStorage.Contains("volume") && Calc.TryParseNumber(localStorage.ReadText("volume"), out volume))
            {
                Audio.MasterVolume = volume / 100;
            }
        }

        public static void SaveVolume()
        {
            if (localStorage != null)
            {
                // Example: a master volume of 0.756 is written as "76".
                localStorage.Write("volume", (Audio.MasterVolume * 100).Round().ToStringInvariant());
            }
        }

    }
}
