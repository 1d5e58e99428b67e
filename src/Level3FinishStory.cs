/*
 * Plays the level-3 closing story. Each StartDialogue run waits 0.3s, takes the next timeline
 * entry and direction, cross-fades the armature to the matching clip and sets the speaker's head
 * icon. It then plays the voice with its text and waits until the clip is done. ReadData gives 31
 * directions, one per entry in animNames.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bone2D;
using UnityEngine;

public class Level3FinishStory : LevelStoryBase {
    public Bone2D.Armature mainArmature;
    public SpriteRenderer storybg;

    /// <summary>
    /// One clip per dialogue, picked by the 1-based dialogue number minus one.
    /// </summary>
    string[] animNames = { "43_1", "43_2", "44", "45_1", "45_2", "46_1", "46_2", "47_1", "47_2", "48_1", "48_2", "48_3", "48_4", "49", "50", "51_1",
        "51_2", "52_1", "52_2", "53", "54friend", "55", "56", "54", "58_1", "58_2", "59_1", "59_2", "57", "61", "59" };

    protected override void Start() {
        base.Start();
    }

    public override void StartStory() {
        base.StartStory();
        StartAnimation();
    }

    protected override void ReadData() {
        base.ReadData();
        DD[] dd = new DD[]{ DD.LEFT, DD.LEFT, DD.RIGHT, DD.LEFT, DD.LEFT, DD.RIGHT, DD.RIGHT, DD.LEFT, DD.LEFT, DD.RIGHT, DD.RIGHT, DD.RIGHT, DD.RIGHT, DD.LEFT, DD.RIGHT, DD.LEFT,
        DD.LEFT, DD.LEFT, DD.LEFT, DD.RIGHT, DD.LEFT, DD.RIGHT, DD.RIGHT, DD.LEFT, DD.RIGHT, DD.RIGHT, DD.RIGHT, DD.RIGHT, DD.LEFT, DD.RIGHT, DD.LEFT  };
        // Queue of directions, one taken from the front per dialogue.
        _direction = dd.ToList<DD>();
    }

    void StartAnimation() {

        ShowArmature();
    }

    void ShowArmature() {
        StartCoroutine(StartDialogue());
    }

    protected override IEnumerator StartDialogue() {
        float waitDelay = 0.3f;
        yield return new WaitForSeconds(waitDelay);
        SoundTimeLinePlayer.TimeLineData data = _datas[0];
        _datas.RemoveAt(0);
        CheckRoleAnimation(data);
        // RIGHT gives true and LEFT gives false, passed as the side flag for the text.
        bool dir = _direction[0] != DD.LEFT;
        _direction.RemoveAt(0);
        //read the sound clip
        float time = AudioHelper.Instance.PlaySoundEffectWithText(data.filePath, data.text, dir, () => {

        });
        // Waits for the clip's length plus 0.5s.
        yield return new WaitForSeconds(time + 0.5f);
    }

    void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data) {
        // The entry is removed before this call, so curIndex is 1-based: with 31 in total and 30
        // left it is 1, which picks animNames[0].
        int curIndex = _totalDialogueCount - _datas.Count;
        this.mainArmature.animator.CrossFade(animNames[curIndex - 1], 0.1f);
        // timeLine is a 1-based icon number; out-of-range values keep the current icon.
        int itemIndex = (int)data.timeLine - 1;
        if (itemIndex >= 0 && itemIndex < headIcons.Length) {
            this.bottomText.headIcon.sprite = headIcons[itemIndex];
        }
    }
    /// <summary>
    /// Skip current dialogue
    /// 将当前讲故事的语音播放完
    /// </summary>
    public override void Skip() {
        base.Skip();
    }
    /// <summary>
    /// Skip the whole Story 
    /// 将整个story 跳过
    /// </summary>
    public override void SkipAll() {
        base.SkipAll();
    }

    protected override void OnStoryFinish() {
        base.OnStoryFinish();
    }
}
