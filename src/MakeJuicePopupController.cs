/*
 * Drives a juice-making popup as a chain of unlocked clicks. After three fruits are dropped into
 * the juicer, which sets the juice colour and fills the fruit image, the milk becomes clickable.
 * Pouring the milk brings in the ice tool, dropping the ice enables the juicer button, blending
 * enables the cup, and clicking the cup finishes. Each step turns off raycasts on the image it
 * handled, re-enables the next target and moves handClickTip onto it, while armature animations 1
 * to 5 play in order. On completion, the popup passes itself to the game view controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
public class MakeJuicePopupController : BasePopUp
{
    public RectTransform handTip;
    public RectTransform handClickTip;
    [Space]
    public ParticleSystem doneParticle;
    public RectTransform fruitContainer;
    public RectTransform toolIce;
    public Bone2D.Armature mainArmature;
    Image juicerFruit;
    Image juicerBtn;
    Image juicerCup;
    Image milk;
    Bone2D.Slot juicerJuiceSlot;
    Bone2D.Slot pourJuiceSlot;
    Bone2D.Slot cupJuiceSlot;
    /// <summary>
    /// Counts fruits added; the third one unlocks the milk stage.
    /// </summary>
    int _fruitAddCount;
    [HideInInspector]
    public int juiceColorIndex;
    bool _isFinish;
    void Awake()
    {
        // The paths are fixed child names under the armature; if a slot is renamed, Find returns
        // null and the GetComponent call throws.
        juicerFruit = mainArmature.transform.Find("slots/juicer2_1/fruit").GetComponent<Image>();
        juicerBtn = mainArmature.transform.Find("slots/juicer1/JuicerBtnClick").GetComponent<Image>();
        juicerCup = mainArmature.transform.Find("slots/juicer2_1/JuicerCupClick").GetComponent<Image>();
        milk = mainArmature.transform.Find("slots/Milk_2/MilkClick").GetComponent<Image>();
        juicerJuiceSlot = mainArmature.transform.Find("slots/juicer2_2").GetComponent<Bone2D.Slot>();
        pourJuiceSlot = mainArmature.transform.Find("slots/juicer3").GetComponent<Bone2D.Slot>();
        cupJuiceSlot = mainArmature.transform.Find("slots/cup_2").GetComponent<Bone2D.Slot>();
    }

    /// <summary>
    /// All three juice slots get the same index, so the juice keeps one colour in the juicer, while
    /// pouring and in the cup; Green gives index 2 on each slot.
    /// </summary>
    void ChangeJuiceColor(int colorIndex)
    {
        juicerJuiceSlot.displayIndex = colorIndex;
        pourJuiceSlot.displayIndex = colorIndex;
        cupJuiceSlot.displayIndex = colorIndex;

        juicerJuiceSlot.UpdateCurrentDisplay();
        pourJuiceSlot.UpdateCurrentDisplay();
        cupJuiceSlot.UpdateCurrentDisplay();
    }
    protected override IEnumerator Start()
    {
        checkViewLoaded = WashPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    IEnumerator delayCallFunc(float delay, System.Action callBack)
    {
        yield return new WaitForSeconds(delay);
        callBack();
    }

    protected override void OnShow()
    {
        base.OnShow();
        ShowHandSelectTip();
    }

    void ShowHandSelectTip()
    {
        // Killing the tweens first stops repeated calls from stacking moves on the hand.
        handTip.DOKill();
        handTip.gameObject.SetActive(true);
        // Runs three 2 s passes toward the cup, then hides the hand.
        handTip.DOMove(juicerCup.transform.position, 2f).SetLoops(3).SetEase(Ease.InOutSine).OnComplete(()=>
        {
            handTip.gameObject.SetActive(false);
        });
    }

    public void OnMilkClick(Image btn)
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/LV4/pourwater", 1f, 1f);
        btn.raycastTarget = false;
        handClickTip.gameObject.SetActive(false);
        mainArmature.PlayAnimationByIndex(2, ()=>{
            toolIce.gameObject.SetActive(true);
            // Slides the ice tool 768 units right after a 0.8 s delay; OnToolIceHover moves it
            // back by -768.
            toolIce.DOAnchorPosX(768f, 0.7f).SetRelative().SetDelay(0.8f);
        });
    }

    public void OnJuicerBtnClick(Image btn)
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/LV4/stir", 1f, 0.5f);
        btn.raycastTarget = false;
        handClickTip.gameObject.SetActive(false);
        // Fades the fruit image to clear over 0.5 s, removing the alpha that OnFruitHover built
        // up.
        DOTween.To(()=>{
            return juicerFruit.color;
        }, c=>{
            juicerFruit.color = c;
        }, Color.clear, 0.5f);
        // The cup becomes clickable only after both animation 3 and animation 4 have finished.
        mainArmature.PlayAnimationByIndex(3, ()=>{
            mainArmature.PlayAnimationByIndex(4, ()=>{
                juicerCup.raycastTarget = true;
                handClickTip.gameObject.SetActive(true);
                handClickTip.position = juicerCup.transform.position;
            });
        });
    }

    public void OnJuicerCupClick(Image btn)
    {
        btn.raycastTarget = false;
        handClickTip.gameObject.SetActive(false);
        AudioManager.Instance.PlaySoundEffect("Sounds/LV4/pourwater", 1f, 0.5f);
        // Input stays blocked during the pour and the armature's relative 2-unit slide to the
        // right, and the block is removed just before finishing.
        BlockLayer.Show("BlockLayer2");
        mainArmature.PlayAnimationByIndex(5, ()=>{
            mainArmature.transform.DOMoveX(2f, 0.7f).SetRelative().OnComplete(()=>{
                doneParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
                BlockLayer.Remove();
                OnFinished();
            });
        });
    }

    public void OnFruitHover(CollisionTriggerTool tool)
    {
        var colorFruit = tool.GetComponent<ColorFruit>();
        juiceColorIndex = (int)colorFruit.juiceColor;
        ChangeJuiceColor(juiceColorIndex);
        // The pre-increment makes the third fruit hit exactly 3, so this branch runs once; every
        // fruit in the container then stops taking raycasts, so no fourth fruit can be added.
        if (++_fruitAddCount == 3)
        {
            foreach (Transform item in fruitContainer)
            {
                item.GetComponent<Image>().raycastTarget = false;
            }
            StartCoroutine(delayCallFunc(1f, ()=>{
                mainArmature.PlayAnimationByIndex(1, ()=>{
                    milk.raycastTarget = true;
                    handClickTip.gameObject.SetActive(true);
                    handClickTip.position = milk.transform.position;
                });
            }));
        }
        tool.SetDragEnable(false);
        DOTween.To(()=>{
            return juicerFruit.color;
        }, c=>{
            juicerFruit.color = c;
        }, juicerFruit.color + new Color(0f, 0f, 0f, 0.33f), 0.5f).SetDelay(0.5f);
        BlockLayer.Show("BlockLayer2");
        var dt = 0.8f;
        // The fruit jumps to a point 0.1 right of and 2 above the target, then its second child's
        // particle plays, and it fades for 0.8 s before being destroyed and input is unblocked;
        // the fruit must have a ParticleSystem as child index 1.
        tool.transform.DOJump(tool.currentCollider.transform.position + new Vector3(0.1f, 2f, 0f), 0.7f, 1, dt).OnComplete(()=>{
            AudioManager.Instance.PlaySoundEffect("Sounds/LV4/addpowder");
            var par = tool.transform.GetChild(1).GetComponent<ParticleSystem>();
            par.gameObject.SetActive(true);
            par.Play();
            tool.GetComponent<Image>().DOFade(0f, dt).OnComplete(()=>{
                Destroy(tool.gameObject);
                BlockLayer.Remove();
            });
        });
    }

    public void OnToolIceHover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        AudioManager.Instance.PlaySoundEffect("Sounds/LV4/ice");
        var dt = 0.8f;
        tool.transform.DOJump(tool.currentCollider.transform.position, 1.5f, 1, dt);
        tool.transform.DORotate(new Vector3(0f, 0f, 360f), dt).SetRelative();
        tool.transform.DOScale(Vector3.one * 0.5f, dt);
        // The fade starts 0.2 s in and ends at 1.0 s, and only then does the ice tool leave and
        // the juicer button unlock.
        tool.GetComponent<Image>().DOFade(0f, dt).SetDelay(0.2f).OnComplete(()=>{
            toolIce.DOAnchorPosX(-768f, 0.5f).SetRelative().SetEase(Ease.InBack).OnComplete(()=>{
                toolIce.gameObject.SetActive(false);
                juicerBtn.raycastTarget = true;
                handClickTip.gameObject.SetActive(true);
                handClickTip.position = juicerBtn.transform.position;
            });
        });
    }

    void OnFinished()
    {
        Close();
        // OnClose reports completion only when this flag is set.
        _isFinish = true;
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (_isFinish)
        {
            WashPageManager.Instance.gameViewController.OnMakeJuiceDone(this);
        }
    }
}
