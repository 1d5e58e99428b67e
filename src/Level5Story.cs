using System.Collections;
using System.Linq;
using Bone2D;
using UnityEngine;

public class Level5Story : LevelStoryBase
{
    public Armature mainArmature;

    public override void StartStory()
    {
        base.StartStory();
        StartCoroutine(StartDialogue());
    }

    protected override void ReadData()
    {
        base.ReadData();
        // One direction per line set in the scene; the character speaks from the right.
        _direction = Enumerable.Repeat(DD.RIGHT, _totalDialogueCount).ToList();
    }

    protected override IEnumerator StartDialogue()
    {
        yield return new WaitForSeconds(0.3f);
        var data = _datas[0];
        _datas.RemoveAt(0);
        CheckRoleAnimation(data);
        var dir = _direction[0] != DD.LEFT;
        _direction.RemoveAt(0);
        var time = AudioHelper.Instance.PlaySoundEffectWithText(data.filePath, data.text, dir, () => { });
        yield return new WaitForSeconds(time + 0.5f);
    }

    void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data)
    {
        // Line n plays the armature's clip n - 1 when it has one.
        var anim = mainArmature.anims.ElementAtOrDefault(_totalDialogueCount - _datas.Count - 1);
        if (anim != null)
        {
            mainArmature.animator.CrossFade(anim, 0.1f);
        }
        var itemIndex = (int)data.timeLine - 1;
        if (itemIndex >= 0 && itemIndex < headIcons.Length)
        {
            bottomText.headIcon.sprite = headIcons[itemIndex];
        }
    }
}
