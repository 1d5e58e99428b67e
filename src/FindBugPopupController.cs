/*
 * Runs a popup where the player taps away every ClickBug under bugsParent. OnStart subscribes to
 * each bug's death. After the last one dies, a particle effect and a sound play, input is blocked
 * for a second and the popup closes. Only a close reached this way reports OnKillBugDone.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FindBugPopupController : BasePopUp
{
    public RectTransform handTip;
    public RectTransform handClickTip;
    public ParticleSystem doneParticle;
    public RectTransform bugsParent;
    bool _isFinished;

    void Awake()
    {
    }

    void SetupBugsTouchEvent()
    {
        var bugs = bugsParent.GetComponentsInChildren<ClickBug> ();
        for (int i = 0; i < bugs.Length; i++) {
            ClickBug item = bugs [i];
            // item is a per-iteration variable, so each handler passes its own bug.
            item.OnKilled += () => {
                OnBugKilled (item.gameObject);
            };
        }
    }

    void OnBugKilled(GameObject go)
    {
        // DestroyImmediate removes the bug at once, so the count below no longer includes it. A
        // deferred Destroy would still count it this frame.
        DestroyImmediate (go);
        if (bugsParent.GetComponentsInChildren<ClickBug> ().Length == 0) {
            doneParticle.Play ();
            AudioManager.Instance.PlaySoundEffect ("UI/shiny");
            StartCoroutine (OnFinished ());
        }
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
        SetupBugsTouchEvent ();
    }

    protected override void OnShow()
    {
        base.OnShow ();
    }

    IEnumerator OnFinished()
    {
        _isFinished = true;
        BlockLayer.Show ("BlockLayer2");
        yield return new WaitForSeconds (1f);
        BlockLayer.Remove (0f);
        Close ();
    }

    protected override void OnClose()
    {
        base.OnClose ();
        // A close before all bugs are killed reports nothing.
        if(_isFinished)
        {
            MakeFlowerPageManager.Instance.gameViewController.OnKillBugDone(this);
        }
    }
}
