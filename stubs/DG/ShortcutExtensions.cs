// Stand-in for DOTween's shortcut extensions (not the real library): tweens on transforms, UI and renderers.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Vec(Transform t, float d, Func<Vector3> get, Action<Vector3> set, Vector3 end) =>
            DOTween.Make(t, d, rel =>
            {
                Vector3 s = get(), e = rel ? s + end : end;
                return k => set(s + (e - s) * k);
            });

        public static Tweener DOMove(this Transform t, Vector3 end, float d) =>
            Vec(t, d, () => t.position, v => t.position = v, end);

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d) =>
            Vec(t, d, () => t.localPosition, v => t.localPosition = v, end);

        public static Tweener DOScale(this Transform t, Vector3 end, float d) =>
            Vec(t, d, () => t.localScale, v => t.localScale = v, end);

        public static Tweener DOScale(this Transform t, float end, float d) => t.DOScale(new Vector3(end, end, end), d);

        public static Tweener DOMoveX(this Transform t, float x, float d) =>
            DOTween.Float(t, d, () => t.position.x, v => { var p = t.position; p.x = v; t.position = p; }, x);

        public static Tweener DOLocalMoveX(this Transform t, float x, float d) =>
            DOTween.Float(t, d, () => t.localPosition.x, v => { var p = t.localPosition; p.x = v; t.localPosition = p; }, x);

        public static Tweener DOAnchorPosX(this RectTransform t, float x, float d) =>
            DOTween.Float(t, d, () => t.anchoredPosition.x, v => { var p = t.anchoredPosition; p.x = v; t.anchoredPosition = p; }, x);

        public static Tweener DOAnchorPosY(this RectTransform t, float y, float d) =>
            DOTween.Float(t, d, () => t.anchoredPosition.y, v => { var p = t.anchoredPosition; p.y = v; t.anchoredPosition = p; }, y);

        public static Tweener DOFade(this Graphic g, float alpha, float d) =>
            DOTween.Float(g, d, () => g.color.a, v => { var c = g.color; c.a = v; g.color = c; }, alpha);

        public static Tweener DOFade(this SpriteRenderer r, float alpha, float d) =>
            DOTween.Float(r, d, () => r.color.a, v => { var c = r.color; c.a = v; r.color = c; }, alpha);

        // Fast mode turns the short way to the end angles; relative adds the angles as given (360 = a full turn).
        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make(t, d, rel =>
            {
                Vector3 s = t.eulerAngles;
                // The mode argument is never read: every non-relative rotation turns each axis the
                // short way, wrapped into -180..180 by Turn. So even RotateMode.FastBeyond360
                // stays within a half turn per axis in this stub, unlike DOTween, where that mode
                // can turn past a full circle.
                Vector3 turn = rel ? end : new Vector3(Turn(end.x - s.x), Turn(end.y - s.y), Turn(end.z - s.z));
                return k => t.eulerAngles = s + turn * k;
            });

        static float Turn(float a) => (a % 360 + 540) % 360 - 180;

        // Moves straight to the end while hopping numJumps times up to jumpPower above the line.
        public static Tweener DOJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float d) =>
            DOTween.Make(t, d, rel =>
            {
                Vector3 s = t.position, e = rel ? s + end : end;
                return k => t.position = s + (e - s) * k + new Vector3(0, jumpPower * Math.Abs((float)Math.Sin(k * numJumps % 1 * Math.PI)), 0);
            });

        // Types the text in, one more character of the end string as the tween goes.
        public static Tweener DOText(this Text t, string end, float d, bool richTextEnabled = true) =>
            DOTween.Make(t, d, rel => k => t.text = end.Substring(0, (int)(end.Length * Math.Clamp(k, 0f, 1f))));

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
