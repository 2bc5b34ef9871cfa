/*
 * Drives a slide-out tool drawer whose arrow handle can be dragged or tapped, and keeps the
 * tutorial's hand gestures and tool availability in step with it. ButtonBase callbacks set a start
 * position, a target at one of the two arrow limits, wantOpen and t; Update then advances t and
 * passes the interpolated point to MoveAllThings until the target is reached, when isOpen takes
 * the value of wantOpen. MoveAllThings is the one place that writes the arrow, tool container and
 * background positions together. When curLevelIndex is negative, or certain tutorials have not
 * been shown, step changes and finished moves also set tutorial gestures.
 */
using UnityEngine;

public class UIPlayingArrow : MonoBehaviour 
{
    ButtonBase btnBase;
	//工具栏背景
    public GameObject toolBackUI;
	//工具栏容器
    public GameObject toolContainerUI;
	//工具图标
    public GameObject toolIconUI;

    /// <summary>
    /// x positions of toolBackUI when closed and open; the drawer travels 170 units between them.
    /// </summary>
    private const int leftLimit = -326;
    private const int rightLimit = -156;

    /// <summary>
    /// True while Update is animating the drawer; pressing the arrow clears it so a drag can take
    /// over.
    /// </summary>
    public bool canMovAuto = false;

	//工具栏是否开启
    private bool isOpen = false;
	
	//工具栏想要开启（自动开启）
    private bool wantOpen = false;
	
	//工具容器
    private GameObject toolContainer;

    /// <summary>
    /// Arrow x at the closed and open positions, recomputed in Start from the two background limits
    /// plus offset.
    /// </summary>
    public float arrowLeftLimit;

    public float arrowRightLimit;

	
    /// <summary>
    /// Arrow x minus background x, measured once in Start; MoveAllThings subtracts it so the
    /// background keeps this spacing from the arrow.
    /// </summary>
    private float offset;

    //相关动画位置变量
    private Vector3 btnStartPos;

    private Vector3 btnTargetPos;

    /// <summary>
    /// Interpolation factor from 0 to 1, raised by 0.12 each frame.
    /// </summary>
    private float t;

    /// <summary>
    /// Tutorial step last handled by CheckStepChange, so gestures are set once per step change
    /// rather than every frame.
    /// </summary>
    private UITutorial.TutorialStep oldStep;

    /// <summary>
    /// Offset passed with each click gesture placed on a tool button.
    /// </summary>
    private Vector3 clickPosOffset;

    void Start()
    {
        canMovAuto = false;
        isOpen = false;

		//修改为关闭状态
        Vector3 toolBackPos = toolBackUI.transform.localPosition;
        // Moving the background to the closed position before offset is measured makes
        // arrowLeftLimit equal the arrow's starting x and places arrowRightLimit 170 units to its
        // right.
        toolBackPos.x = leftLimit;
        toolBackUI.transform.localPosition = toolBackPos;

        offset = transform.localPosition.x - toolBackUI.transform.localPosition.x;
        arrowLeftLimit = leftLimit + offset;
        arrowRightLimit = rightLimit + offset;
		
        toolContainer = GameObject.FindGameObjectWithTag("Tools");
		
        btnBase = gameObject.GetComponent<ButtonBase>();
        btnBase.OnDrag = OnArrowDrag;
        btnBase.OnPress = OnBtnPressed;
        btnBase.OnLeave = OnBtnLeave;
        btnBase.OnClick = OnBtnClick;
        btnBase.Init(false, true, true);

        clickPosOffset = new Vector3(35, -30, 0);
    }

    public void HideToolAuto()
    {
        // Only an open drawer is closed, and not while sbTutorial exists and is shown; the move
        // starts from where the arrow currently sits.
        if (isOpen && (UIPlaying.Instance.sbTutorial == null || !UIPlaying.Instance.sbTutorial.isShown))
        {
            btnStartPos = transform.localPosition;
            wantOpen = false;
            btnTargetPos = btnStartPos;
            btnTargetPos.x = arrowLeftLimit;
            t = 0;
            canMovAuto = true;
        }
    
    }

    void OnBtnClick(ButtonBase btnBase)
    {
		//防止刷子时候，关闭出现bug
        if(DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.RemoveBone)
        {
            // During the tutorial's RemoveBone step the click is ignored before tool counts are
            // refreshed.
            return;
        }

        SelectTool.Instance.UpdateToolNum();

        if(DataManager.Instance.curLevelIndex < 0)
        {
            UITutorial.Instance.HideGesture();
        }
		
		//手术过程中才可以吧
        if (!UIPlaying.Instance.canResponse)
            return;

        // Reaching here requires canResponse, while the tool counts and tutorial gesture above are
        // handled even when it is false; the profile cross-button handler runs before the drawer
        // toggles.
        UIPlaying.Instance.OnProfileCrossBtnClick(btnBase);
		// With the AED tool selected and a tutorial present, the tool selection is cancelled
		// before the drawer moves.
		if(SelectTool.Instance.ToolIndex==SelectTool.Instance.AEDIndex&&UITutorial.Instance!=null)
		{
			UIPlaying.Instance.OnToolCancelBtnClick (null);
		}
        //After click, want close
        if (isOpen)
        {
            wantOpen = false;
            btnTargetPos = btnStartPos;
            btnTargetPos.x = arrowLeftLimit;
        }
        else//open
        {
            wantOpen = true;
            btnTargetPos = btnStartPos;
            btnTargetPos.x = arrowRightLimit;
        }
        // Restarting t runs the animation from btnStartPos as last stored by a release or
        // HideToolAuto, not from a position read here.
        t = 0;

        // Advice is switched as soon as the move starts; Update switches it again from isOpen when
        // the move ends.
        if(wantOpen)
        {
            UIPlaying.Instance.ShowAdvice();
        }
        else
        {
            UIPlaying.Instance.HideAdvice();
        }

        canMovAuto = true;
    }

    void OnBtnPressed(ButtonBase btnBase)
    {
        // Tutorial handling on press is skipped during RemoveBone itself; pressing on
        // RemoveBoneLabel advances the step to RemoveBone and hides the back button.
        if (DataManager.Instance.curLevelIndex < 0 && UITutorial.Instance.curTutorialStep != UITutorial.TutorialStep.RemoveBone)
        {
            UITutorial.Instance.HideNurseLabel();
            UITutorial.Instance.HideGesture();
            if(UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.RemoveBoneLabel)
            {
                UITutorial.Instance.backBtn.active = false;
                UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.RemoveBone;
            }
            else if (UITutorial.Instance.curTutorialStep == UITutorial.TutorialStep.SelectSpray)
            {
                if (SelectTool.Instance.heart != null)
                {
                    SelectTool.Instance.heart.SetActiveRecursively(false);
                }
            }
        }
        // Stops any running animation so the arrow follows the finger from here.
        canMovAuto = false;
    }

    /// <summary>
    /// On release, &amp;&amp; binds tighter than ||: an open drawer closes if let go more than 10
    /// units left of the open limit, a closed one stays closed unless moved at least 10 units
    /// right. With limits -300 and -130, open and released at -145 closes; closed and released at
    /// -280 opens.
    /// </summary>
    void OnBtnLeave(ButtonBase btnBase)
    {
        //set state
        btnStartPos = transform.localPosition;

        //计算数量以及是否解锁是否可用
        SelectTool.Instance.UpdateToolNum();

        //Decide close or open
        if (isOpen && btnStartPos.x < arrowRightLimit - 10 || (!isOpen && btnStartPos.x < (arrowLeftLimit + 10)))
        {
            wantOpen = false;
            btnTargetPos = btnStartPos;
            btnTargetPos.x = arrowLeftLimit;
        }
        else
        {
            wantOpen = true;
            btnTargetPos = btnStartPos;
            btnTargetPos.x = arrowRightLimit;
        }

        t = 0;

        canMovAuto = true;
    }

    void Update()
    {
        CheckStepChange();

        if (canMovAuto)
        {
            // t grows by a fixed step, not by deltaTime, so each move takes nine frames: 8 × 0.12
            // = 0.96, then 1.08 is clamped to 1.
            t += 0.12f;
            if (t > 1.0f)
            {
                t = 1;

                // SetTutorialState reads wantOpen, so it can run before isOpen is updated.
                SetTutorialState();
                canMovAuto = false;
                isOpen = wantOpen;
                if(isOpen == false)
                {
                    UIPlaying.Instance.HideAdvice();
                }
                else
                {
                    UIPlaying.Instance.ShowAdvice();
                }
            }
            // On the last frame t is exactly 1, so the arrow lands on the limit and MoveAllThings
            // sets rotation and isOpen to match.
            MoveAllThings(Vector3.Lerp(btnStartPos, btnTargetPos, t));
        }
    }

    void CheckStepChange()
    {
        // For a negative curLevelIndex, UITutorial.Instance must exist; a right-drag hint from the
        // arrow appears when the new step wants a tool that is not selected.
        if(DataManager.Instance.curLevelIndex < 0)
        {
            if (oldStep != UITutorial.Instance.curTutorialStep)
            {
                //set gesture
                if (IsWantSelectTool())
                {
                    UITutorial.Instance.SetRightDragGesture(transform.localPosition, Vector3.right);
                }
                oldStep = UITutorial.Instance.curTutorialStep;
            }
            return;
        }

        // In other levels the same hint runs only until both the ChuChan and adrenaline tutorials
        // have been shown, and only if a UITutorial exists.
        if (!DataManager.Instance.HasShowChuChanTutorial || !DataManager.Instance.HasShowAdrenalineTutorial)
        {
            if (UITutorial.Instance != null && oldStep != UITutorial.Instance.curTutorialStep)
            {
                //set gesture
                if (IsWantSelectTool())
                {
                    UITutorial.Instance.SetRightDragGesture(transform.localPosition, Vector3.right);
                }
                oldStep = UITutorial.Instance.curTutorialStep;
            }
        }
    }

    void SetTutorialState()
    {
        if (UITutorial.Instance == null) return;

        // After a finished move: opened points a click gesture at the wanted tool, closed with a
        // tool still wanted shows the drag hint, and closed with no tool selected (ToolIndex below
        // 0) hides the gesture.
        if (wantOpen)
        {
            SetClickPos();
        }
        else if (IsWantSelectTool())
        {
            UITutorial.Instance.SetRightDragGesture(transform.localPosition, Vector3.right);
        }
        else if (SelectTool.Instance.ToolIndex < 0)
        {
            UITutorial.Instance.HideGesture();
        }
    }

    void SetClickPos()
    {
        // For each Select step whose tool is not already chosen, every tool is disabled, the
        // step's slot in generateList is enabled, and the click gesture goes onto the same slot in
        // btnSpriteList. Slots pair up: Tweezers and Hammer use 0, Syrine and Lazer 1, Knife and
        // Spray 2, Retractor and Heart 3, Needle 4, Bandage 5.
        switch (UITutorial.Instance.curTutorialStep)
        {
            case UITutorial.TutorialStep.SelectTweezers:
                if (SelectTool.Instance.ToolIndex != 0)
                {
                    UITutorial.Instance.DisableAllTools();
                    if (!SelectTool.Instance.generateList[0].IsEnabled)
                    {
                        SelectTool.Instance.generateList[0].SetToolState(true);
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[0].gameObject);
                }
                break;
            case UITutorial.TutorialStep.SelectSyrine:
                if (SelectTool.Instance.ToolIndex != 1)
                {
                    UITutorial.Instance.DisableAllTools();
                    if (!SelectTool.Instance.generateList[1].IsEnabled)
                    {
                        SelectTool.Instance.generateList[1].SetToolState(true);
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[1].gameObject);
                }
                break;
            case UITutorial.TutorialStep.SelectKnife:
                if (SelectTool.Instance.ToolIndex != 2)
                {
                    UITutorial.Instance.DisableAllTools();
                    if (!SelectTool.Instance.generateList[2].IsEnabled)
                    {
                        SelectTool.Instance.generateList[2].SetToolState(true);
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[2].gameObject);
                }
                break;
            case UITutorial.TutorialStep.SelectRetractor:
                if (SelectTool.Instance.ToolIndex != 3)
                {
                    UITutorial.Instance.DisableAllTools();
                    if (!SelectTool.Instance.generateList[3].IsEnabled)
                    {
                        SelectTool.Instance.generateList[3].SetToolState(true);
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[3].gameObject);
                }
                break;
            case UITutorial.TutorialStep.SelectHammer:
                if (SelectTool.Instance.ToolIndex != 0)
                {
                    UITutorial.Instance.DisableAllTools();
                    if (!SelectTool.Instance.generateList[0].IsEnabled)
                    {
                        SelectTool.Instance.generateList[0].SetToolState(true);
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[0].gameObject);
                }
                break;
            case UITutorial.TutorialStep.SelectLazer:
                if (SelectTool.Instance.ToolIndex != 1)
                {
                    UITutorial.Instance.DisableAllTools();
                    if (!SelectTool.Instance.generateList[1].IsEnabled)
                    {
                        SelectTool.Instance.generateList[1].SetToolState(true);
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[1].gameObject);
                }
                break;
            case UITutorial.TutorialStep.SelectSpray:
                if (SelectTool.Instance.ToolIndex != 2)
                {
                    UITutorial.Instance.DisableAllTools();
                    if (!SelectTool.Instance.generateList[2].IsEnabled)
                    {
                        SelectTool.Instance.generateList[2].SetToolState(true);
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[2].gameObject);
                }
                break;
            case UITutorial.TutorialStep.SelectHeart:
                if (SelectTool.Instance.ToolIndex != 3)
                {
                    UITutorial.Instance.DisableAllTools();
                    if (!SelectTool.Instance.generateList[3].IsEnabled)
                    {
                        SelectTool.Instance.generateList[3].SetToolState(true);
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[3].gameObject);
                }
                break;
            case UITutorial.TutorialStep.SelectNeedle:
                if (SelectTool.Instance.ToolIndex != 4)
                {
                    UITutorial.Instance.DisableAllTools();
                    if (!SelectTool.Instance.generateList[4].IsEnabled)
                    {
                        SelectTool.Instance.generateList[4].SetToolState(true);
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[4].gameObject);
                }
                break;
            case UITutorial.TutorialStep.SelectBandage:
                if (SelectTool.Instance.ToolIndex != 5)
                {
                    UITutorial.Instance.DisableAllTools();
                    if (!SelectTool.Instance.generateList[5].IsEnabled)
                    {
                        SelectTool.Instance.generateList[5].SetToolState(true);
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[5].gameObject);
                }
                break;
            case UITutorial.TutorialStep.SelectChuChan:
                if (SelectTool.Instance.ToolIndex != SelectTool.Instance.AEDIndex)
                {
                    //hide drug tween
                    UIPlaying.Instance.scrollView.gameObject.transform.localPosition = new Vector3(UIPlaying.Instance.scrollView.gameObject.transform.localPosition.x, 1130, 0);
                    // The clip offset moves by the same 1130 as the position above, in the
                    // opposite direction, and the scroll view is then disabled so it cannot be
                    // scrolled.
                    UIPlaying.Instance.scrollView.panel.clipOffset = new Vector2(0, -1130);
                    UIPlaying.Instance.scrollView.enabled = false;

                    // Each tool's current enabled state goes into oldEnableState before being
                    // overwritten; only the AEDIndex slot stays enabled.
                    for (int i = 0; i < SelectTool.Instance.generateList.Count; i++)
                    {
                        SelectTool.Instance.generateList[i].oldEnableState = SelectTool.Instance.generateList[i].IsEnabled;
                        if (i != SelectTool.Instance.AEDIndex)
                        {
                            SelectTool.Instance.generateList[i].SetToolState(false);
                        }
                        else
                        {
                            SelectTool.Instance.generateList[i].SetToolState(true);
                        }
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[SelectTool.Instance.AEDIndex].gameObject);
                }
                break;
            case UITutorial.TutorialStep.SelectAdrenaline:
                // Same as the ChuChan case, but the single enabled slot is toolMap[5].
                if (SelectTool.Instance.ToolIndex != SelectTool.Instance.toolMap[5])
                {
                    //hide drug tween
                    UIPlaying.Instance.scrollView.gameObject.transform.localPosition = new Vector3(UIPlaying.Instance.scrollView.gameObject.transform.localPosition.x, 1130, 0);
                    UIPlaying.Instance.scrollView.panel.clipOffset = new Vector2(0, -1130);
                    UIPlaying.Instance.scrollView.enabled = false;

                    for (int i = 0; i < SelectTool.Instance.generateList.Count; i++)
                    {
                        SelectTool.Instance.generateList[i].oldEnableState = SelectTool.Instance.generateList[i].IsEnabled;
                        if (i != SelectTool.Instance.toolMap[5])
                        {
                            SelectTool.Instance.generateList[i].SetToolState(false);
                        }
                        else
                        {
                            SelectTool.Instance.generateList[i].SetToolState(true);
                        }
                    }
                    UITutorial.Instance.SetClickGesture(clickPosOffset, UIPlaying.Instance.btnSpriteList[SelectTool.Instance.toolMap[5]].gameObject);
                }
                break;
            default:
            break;
        }
    }

    /// <summary>
    /// Answers whether the current Select step's tool, using the slot pairs of SetClickPos, is
    /// still unselected; any other step gives false. Only the SelectTweezers case also records
    /// oldStep.
    /// </summary>
    bool IsWantSelectTool()
    {
        switch (UITutorial.Instance.curTutorialStep)
        {
            case UITutorial.TutorialStep.SelectTweezers:
                if (SelectTool.Instance.ToolIndex != 0)
                {
                    oldStep = UITutorial.Instance.curTutorialStep;
                    return true;
                }
                break;
            case UITutorial.TutorialStep.SelectSyrine:
                if (SelectTool.Instance.ToolIndex != 1)
                {
                    return true;
                }
                break;
            case UITutorial.TutorialStep.SelectKnife:
                if (SelectTool.Instance.ToolIndex != 2)
                {
                    return true;
                }
                break;
            case UITutorial.TutorialStep.SelectRetractor:
                if (SelectTool.Instance.ToolIndex != 3)
                {
                    return true;
                }
                break;
            case UITutorial.TutorialStep.SelectHammer:
                if (SelectTool.Instance.ToolIndex != 0)
                {
                    return true;
                }
                break;
            case UITutorial.TutorialStep.SelectLazer:
                if (SelectTool.Instance.ToolIndex != 1)
                {
                    return true;
                }
                break;
            case UITutorial.TutorialStep.SelectSpray:
                if (SelectTool.Instance.ToolIndex != 2)
                {
                    return true;
                }
                break;
            case UITutorial.TutorialStep.SelectHeart:
                if (SelectTool.Instance.ToolIndex != 3)
                {
                    return true;
                }
                break;
            case UITutorial.TutorialStep.SelectNeedle:
                if (SelectTool.Instance.ToolIndex != 4)
                {
                    return true;
                }
                break;
            case UITutorial.TutorialStep.SelectBandage:
                if (SelectTool.Instance.ToolIndex != 5)
                {
                    return true;
                }
                break;
            case UITutorial.TutorialStep.SelectChuChan:
                if (SelectTool.Instance.ToolIndex != SelectTool.Instance.AEDIndex)
                {
                    return true;
                }
                break;
            case UITutorial.TutorialStep.SelectAdrenaline:
                if (SelectTool.Instance.ToolIndex != SelectTool.Instance.toolMap[5])
                {
                    return true;
                }
                break;
            default:
                break;
        }
        return false;
    }

    void OnArrowDrag(ButtonBase btnBase, Vector2 delta)
    {
		//取得触摸点的坐标
        Vector3 tempMousePos = Vector3.zero;
        // Only a single touch is read; with zero or several touches the point stays at zero, which
        // maps to x = -240.
        if (Input.touchCount == 1)
        {
            tempMousePos = Input.touches[0].position;
        }

		//取得箭头的位置
        Vector3 arrowLocalPos = transform.localPosition;
        float percent = tempMousePos.x / Screen.width;
		
        // Maps screen x onto local x from -240 to 240, e.g. a touch at a quarter of the width
        // gives 0.25 × 480 - 240 = -120.
        arrowLocalPos.x = percent * 480 - 240;
		
        // Out-of-range points are ignored rather than clamped, so the arrow stays at its last
        // in-range position.
        if (arrowLocalPos.x < arrowLeftLimit || arrowLocalPos.x > arrowRightLimit)
        {
            return;
        }
		
		//向下计算对应的位置，实现同步
        MoveAllThings(arrowLocalPos);
    }

    void MoveAllThings(Vector3 arrowLocalPos)
    {
        transform.localPosition = arrowLocalPos;
		
        // Within 2 units of a limit the arrow gets zero rotation and counts as open, or is turned
        // 180 degrees and counts as closed; between them isOpen is left unchanged.
        if (arrowLocalPos.x > arrowRightLimit - 2)
        {
			
            transform.localEulerAngles = Vector3.zero;

            isOpen = true;
        }
        else if (arrowLocalPos.x < (arrowLeftLimit + 2))
        {
            transform.localEulerAngles = new Vector3(0, 0, 180);
            isOpen = false;
        }
		
        Vector3 containerPos = arrowLocalPos;
        // The container runs from x 0 when closed to 170 when open, keeping the arrow's y and z.
        containerPos.x = arrowLocalPos.x - arrowLeftLimit;
        toolContainerUI.transform.localPosition = containerPos;
		
		// The background follows at the fixed offset, so it moves between leftLimit and
		// rightLimit.
		arrowLocalPos.x -= offset;
        toolBackUI.transform.localPosition = arrowLocalPos;
    }

}
