// Stand-in for the Unity engine's assets and Resources (not the real engine): sprites, textures,
// materials, shaders and audio clips hold only their data; Resources serves what the host registered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, name = "" };
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Takes the size from a PNG's IHDR chunk; false if the data is no PNG.
        public bool LoadImage(byte[] data)
        {
            if (data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
        }

        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value)
        {
        }
    }

    public class AudioClip : Object
    {
        // Stand-in only: the host makes a clip of a given length in seconds.
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // Stand-in only: the host registers what Load returns for a path (prefabs, clips, sprites).
        public static void Register(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path) => assets.TryGetValue(path, out var asset) ? asset : null;

        // A registered GameObject also answers for its components.
        public static T Load<T>(string path) where T : Object
        {
            var asset = Load(path);
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)))
                return (T)(Object)go.GetComponent(typeof(T));
            return asset as T;
        }
    }
}
