// Part of the headless stand-in for the Franca engine: the pixel font. Nothing is drawn; each draw
// call records the visible part of its string for the stand-in's `screen` command. A glyph is 8 px
// wide and a line 10 px high.
using System;
using System.Collections.Generic;
using System.Linq;
using Franca.Gui;

namespace Franca
{
    public enum HAlign
    {
        Left,
        Center,
        Right
    }

    public enum VAlign
    {
        Top,
        Center
    }

    public class PixelFont
    {
        /// <summary>The strings drawn since the current frame's Render began, in draw order.</summary>
        internal static readonly List<string> Drawn = new List<string>();

        internal PixelFont()
        {
        }

        public void DrawAligned(string text, Vector2 position, Color color, HAlign h = HAlign.Center, VAlign v = VAlign.Top, bool bucket = false)
        {
            Record(text, -1);
        }

        public void DrawAligned(string text, Point position, Color color, HAlign h = HAlign.Center, VAlign v = VAlign.Top, bool bucket = false)
        {
            Record(text, -1);
        }

        /// <summary>visLen and maxLength both limit how many characters show; -1 shows all.</summary>
        public void DrawInto(string text, Rectangle area, Color color, HAlign h = HAlign.Center, VAlign v = VAlign.Top, int visLen = -1, int maxLength = -1, double scale = 1, bool bucket = false)
        {
            int limit = visLen < 0 ? maxLength : maxLength < 0 ? visLen : Math.Min(visLen, maxLength);
            Record(text, limit);
        }

        public void Draw(string text, double x, double y, bool bucket = false)
        {
            Record(text, -1);
        }

        /// <summary>Width: 8 px per glyph of the longest line; height: 10 px per line.</summary>
        public WordSize Measure(string text, Formatting formatting, double scale, bool bucket)
        {
            string[] lines = SplitLines(text ?? "");
            return new WordSize(8 * lines.Max(l => l.Length), 10 * lines.Length);
        }

        internal static string[] SplitLines(string text)
        {
            return text.Replace("\r\n", "\n").Split('\n');
        }

        static void Record(string text, int limit)
        {
            if (text != null && limit >= 0 && limit < text.Length)
            {
                text = text.Substring(0, limit);
            }
            if (!string.IsNullOrEmpty(text))
            {
                Drawn.Add(text);
            }
        }
    }
}

namespace Franca.Gui
{
    /// <summary>Text layout options; the game's one call passes (1, false, false, false, true, null). Ignored.</summary>
    public class Formatting
    {
        public Formatting(double scale, bool option1, bool option2, bool option3, bool option4, object extra)
        {
        }
    }

    public struct WordSize
    {
        public WordSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }
}
