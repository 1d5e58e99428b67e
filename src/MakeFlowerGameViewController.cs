/*
 * Runs one level's play area: an opening story, then five draggable tools used in turn. Each
 * tool's hover handler opens a popup through MakeFlowerPageManager's UI controller. The matching
 * done handler copies the popup's result into the scene (painted texture, stickers, toy sprites,
 * bowknot) and then calls SetToolDone. SetToolDone marks the tool finished after short delays and
 * counts the completed entries in tools. It then either enables the next tool or, once five are
 * complete, plays the finish story, which ends the level through the page manager.
 */
using UnityEngine;
using System;
using DG.Tweening;
using System.Collections;
using Bone2D;
using UnityEngine.UI;
public class MakeFlowerGameViewController : BaseView
{
    [Space]
    public AudioClip bgm;
    public Level5Story story;
    public Level5FinishStory finishStory;
    public Armature mainArmature;

    [Space]
    public UIToolCompleteCheck[] tools;
    public ParticleSystem levelDone;

    [Space]
    public Transform flower; 
    public RenderTexturePainter flowerPainter; //花朵插画画图组件
    public Transform flowerStickerContainer;  //花朵贴纸容器
    public SpriteRenderer flowerPattern;  //花朵图案
    
    [Space]
    public Transform toysParent;
    public Transform handtoysParent;
    /// <summary>
    /// Slot in both toy renderer lists that the next ChangeToy call replaces. It wraps back to 0
    /// when it reaches toysParent's child count.
    /// </summary>
    int _handtoyIndex;

    [Space]
    public Transform flowerContainer;
    public Transform handItemParent;

    public SpriteRenderer bowknot;
    public SpriteRenderer handBowknot;

    void Start()
    {
    }

    /// <summary>
    /// 开始剧情
    /// </summary>
    public void ShowStory(Action callBack)
    {
        // The story starts after a 0.1 second delay. When it ends, callBack runs first and then
        // the armature animations start.
        StartCoroutine(DelayCallBack(0.1f, () =>
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f);
            story.StartStory();
            story.OnStoryEnd += () =>
            {
                callBack.Invoke();
                OnStoryEnd();
            };
        }));
    }

    /// <summary>
    /// 剧情播放完毕
    /// </summary>
    void OnStoryEnd()
    {
        // Plays animation 0 once, then chains into animation 1 from its completion callback.
        mainArmature.PlayAnimationByIndex(0, () =>
        {
            mainArmature.PlayAnimationByIndex(1);
        });
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    /// <summary>
    /// 工具1到达重点 - 显示花朵涂色面板
    /// </summary>
    public void OnTool1HoverTarget(CollisionTriggerTool tool)
    {
        MakeFlowerPageManager.Instance.uiController.ShowFlowerPaintPopup(tool.transform);
    }

    /// <summary>
    /// 完成花朵涂色
    /// </summary>
    public void OnPaintFlowerDone(FlowerPaintPopupController controller)
    {
        // Shows the flower and initialises its painter only on first use. It then shares the popup
        // canvas's main texture and copies its pattern sprite.
        flower.gameObject.SetActive(true);

        if (!flowerPainter.isInited)
        {
            flowerPainter.Init();
        }

        flowerPainter.canvasMat.mainTexture = controller.canvasPaint.canvasMat.mainTexture;
        flowerPattern.sprite = controller.pattern.sprite;

        //清除孩子
        var childrenGos = new System.Collections.Generic.List<GameObject>();
        // Children are collected into a list before any is destroyed, because DestroyImmediate
        // removes a child at once and would shift the indexes of a loop still walking GetChild.
        for (int i = 0; i < flowerStickerContainer.childCount; i++)
        {
            childrenGos.Add(flowerStickerContainer.GetChild(i).gameObject);
        }

        for (int i = 0; i < childrenGos.Count; i++)
        {
            UnityEngine.Object.DestroyImmediate(childrenGos[i]);
        }

        //贴贴纸
        Transform tempSticker = controller.stickerContainer;

        // Passing true also reaches inactive stickers. Each one loses its Collider2D and
        // SpriteDrag and goes to the Default layer at order 0, so the clone placed on the flower
        // cannot be dragged. The popup's own stickers are changed as well.
        SpriteRenderer[] srs = tempSticker.GetComponentsInChildren<SpriteRenderer>(true);
        foreach (SpriteRenderer sr in srs)
        {
            sr.sortingLayerName = "Default";
            sr.sortingOrder = 0;
            UnityEngine.Object.DestroyImmediate(sr.GetComponent<Collider2D>());
            UnityEngine.Object.DestroyImmediate(sr.GetComponent<SpriteDrag>());
        }

        // The clone gets local scale 1 and local position zero, so it sits at the container's
        // origin whatever its scale or position was in the popup.
        Transform newSticker = UnityEngine.Object.Instantiate(tempSticker);
        newSticker.parent = flowerStickerContainer;
        newSticker.localScale = Vector3.one;
        newSticker.localPosition = Vector3.zero;

        BlockLayer.Show("BlockLayer2");
        SetToolDone(tools[0].gameObject);
        BlockLayer.Remove(2);
        // The shared burst particle is moved to the stickers before Play, so it appears on the
        // finished flower.
        MakeFlowerPageManager.Instance.quanpingsmallParticle.transform.position = flowerStickerContainer.position;

        MakeFlowerPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        AudioManager.Instance.PlaySoundEffect("Vo/73");
    }

    /// <summary>
    /// 工具二到达重点 - 显示玩具选择面板 第二个玩具
    /// </summary>
    public void OnTool2HoverTarget(CollisionTriggerTool tool)
    {
        MakeFlowerPageManager.Instance.uiController.ShowSecondToyIcons();
        AudioManager.Instance.PlaySoundEffect("Vo/74");
    }

    /// <summary>
    /// 替换玩具-跳出
    /// </summary>
    public void ChangeToy(GameObject go)
    {
        // The clicked object needs a child named "Icon" with an Image. Its sprite replaces the toy
        // at _handtoyIndex in both the scene toys and the hand toys. The scene toy then does one
        // 0.2-high hop in place over 0.5 seconds.
        Image icon = go.transform.Find("Icon").GetComponent<Image>();

        SpriteRenderer[] tempToys = toysParent.GetComponentsInChildren<SpriteRenderer>();
        tempToys[_handtoyIndex].sprite = icon.sprite;
        tempToys[_handtoyIndex].transform.DOJump(tempToys[_handtoyIndex].transform.position, 0.2f, 1, 0.5f);

        SpriteRenderer[] tempHandToys = handtoysParent.GetComponentsInChildren<SpriteRenderer>();
        tempHandToys[_handtoyIndex].sprite = icon.sprite;

        // Successive calls cycle through the slots. With three children under toysParent, the
        // indexes go 0, 1, 2, 0.
        _handtoyIndex++;

        if (_handtoyIndex == toysParent.childCount )
        {
            _handtoyIndex = 0;
        }
    }

    /// <summary>
    /// Completes the second tool once the toy choice is confirmed and plays the burst at the toys.
    /// </summary>
    public void OnToyConfirmed()
    {
        BlockLayer.Show("BlockLayer2");
        SetToolDone(tools[1].gameObject);
        BlockLayer.Remove(2);
        MakeFlowerPageManager.Instance.quanpingsmallParticle.transform.position = toysParent.transform.position;
        MakeFlowerPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        AudioManager.Instance.PlaySoundEffect("Vo/75");

    }

    /// <summary>
    /// 工具三到达重点
    /// </summary>
    public void OnTool3HoverTarget(CollisionTriggerTool tool)
    {
        MakeFlowerPageManager.Instance.uiController.ShowAddFlowerPopup(tool.transform);
    }

    /// <summary>
    /// Replaces the contents of flowerContainer with a static copy of the popup's stickers, using
    /// the same steps as OnPaintFlowerDone, and completes tools[2].
    /// </summary>
    public void OnAddFlowerDone(AddFlowerPopupController controller)
    {
        //清除孩子
        var childrenGos = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < flowerContainer.childCount; i++)
        {
            childrenGos.Add(flowerContainer.GetChild(i).gameObject);
        }

        for (int i = 0; i < childrenGos.Count; i++)
        {
            UnityEngine.Object.DestroyImmediate(childrenGos[i]);
        }

        //添加玩具
        Transform tempSticker = controller.stickerContainer;

        SpriteRenderer[] srs = tempSticker.GetComponentsInChildren<SpriteRenderer>(true);
        foreach (SpriteRenderer sr in srs)
        {
            sr.sortingLayerName = "Default";
            sr.sortingOrder = 0;
            UnityEngine.Object.DestroyImmediate(sr.GetComponent<Collider2D>());
            UnityEngine.Object.DestroyImmediate(sr.GetComponent<SpriteDrag>());
        }

        Transform newSticker = UnityEngine.Object.Instantiate(tempSticker);
        newSticker.parent = flowerContainer;
        newSticker.localScale = Vector3.one;
        newSticker.localPosition = Vector3.zero;


        BlockLayer.Show("BlockLayer2");
        SetToolDone(tools[2].gameObject);
        BlockLayer.Remove(2);
        MakeFlowerPageManager.Instance.quanpingsmallParticle.transform.position = flowerContainer.position;

        MakeFlowerPageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        //添加玩具
        Transform newSticker2 = UnityEngine.Object.Instantiate(tempSticker);

        newSticker2.parent = handItemParent;
        newSticker2.localScale = Vector3.one;
        newSticker2.localPosition = Vector3.zero;
        newSticker2.localEulerAngles = Vector3.zero;

    }

    public void OnTool4HoverTarget(CollisionTriggerTool tool)
    {
        // Dragging is turned off while the tool flies over 0.7 seconds to a point 0.2 right of and
        // 1.5 above the collider it touched, flattened to z 0. It also grows to scale 4.
        tool.SetDragEnable(false);

        BlockLayer.Show("BlockLayer2");
        Transform point = tool.currentCollider.transform.parent;
        Vector3 pos = tool.currentCollider.transform.position + new Vector3(0.2f, 1.5f, 0);
        pos.z = 0;
        tool.transform.DOScale(Vector3.one * 4.0f, 0.7f);
        tool.transform.DOMove(pos, 0.7f).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect("Sounds/LV1/detected", 1f, 0.5f);

            // Ten yoyo loops of 0.15 seconds (about 1.5 seconds in all) pulse the scale by 10%.
            // After that, dragging is restored, the tool returns to its start, input is unblocked
            // and the bug popup opens.
            tool.transform.DOScale(tool.transform.localScale * 1.1f, 0.15f).SetLoops(10, LoopType.Yoyo).SetEase(Ease.InOutSine).OnComplete(()=>
            {
                tool.SetDragEnable(true);
                tool.drager.BackPosition();
                BlockLayer.Remove(2);
                MakeFlowerPageManager.Instance.uiController.ShowFindBugPopup(tool.transform);

                AudioManager.Instance.PlaySoundEffect("Vo/76", 1f, 1f);
            });
        }); 
    }

    /// <summary>
    /// Completes the fourth tool when the bug popup reports that it is finished.
    /// </summary>
    public void OnKillBugDone(FindBugPopupController controller)
    {
        BlockLayer.Show("BlockLayer2");
        SetToolDone(tools[3].gameObject);
        BlockLayer.Remove(2);
    }

    public void OnTool5HoverTarget(CollisionTriggerTool tool)
    {
        MakeFlowerPageManager.Instance.uiController.ShowChooseKnotPopup(tool.transform);
        AudioManager.Instance.PlaySoundEffect("Vo/77", 1f, 1f);
    }
    public void OnChooseKnotDone(ChooseBowknotPopupController controller)
    {
        // Input stays blocked until the flying bowknot lands. The block is removed inside the
        // jump's completion, right after tools[4] is marked done.
        BlockLayer.Show("BlockLayer2");
        SpriteRenderer flyBowknot = controller.flyBowknot;

        flyBowknot.transform.DOScale(Vector3.one, 0.5f);
        flyBowknot.transform.DOJump(bowknot.transform.position, 1f, 1, 0.7f).OnComplete(()=>
        {
            UnityEngine.Object.Destroy(flyBowknot.gameObject);
            bowknot.gameObject.SetActive(true);
            MakeFlowerPageManager.Instance.quanpingsmallParticle.transform.position = bowknot.transform.position;

            MakeFlowerPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            SetToolDone(tools[4].gameObject);
            BlockLayer.Remove(2);
        });

        // These lines run at once, before the 0.7 second jump ends, so the hidden bowknot already
        // carries the chosen sprite when it is shown on landing.
        bowknot.sprite = controller.flyBowknot.sprite;
        handBowknot.sprite = bowknot.sprite;
        controller.flyBowknot.transform.parent = transform;
    }

    /// <summary>
    /// Shared completion step for every tool. The sound and particle play immediately, the star
    /// follows at 1.5 seconds, and the completion count runs at 1.8 seconds.
    /// </summary>
    void SetToolDone(GameObject t)
    {
        AudioManager.Instance.PlaySoundEffect("UI/shiny");

        CollisionTriggerTool triggerTool = t.GetComponent<CollisionTriggerTool>();

        if (triggerTool)
        {
            // Disables dragging after the tool's next return tween. A new handler is added on each
            // call and none is removed here.
            triggerTool.drager.OnTweenOverAction += (UGUIDrag obj) =>
            {
                triggerTool.SetDragEnable(false);
            };
        }

        Image image = t.GetComponent<Image>();

        if (image)
        {
            image.raycastTarget = true;
        }

        // Loads the StarAnimImage prefab from Resources. The star waits 0.5 seconds, moves over
        // 0.5 seconds to 0.2 right of the tool, and is then destroyed.
        StartCoroutine(DelayCallBack(1.5f, () =>
        {
            AudioManager.Instance.PlaySoundEffect("UI/tool_done");
            Transform starPrefab = Resources.Load<Transform>("StarAnimImage");
            var starAnimImage = UnityEngine.Object.Instantiate(starPrefab);

            starAnimImage.DOMove(t.transform.position + new Vector3(0.2f, 0, 0), 0.5f).SetDelay(0.5f).OnComplete(()=>
            {
                UnityEngine.Object.Destroy(starAnimImage.gameObject);
            });
        }));

        MakeFlowerPageManager.Instance.quanpingParticle.Play();

        StartCoroutine(DelayCallBack(1.8f, () =>
        {
            

            // The count below reads Complete right after this message, so the tool counts only if
            // its OnComplete handler has already updated that state.
            t.SendMessage("OnComplete");

            int counter = 0;

            foreach (UIToolCompleteCheck ch in tools)
            {
                if (ch.Complete)
                {
                    counter++;
                }
            }

            // Five completed tools finish the level. Otherwise the count is the next index: after
            // the third completion, counter is 3 and tools[3] becomes touchable.
            if (counter == 5)
            {
                StartCoroutine(ShowFinishDialog());
            }
            else
            {
                var uiTool = tools[counter];

                uiTool.SetTouchEnable(true);
            }
        }));
    }

    void ShowMagicParticle()
    {
        Transform magicParticlePrefab = Resources.Load<Transform>("MagicParticle");
        Transform magicParticle = UnityEngine.Object.Instantiate(magicParticlePrefab);

        magicParticle.gameObject.SetActive(true);
    }


    /// <summary>
    /// Waits 1.3 seconds, slides the armature to local x 7.68 over 1 second and hides the first
    /// bar. After 0.7 more seconds it starts the finish story, whose end calls OnGameDone.
    /// </summary>
    IEnumerator ShowFinishDialog()
    {
        yield return new WaitForSeconds(1.3f);
        mainArmature.transform.DOLocalMoveX(7.68f, 1.0f);

        MakeFlowerPageManager.Instance.uiController.HideFirstBar();

        yield return new WaitForSeconds(0.7f);

        finishStory.enabled = true;
        finishStory.StartStory();
        finishStory.OnStoryEnd += () =>
        {
            OnGameDone();
        };
    }

    /// <summary>
    /// 游戏结束
    /// </summary>
    public void OnGameDone()
    {
        MakeFlowerPageManager.Instance.SetLevelComplete();
    }

    /// <summary>
    /// Waits the given number of seconds, then invokes callBack unless it is null.
    /// </summary>
    IEnumerator DelayCallBack(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);

        if (callBack != null)
        {
            callBack.Invoke();
        }
    }
}
