// Part of the headless stand-in for the Franca engine: the game container and its run loop. There is
// no window: Run reads one input command a line from standard input and steps simulated frames of
// exactly 1/60 s.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Franca.Audio;
using Franca.Tweening;

namespace Franca
{
    public enum VSyncStyle
    {
        Normal,
        Adaptive
    }

    public class GameContainer
    {
        /// <summary>1/60 s rounded to the nearest tick (166667), as the game's own frame time.</summary>
        static readonly TimeSpan step = TimeSpan.FromTicks(166667);

        readonly int width;
        readonly int height;

        public GameContainer(string anchor, int width, int height)
        {
            this.width = width;
            this.height = height;
            GraphicsDevice = new GraphicsDevice(width, height);
            Content = new ContentManager(GraphicsDevice);
            AudioContext = new AudioContext();
            Input = new InputManager();
        }

        public string Title { get; set; }
        public bool VSync { get; set; }
        public VSyncStyle VSyncStyle { get; set; }
        public bool Resizable { get; set; }
        public bool DisableAltEnter { get; set; }
        public GraphicsDevice GraphicsDevice { get; }
        public ContentManager Content { get; }
        public AudioContext AudioContext { get; }
        public InputManager Input { get; }

        /// <summary>Never raised: the stand-in's window does not change size.</summary>
        public event Action<GameContainer, int, int> OnResolutionChanged;

        public virtual void Init()
        {
        }

        public virtual void LoadContent()
        {
        }

        public virtual void BindKeys()
        {
        }

        /// <summary>Does the queued content loads. Input bindings are not dispatched here.</summary>
        public virtual void Update(TimeSpan gameTime, TimeSpan elapsed)
        {
            Content.Pump();
        }

        public virtual void Render(TimeSpan gameTime, TimeSpan elapsed)
        {
        }

        public virtual void Exit()
        {
        }

        /// <summary>
        /// Runs the game on the commands in Console.In until its end, then calls Exit. Commands:
        /// <c>KEYS [N]</c> (inputs joined by '+': Key names, pad:Button, pad:Axis=value), <c>wait N</c>,
        /// <c>pad VENDOR</c> and <c>screen</c>.
        /// </summary>
        public void Run()
        {
            TextReader input = Console.In;
            Time.Reset();
            Tween.Reset();
            PixelFont.Drawn.Clear();
            Console.WriteLine("window: " + Title + " " + width + "x" + height + " vsync=" + VSync + " style=" + VSyncStyle + " resizable=" + Resizable);
            Init();
            LoadContent();
            BindKeys();
            long frames = 0;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                var keys = new HashSet<Key>();
                var buttons = new HashSet<GamepadButtons>();
                var axes = new List<GamepadAxisValue>();
                int count = 1;
                if (words[0] == "screen" && words.Length == 1)
                {
                    foreach (string text in PixelFont.Drawn)
                    {
                        foreach (string textLine in PixelFont.SplitLines(text))
                        {
                            Console.WriteLine(textLine);
                        }
                    }
                    continue;
                }
                if (words[0] == "pad" && words.Length > 1)
                {
                    Input.Gamepad(0).Vendor = line.Trim().Substring(3).Trim();
                    continue;
                }
                bool ok;
                if (words[0] == "wait")
                {
                    ok = words.Length == 2 && int.TryParse(words[1], NumberStyles.None, CultureInfo.InvariantCulture, out count);
                }
                else
                {
                    ok = words.Length <= 2 && ParseInputs(words[0], keys, buttons, axes)
                        && (words.Length == 1 || int.TryParse(words[1], NumberStyles.None, CultureInfo.InvariantCulture, out count));
                }
                if (!ok)
                {
                    Console.WriteLine("unknown command: " + line.Trim());
                    continue;
                }
                for (int i = 0; i < count; i++)
                {
                    frames++;
                    TimeSpan total = step * frames;
                    Input.SetFrame(keys, buttons, axes);
                    Update(total, step);
                    PixelFont.Drawn.Clear();
                    Render(total, step);
                }
            }
            Exit();
        }

        static bool ParseInputs(string names, HashSet<Key> keys, HashSet<GamepadButtons> buttons, List<GamepadAxisValue> axes)
        {
            foreach (string name in names.Split('+'))
            {
                if (!name.StartsWith("pad:"))
                {
                    if (!Enum.IsDefined(typeof(Key), name))
                    {
                        return false;
                    }
                    keys.Add(Enum.Parse<Key>(name));
                    continue;
                }
                string[] parts = name.Substring(4).Split('=');
                if (parts.Length == 1 && Enum.IsDefined(typeof(GamepadButtons), parts[0]))
                {
                    buttons.Add(Enum.Parse<GamepadButtons>(parts[0]));
                }
                else if (parts.Length == 2 && Enum.IsDefined(typeof(GamepadAxis), parts[0])
                    && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                {
                    axes.Add(new GamepadAxisValue { Type = Enum.Parse<GamepadAxis>(parts[0]), Value = value });
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
