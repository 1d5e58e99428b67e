/*
 * StartPreLoad waits one frame, then sets IsLoaded and raises OnPreloaded; BasePopUp.Start waits
 * on IsLoaded before opening a popup.
 */
using System;
using System.Collections;
using UnityEngine;

public class BaseView : MonoBehaviour
{
    public event Action OnPreloaded;

    public bool IsLoaded { get; private set; }

    public void StartPreLoad()
    {
        StartCoroutine(PreLoad());
    }

    IEnumerator PreLoad()
    {
        // What the view needs is loaded over a frame.
        yield return null;
        PreLoadComplete();
    }

    /// <summary>
    /// An override that skips base leaves IsLoaded false.
    /// </summary>
    protected virtual void PreLoadComplete()
    {
        IsLoaded = true;
        if (OnPreloaded != null)
            OnPreloaded();
    }
}
