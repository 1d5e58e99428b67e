/*
 * Implements a bug that dies after a random number of taps. Each tap hops it sideways, and the
 * final tap makes it spin, darken, grow and fade out, after which OnKilled is raised. It needs a
 * UITouchScale on the same object and an Armature below it.
 */
using System;
using Bone2D;
using DG.Tweening;
using UnityEngine;

public class ClickBug : MonoBehaviour
{
    public Action OnKilled;
    UITouchScale touch;
    Armature mainArmature;
    [Range(1, 3)]
    public int maxClickCount = 3;
    int randomClickCount = 1;

    void Start()
    {
        // The integer Random.Range excludes its upper bound, so the default of 3 gives 1 or 2
        // taps, and 1 gives exactly 1.
        randomClickCount = UnityEngine.Random.Range (1, maxClickCount);
        touch = GetComponent<UITouchScale> ();
        touch.onTouchDown.AddListener (OnClick);
        mainArmature = GetComponentInChildren<Armature> ();
    }

    void OnClick()
    {
        // The hop direction follows the remaining count: an odd count hops 0.5 left, an even count
        // hops 0.5 right.
        var xOffset = (randomClickCount % 2 == 1) ? -1 : 1;
        var targetPos = transform.position;
        targetPos.x += .5f * xOffset;
        transform.DOJump (targetPos, 0.3f, 1, 0.5f).SetEase (Ease.OutBack);
        randomClickCount--;
        if (randomClickCount == 0) {
            // The listener is removed, so taps during the death animation do nothing.
            touch.onTouchDown.RemoveListener (OnClick);
            Killed ();
        } else
        {            
            AudioManager.Instance.PlaySoundEffect ("Sounds/LV5/button_press");
        }
    }

    void Killed()
    {
        // Picks one of kill1, kill2 or kill3.
        var sfx = "Sounds/LV5/kill" + UnityEngine.Random.Range (1, 4);
        AudioManager.Instance.PlaySoundEffect (sfx);
        transform.DORotate (new Vector3 (0, 0, 360), 0.5f, RotateMode.Fast).SetRelative ().SetEase (Ease.InBack).SetDelay (0.1f);

        DOTween.To (() => mainArmature.color, (Color c) => {
            mainArmature.color = c;
        }, Color.black, .5f);

        mainArmature.transform.DOScale (mainArmature.transform.localScale * 1.5f, .5f);
        // OnKilled fires when this fade ends, which starts at 0.3s and lasts 0.4s, so about 0.7s
        // after the last tap.
        DOTween.To (() => mainArmature.color, (Color c) => {
            mainArmature.color = c;
        }, Color.clear, .4f).SetDelay (0.3f).OnComplete (() => {
            if (OnKilled != null) {
                OnKilled ();
            }
        });
    }
}
