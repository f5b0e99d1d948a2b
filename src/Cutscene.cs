/*
 * Plays a series of dialogue lines, each a portrait above text that types out, and then switches
 * to a stored next mode. Each line runs as a coroutine built from ShowDialogue. Update resumes it
 * once per frame, and when it ends, Next starts the following line or, after the last one, changes
 * mode. Accept, Navigate and a primary Cancel only set the skip flag, which the coroutine reads
 * either to finish typing or to leave a fully shown line. A non-primary Cancel goes straight to
 * the next mode and turns off the transition. Cutscenes holds the fixed scene list, filled by
 * Init.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Coroutines;
using Franca;

namespace SuperBernieWorld
{
    public class Cutscene : Mode
    {
        /// <summary>
        /// Finish sets canceled before changing mode, so skipping the whole cutscene reports no
        /// transition.
        /// </summary>
        public override bool DoTransition
        {
            get
            {
                return !canceled;
            }
        }

        private Dialogue[] dialogue;
        private Mode nextMode;

        private int lineIndex;

        private Dialogue current;
        /// <summary>
        /// Number of characters drawn; the coroutine writes it and Render reads it.
        /// </summary>
        private int visLen;
        private bool skip;
        private bool canceled;
        /// <summary>
        /// Guards Next so that running past the last line changes mode only once, even if Update
        /// keeps running.
        /// </summary>
        private bool finished;

        private Coroutine<int> co;

        /// <summary>
        /// The constructor creates the first line's coroutine but does not resume it; its first
        /// step happens in Start. With an empty dialogue array, Next changes mode from inside the
        /// constructor.
        /// </summary>
        public Cutscene(Container parent, Mode nextMode, params Dialogue[] dialogue) : base(parent)
        {
            Console.WriteLine("Creating 'Cutscene' mode");
            this.dialogue = dialogue;
            this.nextMode = nextMode;
            lineIndex = -1;
            Next();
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

        public override void Accept(bool primaryButton)
        {
            Skip();
        }

        public override void OpenUrl(InputDevice device)
        {
            
        }

        public override void Cancel(bool primaryButton)
        {
            if (primaryButton)
            {
                Skip();
            }
            else
            {
                Finish();
            }
        }

        public override void Navigate(InputDirection dir)
        {
            Skip();
        }

        private void Skip()
        {
            skip = true;
        }

        private void Next()
        {
            lineIndex++;
            if (lineIndex >= dialogue.Length)
            {
                if (!finished)
                {
                    Parent.ChangeMode(nextMode);
                    finished = true;
                }
            }
            else
            {
                co = Coroutine.Create<int>(ShowDialogue(dialogue[lineIndex]));
            }
        }

        public override void Start()
        {
            Console.WriteLine("Starting 'Cutscene' mode");
            co.Resume(null);
        }

        private void Finish()
        {
            canceled = true;
            Parent.ChangeMode(nextMode);
        }

        /// <summary>
        /// A line's coroutine ends only when a skip arrives after the line is fully shown. The next
        /// line's coroutine is created here and first resumed on the following Update.
        /// </summary>
        public override void Update()
        {
            co.Resume(null);
            if (co.Status == CoStatus.Ended)
            {
                Next();
            }
        }

        /// <summary>
        /// Text is revealed by a fixed-step accumulator: each 1/30 second of real time adds one
        /// character, so a 0.1-second frame adds 3. The chat sound plays at most once per frame,
        /// when the count reaches a multiple of 3, with a third argument of 1.0 for the
        /// PortraitBernie portrait and 0.75 for any other. A skip during typing breaks out and
        /// shows the whole text, and skip is then cleared, so a second press is needed to end the
        /// line.
        /// </summary>
        private IEnumerable<int> ShowDialogue(Dialogue dialogue)
        {
            current = dialogue;

            TimeSpan accumulator = TimeSpan.Zero;
            var textSpeed = TimeSpan.FromSeconds(1.0 / 30.0);
            visLen = 0;
            skip = false;

            while (visLen < current.Text.Length)
            {
                bool playedSound = false;
                accumulator += Time.RealElapsed;
                while (accumulator >= textSpeed)
                {
                    visLen++;
                    accumulator -= textSpeed;
                    if (!playedSound && (visLen % 3) == 0)
                    {
                        Audio.PlaySound(AssetType.SfxChat, 1.0, dialogue.Portrait == AssetType.PortraitBernie ? 1.0 : 0.75);
                        playedSound = true;
                    }
                }
                if (skip) break;
                yield return 1;
            }
            visLen = current.Text.Length;
            skip = false;
            while (!skip)
            {
                yield return 1;
            }
        }

        /// <summary>
        /// The portrait is centred horizontally within the top 160 pixels. The text fills the band
        /// from 160 to 208 with 16-pixel side margins and is cut to visLen characters.
        /// </summary>
        public override void Render(SpriteBatch batch)
        {
            Parent.GraphicsDevice.Clear();

            batch.Begin();

            var portrait = Assets.Get<Texture>(current.Portrait);
            batch.Draw(portrait, new Vector2((Core.ScreenWidth - portrait.Width) / 2, (160 - portrait.Height) / 2).Floor(), Color.White);

            batch.End();

            Core.MainFont.DrawInto(current.Text, Rectangle.FromLTRB(16, 160, Core.ScreenWidth - 16, 208), Color.White, HAlign.Center, VAlign.Top, visLen: visLen);
        }
    }

    /// <summary>
    /// One line of a cutscene: the portrait texture to show and the text to type out.
    /// </summary>
    public struct Dialogue
    {
        public readonly AssetType Portrait;
        public readonly string Text;

        public Dialogue(AssetType portrait, string text)
        {
            Portrait = portrait;
            Text = text;
        }
    }

    public static class Cutscenes
    {
        /// <summary>
        /// Each entry holds one cutscene's lines in play order; a scene's index comes from the
        /// order of the Add calls in Init.
        /// </summary>
        public static List<Dialogue[]> Scenes;

        public static void Init()
        {
            Scenes = new List<Dialogue[]>();

            Scenes.Add(new Dialogue[]
            {
                new Dialogue(AssetType.PortraitCruz, "I don't think it's government's job to find health care for people. I think it's the individual's job to find health care."),
                new Dialogue(AssetType.PortraitBernie, "'Medicare for All' will lower health care costs in this country by $450 billion a year and save the lives of 68,000 people who would otherwise have died."),
            });

            Scenes.Add(new Dialogue[]
            {
                new Dialogue(AssetType.PortraitJordan, "The American people are tired of the out-of-control spending, and they want Washington to get their act in order and stop spending money we don't have."),
                new Dialogue(AssetType.PortraitBernie, "The American people are tired of subsidizing multi-billionaires who own some of the largest and most profitable corporations in America."),
            });

            Scenes.Add(new Dialogue[]
            {
                new Dialogue(AssetType.PortraitMcConnell, "Think of me as the Grim Reaper!"),
                new Dialogue(AssetType.PortraitBernie, "I don't tolerate bullshit terribly well."),
            });

            Scenes.Add(new Dialogue[]
            {
                new Dialogue(AssetType.PortraitTrump, "It's you!"),
                new Dialogue(AssetType.PortraitBernie, "Not me, us!"),
            });
        }
    }
}
