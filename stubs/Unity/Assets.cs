// Stand-in for the Unity engine (UnityEngine): assets (Sprite, Texture, TextAsset), Resources and the scene components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Takes the image's bytes; like the engine, the texture takes the size of a PNG image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            // Any non-empty data counts as loaded here, even bytes that are not an image, while
            // Unity's LoadImage returns false for data it cannot decode.
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return data != null && data.Length > 0;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored here, whereas Unity builds the sprite from that region
        /// and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite { texture = texture };
            sprite.name = texture == null ? string.Empty : texture.name;
            return sprite;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public sealed class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".xml", ".csv", ".bytes", ".html", ".htm", ".yaml" };

        public static T Load<T>(string path) where T : Object
        {
            Type systemTypeInstance = typeof(T);
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            // Any path gives a blank sprite here, whereas Unity returns null when no asset exists
            // at the path.
            if (systemTypeInstance == typeof(Sprite))
            {
                // The art is missing: a blank placeholder named after the path.
                Texture2D texture = new Texture2D(1, 1) { name = path };
                Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
                sprite.name = path;
                return (T)(Object)sprite;
            }
            if (systemTypeInstance == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file == null)
                {
                    return null;
                }
                return (T)(Object)new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            // Every type other than Sprite and TextAsset gives null here, whereas Unity loads
            // textures and other assets too.
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> result = new List<T>();
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path ?? string.Empty);
            if (typeof(T) == typeof(TextAsset) && Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    if (Array.IndexOf(TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                    {
                        result.Add((T)(Object)new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) });
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Finishes at once and frees nothing here, whereas Unity unloads the unused assets over
        /// later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true };
        }

        private static string FindFile(string path)
        {
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string extension in TextExtensions)
            {
                if (File.Exists(basePath + extension))
                {
                    return basePath + extension;
                }
            }
            return null;
        }
    }

    public sealed class Camera : Behaviour
    {
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
