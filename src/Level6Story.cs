/*
 * Runs the level-six dialogue, switching character armatures and speaker icons for each line.
 * After the dialogue it shows a next panel that narrates a typed teaser. StartStory starts the
 * dialogue coroutine, which takes the first entry from both _datas and _direction. SkipAll stops
 * the coroutines and jumps to OnStoryFinish, which reveals the next panel. OnNext then plays the
 * teaser sounds and text, and only at the end calls the base OnStoryFinish.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Level6Story : LevelStoryBase {

	public Armature alanArmature;
	public Armature miaArmature;
	public Armature ericArmature;
	public SpriteRenderer storybg;
	public Armature[] arms;
	/// <summary>
	/// Indexed by soundIndex - 2, so the five entries match soundIndex values 2 through 6.
	/// </summary>
	private string[] nextStrings = new string[] {
		"Alan wants to use his own way to win Mia's heart.  Will Mia be his girlfriend? ",
		"The Surfing competition was held in South Ocean school next week, Everyone so excited about it. ",
		"Eric get well prepared for the competition, he is most likely to win the championship. ",
		"Oh, No. There is an emergency situation and Eric is in danger ! Help, Help! ",
		"More Mermaid Secrets will be revealed. stay tuned for our next app！"
	};
	public Transform next;
	public Text nextText;
	public Image nextBG;
	public RectTransform nextDisplay;
	/// <summary>
	/// Counts teaser sounds played and persists across OnNext calls. A second call after all six
	/// have played goes straight to the ad and the finish.
	/// </summary>
	private int soundIndex;
	// Use this for initialization
	protected override void Start () {
		base.Start ();
	}

	public override void StartStory()
	{
		base.StartStory ();
		StartAnimation ();
	}

	protected override void ReadData()
	{
		base.ReadData ();
		// One entry per dialogue line, consumed in step with _datas; LEFT maps to false
		// and the rest to true.
		var result = new []  {DD.LEFT, DD.RIGHT, DD.RIGHT, DD.LEFT, DD.LEFT, DD.RIGHT, DD.LEFT, DD.LEFT, DD.RIGHT, DD.LEFT, DD.RIGHT, DD.LEFT, DD.LEFT, DD.LEFT};
		_direction = result.ToList ();

	}

	void StartAnimation()
	{
		ShowArmature ();
	}

	void ShowArmature()
	{
		StartCoroutine (StartDialogue ());
	}

	protected override IEnumerator StartDialogue()
	{
		yield return new WaitForSeconds(0.3f);
		var data = _datas [0];
		_datas.RemoveAt (0);

		CheckRoleAnimation (data);
		bool dir = _direction [0] != DD.LEFT;
		_direction.RemoveAt (0);

		// index is the 1-based number of the line just taken. For example, with a total of 14 and
		// 8 left, index is 6, so a drink sound and a 4-second pause come before that line.
		int index = _totalDialogueCount - _datas.Count;
		if(index == 6)
		{
			AudioManager.Instance.PlaySoundEffect ("Sounds/LV5/drink", 1, 2);
			yield return new WaitForSeconds (4);
		}

		float time = AudioHelper.Instance.PlaySoundEffectWithText(data.filePath, data.text, dir, () => {
		});
		// Waits for the line's audio length plus half a second.
		yield return new WaitForSeconds(time + 0.5f);
	}

	void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data)
	{
		// Drops the first three characters of filePath. The rest is matched against every
		// armature's animation names.
		var name = data.filePath.Substring (3);
		int index = _totalDialogueCount - _datas.Count;
		if(index == 6)
		{
			alanArmature.gameObject.SetActive (false);
			miaArmature.gameObject.SetActive (false);
		}
		if(index == 13)
		{
			ericArmature.gameObject.SetActive (false);
		}
		float crossDt = 0.1f;
		if(index == 4)
		{
			crossDt = 0;
		}
		Debug.Log (index);
		// Every armature that lists the name is shown and played. The break only leaves that
		// armature's inner loop.
		foreach(var arm in arms)
		{
			foreach(var anim in arm.anims)
			{
				if (anim == name)
				{
					arm.gameObject.SetActive (true);
					arm.animator.Play (name);
					arm.animator.CrossFade (name, crossDt);
					Debug.Log (arm.name + " play " + name);
					break;
				}

			}
		}

		// timeLine is treated as a 1-based icon number. Values out of range keep the current icon.
		int tIndex = (int)data.timeLine - 1;
		if(tIndex >= 0 && tIndex < headIcons.Length)
		{
			bottomText.headIcon.sprite = headIcons[tIndex];
		}
	}
		


	public override void Skip()
	{
		base.Skip();
	}

	public override void SkipAll()
	{
		StopAllCoroutines();

		bottomText.HideText ();
		Messenger.DispatchEvent ("EVENT_SKIP_TEXT");
		OnStoryFinish ();

	}
		
	protected override void OnStoryFinish()
	{
		// Unhooks Skip so clicks on the text no longer advance the dialogue.
		bottomText.OnNextClick -= Skip;
		var skipBtn = GameObject.Find ("SkipBtn");
		if(skipBtn != null)
		{
			skipBtn.SetActive (false);
		}
		next.gameObject.SetActive (true);

	}
		

	public void OnNext()
	{
		StartCoroutine (StartText ());
	}

	IEnumerator StartText()
	{
		// Plays next0 to next5. next0 plays alone. After next1, the background appears and the
		// typing music starts. From next1 on, each sound types nextStrings[soundIndex - 2] over
		// the sound length less 0.2s, while the panel shifts 768 units left.
		while(soundIndex < 6)
		{
			string soundName = "Sounds/LV6/next" + soundIndex;
			float dt = AudioHelper.Instance.PlaySoundEffect (soundName, 1, 0);
			soundIndex++;
			if(soundIndex == 2)
			{
				nextBG.gameObject.SetActive (true);
				AudioManager.Instance.PlayMusic ("Sounds/LV6/type", 1, true, false);
			}
			if(soundIndex >= 2)
			{
				nextText.text = string.Empty;
				nextText.DOText (nextStrings [soundIndex - 2], dt-0.2f, true);
				nextDisplay.DOAnchorPosX (-768, 0.7f).SetRelative ();
			}
			yield return new WaitForSeconds (dt + 0.8f);
		}
		AudioManager.Instance.StopMusicByPath ("Sounds/LV6/type");

		if (!PluginManager.Instance.IsAdRemovedByIAP) {
			AdsManager.Instance.ShowAds (AdType.MEDIATION_INTERSTITIAL);
		}

		yield return new WaitForSeconds (1f);
		// Calls the base finish directly, not this class's override that shows the next panel.
		base.OnStoryFinish ();
	}
}
