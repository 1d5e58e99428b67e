/*
 * Runs a sticker popup in which tapping flower icons on a sliding bar spawns draggable sprite
 * stickers in stickerContainer, up to 30 of them. Awake hides the three icon bars, and OnShow
 * slides the big-flower bar into secondContent. ShowSecondBar swaps which bar is shown by parking
 * the previous one. Each sticker has its own drag callbacks: it turns gray and wobbles while it is
 * off every UI-layer collider, and it shrinks away if dropped there. Closing resets the
 * random-sound counter and notifies gameViewController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AddFlowerPopupController : BasePopUp
{
    [Space]
    public Transform stickerContainer;
    public RectTransform secondContent;
    public RectTransform bigFlowerIcons;
    public RectTransform middleFlowerIcons;
    public RectTransform smallFlowerIcons;
    public RectTransform handTip;

    void Awake()
    {
        bigFlowerIcons.gameObject.SetActive (false);
        middleFlowerIcons.gameObject.SetActive (false);
        smallFlowerIcons.gameObject.SetActive (false);
    }

    protected override void OnUnlockContents()
    {
        UnlockToolIcons (bigFlowerIcons);
        UnlockToolIcons (middleFlowerIcons);
        UnlockToolIcons (smallFlowerIcons);
    }

    /// <summary>
    /// checkViewLoaded is assigned before base.Start() is called, so it is already set when the
    /// base enumerator is created.
    /// </summary>
    protected override IEnumerator Start()
    {
        checkViewLoaded = MakeFlowerPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart ();
    }

    protected override void OnShow()
    {
        base.OnShow ();

        ShowSecondBar (bigFlowerIcons);
    }

    /// <summary>
    /// The previous child of secondContent is parked first. The new bar then starts 30% of its
    /// width to the right and eases to x 0 over 1s after a 0.1s delay; for example, a 1000-wide bar
    /// starts at x 300. secondContent takes the bar's width.
    /// </summary>
    public void ShowSecondBar(RectTransform bar)
    {
        ClearSecondBarContent ();

        bar.gameObject.SetActive (true);
        bar.SetParent (secondContent);
        bar.localScale = Vector3.one;
        bar.anchoredPosition = new Vector2 (bar.sizeDelta.x*.3f, 0);
        secondContent.sizeDelta = new Vector2 (bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;
        bar.DOKill ();
        bar.DOAnchorPosX (0f, 1f).SetDelay(0.1f).SetEase (Ease.OutBack);

        // Re-enables every sticker collider, including those on inactive objects.
        foreach (Collider2D col in stickerContainer.GetComponentsInChildren<Collider2D>(true)) {
            col.enabled = true;
        }
    }

    /// <summary>
    /// Only the first child is moved back under this popup, placed off-screen at (2000, 2000) and
    /// hidden, so a later ShowSecondBar can reuse it.
    /// </summary>
    void ClearSecondBarContent()
    {
        if (secondContent.childCount > 0) {
            var child = secondContent.GetChild (0) as RectTransform;
            child.SetParent (transform);
            child.anchoredPosition = new Vector2 (2000, 2000);
            child.gameObject.SetActive (false);
        }
    }

    public void AddBigFlower(GameObject go)
    {
        // Big flowers spawn within ±0.5 of the container centre on x and y. Mid and small flowers
        // use the same jitter around x -1 and x 1.
        AddSticker (go, new Vector3(UnityEngine.Random.Range (-.5f, .5f), UnityEngine.Random.Range (-.5f, .5f), -.2f));
    }

    public void AddMidFlower(GameObject go)
    {
        AddSticker (go, new Vector3(-1 + UnityEngine.Random.Range (-.5f, .5f), UnityEngine.Random.Range (-.5f, .5f), -.2f));
    }

    public void AddSmallFlower(GameObject go)
    {
        AddSticker (go, new Vector3(1 + UnityEngine.Random.Range (-.5f, .5f), UnityEngine.Random.Range (-.5f, .5f), -.2f));
    }

    public void AddSticker(GameObject go, Vector3 startPos)
    {
        // The cap is 30 stickers. At 30 or more, only an error sound plays and nothing is created.
        if (stickerContainer.childCount < 30) {
            GamePageManager.gamePageInstance.SetSounds(new string[]{ "Vo/45", "Vo/46", "Vo/47" });
            GamePageManager.gamePageInstance.PlayRandomSound();
            
            float scale = 1f;
            // The sprite comes from the tapped button's child named Icon. The sticker is named
            // after that sprite and grows from scale 0 to 1 over 0.3s.
            var icon = go.transform.Find ("Icon").GetComponent<Image> ();
            var target = new GameObject (icon.sprite.name);
            target.transform.parent = stickerContainer;
            target.transform.localPosition = startPos;
            target.transform.localScale = Vector3.zero;
            target.transform.DOScale (Vector3.one * scale, .3f).SetEase (Ease.OutBack);

            var sr = target.AddComponent <SpriteRenderer>();
            sr.sprite = icon.sprite;
            sr.sortingLayerName = "UI";
            sr.sortingOrder = 0;

            var col = target.AddComponent<BoxCollider2D>();
            col.isTrigger = true;

            var drager = target.AddComponent<SpriteDrag>();
            drager.dragCheckUGUI = false;
            drager.dragOffsetZ = -1f;
            drager.isDragOriginPoint = true;
            drager.dragOffset = new Vector2 (-0.25f, 0.25f);
            // On release the scale is reset. If no UI-layer collider lies under the sticker, its
            // SpriteDrag is destroyed so it can no longer be dragged. The object then shrinks to
            // zero over scale seconds (1s) and is destroyed.
            drager.OnEndDragAction += (SpriteDrag obj) => {
                obj.transform.localScale = Vector3.one*scale;
                var cols = Physics2D.OverlapPointAll(obj.transform.position, (1 << LayerMask.NameToLayer ("UI")));
                if (cols == null || cols.Length == 0) {
                    var temp = obj.transform;
                    Destroy (obj);
                    temp.DOScale (Vector3.zero, scale).SetEase (Ease.InBack).OnComplete (() => {
                        Destroy (temp.gameObject);
                    });
                }
            };
            var mousePrePos = Vector3.zero;
            // While dragging, the sprite faces left after a leftward mouse move since the last
            // call and right after a rightward one. A move of 0.01 or less keeps the current
            // facing.
            drager.OnDragAction += (SpriteDrag obj) => {
                var xDelta = Input.mousePosition.x - mousePrePos.x;
                if(Mathf.Abs(xDelta) > .01f) {
                    if(xDelta < 0) {
                        drager.spriteRender.flipX = true;
                    }
                    else {
                        drager.spriteRender.flipX = false;
                    }
                }
                mousePrePos = Input.mousePosition;
                var cols = Physics2D.OverlapPointAll(obj.transform.position, (1 << LayerMask.NameToLayer ("UI")));
                // Off every UI-layer collider, x and y scale change by sin(frameCount)·0.1 and the
                // sprite turns gray, matching the case where a drop deletes it. Over a collider it
                // returns to full scale and white.
                if (cols == null || cols.Length == 0) {
                    var scaleOffset = Mathf.Sin(Time.frameCount)*.1f;
                    drager.transform.localScale += new Vector3(scaleOffset, scaleOffset, 1);
                    sr.color = Color.gray;
                }
                else {
                    obj.transform.localScale = Vector3.one*scale;
                    sr.color = Color.white;
                }
            };
        }else {            
            AudioManager.Instance.PlaySoundEffect ("UI/Error", 1f, 0.2f);
        }
    }

    public void ClearAll()
    {
        // A larger-text confirmation is shown, and only a true answer destroys every sticker.
        var alert = ConfirmPopUpController.CreateAlert ();
        alert.txtInfo.fontSize = alert.txtInfo.fontSize + 5;
        alert.Show ("Delete it?", (bool obj) => {
            if (obj) {
                foreach (Transform child in stickerContainer) {
                    Destroy (child.gameObject);
                }
            }
        });
    }

    protected override void OnClose()
    {
        base.OnClose ();

        GamePageManager.gamePageInstance.ResetSoundRandCount ();

        MakeFlowerPageManager.Instance.gameViewController.OnAddFlowerDone(this);
    }
}
