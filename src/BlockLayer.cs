/*
 * Keeps at most one input-blocking object under PopupLayer. Show creates it, or, if it is already
 * there, cancels a pending delayed Remove. Remove destroys it at once or after a delay. Calls
 * don't nest, so one Remove ends every Show.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The one full-screen input blocker; its name ("BlockLayer", "BlockLayer2") picks its look.
/// </summary>
public class BlockLayer : MonoBehaviour
{
    static BlockLayer _instance;

    public static bool IsShown
    {
        get { return _instance; }
    }

    public static void Show(string name = "BlockLayer")
    {
        if (_instance)
        {
            // Already shown: a pending delayed removal is cancelled.
            _instance.StopAllCoroutines();
            return;
        }
        var go = new GameObject(name);
        var layer = GameObject.Find("PopupLayer");
        if (layer)
        {
            go.transform.SetParent(layer.transform, false);
        }
        _instance = go.AddComponent<BlockLayer>();
        Debug.Log("block layer shown");
    }

    public static void Remove(float delay = 0)
    {
        if (!_instance)
            return;
        if (delay > 0)
        {
            // A later Show stops this coroutine and keeps the layer. A second delayed Remove
            // starts another coroutine, and whichever finishes first removes the layer.
            _instance.StartCoroutine(_instance.RemoveLater(delay));
            return;
        }
        Destroy(_instance.gameObject);
        _instance = null;
        Debug.Log("block layer removed");
    }

    IEnumerator RemoveLater(float delay)
    {
        yield return new WaitForSeconds(delay);
        Remove();
    }
}
