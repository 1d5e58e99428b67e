/*
 * Runs a five-step wash mini-game: each drag tool's hover handler either snaps the tool onto its
 * collider and opens a popup (brushing, pimple, juice) or fades a slot's alpha a little on every
 * call until the collider is removed. Every finished step goes through SetToolDone, which locks
 * the tool, plays star and particle feedback, then after 1.8s counts the completed entries in
 * tools and enables the next one. At one completion the cream tool is enabled instead of tools[1],
 * and OnShaveCreamDone later reveals tools[1]. Five completions start OnGameDone, which hands off
 * to WashPageManager.SetLevelComplete.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Bone2D;
using System;

public class WashGameViewController : BaseView
{
    [Space(20)]
    public AudioClip bgm;

    public Level4Story story;

    public Armature mainArmature;

    [Space(20)]
    public UIToolCompleteCheck[] tools;

    public UIToolCompleteCheck creamTool;

    public GameObject beardPrefab;

    /// <summary>
    /// Starts at 2 so the first OnTool2Hover call already exceeds 1 and spawns a beard at once;
    /// after that it resets to 0 and adds deltaTime, so beards appear about once per second of
    /// hovering.
    /// </summary>
    private float _beardInterval = 2;

    private void Start()
    {
    }

    /// <summary>
    /// After a 0.1s delay, starts the story and adds callBack to OnStoryEnd; the handler is added
    /// after StartStory, so callBack runs only if the story ends later than this call.
    /// </summary>
    public void ShowStory(Action callBack)
    {
        StartCoroutine(DelayCallBack(0.1f, () =>
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            story.StartStory();
            story.OnStoryEnd += () =>
            {
                callBack();
            };
        }));
    }

    void StartGame()
    {
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    /// <summary>
    /// The tool is moved by the offset between the collider and its trigger point, applied
    /// relatively; with the collider at (3,1) and the trigger at (2,0), the tool shifts by (1,1).
    /// Completion does not happen here but comes through OnBrushToothDone.
    /// </summary>
    public void OnTool1Hover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);

        var collider = tool.currentCollider.transform;

        Vector3 movepos = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
        tool.transform.DOMove(movepos, 0.5f).SetRelative().OnComplete(() =>
        {
            WashPageManager.Instance.uiController.ShowBrushToothPopup(tool.transform);
            StartCoroutine(DelayCallBack(1f, () =>
            {
                tool.SetDragEnable(true);
                tool.drager.BackPosition();
            }));
        });
    }

    public void OnBrushToothDone()
    {
        SetToolDone(tools[0].gameObject);
        AudioManager.Instance.PlaySoundEffect("Vo/62");
    }

    /// <summary>
    /// The slot colour is a struct copy, so the lowered alpha only takes effect through the
    /// write-back at the end; at 0.01 per call, a fully opaque slot crosses 0.1 after about 90
    /// calls.
    /// </summary>
    public void OnTool2Hover(CollisionTriggerTool tool)
    {
        var currentCollider = tool.currentCollider.transform;
        var slot = tool.currentCollider.transform.parent.GetComponent<Slot>();
        var color = slot.color;
        color.a -= 0.01f;

        //生成胡子刮刮转
        _beardInterval += Time.deltaTime;
        if (_beardInterval > 1)
        {
            _beardInterval = 0;
            GameObject beard = Instantiate(beardPrefab);
            beard.transform.position = tool.drager.triggerPos.position;
            beard.GetComponentInChildren<Armature>().PlayAnimationByIndex(1, () =>
            {
                Destroy(beard.gameObject);
            });

        }

        // Snapping alpha to 0 hides the slot completely. The done step waits for the tool's return
        // tween to finish.
        if (color.a <= 0.1f)
        {
            color.a = 0;
            tool.RemoveCurrentCollider(() =>
            {
                tool.SetDragEnable(true);
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += (obj) =>
                {
                    tool.StopSounds();
                    SetToolDone(tool.gameObject);
                    tool.GetComponent<FoamCleanTool>().RemoveAllFoam();
                };

            }, true);

            // Arithmetic: with 5 total colliders and targetColliderCount 3, progress is (5-3)/5 =
            // 0.4.
            var progress = (float)(tool.totalColliderCount - tool.targetColliderCount) / tool.totalColliderCount;
            Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name, progress);
            WashPageManager.Instance.quanpingsmallParticle.transform.position = currentCollider.position;
            WashPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        slot.color = color;
    }

    public void OnShaveDone()
    {

    }

    /// <summary>
    /// Slides the cream tool 7.68 units right and hides it, then scales tools[1] up from zero. This
    /// is how tools[1] becomes available after SetToolDone enabled creamTool at one completion.
    /// </summary>
    public void OnShaveCreamDone(FoamTool tool)
    {
        tool.SetDragEnable(false);
        tool.transform.DOMoveX(7.68f, 0.7f).SetRelative().OnComplete(() => { tool.gameObject.SetActive(false); });

        var next = tools[1].transform;
        next.localScale = Vector3.zero;
        next.gameObject.SetActive(true);
        next.DOScale(Vector3.one, .8f);
        WashPageManager.Instance.uiController.ShowHandTip(next.position, Vector3.zero, 3);
    }

    /// <summary>
    /// Uses the same relative snap as OnTool1Hover. The voice line plays only when
    /// targetColliderCount is exactly 4.
    /// </summary>
    public void OnTool3Hover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        var currentCollider = tool.currentCollider.transform;

        Vector3 movepos = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
        mainArmature.animator.CrossFade("ouch", .1f);
        tool.transform.DOMove(movepos, 0.5f).SetRelative().OnComplete(() =>
        {
            if (tool.targetColliderCount == 4)
            { AudioManager.Instance.PlaySoundEffect("Vo/64", 1, 1); }
            WashPageManager.Instance.uiController.ShowPopPimpPopup(tool.transform);
        });
    }

    public void OnPopPimpleDone()
    {
        StartCoroutine(PopPimpleDone());
    }

    /// <summary>
    /// Waits 1s, hides the first child of the collider's parent, and removes the collider. Done is
    /// marked from the drag tween-over event added inside the removal callback.
    /// </summary>
    IEnumerator PopPimpleDone()
    {
        yield return new WaitForSeconds(1);
        var tool = tools[2];
        var cTool = tool.GetComponent<CollisionTriggerTool>();
        var currentCollider = cTool.currentCollider.transform;

        Transform pimple = currentCollider.transform.parent.GetChild(0);
        pimple.gameObject.SetActive(false);

        cTool.RemoveCurrentCollider(() =>
        {
            cTool.drager.OnTweenOverAction += (obj) =>
            {
                SetToolDone(tool.gameObject);
            };
        }, true);
        cTool.drager.BackPosition();
        cTool.SetDragEnable(true);

        WashPageManager.Instance.quanpingsmallParticle.transform.position = currentCollider.position;
        WashPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
    }

    /// <summary>
    /// Fades at 0.02 per call and stops below 0.3, so an opaque slot needs about 36 calls. Unlike
    /// OnTool2Hover, it spawns a single beard only at removal.
    /// </summary>
    public void OnTool4Hover(CollisionTriggerTool tool)
    {
        var currentCollider = tool.currentCollider.transform;
        var slot = tool.currentCollider.transform.parent.GetComponent<Slot>();
        var color = slot.color;
        color.a -= .02f;
        if (color.a < 0.3f)
        {
            color.a = 0;
            tool.RemoveCurrentCollider(() =>
            {
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += (obj) =>
                {
                    SetToolDone(tool.gameObject);
                    AudioManager.Instance.PlaySoundEffect("Vo/65");
                };
            }, true);

            GameObject beard = Instantiate(beardPrefab);
            beard.transform.position = tool.drager.triggerPos.position;
            beard.GetComponentInChildren<Armature>().PlayAnimationByIndex(1, () =>
            {
                Destroy(beard.gameObject);
            });
        }
        slot.color = color;
    }


    public void OnKnifeClick()
    {
        WashPageManager.Instance.uiController.ShowSecondBar(0);
    }

    /// <summary>
    /// The sibling index of the chosen button becomes the display index of slot "1" on tools[3]'s
    /// armature, so button order must match the slot's display list.
    /// </summary>
    public void ChangeKnife(GameObject go)
    {
        int index = go.GetIndexInParent();
        var slotleft = tools[3].transform.GetChild(0).Find("slots/1").GetComponent<Slot>();

        slotleft.displayIndex = index;
    }

    /// <summary>
    /// Clears clickTool on tools[3], then shows a hand tip at it after 1s.
    /// </summary>
    public void OnKnifeConfirmed()
    {
        var tool = tools[3];
        tool.clickTool = false;
        StartCoroutine(DelayCallBack(1f, () =>
        {
            WashPageManager.Instance.uiController.ShowHandTip(tool.transform.position, Vector3.zero, 3);
        }));
    }

    public void ShowMakeJuicePopup(CollisionTriggerTool tool)
    {
        WashPageManager.Instance.uiController.ShowMakeJuicePopup(tool.transform);
        AudioManager.Instance.PlaySoundEffect("Vo/66", 1, 1);
    }

    /// <summary>
    /// Input stays blocked from here until the slide-out tween completes. The cup colour is copied
    /// from the tool's slot into the armature under the collider before the tool is hidden.
    /// </summary>
    public void OnTool5Hover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        BlockLayer.Show("BlockLayer2");

        int colorIndex = tool.transform.GetChild(0).Find("slots/cup_2").GetComponent<Slot>().displayIndex;

        tool.gameObject.SetActive(false);

        var currentCollider = tool.currentCollider.transform;



        var arm = currentCollider.GetChild(0).GetComponent<Armature>();
        arm.transform.Find("slots/cup_2").GetComponent<Slot>().displayIndex = colorIndex;
        arm.gameObject.SetActive(true);

        AudioManager.Instance.PlaySoundEffect("Sounds/LV4/drink", 1, 2);
        StartCoroutine(DelayCallBack(1.5f, () =>
        {
            mainArmature.animator.CrossFade("drink", 0.1f);

            arm.PlayAnimationByIndex(1, () =>
            {
                // Reparenting to this view keeps the armature moving with this view, not with the
                // collider.
                arm.transform.parent = transform;
                arm.transform.DOMoveX(-7.68f, 0.7f).SetRelative().SetEase(Ease.InBack).SetDelay(1f).OnComplete(() =>
                {
                    BlockLayer.Remove(0);
                    tool.gameObject.SetActive(true);
                    // A back duration of 0 returns the tool at once before it is marked done.
                    tool.drager.backDuring = 0;
                    tool.drager.BackPosition();
                    SetToolDone(tool.gameObject);
                });
            });
        }));

        tool.gameObject.SetActive(false);
    }

    public void OnMakeJuiceNotDone()
    {

    }

    /// <summary>
    /// Copies the chosen juice colour onto tools[4]'s cup slot; OnTool5Hover later reads it from
    /// there.
    /// </summary>
    public void OnMakeJuiceDone(MakeJuicePopupController controller)
    {
        tools[4].clickTool = false;

        var tool = tools[4].GetComponent<CollisionTriggerTool>();
        tool.transform.GetChild(0).Find("slots/cup_2").GetComponent<Slot>().displayIndex = controller.juiceColorIndex;
        WashPageManager.Instance.uiController.ShowHandTip(tool.transform.position, Vector3.zero, 3);
    }

    /// <summary>
    /// Timeline: input is locked immediately, the star flies at 1.5s, and at 1.8s OnComplete is
    /// sent, raycasts are restored and the next tool is chosen.
    /// </summary>
    void SetToolDone(GameObject t)
    {
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        var triggerTool = t.GetComponent<CollisionTriggerTool>();
        if (triggerTool)
        {
            triggerTool.SetDragEnable(false);
        }

        var img = t.GetComponent<Image>();
        if (img)
        {
            img.raycastTarget = false;
        }

        StartCoroutine(DelayCallBack(1.5f, () =>
        {
            AudioManager.Instance.PlaySoundEffect("UI/tool_done");

            //显示获得的星星
            var starPrefab = Resources.Load<Transform>("StarAnimImage");
            var starAnimImage = Instantiate(starPrefab);

            starAnimImage.DOMove(t.transform.position + new Vector3(0.2f, 0, 0), 0.5f).SetDelay(0.5f).OnComplete(() =>
            {
                Destroy(starAnimImage.gameObject);
            });
        }));
        WashPageManager.Instance.quanpingParticle.Play();

        StartCoroutine(DelayCallBack(1.8f, () =>
        {
            t.SendMessage("OnComplete");
            if (img)
            {
                img.raycastTarget = true;
            }

            // Counts tools whose Complete flag is set.
            int completedCount = 0;
            foreach (UIToolCompleteCheck check in tools)
            {
                if (check.Complete)
                {
                    completedCount += 1;
                }
            }

            if (completedCount == 5)
            {
                StartCoroutine(OnGameDone());
            }
            else
            {
                // Assumes steps finish in array order: after three completions tools[3] is
                // enabled, while one completion enables the cream step first.
                if (completedCount == 1)
                {
                    creamTool.SetTouchEnable(true);
                }
                else
                {
                    var nextTool = tools[completedCount];
                    nextTool.SetTouchEnable(true);
                }
            }
        }));


    }

    void ShowMagicParticle()
    {
        var prefab = Resources.Load<Transform>("MagicParticle");
        var mp = Instantiate(prefab);
        mp.gameObject.SetActive(true);
    }

    /// <summary>
    /// Waits 1s, hides the first bar, waits 0.5s, plays the "68" animation and voice, then reports
    /// completion 2s later, 3.5s in total.
    /// </summary>
    IEnumerator OnGameDone()
    {
        yield return new WaitForSeconds(1f);
        WashPageManager.Instance.uiController.HideFirstBar();
        yield return new WaitForSeconds(0.5f);
        mainArmature.animator.CrossFade("68", 0.1f);
        AudioManager.Instance.PlaySoundEffect("Vo/68");
        yield return new WaitForSeconds(2.0f);
        WashPageManager.Instance.SetLevelComplete();
    }

    /// <summary>
    /// A null callBack is skipped after the wait.
    /// </summary>
    IEnumerator DelayCallBack(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        if (callBack != null)
            callBack();
    }
}
