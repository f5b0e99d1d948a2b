// Part of the headless stand-in for the Franca engine: content loading (ContentManager, IAsset, File,
// TextFile). Loads are queued and done, in request order, when the container pumps them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Franca.Audio;
using Franca.Text;

namespace Franca
{
    public delegate void AssetLoadedHandler(IAsset asset);

    public interface IAsset
    {
        string Name { get; set; }
        string Filename { get; }
        bool Loaded { get; }
        bool Ready { get; }
        event AssetLoadedHandler OnLoad;
        void Load(ContentManager content, string file, string name, params object[] args);
        void FinalizeContent();
    }

    public class FileLoadException : Exception
    {
        public FileLoadException(string message) : base(message)
        {
        }
    }

    public class FileResult<T>
    {
        public T Value { get; internal set; }
    }

    public static class File
    {
        /// <summary>Reads the whole file and calls back at once.</summary>
        public static void Load<T>(string path, Action<FileResult<T>> callback) where T : TextFile, new()
        {
            ContentManager.Require(path);
            var file = new T();
            file.Contents = System.IO.File.ReadAllText(path);
            callback(new FileResult<T> { Value = file });
        }
    }

    public class ContentManager
    {
        readonly Dictionary<string, IAsset> cache = new Dictionary<string, IAsset>();
        readonly List<IAsset> assets = new List<IAsset>();
        readonly Queue<Action> pending = new Queue<Action>();
        readonly List<KeyValuePair<IAsset, AssetLoadedHandler>> callbacks = new List<KeyValuePair<IAsset, AssetLoadedHandler>>();

        internal ContentManager(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            ContentRoot = Path.Combine(AppContext.BaseDirectory, "Content");
        }

        public string ContentRoot { get; }
        public GraphicsDevice GraphicsDevice { get; }

        /// <summary>Pumps the queue; true when nothing is pending and every asset is Ready.</summary>
        public bool IsContentReady
        {
            get
            {
                Pump();
                return pending.Count == 0 && callbacks.Count == 0 && assets.All(a => a.Ready);
            }
        }

        /// <summary>
        /// The same file gives the same instance. The asset's Load gets ContentRoot, a separator and
        /// the name; the callback runs once the asset is Ready.
        /// </summary>
        public T Load<T>(string file, AssetLoadedHandler callback = null) where T : class, IAsset, new()
        {
            string path = Path.Combine(ContentRoot, file);
            string key = Path.GetFullPath(path);
            if (!cache.TryGetValue(key, out IAsset asset))
            {
                asset = new T();
                cache[key] = asset;
                assets.Add(asset);
                pending.Enqueue(() => asset.Load(this, path, file));
            }
            if (callback != null)
            {
                callbacks.Add(new KeyValuePair<IAsset, AssetLoadedHandler>(asset, callback));
            }
            return (T)asset;
        }

        /// <summary>The flags are ignored.</summary>
        public Texture LoadTexture(string file, bool flag1 = true, bool flag2 = false, bool flag3 = true)
        {
            return Load<Texture>(file);
        }

        public Texture LoadTexture(string file, AssetLoadedHandler callback, bool flag1, bool flag2, bool flag3)
        {
            return Load<Texture>(file, callback);
        }

        /// <summary>Loads baseName.ext; the flags are ignored.</summary>
        public PixelFont LoadPixelFont(string baseName, string ext, bool flag1, bool flag2, bool flag3)
        {
            RequireLater(baseName + "." + ext);
            return new PixelFont();
        }

        /// <summary>Needs Content/name.wav to exist; it is not decoded.</summary>
        public Music LoadMusic(string name, AudioManager manager)
        {
            RequireLater(name + ".wav");
            return new Music(manager);
        }

        public Sound LoadSound(string name, AudioManager manager)
        {
            RequireLater(name + ".wav");
            return new Sound(manager);
        }

        internal static void Require(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                throw new FileNotFoundException("Content file not found: " + path, path);
            }
        }

        void RequireLater(string file)
        {
            string path = Path.Combine(ContentRoot, file);
            pending.Enqueue(() => Require(path));
        }

        /// <summary>Runs an action at the next pump, as part of the pending loads.</summary>
        internal void Enqueue(Action action)
        {
            pending.Enqueue(action);
        }

        /// <summary>
        /// Does every queued load in order, then, once none is pending, calls FinalizeContent on the
        /// assets that are not Ready until no more become Ready. Callbacks run as their asset
        /// becomes Ready.
        /// </summary>
        internal void Pump()
        {
            RunCallbacks();
            while (pending.Count > 0)
            {
                while (pending.Count > 0)
                {
                    pending.Dequeue()();
                    RunCallbacks();
                }
                bool progress = true;
                while (progress && pending.Count == 0)
                {
                    progress = false;
                    foreach (IAsset asset in assets.ToList())
                    {
                        if (!asset.Ready)
                        {
                            asset.FinalizeContent();
                            progress |= asset.Ready;
                            RunCallbacks();
                        }
                    }
                }
            }
        }

        void RunCallbacks()
        {
            for (int i = 0; i < callbacks.Count; i++)
            {
                var entry = callbacks[i];
                if (entry.Key.Ready)
                {
                    callbacks.RemoveAt(i--);
                    entry.Value(entry.Key);
                }
            }
        }
    }
}

namespace Franca.Text
{
    public class TextFile
    {
        public string Contents { get; internal set; }
    }
}
