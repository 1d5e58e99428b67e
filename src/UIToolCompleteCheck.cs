using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A level tool's state: touchable or not, done or not. A tap tool (clickTool) raises onClick on
/// a tap and does not drag.
/// </summary>
public class UIToolCompleteCheck : MonoBehaviour, IPointerClickHandler
{
    [Space]
    public bool clickTool;
    public bool touchEnable = true;
    public UnityEvent onClick = new UnityEvent();

    [HideInInspector]
    public bool Complete;

    public void SetTouchEnable(bool enable)
    {
        touchEnable = enable;
    }

    // Reached through SendMessage("OnComplete").
    public void OnComplete()
    {
        Complete = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (touchEnable && clickTool)
            onClick.Invoke();
    }
}
