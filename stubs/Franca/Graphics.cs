// Part of the headless stand-in for the Franca engine: the graphics device, sprite batch, textures
// and effect. Nothing is rendered; drawing calls do nothing. Textures decode their PNG (StbImageSharp)
// for their size and pixel data.
using System;
using Franca.Texturing;
using StbImageSharp;

namespace Franca
{
    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 2
    }

    public enum BatchSortMode
    {
        Deferred
    }

    public enum TextureFilter
    {
        Nearest,
        Point = Nearest,
        LinearMipPointPoint
    }

    public enum TextureWrap
    {
        ClampToEdge,
        ClampBoth = ClampToEdge,
        Repeat,
        LinearMipPointPoint
    }

    public class GraphicsDevice
    {
        internal GraphicsDevice(int width, int height)
        {
            Viewport = new Rectangle(0, 0, width, height);
        }

        public Rectangle Viewport { get; set; }
        public SpriteFontManager DefaultFontManager { get; set; }

        public int MaxTextureSize
        {
            get { return 4096; }
        }

        public void Clear()
        {
        }

        public void Clear(Color color)
        {
        }

        /// <summary>Disposing the result would restore the previous target.</summary>
        public IDisposable SetRenderTarget(RenderTarget target, bool clear = false)
        {
            return new TargetScope();
        }

        class TargetScope : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }

    public class SpriteBatch
    {
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
        }

        public GraphicsDevice GraphicsDevice { get; }
        public string CurrentProgram { get; set; }

        public void Begin(BatchSortMode sortMode = BatchSortMode.Deferred, TextureFilter filter = TextureFilter.Nearest, TextureWrap wrap = TextureWrap.ClampToEdge, Effect effect = null)
        {
        }

        public void End()
        {
        }

        public void Dispose()
        {
        }

        public void Draw(SubTexture texture, Vector2 position)
        {
        }

        public void Draw(SubTexture texture, Vector2 position, Color color, SpriteEffects effects = SpriteEffects.None, float depth = 0)
        {
        }

        /// <summary>Also draws render targets, which are textures.</summary>
        public void Draw(Texture texture, Vector2 position, Color color, SpriteEffects effects = SpriteEffects.None, float depth = 0)
        {
        }

        public void Draw(Texture texture, Rectangle destination, Color color, SpriteEffects effects, float depth)
        {
        }

        public void DrawSrc(SubTexture texture, RectangleF source, Vector2 position, Color color, SpriteEffects effects)
        {
        }

        public void DrawSrc(SubTexture texture, Rectangle source, Vector2 position, Color color, SpriteEffects effects, float depth)
        {
        }

        public void DrawRectangle(RectangleF area, Color color)
        {
        }
    }

    /// <summary>A PNG image, loaded through ContentManager.LoadTexture; pixels are RGBA bytes.</summary>
    public class Texture : IAsset
    {
        AssetLoadedHandler onLoad;
        ContentManager content;
        internal byte[] Pixels;

        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public string Name { get; set; }
        public string Filename { get; private set; }
        public bool Loaded { get; private set; }

        public bool Ready
        {
            get { return Loaded; }
        }

        /// <summary>A handler added after the load is called at the next pump of the content manager.</summary>
        public event AssetLoadedHandler OnLoad
        {
            add
            {
                if (Loaded)
                {
                    content.Enqueue(() => value(this));
                }
                else
                {
                    onLoad += value;
                }
            }
            remove
            {
                onLoad -= value;
            }
        }

        public void Load(ContentManager content, string file, string name, params object[] args)
        {
            this.content = content;
            Name = name;
            Filename = file;
            ContentManager.Require(file);
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(System.IO.File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception e)
            {
                throw new FileLoadException("Could not decode image " + file + ": " + e.Message);
            }
            Width = image.Width;
            Height = image.Height;
            Pixels = image.Data;
            Loaded = true;
            onLoad?.Invoke(this);
        }

        public void FinalizeContent()
        {
        }
    }

    /// <summary>An off-screen picture; nothing is drawn into it.</summary>
    public class RenderTarget : Texture
    {
        public RenderTarget(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A pixel region of a texture.</summary>
    public class SubTexture
    {
        public SubTexture(Texture texture, Rectangle source)
        {
            BaseTexture = texture;
            Source = source;
        }

        public SubTexture(Texture texture) : this(texture, new Rectangle(0, 0, texture.Width, texture.Height))
        {
        }

        public Texture BaseTexture { get; }
        public Rectangle Source { get; }

        public int Width
        {
            get { return Source.Width; }
        }

        public int Height
        {
            get { return Source.Height; }
        }

        public bool Loaded
        {
            get { return BaseTexture.Loaded; }
        }

        /// <summary>The pixels of a region given relative to this sub-texture.</summary>
        public PixelData GetPixelData(Rectangle region)
        {
            var area = new Rectangle(Source.Left + region.Left, Source.Top + region.Top, region.Width, region.Height);
            if (area.Left < 0 || area.Top < 0 || area.Right > BaseTexture.Width || area.Bottom > BaseTexture.Height)
            {
                throw new ArgumentException("Region " + area.Left + "," + area.Top + " " + area.Width + "x" + area.Height + " lies outside texture " + BaseTexture.Filename);
            }
            return new PixelData(BaseTexture, area);
        }
    }

    public class PixelData
    {
        readonly Texture texture;
        readonly Rectangle area;

        internal PixelData(Texture texture, Rectangle area)
        {
            this.texture = texture;
            this.area = area;
        }

        public int Width
        {
            get { return area.Width; }
        }

        public int Height
        {
            get { return area.Height; }
        }

        /// <summary>Channel 0-3 = red, green, blue, alpha.</summary>
        public byte this[int x, int y, int channel]
        {
            get { return texture.Pixels[((area.Top + y) * texture.Width + area.Left + x) * 4 + channel]; }
        }
    }

    /// <summary>A shader loaded from a JSON file (any JSON is accepted); its parameters do nothing.</summary>
    public class Effect : IAsset
    {
        public string Name { get; set; }
        public string Filename { get; private set; }
        public bool Loaded { get; private set; }

        public bool Ready
        {
            get { return Loaded; }
        }

        public event AssetLoadedHandler OnLoad;

        public EffectParameter this[string name]
        {
            get { return new EffectParameter(); }
        }

        public void SetSampler(int slot, Texture texture, string samplerName, TextureWrap wrap, TextureFilter filter)
        {
        }

        public void Load(ContentManager content, string file, string name, params object[] args)
        {
            Name = name;
            Filename = file;
            File.Load<Franca.Text.TextFile>(file, f => Franca.Serialization.Json.Parse(f.Value.Contents));
            Loaded = true;
            OnLoad?.Invoke(this);
        }

        public void FinalizeContent()
        {
        }
    }

    public class EffectParameter
    {
        public void SetValue(float value)
        {
        }

        public void SetValue(Vector2 value)
        {
        }
    }
}

namespace Franca.Texturing
{
    /// <summary>Draws pixel fonts; in the stand-in it draws nothing.</summary>
    public class SpriteFontManager
    {
        public SpriteFontManager(GraphicsDevice graphicsDevice)
        {
        }
    }
}
