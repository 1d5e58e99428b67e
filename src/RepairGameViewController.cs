/*
 * Runs the repair mini-game scene: it plays an opening story, zooms a container, and responds as
 * each of the draggable tools is dropped onto its target collider. Tools 1 and 2 fade sprites out
 * a little at a time. Tool 3 opens a gear jigsaw popup, and tool 4 opens a bike-paint popup whose
 * result RefreshBikeDisplay copies onto the bike. Tool 5 shows an inflator that steps a
 * sprite-frame display forward. Every path ends in SetToolDone, which after timed delays checks
 * the tools and starts the finish story once five of them report Complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RepairGameViewController : BaseView
{
	[Space]
	public Bone2D.Armature mainArmature;
	[Space]
	public Transform container;
	[Space]
	public UIToolCompleteCheck[] tools;
	private int _currentToolIndex;
	public Level2Story story;
	public RectTransform handClick;
	public Level2FinishStory finishStory;
	public Material bikeColorMat;
	[Space]
	public RenderTexturePainter bikePainter;
	public Transform bike;
	public Transform stickerContainer;
	public SpriteRenderer bikePattern;
	public Inflator inflator;
	/// <summary>
	/// Seconds counted by Update since the last laugh sound; it goes back to zero each time it
	/// reaches 12.
	/// </summary>
	private float _smileTick;
	/// <summary>
	/// Set by OnGameDone. Together with _isGameStart it limits the laugh timer in Update to the
	/// time between the end of the opening story and the end of the game.
	/// </summary>
	private bool _isGameDone;
	private bool _isGameStart;

	public void ShowStory(Action callBack)
	{
		AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");

		story.StartStory();
		// The handler sets _isGameStart before it runs callBack, so the laugh timer starts only
		// once the story has ended.
		story.OnStoryEnd += () =>
		{
			_isGameStart = true;
			callBack();
		};
	}

	protected override void PreLoadComplete()
	{
		base.PreLoadComplete();
		// Fixed hue, saturation and value settings for the shared bike material, applied after
		// preloading and before the story is shown.
		bikeColorMat.SetFloat("_Hue", 105);
		bikeColorMat.SetFloat("_Saturation", 1.93f);
		bikeColorMat.SetFloat("_Value", 1.12f);
	}

	public void ZoomInBody()
	{
		// The scale and move tweens share a 0.4 s OutExpo ease, so they finish together; ZoomOut
		// goes back to scale 1 at the local origin.
		container.DOScale(1.5f, 0.4f).SetEase(Ease.OutExpo);
		container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutExpo);
	}

	public void ZoomInHead(Action callBack = null)
	{
		container.DOScale(1.8f, 0.4f).SetEase(Ease.OutExpo);
		// The callback is attached only to the move tween, but because both tweens last 0.4 s it
		// runs when the whole zoom ends.
		container.DOLocalMove(new Vector3(-0.5f, -2.6f, 0), 0.4f).SetEase(Ease.OutExpo).OnComplete(() =>
		{
			if (callBack != null)
			{
				callBack();
			}
		});
	}

	public void ZoomOut(Action callBack = null)
	{
		container.DOScale(1, 0.4f).SetEase(Ease.OutExpo);
		container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutExpo).OnComplete(() =>
		{
			if (callBack != null)
			{
				callBack();
			}
		});
	}

	private void ShowMagicParticle()
	{
		Transform prefab = Resources.Load<Transform>("MagicParticle");
		Transform particle = Instantiate(prefab);
		particle.gameObject.SetActive(true);
	}
	
	
	// 工具拖动去除涂层

	public void OnToolTouchBegin(CollisionTriggerTool tool)
	{
	}

	public void OnToolTouchEnd(CollisionTriggerTool tool)
	{
	}

	/// <summary>
	/// Each call lowers the current sprite's alpha by 0.01, so a fully opaque sprite needs about
	/// 100 calls to fade out. At zero the collider is removed, and the tool is marked done once its
	/// return tween has finished.
	/// </summary>
	public void OnTool1Hover(CollisionTriggerTool tool)
	{
		SpriteRenderer currentSprite = tool.currentCollider.GetComponent<SpriteRenderer>();
		Color color = currentSprite.color;
		color.a -= 0.01f;
		if (color.a <= 0.0f)
		{
			color.a = 0;
			tool.RemoveCurrentCollider(() =>
			{
				tool.drager.BackPosition();
				tool.drager.OnTweenOverAction += (obj) =>
				{
					SetToolDone(tool.gameObject);
					tool.StopSounds();
					AudioManager.Instance.PlaySoundEffect("Vo/great");
				};
				tool.SetDragEnable(false);
				tool.enabled = false;
			});

			// The cast to float comes before the division so integer division does not give 0; for
			// example, total 4 and target 1 give (4-1)/4 = 0.75.
			float progress = (float) (tool.totalColliderCount - tool.targetColliderCount) / tool.totalColliderCount;
			Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name, progress);
			
			RepairPageManager.Instance.quanpingsmallParticle.transform.position = currentSprite.transform.position;
			RepairPageManager.Instance.quanpingsmallParticle.Play();
			AudioManager.Instance.PlaySoundEffect("UI/shiny");

		}
		// The colour is written back on every call, so a partial fade carries over to the next
		// call.
		currentSprite.color = color;
	}

	/// <summary>
	/// Works the same way as OnTool1Hover and differs only in the voice clip played when the tool
	/// is finished.
	/// </summary>
	public void OnTool2Hover(CollisionTriggerTool tool)
	{
		SpriteRenderer currentSprite = tool.currentCollider.GetComponent<SpriteRenderer>();
		Color color = currentSprite.color;
		color.a -= 0.01f;
		if (color.a <= 0.0f)
		{
			color.a = 0;
			tool.RemoveCurrentCollider(() =>
			{
				tool.drager.BackPosition();
				tool.drager.OnTweenOverAction += (obj) =>
				{
					SetToolDone(tool.gameObject);
					tool.StopSounds();
					AudioManager.Instance.PlaySoundEffect("Vo/22");
				};
				tool.SetDragEnable(false);
				tool.enabled = false;
			});
			
			float progress = (float) (tool.totalColliderCount - tool.targetColliderCount) / tool.totalColliderCount;
			Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name, progress);
			

			RepairPageManager.Instance.quanpingsmallParticle.transform.position = currentSprite.transform.position;
			RepairPageManager.Instance.quanpingsmallParticle.Play();
			AudioManager.Instance.PlaySoundEffect("UI/shiny");

		}
		currentSprite.color = color;
	}

	public void OnTool3Hover(CollisionTriggerTool tool)
	{
		// Input stays blocked during the 0.7 s rotate-and-move and is released in the tween's
		// completion handler.
		BlockLayer.Show("BlockLayer2");
		tool.SetDragEnable(false);
		// The parent is saved now so the later closures can show its child at index 1 once the
		// popup finishes.
		Transform currentTargetParent = tool.currentCollider.transform.parent;
		Vector3 targetPosition = tool.currentCollider.transform.position + new Vector3(0.5f, 0.5f);
		targetPosition.z = 0;
		// SetRelative makes this a 180-degree turn from the tool's current rotation.
		tool.transform.DORotate(new Vector3(0, 0, 180), 0.7f).SetRelative();
		tool.transform.DOMove(targetPosition, 0.7f).OnComplete(() =>
		{
			JigsawSecondPopController pop = RepairPageManager.Instance.uiController.ShowJigsawGearPopup(tool.transform);
			// Collider removal and SetToolDone wait for the popup's OnFinished. Separately, 0.5 s
			// after the popup opens, dragging is re-enabled and the tool returns to its place.
			pop.OnFinished += () =>
			{
				tool.RemoveCurrentCollider(() =>
				{
					currentTargetParent.GetChild(1).gameObject.SetActive(true);
					RepairPageManager.Instance.quanpingsmallParticle.transform.position = currentTargetParent.position;
					RepairPageManager.Instance.quanpingsmallParticle.Play();
					AudioManager.Instance.PlaySoundEffect("UI/shiny");
					SetToolDone(tool.gameObject);
				});
			};
			AudioManager.Instance.PlaySoundEffect("Vo/23", 1, 1);
			BlockLayer.Remove();
			StartCoroutine(DelayCallBack(0.5f, () =>
			{
				tool.SetDragEnable(true);
				tool.drager.BackPosition();
			}));
		});
	}

	public void OnTool4Hover(CollisionTriggerTool tool)
	{
		// Dragging is turned off for 1 s while the paint popup opens, and then the tool returns to
		// its place.
		tool.SetDragEnable(false);
		StartCoroutine(DelayCallBack(1, () =>
		{
			tool.SetDragEnable(true);
			tool.drager.BackPosition();
		}));
		
		RepairPageManager.Instance.uiController.ShowPaintBikePopup(tool.transform);
		AudioManager.Instance.PlaySoundEffect("Vo/24", 1, 1);
	}

	/// <summary>
	/// Applies the paint popup's canvas texture, pattern sprite and stickers to the scene bike,
	/// then marks tools[3] done.
	/// </summary>
	public void RefreshBikeDisplay(BikePaintPopupController controller)
	{
		bike.gameObject.SetActive(true);
		// The painter is set up on the first call only; later calls reuse it.
		if (!bikePainter.isInited)
		{
			bikePainter.Init();
		}
		bikePainter.canvasMat.mainTexture = controller.bandagePaint.canvasMat.mainTexture;

		bikePattern.sprite = controller.pattern.sprite;

		// The children are copied into a list first because DestroyImmediate removes each one from
		// stickerContainer at once, which would shift the indices used by a loop over childCount.
		List<GameObject> list = new List<GameObject>();
		for (int i = 0; i < stickerContainer.childCount; i++)
		{
			list.Add(stickerContainer.GetChild(i).gameObject);
		}

		for (int i = 0; i < list.Count; i++)
		{
			DestroyImmediate(list[i]);
		}
		Transform originChild = controller.stickerContainer;
		SpriteRenderer[] renderers = originChild.GetComponentsInChildren<SpriteRenderer>(true);
		// These changes are made to the popup's own sticker objects before cloning, so the clone
		// below gets Default sorting at order 0 and has no Collider2D or SpriteDrag.
		foreach (SpriteRenderer renderer in renderers)
		{
			renderer.sortingLayerName = "Default";
			renderer.sortingOrder = 0;
			DestroyImmediate(renderer.GetComponent<Collider2D>());
			DestroyImmediate(renderer.GetComponent<SpriteDrag>());
		}
		Transform child = Instantiate(originChild);
		// After reparenting, the scale and position are reset so the clone sits at the container's
		// origin at unit scale.
		child.parent = stickerContainer;
		child.localScale = Vector3.one;
		child.localPosition = Vector3.zero;

		SetToolDone(tools[3].gameObject);
		RepairPageManager.Instance.quanpingsmallParticle.transform.position = stickerContainer.position;
		RepairPageManager.Instance.quanpingsmallParticle.Play();
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
	}

	public void OnTool5Hover(CollisionTriggerTool tool)
	{
		BlockLayer.Show("BlockLayer2");
		tool.gameObject.SetActive(false);
		// The inflator's scale is saved so it can grow back to that size from 0.3.
		Vector3 inflatorLocalScale = inflator.transform.localScale;
		Transform currentTarget = tool.currentCollider.transform;
		DisplaySpriteFrames display = currentTarget.GetComponent<DisplaySpriteFrames>();
		inflator.gameObject.SetActive(true);
		inflator.transform.position = currentTarget.GetChild(1).transform.position;
		inflator.transform.localScale = Vector3.one * 0.3f;

		inflator.transform.DOScale(inflatorLocalScale, 0.7f).OnComplete(() =>
		{
			inflator.touchEnable = true;
			BlockLayer.Remove();
			// A hand hint appears 2.8 units above the inflator and is hidden after 6 s.
			handClick.gameObject.SetActive(true);
			handClick.transform.position = inflator.transform.position + new Vector3(0, 2.8f);
			StartCoroutine(DelayCallBack(6f, () => { handClick.gameObject.SetActive(false); }));
		});

		// Each work-done event moves the display forward one frame. With 3 sprites, index 0 goes
		// to 1, then 1 goes to 2; at that point 2+1 equals 3, so the finishing branch runs.
		// Removing the listeners there means later events do nothing.
		inflator.OnInflatorWorkDone.AddListener(() =>
		{
			if (display.displayIndex + 1 < display.displaySpriteList.Length)
			{
				display.displayIndex++;
				if (display.displayIndex + 1 == display.displaySpriteList.Length)
				{
					RepairPageManager.Instance.uiController.ShowFirstBar();
					inflator.transform.DOLocalMoveX(-7.68f, 0.7f).SetRelative().OnComplete(() =>
					{
						inflator.gameObject.SetActive(false);
					});

					tool.gameObject.SetActive(true);
					tool.SetDragEnable(true);
					Destroy(currentTarget.GetChild(0).gameObject);

					tool.RemoveCurrentCollider(() =>
					{
						SetToolDone(tool.gameObject);
						AudioManager.Instance.PlaySoundEffect("Vo/26");
					}, false);

					// A return duration of 0 sends the tool back instantly, and the duration is
					// then set back to 0.5.
					tool.drager.backDuring = 0;
					tool.drager.BackPosition();
					tool.drager.backDuring = 0.5f;
					
					RepairPageManager.Instance.quanpingsmallParticle.transform.position = currentTarget.position;
					RepairPageManager.Instance.quanpingsmallParticle.Play();
					AudioManager.Instance.PlaySoundEffect("UI/shiny");
					
					inflator.OnInflatorWorkDone.RemoveAllListeners();
				}
			}
		});

		RepairPageManager.Instance.uiController.HideFirstBar();
	}


	/// <summary>
	/// Plays the reward effects. After 1.8 s it sends OnComplete to the tool and counts the tools
	/// whose Complete flag is set.
	/// </summary>
	private void SetToolDone(GameObject t)
	{
		CollisionTriggerTool triggerTool = t.GetComponent<CollisionTriggerTool>();

		// Only objects that carry a CollisionTriggerTool get their dragging turned off, and this
		// happens after their next return tween.
		if (triggerTool)
		{
			triggerTool.drager.OnTweenOverAction += (obj) =>
			{
				triggerTool.SetDragEnable(false);
			};
		}

		var image = t.GetComponent<Image>();
		// Raycasts on the Image are turned off during the reward delay and turned back on in the
		// 1.8 s callback.
		if (image)
		{
			image.raycastTarget = false;
		}

		// The star appears after 1.5 s, waits another 0.5 s, moves to just right of the tool, and
		// is then destroyed.
		StartCoroutine(DelayCallBack(1.5f, () =>
		{
			AudioManager.Instance.PlaySoundEffect("UI/tool_done");
			Transform prefab = Resources.Load<Transform>("StarAnimImage");
			Transform starAnimImage = Instantiate(prefab);
			starAnimImage.DOMove(t.transform.position + new Vector3(0.2f, 0), 0.5f).SetDelay(0.5f).OnComplete(() =>
			{
				Destroy(starAnimImage.gameObject);
			});
		}));
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		RepairPageManager.Instance.quanpingParticle.Play();

		StartCoroutine(DelayCallBack(1.8f, () =>
		{
			t.SendMessage("OnComplete");
			_currentToolIndex++;

			if (image)
			{
				image.raycastTarget = true;
			}

			int doneCount = 0;
			foreach (var tool in tools)
			{
				if (tool.Complete)
				{
					doneCount++;
				}
			}

			// Because this is an equality test, the game ends only on the call where the count
			// first reaches five.
			if (doneCount == 5)
			{
				StartCoroutine(OnGameDone());
			}
		}));
	}

	/// <summary>
	/// _isGameDone is set first so the laugh sound stops at once. The bike is destroyed before the
	/// finish story plays, and the level is reported complete when that story ends.
	/// </summary>
	private IEnumerator OnGameDone()
	{
		_isGameDone = true;
		yield return new WaitForSeconds(1.0f);
		RepairPageManager.Instance.uiController.HideFirstBar();
		yield return new WaitForSeconds(0.5f);
		GameObject.Destroy(bike.gameObject);
		finishStory.enabled = true;
		finishStory.StartStory();

		finishStory.OnStoryEnd += () =>
		{
			RepairPageManager.Instance.SetLevelComplete();
		};
	}

	/// <summary>
	/// Waits the given number of seconds and then runs callBack if it is not null.
	/// </summary>
	IEnumerator DelayCallBack(float delay, Action callBack)
	{
		yield return new WaitForSeconds(delay);
		if (callBack != null)
		{
			callBack();
		}
	}

	public void Update()
	{
		if (_isGameDone)
		{
			return;
		}
		

		if (!_isGameStart)
		{
			return;
		}

		_smileTick += Time.deltaTime;
		if (_smileTick >= 12)
		{
			_smileTick = 0f;
			AudioManager.Instance.PlaySoundEffect("Level2/laugh2");
		}
	}
}
