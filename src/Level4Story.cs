/*
 * Plays level 4's story lines. StartStory starts a coroutine that waits 0.3 s, takes the next
 * dialogue entry, switches the main armature's animation and head icon to match it, and plays its
 * voice with text. Every direction is RIGHT, so each line gets a true side flag. When the story
 * finishes, the armature returns to "standby".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
public class Level4Story : LevelStoryBase
{
    public Bone2D.Armature mainArmature;
    public SpriteRenderer storybg;
    /// <summary>
    /// One animation per dialogue line, chosen by position in the sequence.
    /// </summary>
    string[] animNames = new string[] { "60_1", "60_2", "60_3", };
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }
    public override void StartStory()
    {
        base.StartStory();
        StartAnimation();
    }

    protected override void ReadData()
    {
        base.ReadData();
        // Replaces the base directions with three RIGHT entries, which are consumed from the
        // front, one per line.
        _direction = new DD[]{DD.RIGHT, DD.RIGHT, DD.RIGHT}.ToList();
    }

    void StartAnimation()
    {
        ShowArmature();
    }

    void ShowArmature()
    {
        StartCoroutine(StartDialogue());
    }

    protected override IEnumerator StartDialogue()
    {
        yield return new WaitForSeconds(0.3f);
        var data = _datas[0];
        _datas.RemoveAt(0);
        // Called after RemoveAt, so the remaining count already excludes this entry.
        CheckRoleAnimation(data);
        var dir = _direction[0] != DD.LEFT;
        _direction.RemoveAt(0);
        var time = AudioHelper.Instance.PlaySoundEffectWithText(data.filePath,data.text, dir, ()=>{});
        // Holds for the clip length plus 0.5 s.
        yield return new WaitForSeconds(time + 0.5f);
    }

    void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data)
    {
        // With 3 lines in total, the first call sees a count of 2, giving index 1 and "60_1"; the
        // last call sees 0, giving index 3 and "60_3".
        var index = _totalDialogueCount - _datas.Count;
        mainArmature.animator.CrossFade(animNames[index - 1],0.1f);
        // A timeLine of 1 selects headIcons[0]; values out of range leave the current icon
        // unchanged.
        var itemIndex = (int)data.timeLine - 1;
        if (itemIndex >= 0 && itemIndex < headIcons.Length)
        {
            bottomText.headIcon.sprite = headIcons[itemIndex];
        }
    }
    public override void Skip()
    {
        base.Skip();
    }

    public override void SkipAll()
    {
        base.SkipAll();
    }

    protected override void OnStoryFinish()
    {
        base.OnStoryFinish();
        mainArmature.animator.CrossFade("standby",0.1f);
    }
}
