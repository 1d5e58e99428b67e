using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// The tyre pump: each press while touchEnable is on pumps once and raises OnInflatorWorkDone.
/// </summary>
public class Inflator : MonoBehaviour, IPointerDownHandler
{
    [HideInInspector]
    public bool touchEnable;
    public UnityEvent OnInflatorWorkDone = new UnityEvent();

    Vector3 _scale;
    bool _scaleSaved;
    Tween _tween;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!touchEnable)
            return;
        if (!_scaleSaved)
        {
            _scale = transform.localScale;
            _scaleSaved = true;
        }
        // A quick squash shows the stroke.
        _tween.Kill();
        transform.localScale = _scale;
        _tween = transform.DOScale(new Vector3(_scale.x, _scale.y * 0.85f, _scale.z), 0.1f).SetLoops(2, LoopType.Yoyo);
        OnInflatorWorkDone.Invoke();
    }
}
