using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The gear jigsaw: each piece is a CollisionTriggerTool whose target is its slot, and its hover
/// event is wired to OnPieceHover. When every piece is in, the popup closes and raises OnFinished.
/// </summary>
public class JigsawSecondPopController : BasePopUp
{
    public event Action OnFinished;
    [Space]
    public CollisionTriggerTool[] pieces;
    public ParticleSystem doneParticle;
    int _fittedCount;

    protected override IEnumerator Start()
    {
        checkViewLoaded = RepairPageManager.Instance.gameViewController;
        return base.Start();
    }

    public void OnPieceHover(CollisionTriggerTool piece)
    {
        piece.SetDragEnable(false);
        piece.enabled = false;
        piece.transform.DOMove(piece.currentCollider.transform.position, 0.2f);
        piece.RemoveCurrentCollider(() => { }, false);
        AudioManager.Instance.PlaySoundEffect("UI/button_common");

        _fittedCount++;
        if (_fittedCount == pieces.Length)
        {
            StartCoroutine(Finish());
        }
    }

    IEnumerator Finish()
    {
        BlockLayer.Show("BlockLayer2");
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        yield return new WaitForSeconds(1f);
        BlockLayer.Remove();
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Only Finish closes this popup (it has no close button).
        if (OnFinished != null)
        {
            OnFinished();
        }
    }
}
