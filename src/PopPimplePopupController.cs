/*
 * Pops a pimple with one click. The click hides the glove, blocks input and plays the pimple
 * animation; when that ends, the done particle plays and the popup closes and reports to the game
 * view controller. The hurt voice line plays only on the first pop across all instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DG;
public class PopPimplePopupController : BasePopUp
{
    public RectTransform handTip;
    public RectTransform handClickTip;
    public ParticleSystem doneParticle;
    public Bone2D.Armature glove;
    public Bone2D.Armature pimple;
    /// <summary>
    /// Static, so it stays set for every later instance of this popup, and nothing here resets it.
    /// </summary>
    static bool _isPlayHurtVoice;
    void Awake()
    {
        
    }

    protected override IEnumerator Start()
    {
        checkViewLoaded = WashPageManager.Instance.gameViewController;
        return base.Start();
    }

    /// <summary>
    /// Overridden empty, so the base unlock behaviour does not run for this popup.
    /// </summary>
    protected override void OnUnlockContents()
    {

    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    public void OnPopPimp(Image img)
    {
        // Turning off raycasts stops a second click from restarting the animation.
        img.raycastTarget = false;
        glove.gameObject.SetActive(false);
        BlockLayer.Show("BlockLayer2");
        pimple.PlayAnimationByIndex(0, ()=>{
            doneParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            OnFinished();
        });
        AudioManager.Instance.PlaySoundEffect("Sounds/LV4/pimple");
        if (!_isPlayHurtVoice)
        {
            _isPlayHurtVoice = true;
            AudioManager.Instance.PlaySoundEffect("Vo/63");
        }
    }

    IEnumerator delayCallFunc(float delay, System.Action callBack)
    {
        yield return new WaitForSeconds(delay);
        callBack();
    }

    protected override void OnShow()
    {
        base.OnShow();
    }

    void OnFinished()
    {
        Close();
        BlockLayer.Remove(0.2f);
        // Completion is reported here directly, not from OnClose behind a finish flag as in the
        // other popups.
        WashPageManager.Instance.gameViewController.OnPopPimpleDone();
    }

    protected override void OnClose()
    {
        base.OnClose();
    }
}
