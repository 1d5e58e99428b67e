/*
 * Runs a level where the player drags a sequence of tools onto parts of a character armature. Each
 * tool calls its own hover handler, which animates the tool, fades, moves or picks up the targets,
 * and sends the tool back through its drager. Every finished tool goes through SetToolDone, which
 * locks the tool, plays effects, and after a delay counts the completed tools. It then either
 * enables the next tool by array index or, once five are complete, starts the finish story. The
 * end of that story calls OnGameDone, which hands off to CleanPageManager.Instance. BlockLayer
 * blocks input while automated animations run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CleanGameViewController : BaseView
{
    /// <summary>
    /// Character armature: ShowMainArmature slides it, ChangeBag finds its "slots" children, and
    /// OnTool5Hover pauses and resumes its animator.
    /// </summary>
    [Space] public Armature mainArmature;

    public TweezerPlate plate;
    public Level3FinishStory finishStory;

    // tools
    [Space] public Transform container;

    /// <summary>
    /// Ordered sequence: after each completion SetToolDone counts the Complete entries and enables
    /// tools[okCount], so array order is the unlock order.
    /// </summary>
    [Space] public UIToolCompleteCheck[] tools;
    public Level3Story story;
    public RectTransform besomTool;

    /// <summary>
    /// Lets only one besom wobble run at a time, so overlapping hover calls don't stack rotations;
    /// it is reset when the first half of the wobble finishes.
    /// </summary>
    private bool _isBesomWorking = false;

    public void ShowStory(Action callBack)
    {
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        story.StartStory();
        // The callback runs when the story raises OnStoryEnd; each call to ShowStory adds another
        // handler.
        story.OnStoryEnd += () => { callBack(); };
    }

    private void ShowMainArmature()
    {
        mainArmature.gameObject.SetActive(true);
        // SetRelative makes -7.68 an offset from the current local x rather than a target
        // position.
        mainArmature.transform.DOLocalMoveX(-7.68f, 0.5f).SetRelative();
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    public void ZoomInBodyScales()
    {
        container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
        // Scale and position tween in parallel with the same duration, so both finish together.
        container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutQuart);
    }

    public void ZoomInHead(Action callBack = null)
    {
        container.DOScale(1.8f, 0.4f).SetEase(Ease.OutQuart);
        // The callback hangs on the move tween only; both tweens last 0.4 seconds, so the scale
        // has finished too when it runs.
        container.DOLocalMove(new Vector3(-0.5f, -2.6f, 0), 0.4f).SetEase(Ease.OutQuart).OnComplete(() =>
        {
            if (callBack != null)
                callBack();
        });
    }

    public void ZoomOut(Action callBack = null)
    {
        container.DOScale(1.0f, 0.4f).SetEase(Ease.OutQuart);
        // Scale 1 at the local origin undoes either zoom-in.
        container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutQuart).OnComplete(() =>
        {
            if (callBack != null)
                callBack();
        });
    }

    private void ShowMagicParticle()
    {
        // Loads the prefab and activates a new instance on each call; the instance is not kept.
        var particle = Resources.Load<Transform>("MagicParticle");
        var particleGo = Instantiate<Transform>(particle);
        particleGo.gameObject.SetActive(true);
    }

    // tool 0 cleaner
    public void OnToolTouchBegin(CollisionTriggerTool tool)
    {
    }

    public void OnToolTouchEnd(CollisionTriggerTool tool)
    {
    }

    public void OnTool1Hover(CollisionTriggerTool tool)
    {
        // disable drag
        tool.SetDragEnable(false);

        // The offset from the tool's trigger point to the collider is applied with SetRelative, so
        // the trigger point lands on the collider, then nudged. Example: collider (2,1) and
        // trigger (1.5,0.5) give (0.5,0.5), then (1.1,0.3).
        var targetPos = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
        targetPos.z = 0;
        targetPos.x += 0.6f;
        targetPos.y -= 0.2f;
        tool.transform.DORotate(new Vector3(0, 0, 20f), 0.5f);
        // When the tool arrives, second bar 0 opens so the player can pick a cleaner, which leads
        // to ChangeCleaner and OnCleanerConfirmed.
        tool.transform.DOMove(targetPos, 0.3f)
            .SetRelative().OnComplete(() => { CleanPageManager.Instance.uiController.ShowSecondBar(0); });
    }

    public void ChangeCleaner(GameObject go)
    {
        // Copies the sprite of the chosen item's child at index 1 onto tools[0]'s image.
        var image = go.transform.GetChild(1).GetComponent<Image>();
        tools[0].GetComponent<Image>().sprite = image.sprite;
    }

    public void OnCleanerConfirmed()
    {
        BlockLayer.Show("BlockLayer2");
        // Relies on tools[0].currentCollider still being the target set during OnTool1Hover.
        var tool = tools[0].GetComponent<CollisionTriggerTool>();
        // play particle
        var particle = tool.GetComponentInChildren<ParticleSystem>();
        particle.Play();
        // clear alpha 
        var currentTarget = tool.currentCollider.transform;
        var slot = tool.currentCollider.transform.parent.GetComponent<Slot>();
        AudioManager.Instance.PlaySoundEffect("Sounds/LV3/spray");
        // Fades the slot color to transparent over 3 seconds through a getter/setter tween while
        // input stays blocked.
        DOTween.To(() => slot.color, c => slot.color = c, Color.clear, 3f).OnComplete(() =>
        {
            tool.RemoveCurrentCollider(() =>
            {
                // SetToolDone is subscribed inside the removal callback, so it runs when the
                // drager's return tween ends after BackPosition below.
                tool.drager.OnTweenOverAction += drager =>
                {
                    SetToolDone(tool.gameObject);
                };
            }, true);
            particle.Stop();
            tool.SetDragEnable(true);
            // back position
            tool.drager.BackPosition();
            // play round
            CleanPageManager.Instance.quanpingsmallParticle.transform.position = currentTarget.position;
            CleanPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            BlockLayer.Remove();
        });
    }

    // tool 1 tweezer
    public void OnTool2Hover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        var targetPos = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
        targetPos.z = 0;
        // After the tool reaches the target, its armature plays the pinch animation at index 1,
        // and only then is the item taken.
        tool.transform.DOMove(targetPos, 0.3f).SetRelative().OnComplete(() =>
        {
            // The target's visible sprite is the first child of the collider's parent. It is
            // handed to TweezerLogic and then nulled, so the item appears to move into the
            // tweezer.
            var render = tool.currentCollider.transform.parent.GetChild(0).GetComponent<SpriteRenderer>();
            var arm = tool.transform.GetChild(0).GetComponent<Armature>();
            arm.PlayAnimationByIndex(1, () =>
            {
                AudioManager.Instance.PlaySoundEffect("UI/tweezer");
                tool.RemoveCurrentCollider(() =>
                {
                }, true);
                var tweezerLogic = arm.GetComponent<TweezerLogic>();

                tweezerLogic.AddItem(render.sprite);
                render.sprite = null;

                plate.Show(() =>
                {
                    plate.AddToPlateAndHide(tool.GetComponent<RectTransform>(), () =>
                    {
                        BlockLayer.Remove();
                        tool.SetDragEnable(true);
                        // backDuring is zeroed only around this BackPosition call and set back to
                        // 0.5 right after it.
                        tool.drager.backDuring = 0;
                        // Removing before adding keeps exactly one subscription of this named
                        // handler, no matter how many items are picked.
                        tool.drager.OnTweenOverAction -= OnTweezerTweenOverAction;
                        tool.drager.OnTweenOverAction += OnTweezerTweenOverAction;
                        tool.drager.BackPosition();
                        tool.drager.backDuring = 0.5f;
                        tweezerLogic.ClearItem();
                        //make armature go to idle...
                        arm.animIndex = 0;
                    });
                });
            });
            // Runs inside the move's OnComplete, so input is blocked while the pinch and plate
            // sequence plays; it is removed in the plate callback.
            BlockLayer.Show("BlockLayer2");
        });
    }


    private void OnTweezerTweenOverAction(UGUIDrag drager)
    {
        var tool = drager.GetComponent<CollisionTriggerTool>();
        // The tweezer counts as done only when the return finishes with no target colliders left;
        // otherwise it stays usable.
        if (tool.targetColliderCount == 0)
        {
            SetToolDone(tool.gameObject);
            AudioManager.Instance.PlaySoundEffect("Vo/38");
        }
    }

    // tool 2 eye
    public void OnTool3Hover(CollisionTriggerTool tool)
    {
        var currentTarget = tool.currentCollider.transform;
        var slot = tool.currentCollider.transform.parent.GetComponent<Slot>();
        var color = slot.color;
        // Each hover call lowers alpha by 0.01; starting from 1, about 90 calls bring it to the
        // 0.1 threshold, where it snaps to 0 and the target is removed.
        color.a -= 0.01f;
        if (color.a <= 0.1f)
        {
            color.a = 0;
            tool.RemoveCurrentCollider(() =>
            {
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += drager =>
                {
                    tool.StopSounds();
                    besomTool.gameObject.SetActive(true);
                    besomTool.DOScale(Vector3.one, 0.5f);
                    tool.gameObject.SetActive(false);
                    CleanPageManager.Instance.uiController.ShowHandTip(besomTool.position,
                        new Vector3(0, -3.12f), 3);
                };
            }, true);
            // Fraction cleared: total 4 with 1 remaining gives (4-1)/4 = 0.75.
            float progress = ((float) tool.totalColliderCount - tool.targetColliderCount) /
                             tool.totalColliderCount;
            Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name, progress);
            CleanPageManager.Instance.quanpingsmallParticle.transform.position = currentTarget.position;
            CleanPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        slot.color = color;
    }

    // tool 3 besom
    public void OnBesomHover(CollisionTriggerTool tool)
    {
        // The collider is disabled during each push below, so at most one push happens per
        // 0.3-second tween.
        if (!tool.currentCollider.enabled)
        {
            return;
        }

        var currentCollider = tool.currentCollider;
        var currentTarget = tool.currentCollider.transform;
        if (!_isBesomWorking)
        {
            _isBesomWorking = true;
            tool.transform.DORotate(new Vector3(0, 0, 30), 0.2f).SetRelative().OnComplete(() =>
            {
                tool.transform.DORotate(new Vector3(0, 0, -30), 0.1f).SetRelative();
                _isBesomWorking = false;
            });
        }

        // Each accepted hover pushes the target's parent 0.3 to the left in local space; the
        // collider is enabled again when the push ends.
        currentTarget.parent.DOLocalMoveX(-0.3f, 0.3f).SetRelative().SetEase(Ease.OutSine).OnComplete(() =>
        {
            currentCollider.enabled = true;
        });
        currentCollider.enabled = false;
        // This reads the world x before the push just started has moved it. Past -2.2, the parent
        // is flung a further -3 with InBack, and the collider is removed.
        if (currentTarget.parent.position.x < -2.2f)
        {
            currentTarget.parent.DOMoveX(-3f, 0.7f).SetRelative().SetEase(Ease.InBack);
            tool.RemoveTargetCollider(currentCollider, () =>
            {
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += drager =>
                {
                    // Reactivates tools[2] and marks it done, so the besom's work completes that
                    // array slot.
                    var go = tools[2].gameObject;
                    go.SetActive(true);
                    tool.gameObject.SetActive(false);
                    SetToolDone(go);
                };
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
            }, true);
        }
    }

    public void OnTool4Hover(CollisionTriggerTool tool)
    {
        // Opens second bar 1, the bag choice that leads to ChangeBag and OnBagConfirmed.
        CleanPageManager.Instance.uiController.ShowSecondBar(1);
        AudioManager.Instance.PlaySoundEffect("Vo/40");
    }

    public void ChangeBag(GameObject go)
    {
        // Sibling index plus one forms the file number; the item at index 2 loads bag_3_1.png and
        // bag_3_2.png.
        var index = DisplayGameObjects.GetIndexInParent(go) + 1;

        var slots = mainArmature.transform.Find("slots");
        var frontBag = slots.Find("Mbag1").GetComponent<Slot>();
        var backBag = slots.Find("Mbag 2").GetComponent<Slot>();
        frontBag.displayIndex = 1;
        backBag.displayIndex = 1;

        var bagFrontSprite = frontBag.transform.Find("BagFront").GetComponent<SpriteRenderer>();
        var bagBackSprite = backBag.transform.Find("BagBack").GetComponent<SpriteRenderer>();

        var resFront = "Level3/bag/front/bag_" + index + "_1.png";
        var resBack = "Level3/bag/back/bag_" + index + "_2.png";
        // Both textures load asynchronously from StreamingAssets; each sprite is assigned when its
        // own coroutine calls back, in whichever order they finish.
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, resFront,
            spr => { bagFrontSprite.sprite = spr; }));
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, resBack,
            spr => { bagBackSprite.sprite = spr; }));
    }

    public void OnBagConfirmed()
    {
        CleanPageManager.Instance.quanpingsmallParticle.transform.position =
            mainArmature.transform.Find("slots/Mbag 2").position;
        CleanPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        // The 0.5-second delay lets the particle show before tools[3] is marked done.
        StartCoroutine(DelayCallBack(0.5f, () =>
        {
            SetToolDone(tools[3].gameObject);
            AudioManager.Instance.PlaySoundEffect("Vo/41");
        }));
    }

    // tool 4 lip
    public void OnTool5Hover(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        tool.SetDragEnable(false);
        // The main animator is frozen while the tool's own animation plays, then resumed with a
        // crossfade into "kim drink".
        mainArmature.animator.speed = 0;
        AudioManager.Instance.PlaySoundEffect("Sounds/LV3/drink");
        tool.GetComponentInChildren<Armature>().PlayAnimationByIndex(1, () =>
        {
            mainArmature.animator.speed = 1;
            mainArmature.animator.CrossFade("kim drink", 0.1f);
            tool.drager.BackPosition();
            tool.drager.OnTweenOverAction += drager =>
            {
                SetToolDone(tool.gameObject);
            };
        });

        var targetPos = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
        targetPos.z = 0;
        // Input is unblocked when the move ends, which may be before the drink animation finishes.
        tool.transform.DOMove(targetPos, 0.3f).SetRelative().OnComplete(() => { BlockLayer.Remove(); }).SetEase(Ease.OutBack);
    }

    // tool 5 

    public void ShowMakeCocoPopup()
    {
        // Passes tools[4]'s transform to the popup.
        CleanPageManager.Instance.uiController.ShowMakeCocoPopup(tools[4].transform);
        AudioManager.Instance.PlaySoundEffect("Vo/42", 1, 1);
    }

    public void RefreshCocoTool()
    {
        var tool = tools[4];
        tool.clickTool = false;
        CleanPageManager.Instance.uiController.ShowHandTip(tool.transform.position, new Vector3(-0.5f, 2.2f, 0), 3);
    }

    /// <summary>
    /// Timeline: at once, drag and raycasts are disabled; at 1.5 seconds a star flies to the tool;
    /// at 1.8 seconds OnComplete is sent, raycasts come back, and the next tool is chosen.
    /// </summary>
    private void SetToolDone(GameObject t)
    {
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        var triggerTool = t.GetComponent<CollisionTriggerTool>();
        if (triggerTool)
        {
            triggerTool.SetDragEnable(false);
        }
        
        var image = t.GetComponent<Image>();
        if (image)
        {
            image.raycastTarget = false;
        }

        StartCoroutine(DelayCallBack(1.5f, () =>
        {
            AudioManager.Instance.PlaySoundEffect("UI/tool_done");

            var starTrans = Resources.Load<Transform>("StarAnimImage");
            var starAnimImage = Instantiate<Transform>(starTrans);
            starAnimImage.DOMove(t.transform.position + new Vector3(0.2f, 0, 0), 0.5f).SetDelay(0.5f).OnComplete(() =>
            {
                Destroy(starAnimImage.gameObject);
            });
        }));
        CleanPageManager.Instance.quanpingParticle.Play();
        StartCoroutine(DelayCallBack(1.8f, () =>
        {
            // The completion count below reads each tool's Complete after this message has gone to
            // every component on t.
            t.SendMessage("OnComplete");
            if (image) image.raycastTarget = true;
            // is all tool ok?
            int okCount = 0;
            foreach (var tool in tools)
            {
                if (tool.Complete)
                {
                    okCount += 1;
                }
            }

            // With fewer than five complete, tools[okCount] is enabled; an okCount of 2 enables
            // tools[2].
            if (okCount == 5)
            {
                StartCoroutine(StartFinishStory());
            }
            else
            {
                var tool = tools[okCount];
                tool.SetTouchEnable(true);
            }
        }));
    }

    private IEnumerator StartFinishStory()
    {
        yield return new WaitForSeconds(1f);
        CleanPageManager.Instance.uiController.HideFirstBar();
        finishStory.gameObject.SetActive(true);
        finishStory.StartStory();
        finishStory.OnStoryEnd += OnGameDone;
    }

    public void OnGameDone()
    {
        CleanPageManager.Instance.SetLevelComplete();
    }

    /// <summary>
    /// Runs as a coroutine on this component, so Unity stops it if this GameObject is deactivated
    /// before the delay ends.
    /// </summary>
    private IEnumerator DelayCallBack(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        if (callBack != null)
        {
            callBack.Invoke();
        }
    }
}
