using UnityEngine;

/// <summary>
/// Helpers for objects shown by their order among siblings.
/// </summary>
public static class DisplayGameObjects
{
    // The object's index among its parent's children.
    public static int GetIndexInParent(this GameObject go)
    {
        var parent = go.transform.parent;
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i) == go.transform)
                return i;
        }
        return -1;
    }
}
