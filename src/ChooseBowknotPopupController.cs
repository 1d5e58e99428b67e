/*
 * Runs a bow-knot picker. Tapping a choice copies its Icon sprite onto flyBowknot and sets
 * closeBtn to display index 1. Closing after such a pick fades flyBowknot in, detaches it from the
 * popup and reports OnChooseKnotDone to the game view.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChooseBowknotPopupController : BasePopUp
{
    public RectTransform handTip;
    public RectTransform handClickTip;
    public ParticleSystem doneParticle;
    public SpriteRenderer flyBowknot;
    public DisplaySpriteFrames closeBtn;

    void Awake()
    {
    }

    protected override void OnUnlockContents()
    {
    }

    protected override IEnumerator Start()
    {
        checkViewLoaded = MakeFlowerPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart ()
    {
        base.OnStart ();
    }

    protected override void OnShow()
    {
        base.OnShow ();
    }

    /// <summary>
    /// If displayIndex is not 1, closing reports nothing. Clearing the parent moves the sprite to
    /// the scene root and keeps its world position.
    /// </summary>
    public override void Close ()
    {
        base.Close ();
        if (closeBtn.displayIndex == 1) {
            flyBowknot.DOFade(1, 1f).OnComplete (() => {
                MakeFlowerPageManager.Instance.gameViewController.OnChooseKnotDone (this);
            });
            flyBowknot.transform.parent = null;
        }
    }

    public void ChangeBowknot(GameObject go)
    {
        closeBtn.displayIndex = 1;
        var icon = go.transform.Find ("Icon").GetComponent<Image> ();
        flyBowknot.sprite = icon.sprite;
        // Uses the button's world position, so the sprite appears where the choice was tapped.
        flyBowknot.transform.position = go.transform.position;
    }

    IEnumerator OnFinished()
    {
        BlockLayer.Show ("BlockLayer2");
        yield return new WaitForSeconds (0.5f);
        BlockLayer.Remove (0f);
        Close ();
        yield return new WaitForSeconds (0.5f);
    }

    protected override void OnClose()
    {
        base.OnClose ();
    }
}
