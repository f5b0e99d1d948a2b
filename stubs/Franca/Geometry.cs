// Part of the headless stand-in for the Franca engine: the geometry and colour value types.
using System;

namespace Franca
{
    public struct Vector2
    {
        public static readonly Vector2 Zero = new Vector2(0, 0);

        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        /// <summary>Floors each component.</summary>
        public Vector2 Floor()
        {
            return new Vector2(Math.Floor(X), Math.Floor(Y));
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2 operator /(Vector2 a, double d)
        {
            return new Vector2(a.X / d, a.Y / d);
        }
    }

    public struct Point
    {
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }
        public int Y { get; }
    }

    public struct Rectangle
    {
        public Rectangle(int x, int y, int width, int height)
        {
            Left = x;
            Top = y;
            Width = width;
            Height = height;
        }

        public static Rectangle FromLTRB(int left, int top, int right, int bottom)
        {
            return new Rectangle(left, top, right - left, bottom - top);
        }

        public int Left { get; }
        public int Top { get; }
        public int Width { get; }
        public int Height { get; }
        public int Right { get { return Left + Width; } }
        public int Bottom { get { return Top + Height; } }

        /// <summary>Edges that only touch do not intersect.</summary>
        public bool Intersects(Rectangle r)
        {
            return Left < r.Right && r.Left < Right && Top < r.Bottom && r.Top < Bottom;
        }

        /// <summary>Half-open: Left &lt;= x &lt; Right, Top &lt;= y &lt; Bottom.</summary>
        public bool Contains(int x, int y)
        {
            return x >= Left && x < Right && y >= Top && y < Bottom;
        }

        /// <summary>A new rectangle grown by the given amount on each side.</summary>
        public Rectangle Inflate(int left, int top, int right, int bottom)
        {
            return FromLTRB(Left - left, Top - top, Right + right, Bottom + bottom);
        }
    }

    public struct RectangleF
    {
        public static readonly RectangleF Empty = new RectangleF(0, 0, 0, 0);

        public RectangleF(double x, double y, double width, double height)
        {
            Left = x;
            Top = y;
            Width = width;
            Height = height;
        }

        public static RectangleF FromLTRB(double left, double top, double right, double bottom)
        {
            return new RectangleF(left, top, right - left, bottom - top);
        }

        public double Left { get; }
        public double Top { get; }
        public double Width { get; }
        public double Height { get; }
        public double Right { get { return Left + Width; } }
        public double Bottom { get { return Top + Height; } }

        public bool Intersects(RectangleF r)
        {
            return Left < r.Right && r.Left < Right && Top < r.Bottom && r.Top < Bottom;
        }

        public bool Contains(double x, double y)
        {
            return x >= Left && x < Right && y >= Top && y < Bottom;
        }

        public static bool operator ==(RectangleF a, RectangleF b)
        {
            return a.Left == b.Left && a.Top == b.Top && a.Width == b.Width && a.Height == b.Height;
        }

        public static bool operator !=(RectangleF a, RectangleF b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is RectangleF r && this == r;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Left, Top, Width, Height);
        }
    }

    /// <summary>Components are 0..1.</summary>
    public struct Color
    {
        public static readonly Color White = new Color(1, 1, 1, 1);
        public static readonly Color Black = new Color(0, 0, 0, 1);

        public Color(double r, double g, double b, double a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        /// <summary>Scales every component, as for premultiplied alpha.</summary>
        public static Color operator *(Color c, double f)
        {
            return new Color(c.R * f, c.G * f, c.B * f, c.A * f);
        }
    }
}
