/*
 * Runs the game loop around a current Mode. It binds keyboard and gamepad input to handlers that
 * forward to the mode, switches modes through a faded transition, and draws the mode's
 * low-resolution picture scaled onto the window. Update waits until content is ready, starts a
 * Disclaimer, and then each frame applies any pending mode change, advances time and tweens,
 * processes input, polls thumbsticks and updates the mode. StartGame, StartTitle and ChangeMode
 * only queue a mode in nextMode, which takes effect in the next Update.
 */
using Franca;
using Franca.Texturing;
using System;
using System.Collections.Generic;
using Franca.Tweening;
using Franca.Audio;
using ContentManager = Franca.ContentManager;

namespace SuperBernieWorld
{
    public class Container : GameContainer
    {
        SpriteBatch batch;
        List<string> args;

        /// <summary>
        /// Stays false until Content reports ready; until then Update stops after the base call and
        /// Render draws only the base.
        /// </summary>
        bool loaded;
        Mode mode;
        /// <summary>
        /// Pending mode, consumed and cleared by the next Update, which starts the transition to
        /// it.
        /// </summary>
        Mode nextMode;

        /// <summary>
        /// Three steps: fade out, pause, fade in; the old mode is swapped for the new one at the
        /// end of the fade out.
        /// </summary>
        TweenSequence transition;

        const double transitionFadeSeconds = 1.0;
        const double transitionPauseSeconds = 0.5;

        /// <summary>
        /// False before the first mode change and again once the sequence completes; while true,
        /// the bound input handlers return early, Time receives zero game time and the mode is not
        /// updated.
        /// </summary>
        public bool Transitioning
        {
            get
            {
                return transition != null && transition.State != Franca.Tweening.TweenState.Completed;
            }
        }

        /// <summary>
        /// Brightness multiplier for the final draw, 1 for full and 0 for black, driven by the
        /// transition tween.
        /// </summary>
        double screenAlpha = 1.0;

        Dictionary<GamepadAxis, double> lastAxisValue;
        /// <summary>
        /// Stick deflection, by magnitude, at which an axis counts as a direction; for example,
        /// -0.4 counts as Left and 0.3 counts as nothing.
        /// </summary>
        const double axisThreshold = 0.33;

        /// <summary>
        /// Accept and Cancel report a primary press only for these buttons and the keys below;
        /// other bound inputs, such as Space, Enter or Start, pass false.
        /// </summary>
        List<GamepadButtons> primaryAcceptButtons = new List<GamepadButtons>() {GamepadButtons.A, GamepadButtons.Y};
        List<GamepadButtons> primaryCancelButtons = new List<GamepadButtons>() {GamepadButtons.X, GamepadButtons.B};

        List<Key> primaryAcceptKeys = new List<Key>() { Key.X };
        List<Key> primaryCancelKeys = new List<Key>() { Key.Z };


        public Container(string anchor, int width, int height, List<string> args) : base(anchor, width, height)
        {
            this.args = args;
            // VSync is on unless Program.NoVSync is set; AdaptiveVSync changes only the style.
            VSync = !Program.NoVSync;
            Title = "Super Bernie World";
            Resizable = true;


            if (Program.AdaptiveVSync)
            {
                VSyncStyle = VSyncStyle.Adaptive;
            }

            // Keyed by every stick axis; Update reads any other axis a gamepad reports, such as
            // a trigger, as 0.
            lastAxisValue = new Dictionary<GamepadAxis, double>()
            {
                { GamepadAxis.LeftThumbX, 0.0 },
                { GamepadAxis.LeftThumbY, 0.0 },
                { GamepadAxis.RightThumbX, 0.0 },
                { GamepadAxis.RightThumbY, 0.0 }
            };

            // Keeps the viewport at the full window size after a resize; Render centres the scaled
            // picture within it.
            OnResolutionChanged += Container_OnResolutionChanged;
        }

        void Container_OnResolutionChanged(GameContainer container, int width, int height)
        {
            GraphicsDevice.Viewport = new Rectangle(0, 0, width, height);
        }

        /// <summary>
        /// Each direction key is bound twice: Repeated events go to Move, which keeps firing while
        /// the key is held, and Pressed events go to Navigate, so a single press both steps a menu
        /// and moves. The main and alternate buttons likewise send Repeated events to MainButton or
        /// AltButton and Pressed events to Accept or Cancel.
        /// </summary>
        public override void BindKeys()
        {
            System.Console.WriteLine("Binding keys");

            base.BindKeys();

            // Set on each of the four gamepad slots that Update polls.
            Input.Gamepad(0).DisplayMappingWarning = true;
            Input.Gamepad(1).DisplayMappingWarning = true;
            Input.Gamepad(2).DisplayMappingWarning = true;
            Input.Gamepad(3).DisplayMappingWarning = true;

            Input.SetDeadzoneProcessing(DeadzoneProcessingStyle.Axial);

            // Presses for commands that should keep scrolling when held

            //Keyboard arrows
            Input.Bind(Key.Up, InputType.Repeated, Move, InputDirection.Up);
            Input.Bind(Key.Down, InputType.Repeated, Move, InputDirection.Down);
            Input.Bind(Key.Left, InputType.Repeated, Move, InputDirection.Left);
            Input.Bind(Key.Right, InputType.Repeated, Move, InputDirection.Right);

            //Keyboard arrows for menu navigation
            Input.Bind(Key.Left, InputType.Pressed, Navigate, InputDirection.Left);
            Input.Bind(Key.Up, InputType.Pressed, Navigate, InputDirection.Up);
            Input.Bind(Key.Right, InputType.Pressed, Navigate, InputDirection.Right);
            Input.Bind(Key.Down, InputType.Pressed, Navigate, InputDirection.Down);

            //Keyboard IJKL
            Input.Bind(Key.I, InputType.Repeated, Move, InputDirection.Up);
            Input.Bind(Key.K, InputType.Repeated, Move, InputDirection.Down);
            Input.Bind(Key.J, InputType.Repeated, Move, InputDirection.Left);
            Input.Bind(Key.L, InputType.Repeated, Move, InputDirection.Right);

            //Keyboard IJKL for menu navigation
            Input.Bind(Key.J, InputType.Pressed, Navigate, InputDirection.Left);
            Input.Bind(Key.I, InputType.Pressed, Navigate, InputDirection.Up);
            Input.Bind(Key.L, InputType.Pressed, Navigate, InputDirection.Right);
            Input.Bind(Key.K, InputType.Pressed, Navigate, InputDirection.Down);

            Input.Bind(primaryAcceptKeys[0], InputType.Repeated, MainButton);
            Input.Bind(primaryCancelKeys[0], InputType.Repeated, AltButton);

            // Keyboard: Main button accepts, Alternate button cancels
            Input.Bind(primaryAcceptKeys[0], InputType.Pressed, Accept);
            Input.Bind(primaryCancelKeys[0], InputType.Pressed, Cancel);

            // Keyboard: Space/Enter accepts, Backspace/Escape cancels
            Input.Bind(Key.Space, InputType.Pressed, Accept);
            Input.Bind(Key.Enter, InputType.Pressed, Accept);
            Input.Bind(Key.Backspace, InputType.Pressed, Cancel);
            Input.Bind(Key.Escape, InputType.Pressed, Cancel);

            // Gamepad: D-Pad for movement
            Input.Bind(GamepadButtons.DpadUp, InputType.Repeated, Move, InputDirection.Up);
            Input.Bind(GamepadButtons.DpadDown, InputType.Repeated, Move, InputDirection.Down);
            Input.Bind(GamepadButtons.DpadLeft, InputType.Repeated, Move, InputDirection.Left);
            Input.Bind(GamepadButtons.DpadRight, InputType.Repeated, Move, InputDirection.Right);

            // Gamepad: D-Pad for menu navigation
            Input.Bind(GamepadButtons.DpadLeft, InputType.Pressed, Navigate, InputDirection.Left);
            Input.Bind(GamepadButtons.DpadUp, InputType.Pressed, Navigate, InputDirection.Up);
            Input.Bind(GamepadButtons.DpadRight, InputType.Pressed, Navigate, InputDirection.Right);
            Input.Bind(GamepadButtons.DpadDown, InputType.Pressed, Navigate, InputDirection.Down);

            // Main button accepts, Alternate button cancels
            Input.Bind(GamepadButtons.X, InputType.Repeated, AltButton);
            Input.Bind(GamepadButtons.A, InputType.Repeated, MainButton);
            Input.Bind(GamepadButtons.B, InputType.Repeated, AltButton);
            Input.Bind(GamepadButtons.Y, InputType.Repeated, MainButton);
            Input.Bind(GamepadButtons.X, InputType.Pressed, Cancel);
            Input.Bind(GamepadButtons.A, InputType.Pressed, Accept);
            Input.Bind(GamepadButtons.B, InputType.Pressed, Cancel);
            Input.Bind(GamepadButtons.Y, InputType.Pressed, Accept);

            // Gamepad: Start accepts, Select cancels
            Input.Bind(GamepadButtons.Select, InputType.Pressed, Cancel);
            Input.Bind(GamepadButtons.Start, InputType.Pressed, Accept);

            // Debug: F1 grows Bernie, F2 shrinks him, F3 gives the fist.
            if (args.Contains("--debug"))
            {
                // The cast gives null outside a Game mode, so these keys then do nothing.
                Input.Bind(Key.F1, InputType.Pressed, e => (mode as Game)?.Embiggen());
                Input.Bind(Key.F2, InputType.Pressed, e => (mode as Game)?.Ensmallen());
                Input.Bind(Key.F3, InputType.Pressed, e => (mode as Game)?.Emfisten());
            }

        }

        /// <summary>
        /// Like the other bound handlers, this ignores input during a transition, records which
        /// device was used before forwarding, and drops the event while no mode exists.
        /// </summary>
        void Move(InputEvent e)
        {
            if (Transitioning)
            {
                return;
            }
            ChangeInputDevice(e);
            if (mode != null)
            {
                mode.Move((InputDirection)e.Info);
            }
        }

        void Navigate(InputEvent e)
        {
            if (Transitioning)
            {
                return;
            }
            ChangeInputDevice(e);
            if (mode != null)
            {
                mode.Navigate((InputDirection)e.Info);
            }
        }

        void Accept(InputEvent e)
        {
            if (Transitioning)
            {
                return;
            }
            ChangeInputDevice(e);
            if (mode != null)
            {
                mode.OpenUrl(InputDevice.Keyboard);
                // The flag is true for the X key or the A or Y button; Space, Enter and Start give
                // false.
                mode.Accept((e.KeyBind != null && primaryAcceptKeys.Contains(e.KeyBind.Value.PhysicalKey)) || (e.GamepadBind != null && primaryAcceptButtons.Contains(e.GamepadBind.Value.Button)));
            }
        }

        void Cancel(InputEvent e)
        {
            if (Transitioning)
            {
                return;
            }
            ChangeInputDevice(e);
            if (mode != null)
            {
                // The flag is true for the Z key or the X or B button; Backspace, Escape and
                // Select give false.
                mode.Cancel((e.KeyBind != null && primaryCancelKeys.Contains(e.KeyBind.Value.PhysicalKey)) || (e.GamepadBind != null && primaryCancelButtons.Contains(e.GamepadBind.Value.Button)));
            }
        }

        void MainButton(InputEvent e)
        {
            if (Transitioning)
            {
                return;
            }
            ChangeInputDevice(e);
            if (mode != null)
            {
                // Passes whether the button is being held, since these handlers receive Repeated
                // events.
                mode.MainButton(e.IsHeld());
            }
        }

        void AltButton(InputEvent e)
        {
            if (Transitioning)
            {
                return;
            }
            ChangeInputDevice(e);
            if (mode != null)
            {
                mode.AltButton(e.IsHeld());
            }
        }

        /// <summary>
        /// A null event is ignored and leaves the controller type unchanged.
        /// </summary>
        public void ChangeInputDevice(InputEvent e)
        {
            if (e == null)
            {
                return;
            }
            ChangeInputDevice(e.Device, e.Gamepad);
        }

        /// <summary>
        /// Chooses the controller type in up to three tries and keeps the first match: the
        /// gamepad's vendor string, then its GUID, then the platform the game runs on, with
        /// XInputGamepad as the last fallback. A keyboard event selects Keyboard; a gamepad event
        /// without a gamepad, or any other device, changes nothing. Core uses the result to pick
        /// the font for on-screen prompts.
        /// </summary>
        public void ChangeInputDevice(InputDevice device, Gamepad gp)
        {
            switch (device)
            {
                case InputDevice.Keyboard:
                    Core.SwitchControllerType(ControllerType.Keyboard);
                    break;
                case InputDevice.Gamepad:
                    if (gp != null)
                    {
                        // First check the vendor
                        bool vendorFound = false;
                        switch (gp.Vendor)
                        {
                            case "Microsoft":
                                Core.SwitchControllerType(ControllerType.XboxGamepad);
                                vendorFound = true;
                                break;
                            case "SNES USB":
                                Core.SwitchControllerType(ControllerType.SnesUsbGamepad);
                                vendorFound = true;
                                break;
                            case "Nintendo":
                                Core.SwitchControllerType(ControllerType.NintendoProGamepad);
                                vendorFound = true;
                                break;
                            case "Sony":
                                Core.SwitchControllerType(ControllerType.PlayStationGamepad);
                                vendorFound = true;
                                break;
                            default:
                                break;
                        }
                        // Reached only when no vendor string matched; every listed GUID selects
                        // SnesUsbGamepad.
                        if (!vendorFound)
                        {
                            // A more specific check, for any controller which tells us nothing about the vendor
                            switch (gp.Guid)
                            {
                                case "83056020": // SNES
                                case "8f0e1330": // NES
                                case "100801e5": // N64/GameCube
                                case "79001100": // Genesis
                                case "9b280300": // PCEngine/Amiga
                                    Core.SwitchControllerType(ControllerType.SnesUsbGamepad);
                                    vendorFound = true;
                                    break;
                            }
                        }
                        // Last resort: the platform name decides, and any platform not listed gets
                        // XInputGamepad.
                        if (!vendorFound)
                        {
                            // We can't get specific information at the moment, so instead rely on what's been hardcoded
                            switch (Franca.Platform.OS)
                            {
                                case "Switch":
                                    Core.SwitchControllerType(ControllerType.NintendoProGamepad);
                                    break;
                                case "Xbox 360":
                                case "Xbox One":
                                    Core.SwitchControllerType(ControllerType.XboxGamepad);
                                    break;
                                case "PlayStation 4":
                                case "PlayStation 3":
                                case "PS Vita":
                                    Core.SwitchControllerType(ControllerType.PlayStationGamepad);
                                    break;
                                default:
                                    Core.SwitchControllerType(ControllerType.XInputGamepad);
                                    break;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Order matters here. Audio.Init sets the context that MasterVolume uses, and Core.Init
        /// opens local storage, so both must run before LoadStoredVolume reads the saved volume.
        /// Any failure while loading the volume is swallowed, and the default volume stays.
        /// </summary>
        public override void LoadContent()
        {
            System.Console.WriteLine("Loading cutscenes");
            Cutscenes.Init();
            System.Console.WriteLine("Loading content");
            base.LoadContent();

            GraphicsDevice.DefaultFontManager = new SpriteFontManager(GraphicsDevice);
            batch = new SpriteBatch(GraphicsDevice);

            System.Console.WriteLine("Initializing audio");
            Audio.Init(AudioContext);

            System.Console.WriteLine("Setting references");
            Core.GraphicsDevice = GraphicsDevice;
            Core.Container = this;
            Core.Content = Content;
            System.Console.WriteLine("Initializing Core");
            Core.Init();
            // Both targets are ScreenWidth by ScreenHeight, 256 by 240, and Render takes the next
            // one of the pair each frame.
            System.Console.WriteLine("Creating render targets");
            // The low-resolution picture that Render scales up.
            Core.CreateRenderTargets(Core.ScreenWidth, Core.ScreenHeight);
            System.Console.WriteLine("Initializing assets");
            Assets.Init(Content, AudioContext);

            try
            {
                Core.LoadStoredVolume();
            }
            catch
            {
            }

        }

        /// <summary>
        /// The level index is world * 3 + level, e.g. world 1, level 2 gives 5. Labels are
        /// one-based, and each world's first level plays the world's intro cutscene first. World 0
        /// resets Bernie to Small.
        /// </summary>
        public void StartGame(int world = 0, int level = 0)
        {
            if (world == 0)
            {
                Core.BernieState = BernieState.Small;
            }

            // Example: StartGame(1, 0) queues a Cutscene of Cutscenes.Scenes[1], then a PreLevel
            // given 2 and 1, then a Game with index 3. StartGame(2, 1) skips the cutscene and
            // queues index 7, given 3 and 2.
            if (level == 0)
            {
                nextMode = new Cutscene(this, new PreLevel(this, new Game(this, (world * 3 + level)), world + 1, level + 1), Cutscenes.Scenes[world]);
            }
            else
            {
                nextMode = new PreLevel(this, new Game(this, (world * 3 + level)), world + 1, level + 1);
            }
        }

        public void StartTitle()
        {
            nextMode = new Titlescreen(this);
        }

        /// <summary>
        /// Queued like StartGame and StartTitle; only the last request made before the next Update
        /// is used.
        /// </summary>
        public void ChangeMode(Mode mode)
        {
            nextMode = mode;
        }

        public override void Update(TimeSpan gameTime, TimeSpan elapsed)
        {
            base.Update(gameTime, elapsed);
            // On the first ready frame, Assets is told loading is done and the Disclaimer starts,
            // so mode is non-null for everything below.
            if (!loaded)
            {
                if (!Content.IsContentReady)
                {
                    return;
                }

                loaded = true;
                Assets.Loaded();
                mode = new Disclaimer(this);
                mode.Start();
            }

            if (nextMode != null)
            {
                // Copied to a local so the tween's callback keeps this target even though nextMode
                // is cleared at once.
                Mode savedNext = nextMode;
                nextMode = null;

                // Fades out over transitionFadeSeconds, or instantly if the current mode's
                // DoTransition is false. It then stops the old mode, starts the new one and stops
                // all music instances. After a 0.5 pause, it fades back in over a third of
                // transitionFadeSeconds, or instantly if the new mode skips transitions.
                transition = Tween.Sequence(
                    Tween.Double().From(1.0).To(0.0).Duration(mode.DoTransition ? transitionFadeSeconds : 0.0).OnTick((v) => screenAlpha = v).OnFinish(() => { mode.Stop(); mode = savedNext; mode.Start(); SuperBernieWorld.Audio.Music.StopAllInstances(); }),
                    Tween.Pause(transitionPauseSeconds),
                    Tween.Double().From(0.0).To(1.0).OnTick((v) => screenAlpha = v).Duration(savedNext.DoTransition ? transitionFadeSeconds / 3.0 : 0.0)
                );

                transition.Start();
            }

            // Game time stands still during a transition; otherwise the mode supplies its elapsed
            // game time through GetElapsedGameTime.
            Time.Update(Transitioning ? TimeSpan.Zero : mode.GetElapsedGameTime(elapsed), elapsed);

            Tween.Update(Time.Game, gameTime);

            Input.ProcessInput(Time.Real);

            // Thumbsticks on all four gamepad slots are read every frame, including during
            // transitions. Navigate fires only on the frame an axis crosses the threshold, judged
            // against last frame's strongest value for that axis across all pads. Move fires on
            // every frame the axis stays past it. Example: LeftThumbX at 0.1 and then 0.5 gives
            // Navigate and Move Right, and a further 0.5 gives only Move. A positive Y value maps
            // to Down.
            if (mode != null)
            {
                double maxX = 0.0, maxY = 0.0, maxRX = 0.0, maxRY = 0.0;
                for (int i = 0; i < 4; i++)
                {
                    var gamepad = Input.Gamepad(i);
                    
                    foreach (var axis in gamepad.Axes)
                    {
                        var axisType = axis.Type;
                        var value = axis.Value;
                        if (Math.Abs(lastAxisValue.GetValueOrDefault(axisType)) < axisThreshold)
                        {
                            if (axisType == GamepadAxis.LeftThumbX || axisType == GamepadAxis.RightThumbX)
                            {
                                if (Math.Abs(value) >= axisThreshold)
                                {
                                    ChangeInputDevice(InputDevice.Gamepad, gamepad);
                                    mode.Navigate((value < 0.0) ? InputDirection.Left : InputDirection.Right);
                                }
                            }
                            if (axisType == GamepadAxis.LeftThumbY || axisType == GamepadAxis.RightThumbY)
                            {
                                if (Math.Abs(value) >= axisThreshold)
                                {
                                    ChangeInputDevice(InputDevice.Gamepad, gamepad);
                                    mode.Navigate((value > 0.0) ? InputDirection.Down : InputDirection.Up);
                                }
                            }
                        }
                        if (Math.Abs(value) >= axisThreshold)
                        {
                            if (axisType == GamepadAxis.RightThumbX|| axisType == GamepadAxis.LeftThumbX)
                            {
                                ChangeInputDevice(InputDevice.Gamepad, gamepad);
                                mode.Move((value > 0.0) ? InputDirection.Right : InputDirection.Left);
                            }
                            if (axisType == GamepadAxis.LeftThumbY || axisType == GamepadAxis.RightThumbY)
                            {
                                ChangeInputDevice(InputDevice.Gamepad, gamepad);
                                mode.Move((value > 0.0) ? InputDirection.Down : InputDirection.Up);
                            }
                        }
                        // For each stick axis, keeps the signed value with the largest magnitude
                        // over all pads; the default branch ignores axes other than RightThumbY,
                        // such as triggers.
                        switch (axisType)
                        {
                            case GamepadAxis.LeftThumbX:
                                if (Math.Abs(value) > Math.Abs(maxX))
                                {
                                    maxX = value;
                                }
                                break;
                            case GamepadAxis.LeftThumbY:
                                if (Math.Abs(value) > Math.Abs(maxY))
                                {
                                    maxY = value;
                                }
                                break;
                            case GamepadAxis.RightThumbX:
                                if (Math.Abs(value) > Math.Abs(maxRX))
                                {
                                    maxRX = value;
                                }
                                break;
                            default: // RightThumbY
                                if (axisType == GamepadAxis.RightThumbY && Math.Abs(value) > Math.Abs(maxRY))
                                {
                                    maxRY = value;
                                }
                                break;
                        }
                    }
                }
                // Saved as the previous-frame values for next frame's edge check.
                lastAxisValue[GamepadAxis.LeftThumbX] = maxX;
                lastAxisValue[GamepadAxis.LeftThumbY] = maxY;
                lastAxisValue[GamepadAxis.RightThumbX] = maxRX;
                lastAxisValue[GamepadAxis.RightThumbY] = maxRY;
            }
           
            if (mode != null && !Transitioning)
            {
                mode.Update();
            }
            // Coroutines resume on every frame once content is loaded, including during
            // transitions.
            Core.Coroutines.ResumeAll();
        }

        public override void Render(TimeSpan gameTime, TimeSpan elapsed)
        {
            GraphicsDevice.Clear(Color.Black);
            
            if (!loaded || mode == null)
            {
                base.Render(gameTime, elapsed);
                return;
            }

            // Clears both target references, then takes the next target in the two-target cycle
            // for the mode to draw into.
            Core.ResetRenderTargets();
            using (GraphicsDevice.SetRenderTarget(Core.SwitchRenderTargets()))
            {
                mode.Render(batch);
            }

            // Reads whichever target is current once the mode has drawn. Scale is the smaller fit
            // of height and width. For a 1280 by 720 window: 720 / 240 = 3 and 1280 / 256 = 5, so
            // a scale of 3 gives a 768 by 720 rectangle at x 256, y 0.
            var target = Core.CurrentTarget;
            var scale = Math.Min(GraphicsDevice.Viewport.Height / target.Height, GraphicsDevice.Viewport.Width / target.Width);
            var rectangle = new Rectangle((GraphicsDevice.Viewport.Width - (target.Width * scale))/2, (GraphicsDevice.Viewport.Height - (target.Height * scale)) / 2, target.Width * scale, target.Height * scale);
            batch.Begin(Franca.BatchSortMode.Deferred, Franca.TextureFilter.LinearMipPointPoint, Franca.TextureWrap.LinearMipPointPoint);
            // The mode's own Alpha and the transition's screenAlpha both dim the whole picture.
            batch.Draw(target, rectangle, Color.White * mode.Alpha * screenAlpha, Franca.SpriteEffects.None, 0.0f);
            batch.End();

            base.Render(gameTime, elapsed);
        }

        /// <summary>
        /// Frees the render targets and the sprite batch made in LoadContent before the base exit.
        /// </summary>
        public override void Exit()
        {
            System.Console.WriteLine("Exiting");
            Core.DisposeRenderTargets();
            batch.Dispose();
            base.Exit();
        }

        public override void Init()
        {
            System.Console.WriteLine("Initializing container");
            base.Init();
        }

        public void TryOpenUrl(string url, InputDevice device)
        {
            Franca.Platform.OpenUrl(url);
        }
    }
}
