using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A dragged tool that works on target colliders: on each drag step whose trigger point is over a
/// remaining target it sets currentCollider and raises onHover. Needs a UGUIDrag on its object.
/// </summary>
public class CollisionTriggerTool : MonoBehaviour
{
    [Space]
    public Collider2D[] targets;
    // Loop sound played while the tool works on a target, stopped on release or by StopSounds.
    public string loopSound;
    [Space]
    public UnityEvent<CollisionTriggerTool> onHover = new UnityEvent<CollisionTriggerTool>();
    public UnityEvent<CollisionTriggerTool> onTouchBegin = new UnityEvent<CollisionTriggerTool>();
    public UnityEvent<CollisionTriggerTool> onTouchEnd = new UnityEvent<CollisionTriggerTool>();

    [HideInInspector]
    public UGUIDrag drager;
    [HideInInspector]
    public Collider2D currentCollider;

    readonly HashSet<Collider2D> _removed = new HashSet<Collider2D>();
    bool _soundPlaying;

    public int totalColliderCount
    {
        get { return targets.Length; }
    }

    public int targetColliderCount
    {
        get { return targets.Length - _removed.Count; }
    }

    void Awake()
    {
        drager = GetComponent<UGUIDrag>();
        drager.OnBeginDragAction += d => onTouchBegin.Invoke(this);
        drager.OnDragAction += d => CheckHover();
        drager.OnEndDragAction += d =>
        {
            StopSounds();
            onTouchEnd.Invoke(this);
        };
    }

    // No hover while input is blocked or a popup lies over the tool: one drop, one popup or bar.
    void CheckHover()
    {
        if (!enabled || BlockLayer.IsShown || BasePopUp.IsCovered(transform))
            return;
        foreach (var col in Physics2D.OverlapPointAll(drager.triggerPos.position))
        {
            if (Array.IndexOf(targets, col) < 0 || _removed.Contains(col))
                continue;
            currentCollider = col;
            if (!_soundPlaying && !string.IsNullOrEmpty(loopSound))
            {
                _soundPlaying = true;
                AudioManager.Instance.PlayMusic(loopSound);
            }
            onHover.Invoke(this);
            return;
        }
    }

    public void SetDragEnable(bool enable)
    {
        drager.dragEnable = enable;
    }

    public void StopSounds()
    {
        if (!_soundPlaying)
            return;
        _soundPlaying = false;
        AudioManager.Instance.StopMusicByPath(loopSound);
    }

    public void RemoveCurrentCollider(Action onAllRemoved, bool hide = true)
    {
        RemoveTargetCollider(currentCollider, onAllRemoved, hide);
    }

    /// <summary>
    /// The collider stops being a target (disabled; hide also deactivates its object) and
    /// onAllRemoved runs, at once, when none is left.
    /// </summary>
    public void RemoveTargetCollider(Collider2D col, Action onAllRemoved, bool hide = true)
    {
        if (!_removed.Add(col))
            return;
        col.enabled = false;
        if (hide)
            col.gameObject.SetActive(false);
        if (targetColliderCount == 0 && onAllRemoved != null)
            onAllRemoved();
    }
}
