using UnityEngine;

/// <summary>
/// A paintable canvas: Init makes its own material whose mainTexture is a fresh render texture.
/// </summary>
public class RenderTexturePainter : MonoBehaviour
{
    public int canvasWidth = 512;
    public int canvasHeight = 512;
    [HideInInspector]
    public Material canvasMat;
    [HideInInspector]
    public bool isInited;

    public void Init()
    {
        canvasMat = new Material(Shader.Find("Sprites/Default"));
        canvasMat.mainTexture = new RenderTexture(canvasWidth, canvasHeight, 0);
        isInited = true;
    }
}
