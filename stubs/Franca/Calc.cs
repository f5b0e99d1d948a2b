// Part of the headless stand-in for the Franca engine: maths helpers, extension methods, the RNG,
// the ID generator, the game clock and the platform queries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Franca
{
    /// <summary>Plain statics, so that <c>using static Franca.Calc</c> reaches them.</summary>
    public static class Calc
    {
        /// <summary>Always in [0, n), also for negative a.</summary>
        public static int Mod(int a, int n)
        {
            return ((a % n) + n) % n;
        }

        public static int Wrap(int x, int n)
        {
            return Mod(x, n);
        }

        public static int Floor(double x)
        {
            return (int)Math.Floor(x);
        }

        public static int Ceiling(double x)
        {
            return (int)Math.Ceiling(x);
        }

        /// <summary>To the nearest integer, halves away from zero.</summary>
        public static int Round(double x)
        {
            return (int)Math.Round(x, MidpointRounding.AwayFromZero);
        }

        public static int Clamp(int x, int min, int max)
        {
            return Math.Min(Math.Max(x, min), max);
        }

        public static double Clamp(double x, double min, double max)
        {
            return Math.Min(Math.Max(x, min), max);
        }

        public static double Lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }

        public static double Max(double a, double b)
        {
            return Math.Max(a, b);
        }

        public static double Min(double a, double b)
        {
            return Math.Min(a, b);
        }

        /// <summary>Period 2π, range [0, 1].</summary>
        public static double Wave(double x)
        {
            return (Math.Sin(x) + 1) / 2;
        }

        /// <summary>Range [0, 1]; rate is in radians per second.</summary>
        public static double Wave(TimeSpan t, double rate)
        {
            return Wave(t.TotalSeconds * rate);
        }

        public static bool TryParseInt(string s, out int value)
        {
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public static bool TryParseNumber(string s, out double value)
        {
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }

    public static class Extensions
    {
        /// <summary>Invariant culture; a JSON string gives its raw text.</summary>
        public static string ToStringInvariant(this object value)
        {
            if (value is IFormattable f)
            {
                return f.ToString(null, CultureInfo.InvariantCulture);
            }
            return value?.ToString();
        }

        public static int Floor(this double x)
        {
            return Calc.Floor(x);
        }

        public static int Round(this double x)
        {
            return Calc.Round(x);
        }

        public static int Wrap(this int x, int n)
        {
            return Calc.Mod(x, n);
        }

        /// <summary>FNV-1a over the UTF-16 code units: the same on every run.</summary>
        public static int GetUniqueHash(this string s)
        {
            uint hash = 2166136261;
            foreach (char c in s)
            {
                hash = (hash ^ c) * 16777619;
            }
            return unchecked((int)hash);
        }

        public static string GetName<T>(this T value) where T : Enum
        {
            return Enum.GetName(typeof(T), value) ?? value.ToString();
        }

        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>Enumerates a snapshot, so the list may change meanwhile.</summary>
        public static IEnumerable<T> SafeEnumerate<T>(this IEnumerable<T> items)
        {
            return items.ToList();
        }
    }

    public class RNG
    {
        readonly Random random;

        public RNG()
        {
            random = new Random();
        }

        /// <summary>The same seed gives the same sequence.</summary>
        public RNG(int seed)
        {
            random = new Random(seed);
        }

        /// <summary>Upper bound exclusive.</summary>
        public int Next(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }

        public double NextDouble()
        {
            return random.NextDouble();
        }
    }

    public class IDGenerator
    {
        int next;

        public int GetID()
        {
            return next++;
        }
    }

    /// <summary>The game clock; the game feeds it once per frame through Update.</summary>
    public static class Time
    {
        public static TimeSpan Game { get; private set; }
        public static TimeSpan Real { get; private set; }
        public static TimeSpan GameElapsed { get; private set; }
        public static TimeSpan RealElapsed { get; private set; }

        public static void Update(TimeSpan gameElapsed, TimeSpan realElapsed)
        {
            GameElapsed = gameElapsed;
            RealElapsed = realElapsed;
            Game += gameElapsed;
            Real += realElapsed;
        }

        internal static void Reset()
        {
            Game = Real = GameElapsed = RealElapsed = TimeSpan.Zero;
        }
    }

    public static class Platform
    {
        /// <summary>Not one of the consoles the game knows, so gamepads get XInput prompts.</summary>
        public static string OS
        {
            get { return "Linux"; }
        }

        /// <summary>Stands in for the browser.</summary>
        public static void OpenUrl(string url)
        {
            Console.WriteLine("open url: " + url);
        }

        public static string GetFileName(string path)
        {
            return Path.GetFileName(NormalizePath(path));
        }

        public static string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(NormalizePath(path));
        }

        public static string NormalizePath(string path)
        {
            return path.Replace('\\', '/');
        }
    }
}
