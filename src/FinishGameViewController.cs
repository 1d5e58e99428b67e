/*
 * Plays the level-six story after a 0.1 second wait. When the story ends, it runs the caller's
 * callback and then reports level completion to FinishPageManager. ShowStory is the entry point:
 * DelayCallBack provides the wait, and OnGameDone hands control to the page manager, which saves
 * progress and loads the map.
 */
using Bone2D;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FinishGameViewController : BaseView
{
    [Space]
    public AudioClip bgm;
    public Level6Story story;
    public Armature mainArmature;
    // Use this for initialization
    void Start()
    {

    }

    public void ShowStory(Action callBack)
    {
        StartCoroutine(DelayCallBack(0.1f, () =>
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0);
            story.StartStory();
            story.OnStoryEnd += () =>
            {
                // The caller's callback runs before OnGameDone, so the finish UI starts before the
                // map load is scheduled.
                callBack();
                OnGameDone();
            };
        }));
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();
    }

    void ShowMagicParticle()
    {
        var prefab = Resources.Load<Transform>("MagicParticle");
        var particle = Instantiate(prefab);
        particle.gameObject.SetActive(true);
    }

    public void OnGameDone()
    {
        FinishPageManager.Instance.SetLevelComplete();
    }

    /// <summary>
    /// Waits the given number of seconds and then runs the callback. A null callback simply ends
    /// the coroutine.
    /// </summary>
    IEnumerator DelayCallBack(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        if (callBack != null)
        {
            callBack();
        }
    }
}
