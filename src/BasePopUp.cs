using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of every popup: Show instantiates the prefab under the popup layer; Start waits for the
/// view to be loaded, then OnStart, the open animation from the button, OnShow; Close plays the
/// close animation and only then runs OnClose and destroys the popup.
/// </summary>
public class BasePopUp : MonoBehaviour
{
    static readonly List<BasePopUp> _openPopups = new List<BasePopUp>();

    [Space]
    public Transform container;

    protected BaseView checkViewLoaded;
    Transform _from;
    bool _closing;

    public static T Show<T>(string prefabPath, Transform from = null) where T : BasePopUp
    {
        var prefab = Resources.Load<GameObject>(prefabPath);
        var go = Instantiate(prefab);
        go.name = prefab.name;
        var layer = GameObject.Find("PopupLayer");
        if (layer)
        {
            go.transform.SetParent(layer.transform, false);
        }
        go.transform.SetAsLastSibling();
        Debug.Log("popup open: " + go.name);
        var popup = go.GetComponent<BasePopUp>();
        popup._from = from;
        _openPopups.Add(popup);
        return go.GetComponent<T>();
    }

    // Runs OnUnlockContents on every open popup (content was bought).
    public static void UnlockOpenPopups()
    {
        _openPopups.RemoveAll(p => !p);
        foreach (var popup in _openPopups.ToArray())
        {
            popup.OnUnlockContents();
        }
    }

    // Whether an open popup lies over t: the top one, unless t is part of it.
    public static bool IsCovered(Transform t)
    {
        _openPopups.RemoveAll(p => !p);
        return _openPopups.Count > 0 && !t.IsChildOf(_openPopups[_openPopups.Count - 1].transform);
    }

    protected virtual IEnumerator Start()
    {
        while (checkViewLoaded && !checkViewLoaded.IsLoaded)
        {
            yield return null;
        }
        if (UnlockManager.instance.GetUnlockAllContent())
        {
            OnUnlockContents();
        }
        OnStart();

        var root = container ? container : transform;
        var pos = root.position;
        var scale = root.localScale;
        if (_from)
        {
            root.position = _from.position;
            root.DOMove(pos, 0.4f).SetEase(Ease.OutBack);
        }
        root.localScale = Vector3.zero;
        yield return root.DOScale(scale, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
        if (!_closing)
        {
            OnShow();
        }
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnClose()
    {
    }

    public virtual void Close()
    {
        if (_closing)
            return;
        _closing = true;
        var root = container ? container : transform;
        root.DOKill();
        if (_from)
        {
            root.DOMove(_from.position, 0.3f).SetEase(Ease.InBack);
        }
        root.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Debug.Log("popup closed: " + name);
            OnClose();
            _openPopups.Remove(this);
            Destroy(gameObject);
        });
    }

    // By default the tool icons under the content root get unlocked.
    protected virtual void OnUnlockContents()
    {
        UnlockToolIcons(container);
    }

    protected void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            foreach (var icon in icons.GetComponentsInChildren<ToolIconButton>(true))
            {
                icon.Unlock(false);
            }
        }
    }
}
