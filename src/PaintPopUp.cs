using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shared part of the paint popups (flower, bandage, bike): a painted canvas, a pattern on top of
/// it and draggable stickers. The pattern and sticker buttons call ChangePattern and AddSticker.
/// </summary>
public abstract class PaintPopUp : BasePopUp
{
    [Space]
    public SpriteRenderer pattern;
    public Transform stickerContainer;

    // The view the popup waits for and hands its painting to once it has closed.
    protected abstract BaseView View { get; }

    // The popup's canvas, readied as it opens.
    protected abstract RenderTexturePainter Painter { get; }

    protected abstract void OnPainted();

    protected override IEnumerator Start()
    {
        checkViewLoaded = View;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
        Painter.Init();
    }

    protected override void OnClose()
    {
        base.OnClose();
        OnPainted();
    }

    public void ChangePattern(Sprite sprite)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        pattern.sprite = sprite;
        pattern.transform.DOKill();
        pattern.transform.localScale = Vector3.one * 0.8f;
        pattern.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
    }

    public void AddSticker(Sprite sprite)
    {
        // At most 30 stickers; past that the error sound plays.
        if (stickerContainer.childCount >= 30)
        {
            AudioManager.Instance.PlaySoundEffect("UI/Error", 1, 0.2f);
            return;
        }
        AudioManager.Instance.PlaySoundEffect("UI/button_common");
        var target = new GameObject(sprite.name);
        target.transform.parent = stickerContainer;
        target.transform.localPosition = new Vector3(Random.Range(-.5f, .5f), Random.Range(-.5f, .5f), -.2f);
        target.transform.localScale = Vector3.zero;
        target.transform.DOScale(Vector3.one, .3f).SetEase(Ease.OutBack);

        var sr = target.AddComponent<SpriteRenderer>();
        sr.sprite = sprite;
        sr.sortingLayerName = "UI";
        target.AddComponent<BoxCollider2D>().isTrigger = true;

        var drager = target.AddComponent<SpriteDrag>();
        drager.dragCheckUGUI = false;
        drager.dragOffsetZ = -1f;
        drager.isDragOriginPoint = true;
        drager.OnEndDragAction += (SpriteDrag obj) =>
        {
            // Dropped off the board (no UI collider under it): the sticker shrinks away.
            var cols = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("UI"));
            if (cols == null || cols.Length == 0)
            {
                var temp = obj.transform;
                Destroy(obj);
                temp.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    Destroy(temp.gameObject);
                });
            }
        };
    }
}
