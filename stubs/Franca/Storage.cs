// Part of the headless stand-in for the Franca engine: local storage, one file per key under the
// user's local application data folder.
using System;
using System.IO;

namespace Franca.IO
{
    public static class LocalStorage
    {
        public static bool Available
        {
            get { return true; }
        }
    }

    /// <summary>Keeps key k in &lt;local application data&gt;/&lt;root&gt;/k.</summary>
    public class Storage
    {
        readonly string folder;

        public Storage(string root)
        {
            folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), root);
        }

        public bool Contains(string key)
        {
            return System.IO.File.Exists(Path.Combine(folder, key));
        }

        public string ReadText(string key)
        {
            return System.IO.File.ReadAllText(Path.Combine(folder, key));
        }

        public void Write(string key, string text)
        {
            Directory.CreateDirectory(folder);
            System.IO.File.WriteAllText(Path.Combine(folder, key), text);
        }
    }
}
