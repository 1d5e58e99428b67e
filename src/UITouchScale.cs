/*
 * On each pointer down, bounces its object to 1.2 times its first-touched scale and back over 0.2
 * s, then raises onTouchDown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Pops its object's scale on each touch and raises onTouchDown.
/// </summary>
public class UITouchScale : MonoBehaviour, IPointerDownHandler
{
    public UnityEvent onTouchDown = new UnityEvent();

    Vector3 _scale;
    bool _scaleSaved;
    Tween _tween;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!_scaleSaved)
        {
            _scale = transform.localScale;
            _scaleSaved = true;
        }
        // Killing the running bounce and restoring the saved scale keeps fast taps from growing
        // the object step by step.
        _tween.Kill();
        transform.localScale = _scale;
        _tween = transform.DOScale(_scale * 1.2f, 0.1f).SetLoops(2, LoopType.Yoyo);
        onTouchDown.Invoke();
    }
}
