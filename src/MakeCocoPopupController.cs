/*
 * Coco-making popup mini-game. AddCoco plays the armature's pour animation, then shifts the
 * armature and slides the sugar in. Each tool dropped on its target runs AddAnimation, and the
 * completed-drop count drives the steps: the first drop swaps the sugar out for the ice, the
 * second slides the ice out and reveals the sucker and cream. The sucker's fade closes the popup,
 * and OnClose refreshes the coco tool only when finished.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using Bone2D;

public class MakeCocoPopupController : BasePopUp {
    public RectTransform handTip;
    public RectTransform clickTip;

    [Space(20)]
    public RectTransform ice;
    public RectTransform sugar;

    public Armature mainArmature;

    [Space(20)]
    public ParticleSystem doneParticle;

    /// <summary>
    /// Completed drops; only the counts 1 and 2 trigger a step.
    /// </summary>
    int _addCount;
    public Image sucker;
    public Image cream;

    bool _isFinished;

    void Awake() {
        ice.gameObject.SetActive(false);
        sugar.gameObject.SetActive(false);
    }

    protected override IEnumerator Start() {
        // Assigned before handing over to base.Start so the base coroutine can use it.
        checkViewLoaded = CleanPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnUnlockContents() {
    }

    protected override void OnStart() {
        base.OnStart();
    }

    public void AddCoco() {
        clickTip.gameObject.SetActive(false);
        AudioManager.Instance.PlaySoundEffect("Sounds/LV3/pourwater", 1, 0.2f);
        mainArmature.PlayAnimationByIndex(1, () => {
            // SetRelative moves the armature by 0.9 world units instead of to x 0.9.
            mainArmature.transform.DOMoveX(0.9f, 0.5f).SetRelative();

            sugar.gameObject.SetActive(true);
            sugar.DOAnchorPosX(-768, 0.5f).SetRelative().SetEase(Ease.InBack);
        });
    }

    public void OnIceHover(CollisionTriggerTool tool) {
        AddAnimation(tool);
        AudioManager.Instance.PlaySoundEffect("Sounds/LV3/ice");
    }

    public void OnSugarHover(CollisionTriggerTool tool) {
        AddAnimation(tool);
        AudioManager.Instance.PlaySoundEffect("Sounds/LV3/suger");
    }

    void AddAnimation(CollisionTriggerTool tool) {
        // Dragging is turned off so the tool cannot be grabbed again mid-flight.
        tool.SetDragEnable(false);
        var t = 0.8f;
        // Over 0.8s the tool makes one jump of height 1 onto the collider's position while
        // spinning a full turn and shrinking to half size.
        tool.transform.DOJump(tool.currentCollider.transform.position, 1, 1, t);
        tool.transform.DORotate(new Vector3(0, 0, 360), t).SetRelative();
        tool.transform.DOScale(Vector3.one * 0.5f, t);
        // The count goes up only when the fade ends, 0.2s + 0.8s = 1s after the drop.
        tool.GetComponent<Image>().DOFade(0, t).SetDelay(0.2f).OnComplete(() => {
            _addCount++;
            if (_addCount == 1) {
                ice.gameObject.SetActive(true);
                ice.DOAnchorPosX(768, 0.5f).SetRelative().SetEase(Ease.OutBack);
                sugar.DOAnchorPosX(768, 0.5f).SetRelative().SetEase(Ease.InBack).OnComplete(() => {
                    sugar.gameObject.SetActive(false);
                });
            }
            else if (_addCount == 2) {
                ice.DOAnchorPosX(-768, 0.5f).SetRelative().SetEase(Ease.InBack).OnComplete(() => {
                    ice.gameObject.SetActive(false);
                });
                ShowSucker();
            }
        });
    }

    void ShowSucker() {
        doneParticle.transform.position = sucker.transform.position;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        var p = cream.transform.position;
        // A zero-length tween shifts the cream 3 units right at once, and it then jumps back to
        // its saved spot p, so it appears to land.
        cream.transform.DOMoveX(3, 0).SetRelative();
        cream.transform.DOJump(p, 2, 1, 0.7f);
        cream.DOFade(1, 0.5f);
        // The game ends when the sucker's fade completes.
        sucker.DOFade(1, 0.5f).OnComplete(() => { OnFinished(); });
    }

    IEnumerator delayCallFunc(float delay, System.Action callBack) {
        yield return new WaitForSeconds(delay);
        callBack();
    }

    protected override void OnShow() {
        base.OnShow();
        clickTip.gameObject.SetActive(true);
    }

    void OnFinished() {
        Close();
        _isFinished = true;
    }

    protected override void OnClose() {
        base.OnClose();
        // The refresh happens only when the game was completed, not when the popup is closed
        // early.
        if (_isFinished) {
            CleanPageManager.Instance.gameViewController.RefreshCocoTool();
        }
    }
}
