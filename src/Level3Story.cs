/*
 * Plays the level-3 opening story with seven dialogues. Each StartDialogue run takes the next
 * timeline entry and direction, switches the armature clip and head icon, and plays the voice with
 * its text. The fifth dialogue starts its clip with no blend and waits an extra 2s before the
 * voice. When the story ends the armature goes to its standby clip.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bone2D;
using UnityEngine;

public class Level3Story : LevelStoryBase {
    public Bone2D.Armature mainArmature;
    public SpriteRenderer storybg;

    string[] animNames = {"33_1", "33_2", "34_1", "34_2", "35_1", "35_2", "36"};
	
	protected override void Start() {
		base.Start();
	}

	public override void StartStory() {
		base.StartStory();
        StartAnimation();
    }

    protected override void ReadData() {
        base.ReadData();
        DD[] dd = new DD[]{DD.RIGHT, DD.RIGHT, DD.LEFT, DD.LEFT, DD.LEFT, DD.LEFT, DD.RIGHT};
        // Seven directions, one per entry in animNames.
        _direction = dd.ToList<DD>();
    }
	
	void StartAnimation() {

		ShowArmature ();
	}

	void ShowArmature() {
		StartCoroutine (StartDialogue());			
	}

	protected override IEnumerator StartDialogue(){
		float waitDelay = 0.3f;
		yield return new WaitForSeconds (waitDelay);
		SoundTimeLinePlayer.TimeLineData data = _datas[0];
		_datas.RemoveAt(0);
        CheckRoleAnimation (data);
        bool dir = _direction[0] != DD.LEFT;
        _direction.RemoveAt(0);
        
        //read the sound clip
        int curIndex = _totalDialogueCount - _datas.Count;
        // With the entry already removed, curIndex 5 means the fifth dialogue, which gets a 2s
        // pause before its voice.
        if(curIndex == 5){
            yield return new WaitForSeconds(2);
        }

        float time = AudioHelper.Instance.PlaySoundEffectWithText(data.filePath, data.text, dir, ()=>{
            
        });
        yield return new WaitForSeconds(time + 0.5f);
	}

    void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data){
		int curIndex = _totalDialogueCount - _datas.Count;
        if(curIndex == 5 )
        {
            // The fifth clip starts with no 0.1s cross-fade blend.
            this.mainArmature.animator.Play(animNames[curIndex-1]);
        }
        else{
            this.mainArmature.animator.CrossFade (animNames[curIndex-1], 0.1f);
        }
		int itemIndex = (int)data.timeLine - 1;
		if (itemIndex >= 0 && itemIndex < headIcons.Length) {
			this.bottomText.headIcon.sprite = headIcons[itemIndex];
		}
	}
	/// <summary>
	/// Skip current dialogue
	/// 将当前讲故事的语音播放完
	/// </summary>
	public override void Skip(){
		base.Skip ();
	}
	/// <summary>
	/// Skip the whole Story 
	/// 将整个story 跳过
	/// </summary>
	public override void SkipAll(){
		base.SkipAll ();
	}

	protected override void OnStoryFinish(){
        base.OnStoryFinish();
        // Runs after the base finish so the armature is left in its standby loop.
        this.mainArmature.animator.Play("lv3standby");
	}
}
