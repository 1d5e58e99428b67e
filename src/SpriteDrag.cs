using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a sprite sticker with the finger, lifted by dragOffsetZ while it moves.
/// </summary>
public class SpriteDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Space]
    // Set by the popups that add stickers; the drag itself does not read it.
    public bool dragCheckUGUI = true;
    public float dragOffsetZ;
    // True: the sprite's origin sits at the pointer plus dragOffset; false: the grab offset is kept.
    public bool isDragOriginPoint;
    public Vector2 dragOffset;
    [HideInInspector]
    public SpriteRenderer spriteRender;

    public event Action<SpriteDrag> OnDragAction;
    public event Action<SpriteDrag> OnEndDragAction;

    Vector3 _offset;
    float _z;

    void Awake()
    {
        spriteRender = GetComponent<SpriteRenderer>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _z = transform.position.z;
        _offset = isDragOriginPoint ? (Vector3)dragOffset : transform.position - (Vector3)eventData.position;
        _offset.z = _z + dragOffsetZ;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = (Vector3)eventData.position + _offset;
        if (OnDragAction != null)
            OnDragAction(this);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        var pos = transform.position;
        pos.z = _z;
        transform.position = pos;
        if (OnEndDragAction != null)
            OnEndDragAction(this);
    }
}
