using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads a PNG from the game's files as a Sprite.
/// </summary>
public static class SpriteLoader
{
    public enum ResourceType
    {
        StreamingAssets
    }

    /// <summary>
    /// Coroutine: reads the PNG at path under StreamingAssets and calls onLoaded with it on the next frame.
    /// </summary>
    public static IEnumerator LoadTexture(ResourceType type, string path, Action<Sprite> onLoaded)
    {
        var bytes = File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, path));
        yield return null;
        var tex = new Texture2D(2, 2);
        tex.LoadImage(bytes);
        var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        sprite.name = Path.GetFileNameWithoutExtension(path);
        onLoaded(sprite);
    }
}
