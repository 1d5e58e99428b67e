/*
 * Runs the cure mini-game scene: after a story intro the character slides in, and five drag tools
 * are each applied to the body through a hover handler, a choice bar or popup, and an animation.
 * Each hover handler receives a CollisionTriggerTool whose currentCollider marks the body part
 * being treated. The choices made in a bar or popup come back through ChangeIceBag, ChangePatch,
 * RefreshBandageDisplay and the Start*Animation methods. Each finished tool goes through
 * SetToolDone, which plays staggered feedback and then counts the Complete flags; at five it
 * reports the level done to CurePageManager. BlockLayer is shown to block input during animations
 * and is removed when they end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Bone2D;

public class CureGameViewController : BaseView {
    [Space()]
    public AudioClip bgm;
    public Level1Story story;

    public Armature mainArmature;

    [Space()]
    public Transform container;
    [Space()]
    public UIToolCompleteCheck[] tools;

    [Space()]
    public GameObject gameBg;

    [Space()]
    public TweezerPlate plate;
    public SpriteRenderer iceBagFly;

    [Space()]
    public RenderTexturePainter bandagePainter;
    public Transform bandage;
    public Transform bandageContainer;
    public SpriteRenderer bandagePattern;

    /// <summary>
    /// Accumulates seconds in Update and wraps back to zero every 12 seconds.
    /// </summary>
    float _painfulTick;

    bool _isGameDone;

    /// <summary>
    /// Set by ShowMia; until then Update does nothing.
    /// </summary>
    bool _isGameStart;
    void Start () {
    }

    /// <summary>
    /// The 0.1 s delay runs through DelayCallBack before the story starts, and callBack fires on
    /// the story's OnStoryEnd event.
    /// </summary>
    public void ShowStory(System.Action callBack){
        StartCoroutine( DelayCallBack(0.1f, () => {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            story.StartStory();
            story.OnStoryEnd += () => {
                callBack.Invoke();
            };
        }) );
    }

    public void ShowMia(){
        _isGameStart = true;
        gameBg.SetActive(true);
        mainArmature.gameObject.SetActive(true);
        // SetRelative makes this a slide of 7.68 units to the left from wherever the armature
        // sits, over one second.
        mainArmature.transform.DOLocalMoveX(-7.68F, 1.0F).SetRelative();
    }

    protected override void PreLoadComplete() {
        base.PreLoadComplete();
    }


    /// <summary>
    /// Fades the touched slot by 0.01 alpha per call, so from full alpha roughly 90 calls bring it
    /// to 0.1 or below. Progress is 1 minus alpha, for example alpha 0.75 gives 0.25, and it is
    /// reported before the final clamp. At that threshold the alpha snaps to 0, the collider is
    /// removed and the tool is sent back; it is marked done only after its return tween ends.
    /// </summary>
    public void OnTool1Hover(CollisionTriggerTool tool){
        Transform currentCollider = tool.currentCollider.transform;
        Slot slot = tool.currentCollider.transform.parent.GetComponent<Slot>();
        Color color = slot.color;
        color.a -= 1f / 100f;

        float progress = 1f - color.a;
        Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name, progress);
        if(color.a <= 0.1f){
            color.a = 0;


            tool.RemoveCurrentCollider(()=>{
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += delegate(UGUIDrag obj) {
                    tool.StopSounds();
                    SetToolDone(tools[0].gameObject);
                };
            });

            CurePageManager.Instance.quanpingsmallParticle.transform.position = currentCollider.position;
            CurePageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        slot.color = color;
    }

    /// <summary>
    /// Locks the tool in place and hops it to 0.2 above the collider. It then opens second bar 0,
    /// whose choice feeds ChangeIceBag and StartIceBagAnimation.
    /// </summary>
    public void OnTool2Hover(CollisionTriggerTool tool){
        BlockLayer.Show();

        tool.enabled = false;
        tool.SetDragEnable(false);

        Transform currentCollider = tool.currentCollider.transform;
        tool.transform.DOJump(currentCollider.position + new Vector3(0f, 0.2f, 0f), 0.5f, 1, 0.5f).OnComplete(()=>{
            CurePageManager.Instance.uiController.ShowSecondBar(0);
            BlockLayer.Remove(0.1f);
        });
    }

    /// <summary>
    /// Killing the previous tween first lets a fast second pick restart the flight from the new
    /// button. Child 1 of the picked button holds the Image whose sprite is flown to tools[1] and
    /// then applied to it.
    /// </summary>
    public void ChangeIceBag(GameObject go){
        iceBagFly.transform.DOKill();

        iceBagFly.sprite = go.transform.GetChild(1).GetComponent<Image>().sprite;
        iceBagFly.transform.position = go.transform.position;
        iceBagFly.gameObject.SetActive(true);
        iceBagFly.transform.DOMove(tools[1].transform.position, 0.5f).OnComplete(()=>{
            tools[1].GetComponent<Image>().sprite = go.transform.GetChild(1).GetComponent<Image>().sprite;
            iceBagFly.transform.DOKill();
            iceBagFly.gameObject.SetActive(false);
        });
    }

    public void StartIceBagAnimation(){
        CollisionTriggerTool tool = tools[1].GetComponent<CollisionTriggerTool>();
         BlockLayer.Show();

        AudioManager.Instance.PlayMusic("Sounds/LV1/towel");

        // Eight yoyo legs of 0.5 s give a 4 s rub. The even loop count ends the tool back at its
        // starting x.
        tool.transform.DOMoveX(0.2f, 0.5f).SetLoops(8, LoopType.Yoyo).SetEase(Ease.InOutQuad).SetRelative().OnComplete(()=>{
            // Hides the swollen overlay on the character's armature once the rubbing ends.
            mainArmature.transform.Find("slots").Find("swollen").GetComponent<Slot>().displayIndex = -1;

            AudioManager.Instance.StopMusicByPath("Sounds/LV1/towel");
            AudioManager.Instance.PlaySoundEffect("Vo/13");
        
            BlockLayer.Remove(0f);
            tool.RemoveCurrentCollider(delegate() {
            });
            tool.drager.BackPosition();
            tool.drager.OnTweenOverAction += delegate(UGUIDrag obj) {
                    SetToolDone(tool.gameObject);
            };
        });
    }


    /// <summary>
    /// Moves the bandage tool onto the collider and pulses it to 1.1 times its scale. The pulse is
    /// 10 yoyo legs of 0.15 s, so it lasts 1.5 s and ends at the original scale. Only then does the
    /// bandage popup open and the tool get dragging back and return home.
    /// </summary>
    public void OnTool3Hover(CollisionTriggerTool tool){
        BlockLayer.Show();
        tool.enabled = false;
        tool.SetDragEnable(false);

        Transform currentCollider = tool.currentCollider.transform;

        Transform bandageFly = tool.transform.GetChild(0).GetChild(0);
        bandageFly.gameObject.SetActive(true);

        AudioManager.Instance.PlaySoundEffect("Sounds/LV1/detected");
        AudioManager.Instance.PlaySoundEffect("Vo/12");

        tool.transform.DOMove(currentCollider.transform.position, 0.5f).OnComplete(()=>{
            tool.transform.DOScale(tool.transform.localScale * 1.1f, 0.15f).SetLoops(10, LoopType.Yoyo).SetEase(Ease.InOutQuad).OnComplete(()=>{
                CurePageManager.Instance.uiController.ShowBandagePopup(tool.transform);
                tool.enabled = true;
                tool.SetDragEnable(true);
                tool.drager.BackPosition();

                BlockLayer.Remove(0f);
            });           
        });

        
    }

    /// <summary>
    /// Copies the bandage designed in the popup onto the leg: the painted texture, the pattern
    /// sprite and a clone of the sticker container.
    /// </summary>
    public void RefreshBandageDisplay(BandagePopupController controller){
        bandage.gameObject.SetActive(true);
        mainArmature.transform.Find("slots").Find("MlegL").GetComponent<Slot>().displayIndex = 1;

        if(!bandagePainter.isInited){
            bandagePainter.Init();
        }

        bandagePainter.canvasMat.mainTexture = controller.bandagePaint.canvasMat.mainTexture;

        bandagePattern.sprite = controller.pattern.sprite;

        // Children are gathered first because destroying them while indexing by childCount would
        // shift the indices and skip every other child.
        List<GameObject> destroyList = new List<GameObject>();

        for(int i = 0; i < bandageContainer.childCount; i++){
            destroyList.Add(bandageContainer.GetChild(i).gameObject);
        }

        for(int i = 0; i < destroyList.Count; i++){
            UnityEngine.Object.DestroyImmediate(destroyList[i]);
        }

        Transform stickerContainer = controller.stickerContainer;

        SpriteRenderer[] renderers = stickerContainer.GetComponentsInChildren<SpriteRenderer>(true);

        // Strips dragging and collision from the popup's own stickers and moves them to the
        // Default layer. DestroyImmediate is used so the components are already gone when
        // Instantiate clones the container below.
        for(int i = 0; i < renderers.Length ; i++){
            renderers[i].sortingLayerName = "Default";
            renderers[i].sortingOrder = 0;

            UnityEngine.Object.DestroyImmediate(renderers[i].GetComponent<Collider2D>());
            UnityEngine.Object.DestroyImmediate(renderers[i].GetComponent<SpriteDrag>());
        }

        Transform stickerContainerCopy = UnityEngine.Object.Instantiate(stickerContainer);
        stickerContainerCopy.parent = bandageContainer;
        stickerContainerCopy.localScale = Vector3.one;
        stickerContainerCopy.localPosition = Vector3.zero;

        SetToolDone(tools[2].gameObject);
        CurePageManager.Instance.quanpingsmallParticle.transform.position = bandageContainer.position;
        CurePageManager.Instance.quanpingsmallParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");



    }

    public void OnTool4Hover(CollisionTriggerTool tool){
        Transform currentCollider = tool.currentCollider.transform;
        Slot slot = tool.currentCollider.transform.parent.GetComponent<Slot>();
        Color color = slot.color;
        color.a -= 1f / 100f;

        if(color.a <= 0.1f){
            color.a = 0;

            tool.RemoveCurrentCollider(()=>{
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += delegate(UGUIDrag obj) {
                    tool.StopSounds();
                    SetToolDone(tools[3].gameObject);

                    AudioManager.Instance.PlaySoundEffect("Vo/15");
                };
            });

            // For example, with totalColliderCount 3 and targetColliderCount 2 this reports (3 -
            // 2) / 3 ≈ 0.33. The value is only sent when a slot has fully faded.
            float progress = (float)(tool.totalColliderCount - tool.targetColliderCount) / tool.totalColliderCount;
            Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name, progress);

            CurePageManager.Instance.quanpingsmallParticle.transform.position = currentCollider.position;
            CurePageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }

        slot.color = color;
    }


    public void OnTool5Hover(CollisionTriggerTool tool){
         BlockLayer.Show();

        tool.enabled = false;
        tool.SetDragEnable(false);

        Transform currentCollider = tool.currentCollider.transform;

        // The relative move is the collider position minus the trigger point, so the tool's
        // trigger point, rather than its pivot, lands on the collider.
        tool.transform.DOMove(currentCollider.transform.position - tool.drager.triggerPos.transform.position, 0.2f).SetRelative();
        CurePageManager.Instance.uiController.ShowSecondBar(1);

        BlockLayer.Remove(0.2f);
    }

    /// <summary>
    /// Swaps the sprite on the patch, which is child 0 of the syringe's current collider. The patch
    /// pops from zero back to its previous scale over 0.5 s.
    /// </summary>
    public void ChangePatch(GameObject go){

        CollisionTriggerTool tool = tools[4].GetComponent<CollisionTriggerTool>();
        Transform patch = tool.currentCollider.transform.GetChild(0);

        patch.DOKill();

        Vector3 tmpScale = patch.localScale;
        patch.transform.localScale = Vector3.zero;
        patch.transform.DOScale(tmpScale, 0.5f);

        patch.GetComponent<SpriteRenderer>().sprite = go.transform.GetChild(1).GetComponent<Image>().sprite;


        
    }

    public void StartNeedleAnimation(){
        BlockLayer.Show();
        AudioManager.Instance.PlayMusic("Sounds/LV1/needle");

        CollisionTriggerTool tool = tools[4].GetComponent<CollisionTriggerTool>();

        Transform syringeInject = tool.transform.GetChild(0);

        // Animation 1 is the injection and its completion callback starts animation 2. The same
        // callback removes the collider, destroys the collider's child 1, re-enables dragging and
        // sends the tool back home.
        syringeInject.GetComponent<Armature>().PlayAnimationByIndex(1, () =>{
            Debug.Log("Animation Done");

            syringeInject.GetComponent<Armature>().PlayAnimationByIndex(2);
            AudioManager.Instance.StopMusicByPath("Sounds/LV1/needle");

            Transform currentCollider = tool.currentCollider.transform;
            tool.RemoveCurrentCollider(()=>{
                tool.drager.OnTweenOverAction += delegate(UGUIDrag obj) {
                    SetToolDone(tool.gameObject);
                    AudioManager.Instance.PlaySoundEffect("Vo/16");
                };
            }, false);


            GameObject.Destroy(currentCollider.transform.GetChild(1).gameObject);


            tool.SetDragEnable(true);
            tool.drager.BackPosition();

            BlockLayer.Remove(0f);

            CurePageManager.Instance.quanpingsmallParticle.transform.position = currentCollider.position;
            CurePageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        });
    }


    

    /// <summary>
    /// Both zoom methods scale the container to 1.8 over 0.4 s and move it so the chosen body area
    /// fills the view; ZoomOut restores scale 1 at the origin.
    /// </summary>
    public void ZoomInBody(){
        container.DOScale(1.8f, 0.4f).SetEase(Ease.Linear);
        container.DOLocalMove(new Vector3(-0.71f, -0.2f, 0f), 0.4f).SetEase(Ease.Linear);
    }

    public void ZoomInHead(System.Action callBack = null){
        container.DOScale(1.8f, 0.4f).SetEase(Ease.Linear);
        container.DOLocalMove(new Vector3(-0.5f, -2.6f, 0f), 0.4f).SetEase(Ease.Linear).OnComplete(()=>{
            if(callBack != null){
                callBack.Invoke();
            }
        });
    }

    public void ZoomOut(System.Action callBack = null){
        container.DOScale(1.0f, 0.4f).SetEase(Ease.Linear);
        container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.Linear).OnComplete(()=>{
            if(callBack != null){
                callBack.Invoke();
            }
        });
    }



    /// <summary>
    /// Drag and raycasts are turned off at once so the tool can't be reused during the feedback. At
    /// 0.7 s the sound plays and a star spawns, then waits 0.5 s and flies to just right of the
    /// tool. At 1.0 s the tool gets an OnComplete message, its raycasts come back and the
    /// completion count runs.
    /// </summary>
    private void SetToolDone(GameObject t){
        CollisionTriggerTool tool = t.GetComponent<CollisionTriggerTool>();
        if(tool)
            tool.SetDragEnable(false);

        Image img = t.GetComponent<Image>();
        if(img)
            img.raycastTarget = false;
        
        

        StartCoroutine(DelayCallBack(0.7f, () => {
            AudioManager.Instance.PlaySoundEffect("UI/tool_done");
            Transform starPrefab = Resources.Load<Transform>("StarAnimImage");
            Transform starAnimImage = Instantiate(starPrefab);

            starAnimImage.DOMove(t.transform.position + new Vector3(0.2f, 0f, 0f), 0.5F).SetDelay(0.5f).OnComplete(()=>{
                Destroy(starAnimImage.gameObject);
            });

            CurePageManager.Instance.quanpingParticle.Play();
        }));
        StartCoroutine(DelayCallBack(1.0f, () => {
            t.SendMessage("OnComplete");

            if(img)
                img.raycastTarget = true;

            //检查完成度
            int completeCount = 0;
            foreach (UIToolCompleteCheck item in tools)
            {
                if(item.Complete){
                    completeCount ++;
                }
            }

            // Shows only when all five tools report Complete. Input stays blocked for 2.5 s before
            // the level-complete flow starts.
            if(completeCount == 5){
                BlockLayer.Show();
                StartCoroutine(DelayCallBack(2.5f, () => {
                    OnGameDone();
                    BlockLayer.Remove(0f);
                }));
            }
        }));
    }

    private void ShowMagicParticle(){
        Transform particle = Resources.Load<Transform>("MagicParticle");
        Transform particleFx = Instantiate(particle);
        particleFx.gameObject.SetActive(true);
    }

    public void OnGameDone(){
        _isGameDone = true;
        CurePageManager.Instance.SetLevelComplete();
    }



    /// <summary>
    /// Ticks only between ShowMia and OnGameDone.
    /// </summary>
    public void Update () {
        if(_isGameDone)return;
        if(!_isGameStart)return;
        
        _painfulTick += Time.deltaTime;
        
        if(_painfulTick >= 12.0f){
            _painfulTick = 0f;
        }
    }


    /// <summary>
    /// Shared delay helper; a null callBack just waits and ends.
    /// </summary>
    IEnumerator DelayCallBack(float delay, System.Action callBack){
        yield return new WaitForSeconds(delay);

        if(callBack != null){
            callBack.Invoke();
        }
    }
}
