using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a UI tool with the finger.
/// A drop sends the tool home unless a handler took it over (turned its drag off) meanwhile.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Space]
    public Transform triggerPos;
    public float backDuring = 0.5f;
    [HideInInspector]
    public bool dragEnable = true;

    public event Action<UGUIDrag> OnBeginDragAction;
    public event Action<UGUIDrag> OnDragAction;
    public event Action<UGUIDrag> OnEndDragAction;
    public event Action<UGUIDrag> OnTweenOverAction;

    // Home is the local position at the first drag (or first BackPosition), so a tool whose bar
    // slides in or out still returns to its place in the bar.
    Vector3 _homePos;
    bool _homeSaved;
    Vector3 _offset;
    bool _dragging;
    Tween _backTween;

    void Awake()
    {
        if (!triggerPos)
            triggerPos = transform;
    }

    bool CanDrag()
    {
        var check = GetComponent<UIToolCompleteCheck>();
        var tool = GetComponent<BaseTool>();
        // A tool flying home can't be grabbed.
        return dragEnable && _backTween == null
            && (!check || (check.touchEnable && !check.clickTool))
            && (!tool || !tool.IsLocked);
    }

    void SaveHome()
    {
        if (_homeSaved)
            return;
        _homePos = transform.localPosition;
        _homeSaved = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!CanDrag())
            return;
        SaveHome();
        _dragging = true;
        _offset = transform.position - (Vector3)eventData.position;
        if (OnBeginDragAction != null)
            OnBeginDragAction(this);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_dragging || !CanDrag())
            return;
        transform.position = (Vector3)eventData.position + _offset;
        if (OnDragAction != null)
            OnDragAction(this);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!_dragging)
            return;
        _dragging = false;
        if (OnEndDragAction != null)
            OnEndDragAction(this);
        if (CanDrag())
            BackPosition();
    }

    /// <summary>
    /// Tweens home over backDuring; OnTweenOverAction is raised when it lands, on a later frame
    /// (even for a duration of 0), so callers may subscribe just after calling this.
    /// </summary>
    public void BackPosition()
    {
        SaveHome();
        _backTween.Kill();
        _backTween = transform.DOLocalMove(_homePos, backDuring).OnComplete(() =>
        {
            _backTween = null;
            if (OnTweenOverAction != null)
                OnTweenOverAction(this);
        });
    }
}
