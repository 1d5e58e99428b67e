// Stand-in for the Bone2D skeletal animation plug-in's Armature (not the real one): plays its clips on an Animator.
using System;
using System.Collections;
using UnityEngine;

namespace Bone2D
{
    public class Armature : MonoBehaviour
    {
        // Stand-in only: every clip runs this many seconds at animator speed 1.
        const float ClipLength = 1f;

        public Animator animator;
        public string[] anims;
        int _animIndex, _playId;
        Color _color = Color.white;

        public int animIndex
        {
            get { return _animIndex; }
            set
            {
                _animIndex = value;
                _playId++;
                animator.Play(anims[value]);
            }
        }

        // Tints every sprite of the armature.
        public Color color
        {
            get { return _color; }
            set
            {
                _color = value;
                foreach (var r in GetComponentsInChildren<SpriteRenderer>(true)) r.color = value;
            }
        }

        void Awake()
        {
            if (animator == null) animator = GetComponentInChildren<Animator>();
        }

        public void PlayAnimationByIndex(int index, Action onEnd = null)
        {
            animIndex = index;
            StartCoroutine(WaitClipEnd(_playId, onEnd));
        }

        // Counts the clip's length at the animator's speed (0 pauses it); a newer play drops the callback.
        IEnumerator WaitClipEnd(int id, Action onEnd)
        {
            for (float t = 0; t < ClipLength && id == _playId; t += Time.deltaTime * animator.speed)
                yield return null;
            if (id == _playId && onEnd != null) onEnd();
        }
    }
}
