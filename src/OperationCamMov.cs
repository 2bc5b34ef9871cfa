/*
 * Drives the main scene camera. Start wraps its own GameObject in a CameraMoveInterface and
 * subscribes to its events, and LateUpdate calls CameraMove once the scene's start animation has
 * been reported finished. CanMoveIn and CanMoveOut only set flags, which the next LateUpdate turns
 * into StartMovIn or StartMovOut calls. The finish handlers update isIn, tutorial and advice
 * state, UI buttons and the main camera's layer 27, then forward the event to outside listeners.
 * In the Ambulance scene it also plays random car animations from its own Animation component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OperationCamMov : MonoBehaviour
{
    public delegate void EventListener();

    public delegate void OnCameraMove(float ceof);

    public enum ScenceName
    {
        Ambulance,
        BattlefiledHospital,
        CTRoom,
        Normal,
        Elevator,
        SmallCase,
        TencentHospital
    }

    public GameObject ambulanceCar;//救护车门的动画
    private bool isStartAniFinish;// 启动动画是否已经完成
    public float moveInZAngle;//镜头Z转的角度

    /// <summary>
    /// Also true while this object's own animation plays, so callers wait for car motion as well as
    /// for scripted moves.
    /// </summary>
    public bool isMoving
    {
        get
        {
            return camMoveClass != null && (camMoveClass.isMoving || AmbulanceAniIsPlaying());
        }
    }

    /// <summary>
    /// Blocks RandomAmbulanceAnimation; set while a scripted move is pending or running and cleared
    /// when it finishes.
    /// </summary>
    private bool stopAniPlay;//车子反应的有次无次钟

    public GameObject maskGo;//相机的漩涡

    //camera move control class.
    private CameraMoveInterface camMoveClass;
    public GameObject heart;

    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    public static OperationCamMov Instance = null;

    //record camera moveable range.
    public float[] camPosLimit;

    //the cur scence name.
    public ScenceName curScence;

    //the event lisetner.
    public event OnCameraMove OnScaleChange;//监听相机移动的，但是只有上下

    /// <summary>
    /// The on movin finish listener.
    /// </summary>
    public event EventListener OnMovInFinishListener;//监听相机移动完成的，i上下左右都可以

    public event EventListener OnMovOutFinishListener;

    private TestMask testMaskScript;
    /// <summary>
    /// Request flags that LateUpdate consumes once each.
    /// </summary>
    private bool canMoveOut;
    //whether camera has already move in.
    public bool isIn;
    private bool canMoveIn;
    private Vector3 moveInStartPos;
    private Vector3 moveInTargetPos;

    public void LockFinger()
    {
        // The null checks make these lock helpers do nothing before Start has built the interface
        // or after OnDisable has cleared it.
        if (camMoveClass == null)
        {
            return;
        }
        camMoveClass.LockOneFingerMov();
        camMoveClass.LockTwoFingerMov();
    }

    public void UnlockFinger()
    {
        if (camMoveClass == null)
        {
            return;
        }
        camMoveClass.UnlockOneFingerMov();
        camMoveClass.UnlockTwoFingerMov();
    }

    public void LockTwoFinger()
    {
        if (camMoveClass == null)
        {
            return;
        }
        camMoveClass.LockTwoFingerMov();
    }

    public void UnlockTwoFinger()
    {
        // Two-finger input stays locked while the camera is moved in.
        if (isIn)
        {
            return;
        }
        if (camMoveClass == null)
        {
            return;
        }
        camMoveClass.UnlockTwoFingerMov();
    }
    public GameObject bone;
    public GameObject organ;
    public GameObject throwCon;
    public GameObject man;
    public GameObject road;
    private void Awake(){
        if(Instance==null){
            Instance = this;
        }
	}

	// Use this for initialization
	void Start () 
	{
		// camPosLimit must hold the six position limits in the order CameraMoveInterface reads
		// them.
		camMoveClass = new CameraMoveInterface(gameObject, camPosLimit);
		camMoveClass.MovInFinish += OnMovInFinish;
		camMoveClass.MovOutFinish += OnMovOutFinish;
		camMoveClass.OnCamMove += OnCamScaleChange;
		isIn = false;
		canMoveIn = false;
		canMoveOut = false;
		stopAniPlay = true;
		// In the Ambulance scene camera input waits for StartAniFinish; in other scenes it is live
		// at once.
		if (curScence == ScenceName.Ambulance)
		{
			
			isStartAniFinish = false;
		}
		else
		{
			isStartAniFinish = true;
		}
		// For regular levels the camera starts at one fixed position for level 0 and another for
		// later levels.
		if (curScence == ScenceName.Normal && DataManager.Instance.curLevelIndex >= 0)
		{
			//record last time level pos.
			if (DataManager.Instance.curLevelIndex == 0)
			{
				//手术台时候坐标
				transform.localPosition = new Vector3(-11f,18.66f,3.7421f);
			}
			else
			{
				transform.localPosition = new Vector3(-11, 19.3f, 2);
			}
		}

		PlayStartAnimation(curScence);
		maskGo.active = false;
		// Width scale equals the aspect ratio, e.g. 1920/1080 ≈ 1.78; the 1f forces float
		// division.
		maskGo.transform.localScale = new Vector3(Screen.width*1f/Screen.height, 1, 1);

        // Runs last because it needs the camMoveClass created above.
        PrepareTutorial();
    }

    /// <summary>
    /// 设置遮罩可用，通过一个开关来实现
    /// </summary>
    public void SetMaskAvalaible()
    {
        if (testMaskScript == null)
        {
            testMaskScript = Camera.mainCamera.transform.GetComponent<TestMask>();
        }

        // The mask stays hidden on low-performance devices or when the main camera's TestMask is
        // disabled; a missing TestMask does not hide it.
        if (DataManager.Instance.IsLowPerformance || (testMaskScript != null && !testMaskScript.enabled))
        {
            maskGo.active = false;
            return;
        }
        maskGo.active = true;
    }

    private void PrepareTutorial()
    {
        // Tutorial level -3 starts already moved in: the camera looks straight down, the return
        // pose is preset so a later move-out goes to the given position at 70 degrees pitch, and
        // the move-in finish handler runs directly.
        if (DataManager.Instance.curLevelIndex == -3)
        {
            LockFinger();
            transform.localPosition = new Vector3(-85f, 21.3f, -27.42f);
            transform.localEulerAngles = new Vector3(90, 180, 0);
            camMoveClass.tarMovOutPos = new Vector3(-11.066f, 20, 1.65f);
            camMoveClass.startMovInEulerAngle = new Vector3(70, 180, 0);
            OnMovInFinish();
        }   
    }

    //call this function when the cam scale change.
    private void OnCamScaleChange(float coef)
    {
        if (OnScaleChange != null)
        {
            OnScaleChange(coef);
        }
    }

    //call this function to start move cam in.
    public void OnMovInStart(Vector3 startPos, Vector3 tarPos, Vector3 midPos)
    {

        camMoveClass.StartMovIn(startPos, tarPos, midPos);
    }

    //call this function to start move cam out.
    public void OnMovOutStart()
    {
        camMoveClass.StartMovOut();
    }

    //finish move in operation.
    //移动到正式位置完成后。
    private void OnMovInFinish()
    {
        
        isIn = true;
		if (DataManager.Instance.curLevelIndex == 0 && UISBTutorial.Instance != null)
		{
			UIPlaying.Instance.adviceIndex++;
			
			UISBTutorial.Instance.ShowAdvice(0, true, 10, true);
		}
		else if (DataManager.Instance.curLevelIndex == 1)
		{
			UIPlaying.Instance.adviceIndex = 4;
		}
		else if (DataManager.Instance.curLevelIndex == 2)
		{
			UIPlaying.Instance.adviceIndex = 4;
		}

        // Random car animations resume once the camera has arrived.
        stopAniPlay = false;

        SetMaskAvalaible();

        if (UIPlaying.Instance != null)
		{
			UIPlaying.Instance.OnToolCancelBtnClick(null);
			UIPlaying.Instance.cameraSprite.gameObject.active = false;
		}
        if(OnMovInFinishListener != null)
        {
            OnMovInFinishListener();
        }

        //toggle layer 27 in the culling mask.
        Camera.mainCamera.cullingMask ^= (1 << 27);
	
        // Level -4 pauses the timer and shows the tutorial end after a two-second delay.
        if(DataManager.Instance.curLevelIndex == -4)
        {
            //pause game playing, to wait for tutorial to end.
            if (UIPlaying.Instance != null)
            {
                UIPlaying.Instance.PauseTimer();
            }
            StartCoroutine(DelayToShowTutorialEnd());
        }
        else if(DataManager.Instance.curLevelIndex == 5 && !DataManager.Instance.HasShowAdrenalExiseTutorial)
        {
            // Picks one of two child names by disease type, and returns without a gesture if the
            // object is missing or its screen point lies off screen.
            string adrenalName = "shenshangxian_r";
            if (DiseaseMgr.Instance.curDiseaseType == DiseaseMgr.DiseaseType.AdrinalGlandLeft_Excise)
            {
                adrenalName = "shenshangxian_l";
            }
            Transform adrenalTransform = SelectTool.Instance.throwContainer.transform.Find(adrenalName);
            if(adrenalTransform == null)
            {
                Debug.Log("Can not find adrenal gameobject");
                return;
            }
            GameObject adrenalObject = adrenalTransform.gameObject;
            Vector3 sp = Camera.mainCamera.WorldToScreenPoint(adrenalObject.transform.position);
            sp.z = 0.0f;
            Debug.Log("AdrenalScreenPosition:" + sp.ToString());
            if(sp.x < 0 || sp.x > Screen.width)
            {
                return;
            }
            if(sp.y < 0 || sp.y > Screen.height)
            {
                return;
            }
            if(UITutorial.Instance == null)
            {
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Tutorial);
            }
            UITutorial.Instance.ShowAdrenalExiseTutorial();
            // The hint gesture loops from the object's screen point towards the opposite quadrant.
            UITutorial.Instance.SetMovStraightGesture(sp, GetGestureEndPos(sp), UITweener.Style.Loop);
            
        }
    }

    /// <summary>
    /// Points from the start towards the corner diagonally opposite its quadrant and goes a third
    /// of the screen width along. For 1920×1080 and start (400, 800), the upper-left case aims at
    /// (1920, 0): direction (1520, −800), length ≈ 1718, step 640, end ≈ (966, 502). Screen.width/2
    /// uses integer division.
    /// </summary>
    Vector3 GetGestureEndPos(Vector3 screenStartPos)
    {
        if(screenStartPos.x < Screen.width/2)
        {
            if(screenStartPos.y > Screen.height/2)
            {
                Vector3 dir = new Vector3(Screen.width, 0, 0) - screenStartPos;
                return screenStartPos + dir.normalized * Screen.width/3;
            }
            else
            {
                Vector3 dir = new Vector3(Screen.width, Screen.height, 0) - screenStartPos;
                return screenStartPos + dir.normalized * Screen.width / 3;
            }
        }
        else
        {
            if (screenStartPos.y > Screen.height / 2)
            {
                Vector3 dir = Vector3.zero - screenStartPos;
                return screenStartPos + dir.normalized * Screen.width / 3;
            }
            else
            {
                Vector3 dir = new Vector3(0, Screen.height, 0) - screenStartPos;
                return screenStartPos + dir.normalized * Screen.width / 3;
            }
        }
    }

    IEnumerator DelayToShowTutorialEnd()
    {
        // The back button stays hidden during the two-second wait.
        UITutorial.Instance.backBtn.active = false;
        yield return new WaitForSeconds(2.0f);
        UITutorial.Instance.backBtn.active = true;
        UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.FinishGetIn);
        UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.GetInFinish;
    }

    //finish move out operation.
    //可以分清楚哪若干个关会自定义调整相机的坐标
    private void OnMovOutFinish()
    {
        // Tutorial levels at the heart-selection step move the scroll panel here, then further
        // down show the arrow and advance to needle selection.
        if(DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.SelectHeart)
        {
            UIPanel panel = UIPlaying.Instance.scrollView.panel;
            if (panel != null)
            {
                panel.transform.localPosition = new Vector3(-330, 180f, 0);
                panel.clipOffset = Vector3.right * -180f;
            }
        }
        if (DataManager.Instance.curLevelIndex == 0 && UISBTutorial.Instance != null)
        {
            UIPlaying.Instance.adviceIndex = 8;
        }
		else if (DataManager.Instance.curLevelIndex == 2)
		{
			UIPlaying.Instance.adviceIndex = 6;
		}
	   //如果是第二个缝合的关卡 显示箭头和提示
        if (DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.SelectHeart)
        {
            UIPlaying.Instance.arrowScript.gameObject.SetActiveRecursively(true);
            UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.Suture);
            LockFinger();
            UIPlaying.Instance.toolCancelBoxCollider.enabled = false;
            UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.SelectNeedle;
        }

        stopAniPlay = false;
        maskGo.active = false;

        if(OnMovOutFinishListener != null)
        {
            OnMovOutFinishListener();
        }

        // isIn is cleared after the listeners run, so they still see the moved-in state.
        isIn = false;
        if (UIPlaying.Instance != null)
        {
            UIPlaying.Instance.OnToolCancelBtnClick(null);
            UIPlaying.Instance.cameraSprite.gameObject.active = true;
        }

        // The Ambulance scene hides the organ and throw container and shows the road again; the
        // XOR after this flips layer 27 back, undoing the flip made on move-in.
        if (curScence == ScenceName.Ambulance)
        {
            SetScence(false);
        }

        //toggle layer 27 in the culling mask.
        Camera.mainCamera.cullingMask ^= (1 << 27);
       
    }

    //tell camera that can move in.
    public void CanMoveIn(Vector3 startPos, Vector3 tarPos, Vector3 midPos)
    {
        // The start height is replaced by the camera's current height. The move itself begins in
        // the next LateUpdate, and stopAniPlay pauses random car animations until then.
        startPos.y = transform.position.y;
        moveInStartPos = startPos;
        movInMidPos = midPos;
        moveInTargetPos = tarPos;
        canMoveIn = true;
        stopAniPlay = true;
        if (curScence == ScenceName.Ambulance)
        {
            SetScence(true);
        }
    }


    void SetScence(bool isActive)
    {
        // True shows the organ and throw container and hides the road; false does the reverse.
        organ.SetActiveRecursively(isActive);

        throwCon.SetActiveRecursively(isActive);
        road.SetActiveRecursively(!isActive);
    }

    //tell camera can move out.
    public void CanMoveOut()
    {
        canMoveOut = true;
        stopAniPlay = true;
    }

    Vector3 movInMidPos;
    // Update is called once per frame
    void LateUpdate()
    {
        // Requests turn into calls here, one frame late, and clearing the flags makes each start
        // only once.
        if (canMoveIn)
        {
            OnMovInStart(moveInStartPos, moveInTargetPos, movInMidPos);
            canMoveIn = false;
        }

        if (canMoveOut)
        {
            OnMovOutStart();
            canMoveOut = false;
        }

        if (curScence == ScenceName.Ambulance)
        {
            RandomAmbulanceAnimation();
        }

        // Input and scripted moves advance only after the start animation; in the Ambulance scene
        // that waits for StartAniFinish.
        if (isStartAniFinish)
        {
            camMoveClass.CameraMove();
        }
    }

    bool AmbulanceAniIsPlaying()
    {
        return animation != null && animation.isPlaying;
    }

    float startTime = 0;
    //播放车子反应
    void RandomAmbulanceAnimation()
    {
        // No random car motion in level 1, while the tool with index 3 is selected, or while a UI
        // panel is on top.
        if(DataManager.Instance.curLevelIndex == 1)
        {
            return;
        }
        if (stopAniPlay || SelectTool.Instance.ToolIndex == 3 || UIManager.Instance.TopPanelType != UIManager.UIPanelType.Null)
        {
            return;
        }

        // A new clip starts only when none is playing and at least 10 seconds have passed since
        // the last one started.
        if (animation.isPlaying || Time.time - startTime < 10.0f)
        {
            return;
        }
        // Integer Random.Range excludes its upper bound, giving 0 to 4; while moved in it is
        // always 4, a double-speed Bump.
        int value = Random.Range(0, 5);
		if (isIn)
		{
			value = 4;
		}

		switch (value)
        {
            case 0:
                //转弯
                animation.Play("TurnLeft");

                AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Brake);
                break;

            case 1:
                //转弯
                animation.Play("TurnRight");
                AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Brake);
                break;

            case 2:
                //刹车
                animation.Play("Brake");

                AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Brake);
                break;

            case 3:
                //启动
                animation.Play("Accelerate");
                break;

            case 4:
                animation["Bump"].speed = 2;
                animation.Play("Bump");
                //剧烈颠簸
                break;
        }
        startTime = Time.time;
    }

    /// <summary>
    /// 播放场景启动动画
    /// </summary>
    /// <param name="scence"></param>
    private void PlayStartAnimation(ScenceName scence)
    {
        switch (scence)
        {
            case ScenceName.Ambulance:
                ambulanceCar.animation.Play("AmbulanceCar");
                break;
        }
    }

    //call this function to finish start animation.
    public void StartAniFinish()
    {
        isStartAniFinish = true;
        stopAniPlay = false;

        // Ambulance scene: destroys the building, hides layer 27 and shows layers 20 and 30 on the
        // main camera.
        if (curScence == ScenceName.Ambulance)
        {
            Destroy(CarAniEvent.building);
            Camera.mainCamera.cullingMask &= ~(1 << 27);
            Camera.mainCamera.cullingMask |= (1 << 20) | (1 << 30);
        }

        if(DataManager.Instance.curLevelIndex == 1 && UISBTutorial.Instance != null)
        {
            UISBTutorial.Instance.ShowAdvice(0, true, 0, false);
        }

        UIPlaying.Instance.arrowScript.gameObject.active = true;
        UIPlaying.Instance.caseBtn.active = true;
    }

    private void OnDisable()
    {
        // After this the lock helpers return early and isMoving reports false.
        camMoveClass = null;
    }
}
