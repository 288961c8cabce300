// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): text from Resources/<path>.txt next to the
// program; art asked for (Material, Texture, AudioClip) is a blank placeholder named after the path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + "|" + path;
            if (cache.TryGetValue(key, out Object found) && Object.Alive(found)) return found;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset = null;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                // Only a .txt file is looked for; Unity's text assets also come from .json, .xml,
                // .bytes and other extensions.
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
                if (File.Exists(file)) asset = new TextAsset(File.ReadAllText(file));
            }
            else if (systemTypeInstance.IsAssignableFrom(typeof(Material))) asset = new Material();
            else if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D))) asset = new Texture2D(4, 4);
            else if (systemTypeInstance.IsAssignableFrom(typeof(AudioClip))) asset = new AudioClip();
            if (asset == null) return null;
            asset.name = name;
            cache[key] = asset;
            return asset;
        }
    }
}
