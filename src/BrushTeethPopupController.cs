/*
 * Runs a two-stage cleaning popup. When the popup shows, a brush slides in, and each hover over a
 * target slowly fades that target's slot. When the brush's collider removal callback runs, the
 * brush returns, slides out and a hook slides in. Each hook hover plays the hook animation, throws
 * a spinning, fading copy of the target's sprite, and clears the slot. When the hook's removal
 * callback runs, the popup closes after a short wait, and the finish flag lets OnClose report
 * completion to the game view controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DG;
public class BrushTeethPopupController : BasePopUp
{
    public RectTransform handTip;
    public RectTransform brushTool;
    public RectTransform hookTool;
    /// <summary>
    /// Plays twice: once when the brush stage ends and once when the hook stage ends.
    /// </summary>
    public ParticleSystem blingbling;
    public ParticleSystem doneParticle;
    /// <summary>
    /// Set only by OnFinish, so closing the popup any other way does not report brushing as done.
    /// </summary>
    bool _isFinish;
    void Awake()
    {
        // Both tools start hidden; OnShow reveals only the brush, and the hook appears only after
        // the brush stage.
        brushTool.gameObject.SetActive(false);
        hookTool.gameObject.SetActive(false);
    }

    protected override IEnumerator Start()
    {
        // The base coroutine is returned rather than iterated here, so it runs as this Start;
        // checkViewLoaded is assigned first.
        checkViewLoaded = WashPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        brushTool.gameObject.SetActive(true);
        // SetRelative makes -768 an offset, so the brush moves 768 units left of where it was
        // placed; the exit tween's +768 undoes it.
        brushTool.DOAnchorPosX(-768f, 0.7f).SetRelative().SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Called on each hover over a target; the fade is spread over many calls rather than done at
    /// once.
    /// </summary>
    public void OnBrushHoverTarget(CollisionTriggerTool tool)
    {
        var circle = tool.currentCollider.transform;
        var slot = tool.currentCollider.transform.parent.GetComponent<Bone2D.Slot>();
        var currentColor = slot.color;
        // Each call removes 0.01 alpha, so from an alpha of 1 it takes about 90 calls to reach
        // 0.1, where alpha is snapped to 0 and the target counts as cleaned.
        currentColor.a -= 0.01f;
        if (currentColor.a <= 0.1f)
        {
            currentColor.a = 0f;
            tool.RemoveCurrentCollider(()=>{
                tool.drager.BackPosition();
                // Subscribing to the tween-over event makes the swap to the hook wait until the
                // brush has tweened back to its start.
                tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
                {
                    tool.StopSounds();
                    brushTool.DOAnchorPosX(768f, 0.7f).SetRelative().SetEase(Ease.InBack).OnComplete(()=>{
                        brushTool.gameObject.SetActive(false);
                        hookTool.gameObject.SetActive(true);
                        hookTool.DOAnchorPosX(-768f, 0.7f).SetRelative().SetEase(Ease.OutBack);
                    });
                    blingbling.Play();
                };
            },true);

            // Casting before dividing avoids integer division; with 5 colliders in total and 3
            // still targeted, progress is (5-3)/5 = 0.4.
            float progress = (float)(tool.totalColliderCount - tool.targetColliderCount) / tool.totalColliderCount;
            Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name, progress);
            doneParticle.transform.position = circle.position;
            doneParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
        // Written back on every call, both for partial fades and for the final 0.
        slot.color = currentColor;
    }

    public void OnHookHoverTarget(CollisionTriggerTool tool)
    {
        // The prefab is loaded and instantiated on every hover, and each drop destroys itself when
        // its fade ends.
        var prefab = Resources.Load<Transform>("DropDirty");
        var drop = GameObject.Instantiate(prefab);
        drop.parent = container;
        var circle = tool.currentCollider.transform;
        // Position and parent are captured now because the animation callback runs later, after
        // RemoveCurrentCollider below may have changed the tool's current collider.
        var currentTargetParent = tool.currentCollider.transform.parent;
        var pos = circle.position;
        AudioManager.Instance.PlaySoundEffect("Sounds/LV4/plier");
        var hook = tool.GetComponentInChildren<Bone2D.Armature>();
        hook.PlayAnimationByIndex(1,()=>{
            hook.PlayAnimationByIndex(0);
            drop.position = pos;
            var image = drop.GetComponent<Image>();
            // The drop copies the sprite from the target's first child Image before the slot's
            // displayIndex is set to -1.
            image.sprite = currentTargetParent.GetComponentInChildren<Image>().sprite;
            image.SetNativeSize();
            // The jump is relative: one hop of power 1 ending 1 unit lower, while the drop spins
            // 360 degrees and fades over the same 0.7 s.
            image.rectTransform.DOJump(new Vector3(0f, -1f, 0f), 1f, 1, 0.7f).SetRelative();
            image.rectTransform.DORotate(new Vector3(0f, 0f, 360f), 0.7f).SetRelative();
            image.DOFade(0f, 0.7f).OnComplete(()=>{
                GameObject.Destroy(drop.gameObject);
            });
            currentTargetParent.GetComponent<Bone2D.Slot>().displayIndex = -1;
        });
        tool.RemoveCurrentCollider(()=>{
            // Dragging is disabled so the hook cannot be moved during the 0.5 s wait and its
            // return tween.
            tool.SetDragEnable(false);
            blingbling.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            StartCoroutine(DelayCallFunc(0.5f, ()=>{
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
                {
                    OnFinish();
                };
            }));
             // Input is blocked as soon as this callback runs, and OnFinish removes the block
             // after the hook has returned.
             BlockLayer.Show("BlockLayer2");
        }, true);
    }

    /// <summary>
    /// Waits in scaled time, so a time scale of 0 holds the callback back.
    /// </summary>
    IEnumerator DelayCallFunc(float delay, System.Action callback)
    {
        yield return new WaitForSeconds(delay);
        callback();

    }

    void OnFinish()
    {
        Close();
        _isFinish = true;
        BlockLayer.Remove();
    }
    protected override void OnClose()
    {
        base.OnClose();
        if (_isFinish)
        {
            // Reached only after OnFinish, not when the popup is closed any other way.
            WashPageManager.Instance.gameViewController.OnBrushToothDone();
        }
    }
}
