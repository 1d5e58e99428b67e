using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The shaving cream: dragging its trigger point over each target leaves foam there; when every
/// target is covered it raises onFoamDone (wired to WashGameViewController.OnShaveCreamDone).
/// Needs a UGUIDrag on its object.
/// </summary>
public class FoamTool : MonoBehaviour
{
    [Space]
    public Collider2D[] targets;
    public GameObject foamPrefab;
    public Transform foamContainer;
    [Space]
    public UnityEvent<FoamTool> onFoamDone = new UnityEvent<FoamTool>();

    UGUIDrag _drager;
    readonly List<Collider2D> _covered = new List<Collider2D>();

    void Awake()
    {
        _drager = GetComponent<UGUIDrag>();
        _drager.OnDragAction += OnDragStep;
    }

    public void SetDragEnable(bool enable)
    {
        _drager.dragEnable = enable;
    }

    void OnDragStep(UGUIDrag drager)
    {
        foreach (var col in Physics2D.OverlapPointAll(drager.triggerPos.position))
        {
            if (Array.IndexOf(targets, col) < 0 || _covered.Contains(col))
                continue;
            _covered.Add(col);
            var foam = Instantiate(foamPrefab).transform;
            foam.SetParent(foamContainer);
            foam.position = col.transform.position;
            foam.localScale = Vector3.zero;
            foam.DOScale(Vector3.one, 0.3f);
            if (_covered.Count == targets.Length)
                onFoamDone.Invoke(this);
        }
    }
}
