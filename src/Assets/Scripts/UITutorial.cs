/*
 * Runs a step-by-step tutorial overlay: a nurse sprite and text box slide in with a line from
 * tutorialLabelText, real buttons from other panels are moved onto this panel to highlight them,
 * and animated gesture hints show where to tap or drag. Progress is a state machine held in
 * curTutorialStep. The public Show* methods enter a step, and OnBackBtnClick, the one-shot
 * OnOtherBtn* handlers and the per-frame ThrowBone move it forward. Label swaps go through
 * ChangeLabel and HideTextLabel, which also run the next step's setup; backBtnResponse and
 * isLabelMoving block the back button while that runs. Camera pose is saved when the ChuChan and
 * adrenaline tutorials start and restored when they end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UITutorial : UIPanelFunc
{
	/// <summary>
	/// Values start at 1 and SetTutorialLabel reads tutorialLabelText[value - 1], so the order here
	/// must match the array: Welcom reads index 0 and AdrenalExise (33) reads index 32, the last of
	/// the 33 strings.
	/// </summary>
	public enum LabelTextType
	{
		Welcom = 1,
		StartButton,
		CTBegin,
		CTStart,
		CTRule,
		CTResult,
		CTResultAnalysis,
		HpBar,
		CameraMov,
		SelectBox,
		SelectInvasive,
		SelectKnife,
		OpenCut,
		GetIn,
		FinishGetIn,
		SelectHammer,
		RemoveHammer,
		RemoveBones,
		CutHeart,
		StopBleeding,
		ChooseHeart,
		GetOut,
		Suture,
		DressWound,
		Finish,
		CTFail,
		ChuChanStart,
		ChuChanRule,
		ChuChanFinish,
		ChuChanFail,
		AdrenalineStart,
		AdrenalineEnd,
		AdrenalExise,
	};
	
	/// <summary>
	/// Order matters because ShowAdrenalExiseTutorial tests the range ChuChanStart..ChuChanFail.
	/// That range covers ChuChanStart, ChuChanFinish, SelectChuChan, ChuChanRule and ChuChanFail,
	/// so inserting a value inside it changes that check.
	/// </summary>
	public enum TutorialStep
	{
		Welcome = 1,
		ShowSelect,
		SelectLevel,
		
		CutBegin,
		OpenBoxTweezers,
		CameraMov,
		SelectTweezers,
		SelectSyrine,
		SelectKnife,
		SelectRetractor,
		DragWound,
		GetInFinish,
		
		OpenBoxHammer,
		SelectHammer,
		SelectLazer,
		SelectSpray,
		SelectHeart,
		SelectNeedle,
		SelectBandage,
		RemoveHammer,
		RemoveBone,
		RemoveBoneLabel,	
		
		CutHeart,
		SurtureFinish,
		SignName,
		
		CTBegin,
		PushBed,
		CTStart,
		CTRule,
		CTResult,
		CTAnylasis,
		
		ChuChanStart,
		ChuChanFinish,
		SelectChuChan,
		ChuChanRule,
		ChuChanFail,
		
		AdrenalineStart,
		SelectAdrenaline,
		AdrenalineEnd,
		AdrenalExise,
		
		ClickBagBtn,
		ClickEquip,
	}
	/// <summary>
	/// Keys for entries in displayBtnList; every lookup takes the first entry with a matching type.
	/// </summary>
	public enum DisplayBtnType
	{
		SelectLevelBtn,
		TutorialLevel_1,
		HealthSlider,
		ToolBox,
		ToolBoxArrow,
		TweezerBar,
		KnifeBar,
		ToolUsedBtn,
		CamMovBtn,
		ToolCancelBtn,
		CaseBtn,
		Case,
		CTGame,
		CTResult,
		BagBtn,
		EquipBtn,
		
	};
	
	/// <summary>
	/// Null highlights a button with no hint and hooks no click or press handler onto it.
	/// </summary>
	public enum GestureType
	{
		Click,
		RightDrag,
		Null,
	};
	/// <summary>
	/// Records where a highlighted button came from so GiveBtnBackToOriParent can put it back.
	/// </summary>
	public struct DisplayBtn
	{
		public GameObject btnGo;
		public DisplayBtnType type;
		public Vector3 oriLocalPos;
		public GameObject oriParent;
		/// <summary>
		/// Captures the parent and local position at registration time, so the button must still
		/// sit under its original parent and must have one.
		/// </summary>
		public DisplayBtn(GameObject btn,DisplayBtnType btnType)
		{
			btnGo=btn;
			type=btnType;
			oriLocalPos=btn.transform.localPosition;
			oriParent=btn.transform.parent.gameObject;
		}
	};
	
	/// <summary>
	/// Shared duration in seconds for the nurse slide, the text box slide and the heart flash.
	/// </summary>
	const float ShowNurseDuration=0.2f;
	/// <summary>
	/// Set by the first Awake only; cleared when the AdrenalExise step closes the panel.
	/// </summary>
	public static UITutorial Instance;
	public UILabel tutorialText;
	
	public GameObject backBtn;
	public TweenPosition nurseTweenPos;
	private TweenPosition textTweenPos;
	public UISprite textBack;
	
	/// <summary>
	/// Buttons registered through SetDisplayBtn; an entry is removed once its button is returned to
	/// its parent.
	/// </summary>
	public List<DisplayBtn> displayBtnList;
	/// <summary>
	/// Cached by ShowEquipToolTutorial and reshaped again in OnOtherBtnClick once the equip step is
	/// reached.
	/// </summary>
	private GameObject bagBtnGo;
	/// <summary>
	/// Reset in PanelStart and set after a failed CT attempt sends the tutorial back to CTBegin.
	/// </summary>
	public bool hasTriedCtGame;
	
	/// <summary>
	/// Snapshot taken when the ChuChan or adrenaline tutorial starts; the camera pose fields are
	/// also reused by the CutBegin and OpenBoxTweezers steps.
	/// </summary>
	private int oriToolIndex;
	private bool oriCamPosState;
	private Vector3 oriCamPos;
	private Vector3 oriCamEuler;
	/// <summary>
	/// The button last found by ShowHighLightBtn; the CutBegin follow-up in HideTextLabel hooks
	/// OnOtherBtnDrag onto it.
	/// </summary>
	private ButtonBase btnBase;
	private UISprite clickGestureSprite;
	private UISprite moveAroundGestreuSprite;
	public TweenScale clickGesture;
	public TweenPosition rightDragGesture;
	public TweenPosition rightAndLeftGesture;
	public TutorialStep curTutorialStep;
	public TweenPosition movStraightGesture;
	public TweenPosition leftDragGesture;
	public GameObject movAroundGesture;
	
	/// <summary>
	/// Indexed by LabelTextType minus one. Bracketed hex codes such as [00ff00] and the closing [-]
	/// are label colour tags.
	/// </summary>
	private string[] tutorialLabelText={
		"Good day doctor, there are many patients need help everyday! We'd be hurry!",
		"Let's check the patient lists to start the first operation now!",
		"Regularly, we need to find out what's wrong with the patient via CT diagnosis before surgery.",
		"Well done! CT machine has started successfully!",
		"Now, you should adjust your push speed carefully to keep the [00ff00]Green Bar[-] staying in the [ff0000]Right Zone[-]."+System.Environment.NewLine+"Do not too fast or too slow!",
		"CT results will be attached to the patient profile, you can check it whenever you want.",
		"It is obvious this patient has [ff0000]Heart[-] problems."+System.Environment.NewLine+"You can come back to test the CT machine any time."+System.Environment.NewLine+"Tutorial is over, I wish you could be a good doctor.",
		"This is the HP bar of the patient, the patient will [ff0000]die[-] if his HP bar becomes [ff0000]empty[-].",
		"You can drag to adjust the view of this room.",
		"Before start a surgery, you need to disinfect the patient."+System.Environment.NewLine+"Try to select sponge forceps in the tool box.",
		"After disinfection, we need to make the patient narcosis in order to start invasive surgery.",
		"Important step is coming, select scalpel now.",
		"It's time to open cut. The wound start to bleed, hurry!",	
		"You can get into the patient鈥檚 body at this moment."+System.Environment.NewLine+"Try to tap thoracoscope.",
		"Great! You have finished open cut for surgery correctly!",
		"This patient's heart need to be replaced. In order to meet his organs, you need a hammer to break his ribs",
		"Do not forget to put the hammer back, it's harmful.",
		"Before doing the next step, you need to move these bones away.",
		"Now it is the most important step, cut the current broken heart by laser!",
		"The vessel is bleeding terribly! Use styptic to stop bleeding now!",
		"That's it! Choose a new heart and put it into the patient's chest. Be quick!",
		"Good! You can get out of the patient's chest now.",
		"It's time to suture the wound and stop bleeding.",
		"Fine, the last step, dress the wound.",
		"Looks great! Now you can sign your signature to claim accomplishment.",
		"Oops! The result seems to be a failure."+System.Environment.NewLine+"Let's try again, just remember to keep the [00ff00]Green Bar[-] staying in the [ff0000]Right Zone[-].",
		"Attention! The patient's HP is too low, it is very dangerous now!"+System.Environment.NewLine+"In this situation, you need to use AED.",
		"AED is not hard to execute, remember to make the sign stop in the right zone!",
		"Great!The patient is safe now!",
		"Oops, do not be nervous. Let's try it again.",
		"Warning! The patient is in the state of shock! Use adrenalin right now!",
		"Wonderful! The patient is rescued back!"+System.Environment.NewLine+"Do not forget to use adrenalin in emergency!"+System.Environment.NewLine+"You can purchase more in the shop.",
		"Some organs do not need to be cut, try to [00ff00]drag[-] them out directly.",
	};
	
	/// <summary>
	/// On-screen resting position of the nurse; NurseHidePos is the same point with x moved to
	/// -316.
	/// </summary>
	private Vector3 nursePos=new Vector3(-162,-270,0);
	private Vector3 NurseHidePos
	{
		get
		{
			Vector3 hidePos=nursePos;
			hidePos.x=-316;
			return hidePos;
		}
	}
	
	void Awake()
	{
		// Only the first instance claims Instance; later ones leave it as it is.
		if(Instance==null)	
			Instance=this;
	}
	
	protected override void PanelStart()
	{
		InitAllButton();
		backBtnResponse=true;
		hasTriedCtGame=false;
	}
	#region Show Tutorial
	#region Equip
	/// <summary>
	/// The first call moves the bag button onto this panel with no hint or handler, so it can be
	/// found and resized. The button is then shrunk to a compact 129x38 sprite with its collider
	/// centred. The second call adds the click hint and hooks OnOtherBtnClick. OnOtherBtnClick
	/// later restores the tall 129x576 shape.
	/// </summary>
	public void ShowEquipToolTutorial()
	{
		ShowHighLightBtn(DisplayBtnType.BagBtn,GestureType.Null);
		Depth=99;
		for(int i=0;i<displayBtnList.Count;i++)
		{
			if(displayBtnList[i].type==DisplayBtnType.BagBtn)
			{
				bagBtnGo=displayBtnList[i].btnGo;
				break;
			}
		}
		if(bagBtnGo!=null)
		{
			UISprite sprite =bagBtnGo.GetComponent<UISprite>();
			BoxCollider collider =bagBtnGo.GetComponent<BoxCollider>();
			GameObject child =bagBtnGo.transform.GetChild(0).gameObject;
			sprite.width=129;
			sprite.height=38;
			collider.center=Vector3.zero;
			bagBtnGo.transform.localPosition=new Vector3(129, 212, 0);
			child.transform.localPosition=new Vector3(0, -3, 0);
		}
		ShowHighLightBtn(DisplayBtnType.BagBtn,GestureType.Click);
		curTutorialStep=TutorialStep.ClickBagBtn;
		backBtn.active=true;
		UIManager.Instance.SetDisableDepth(-2);
	}
	#endregion
	#region Adrenal
	public void ShowAdrenalExiseTutorial()
	{
		// Returns early while any ChuChan step is running, so that tutorial's step and nurse text
		// are not overwritten.
		if(curTutorialStep>=TutorialStep.ChuChanStart && curTutorialStep<=TutorialStep.ChuChanFail) 
		{
			return;
		}
		curTutorialStep=TutorialStep.AdrenalExise;
		backBtn.active=true;
		ShowNurseLabel(LabelTextType.AdrenalExise);
		// The timer and bleeding stay paused until the back button handles the AdrenalExise step.
		UIPlaying.Instance.SinglePauseTimer();
		UIPlaying.Instance.SinglePauseBleeding();
		UIPlaying.Instance.arrowScript.HideToolAuto();
	}
	#endregion Adrenal
	public void ShowWelcom()
	{
		HideGesture();
		// Depth 100 draws this panel above the other panels for the welcome text.
		Depth=100;
		SetTutorialLabel(LabelTextType.Welcom);
		StartCoroutine(ShowNurse());
		Platform.Flurry_TutorialStep("Welcome");
	}
	
	/// <summary>
	/// The HP bar is highlighted with a click handler, but HideGesture removes the hint, and the
	/// back button advances this step.
	/// </summary>
	public void ShowEx1Begin()
	{
		SetTutorialLabel(LabelTextType.HpBar);
		StartCoroutine(ShowNurse());
		ShowHighLightBtn(DisplayBtnType.HealthSlider,GestureType.Click);
		curTutorialStep=TutorialStep.CutBegin;
		HideGesture();
		Platform.Flurry_TutorialStep("ShowHPBar");
	}
	public void ShowEx2Begin()
	{
		HideGesture();
		SetTutorialLabel(LabelTextType.SelectHammer);
		StartCoroutine(ShowNurse());
		curTutorialStep=TutorialStep.OpenBoxHammer;
		// The wound is built two frames later, after this method has returned.
		StartCoroutine(DrawTutorialWound());
	}
	public void ShowEx3Begin()
	{
		backBtn.active=true;
		HideGesture();
		ShowNurseLabel(LabelTextType.CTBegin);
		curTutorialStep=TutorialStep.CTBegin;
	}
	
	/// <summary>
	/// Puts every generated tool back to the enabled state it had stored in oldEnableState; called
	/// when the ChuChan or adrenaline tutorial ends.
	/// </summary>
	void SetAllToolState()
	{
		for(int i=0;i<SelectTool.Instance.generateList.Count;i++)
		{
			SelectTool.Instance.generateList[i].SetToolState(SelectTool.Instance.generateList[i].oldEnableState);
		}
	}
	
	public void DisableAllTools()
	{
		for(int i=0;i<SelectTool.Instance.generateList.Count;i++)
		{
			SelectTool.Instance.generateList[i].SetToolState(false);
		}
	}
	
	/// <summary>
	/// The camera pose and tool index are captured before any tool is cancelled or the camera
	/// button is disabled. The shop button's collider stays off until the ChuChanFinish step turns
	/// it back on.
	/// </summary>
	public void ShowChuChanTutorial()
	{
		oriCamPos=OperationCamMov.Instance.transform.position;
		oriCamEuler=OperationCamMov.Instance.transform.eulerAngles;
		oriToolIndex=SelectTool.Instance.ToolIndex;
		oriCamPosState=OperationCamMov.Instance.isIn;
		UIPlaying.Instance.DisableCamMovBtn();
		UIPlaying.Instance.OnToolCancelBtnClick(null);
		UIPlaying.Instance.SinglePauseBleeding();
		UIPlaying.Instance.arrowScript.HideToolAuto();
		backBtn.active=true;
		HideGesture();
		ShowNurseLabel(LabelTextType.ChuChanStart);
		UIPlaying.Instance.shopBtn.GetComponent<BoxCollider>().enabled=false;
		curTutorialStep=TutorialStep.ChuChanStart;
		UIPlaying.Instance.arrowScript.HideToolAuto();
	}

	
	/// <summary>
	/// Same setup as ShowChuChanTutorial; the AdrenalineEnd step undoes it.
	/// </summary>
	public void ShowAdrenalineTutorial()
	{
		oriCamPos=OperationCamMov.Instance.transform.position;
		oriCamEuler=OperationCamMov.Instance.transform.eulerAngles;
		oriToolIndex=SelectTool.Instance.ToolIndex;
		oriCamPosState=OperationCamMov.Instance.isIn;
		UIPlaying.Instance.arrowScript.HideToolAuto();
		UIPlaying.Instance.DisableCamMovBtn();
		UIPlaying.Instance.OnToolCancelBtnClick(null);
		UIPlaying.Instance.SinglePauseBleeding();
		backBtn.active=true;
		HideGesture();
		ShowNurseLabel(LabelTextType.AdrenalineStart);
		UIPlaying.Instance.shopBtn.GetComponent<BoxCollider>().enabled=false;
		curTutorialStep=TutorialStep.AdrenalineStart;
		UIPlaying.Instance.arrowScript.HideToolAuto();
	}
	#endregion
	
	#region any btn
	/// <summary>
	/// Hooks the back button and caches the text-box tween and the move-around sprite, which the
	/// label and gesture methods use later.
	/// </summary>
	protected override void InitAllButton()
	{
		//back Btn
		ButtonBase bbase=InitSingleButton(backBtn);
		bbase.OnClick 	= OnBackBtnClick;
		bbase.OnPress	= OnBackBtnPress;
		bbase.Init(false,false,true);
		textTweenPos=textBack.gameObject.GetComponent<TweenPosition>();
		moveAroundGestreuSprite=movAroundGesture.gameObject.GetComponent<UISprite>();
	}
	
	/// <summary>
	/// Hooked by ShowHighLightBtn for click hints; it removes itself at the end, so it fires once
	/// per highlight. It first advances the step, then returns the clicked button to its parent, so
	/// the checks inside the loop see the new step.
	/// </summary>
	void OnOtherBtnClick(ButtonBase bBase)
	{
		if(curTutorialStep==TutorialStep.ShowSelect)
		{
			StartCoroutine(HideNurse());
			curTutorialStep=TutorialStep.SelectLevel;
			Platform.Flurry_TutorialStep("SelectLevel_1");
		}
		else if(curTutorialStep==TutorialStep.RemoveHammer){
			HideGesture();
			curTutorialStep=TutorialStep.RemoveBoneLabel;
			ChangeLabel(LabelTextType.RemoveBones);
			UIPlaying.Instance.toolCancelBoxCollider.enabled=false;
		}
		else if(curTutorialStep==TutorialStep.ClickBagBtn){
			ShowHighLightBtn(DisplayBtnType.EquipBtn,GestureType.Click);
			curTutorialStep=TutorialStep.ClickEquip;
		}
		else if(curTutorialStep==TutorialStep.ClickEquip){
			backBtn.active=false;
			UIManager.Instance.SetDisableDepth(UIManager.Instance.GetPanelDepth(UIManager.UIPanelType.Shop)-1);
			HideGesture();
			DataManager.Instance.IsFirstBuyShopTool=false;
			UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Tutorial);
		}
		for(int i=0;i<displayBtnList.Count;i++)
		{
			if(bBase.gameObject==displayBtnList[i].btnGo)
			{
				GiveBtnBack(displayBtnList[i].type);	
				// Restores the bag button's tall layout: sprite 129x576, with collider centre and
				// child label both raised 266 units.
				if(curTutorialStep==TutorialStep.ClickEquip){
					UISprite sprite =bagBtnGo.GetComponent<UISprite>();
					BoxCollider collider =bagBtnGo.GetComponent<BoxCollider>();
					GameObject child =bagBtnGo.transform.GetChild(0).gameObject;
					sprite.width=129;
					sprite.height=576;
					collider.center=Vector3.up*266;
					bagBtnGo.transform.localPosition=new Vector3(129, -16, 0);
					child.transform.localPosition=new Vector3(0, 266, 0);	
				}
				// Once the hammer is returned, the active tool is cancelled so the bones can be
				// dragged by hand.
				if(curTutorialStep==TutorialStep.RemoveBoneLabel){
					UIPlaying.Instance.OnToolCancelBtnClick(null);
				}
			}
		}
		bBase.OnClick-=OnOtherBtnClick;
	}
	
	/// <summary>
	/// Hooked onto the highlighted tool-used button by the CutBegin follow-up. A squared delta
	/// above 10 means a drag of more than about 3.2 pixels in one event. It then ends the camera
	/// lesson and moves on to the tool box.
	/// </summary>
	void OnOtherBtnDrag(ButtonBase bBase,Vector2 delta)
	{
		if(curTutorialStep==TutorialStep.CameraMov)
		{
			if(Vector2.SqrMagnitude(delta)>10.0f)
			{
				HideGesture();
				ChangeLabel(LabelTextType.SelectBox);
				GiveBtnBack(DisplayBtnType.ToolUsedBtn);
				ShowHighLightBtn(DisplayBtnType.ToolBoxArrow,GestureType.RightDrag);
				OperationCamMov.Instance.LockFinger();
				// Clears the button's pressed state so the drag that finished this step does not
				// carry on.
				bBase.m_ButtonIsPressed=false;
				curTutorialStep=TutorialStep.OpenBoxTweezers;
				bBase.OnDrag-=OnOtherBtnDrag;
			}
		}	
	}
	
	/// <summary>
	/// Hooked by right-drag highlights. Only at OpenBoxTweezers does it resume the timer and snap
	/// the camera rig back to the pose saved before the camera lesson. It removes itself on any
	/// step.
	/// </summary>
	void OnOtherBtnPressed(ButtonBase bBase)
	{
		if(curTutorialStep==TutorialStep.OpenBoxTweezers)
		{
			UIPlaying.Instance.SingleStartTimer();
			Camera.mainCamera.transform.parent.position=oriCamPos;
			Camera.mainCamera.transform.parent.eulerAngles=oriCamEuler;
			backBtn.active=false;
			curTutorialStep=TutorialStep.SelectTweezers;
		}
		bBase.OnPress-=OnOtherBtnPressed;
	}
	#endregion any btn
	#region Label Tween
	/// <summary>
	/// Waits for the end of the frame, then slides the nurse in only if she is more than 10 units
	/// from her shown spot, so repeated calls do not replay the slide.
	/// </summary>
	IEnumerator ShowNurse()
	{
		yield return new WaitForEndOfFrame();
		if(UIPlaying.Instance!=null)
		{
			UIPlaying.Instance.arrowScript.HideToolAuto();	
		}
		if(Vector3.Distance(nurseTweenPos.transform.localPosition,nursePos)>10.0f)
		{
			nurseTweenPos.from=NurseHidePos;
			nurseTweenPos.to=nursePos;
			nurseTweenPos.duration=ShowNurseDuration;
			nurseTweenPos.ResetToBeginning();
			nurseTweenPos.PlayForward();
			// Started by name so OnBackBtnClick can cancel it with StopCoroutine.
			StartCoroutine("ShowTextLabel");
		}
	}
	
	/// <summary>
	/// After 0.1 s the text box slides from y -400 to height - 398; with a 140-high box the target
	/// is y -258. isLabelMoving is cleared when the slide ends.
	/// </summary>
	IEnumerator ShowTextLabel()
	{
		yield return new WaitForSeconds(0.1f);
		Vector3 textShowPos=new Vector3(27,textBack.height-398,0);
		Vector3 textHidePos=new Vector3(27,-400,0);
		textTweenPos.from=textHidePos;
		textTweenPos.to=textShowPos;
		textTweenPos.duration=ShowNurseDuration;
		textTweenPos.ResetToBeginning();
		textTweenPos.PlayForward();
		yield return new WaitForSeconds(ShowNurseDuration);
		isLabelMoving=false;
	}
	
	/// <summary>
	/// Mirror of ShowNurse: slides the nurse out only if she is not already near the hidden spot,
	/// then hides the text box.
	/// </summary>
	IEnumerator HideNurse()
	{
		yield return new WaitForEndOfFrame();
		if(Vector3.Distance(nurseTweenPos.transform.localPosition,NurseHidePos)>10.0f)
		{
			nurseTweenPos.from=nursePos;
			nurseTweenPos.to=NurseHidePos;
			nurseTweenPos.duration=ShowNurseDuration;
			nurseTweenPos.ResetToBeginning();
			nurseTweenPos.PlayForward();
			StartCoroutine(HideTextLabel());
		}
	}
	
	/// <summary>
	/// True from ShowNurseLabel until ShowTextLabel finishes; the back button ignores clicks
	/// meanwhile.
	/// </summary>
	bool isLabelMoving=false;
	public void ShowNurseLabel(LabelTextType type)
	{
		if(UIPlaying.Instance!=null)
		{
			UIPlaying.Instance.arrowScript.HideToolAuto();
		}
		isLabelMoving=true;
		SetTutorialLabel(type);
		StartCoroutine(ShowNurse());
	}
	public void HideNurseLabel()
	{
		StartCoroutine(HideNurse());
	}
	
	/// <summary>
	/// Slides the text box down. If ChangeLabel asked for it, the new text is set and slid back up.
	/// About 0.7 s after the start (0.1 + 0.2 + 0.4), the back button works again and the setup for
	/// the current step runs once.
	/// </summary>
	IEnumerator HideTextLabel()
	{
		yield return new WaitForSeconds(0.1f);
		Vector3 textShowPos=new Vector3(27,textBack.height-398,0);
		Vector3 textHidePos=new Vector3(27,-400,0);
		textTweenPos.from=textShowPos;
		textTweenPos.to=textHidePos;
		textTweenPos.duration=ShowNurseDuration;
		textTweenPos.ResetToBeginning();
		textTweenPos.PlayForward();
		yield return new WaitForSeconds(ShowNurseDuration);
		if(changeLabel)
		{
			SetTutorialLabel(curLabelType);
			StartCoroutine("ShowTextLabel");
		}
		yield return new WaitForSeconds(0.4f);
		backBtnResponse=true;
		if(changeLabel)
		{
			if(curTutorialStep==TutorialStep.Welcome)
			{
				// Welcome follow-up: highlights the level-select button with a click hint and
				// hooks OnOtherBtnClick, which handles ShowSelect.
				ShowHighLightBtn(DisplayBtnType.SelectLevelBtn,GestureType.Click);
				curTutorialStep=TutorialStep.ShowSelect;
			}
			else if(curTutorialStep==TutorialStep.CutBegin)
			{
				ShowHighLightBtn(DisplayBtnType.ToolUsedBtn,GestureType.Null);
				// Saves the camera rig pose so OnOtherBtnPressed can undo the player's test drag.
				oriCamPos=Camera.mainCamera.transform.parent.position;
				oriCamEuler=Camera.mainCamera.transform.parent.eulerAngles;
				btnBase.OnDrag+=OnOtherBtnDrag;
				curTutorialStep=TutorialStep.CameraMov;
				// Direction (1,1,0) with the default distance 100 makes the hint swing about 70.7
				// units right and 70.7 up from (0,-100,0).
				SetLeftAndRightGesture(Vector3.up*(-100),Vector3.up+Vector3.right);
			}
			else if(curTutorialStep==TutorialStep.OpenBoxTweezers)
			{
				ShowHighLightBtn(DisplayBtnType.ToolBoxArrow, GestureType.RightDrag);
			}
			changeLabel=false;
		}
	}
	
	/// <summary>
	/// One-shot flag that HideTextLabel consumes; it also decides whether that coroutine runs the
	/// step follow-ups.
	/// </summary>
	bool changeLabel=false;
	private LabelTextType curLabelType;
	void ChangeLabel(LabelTextType type)
	{
		changeLabel=true;
		curLabelType=type;
		StartCoroutine(HideTextLabel());
	}
	#endregion Label text
	#region Back
	/// <summary>
	/// Cleared by most back-button steps and set again by HideTextLabel 0.7 s later, so a quick
	/// second click cannot skip a step.
	/// </summary>
	bool backBtnResponse=true;
	/// <summary>
	/// Main dispatcher for the continue button. Each branch handles one step and usually hides the
	/// nurse, moves the step on, or restores game state and closes the panel. Steps not listed here
	/// do nothing.
	/// </summary>
	void OnBackBtnClick(ButtonBase btnBase)
	{
		if(!backBtnResponse || isLabelMoving)	
		{
			return;
		}
		if(curTutorialStep==TutorialStep.Welcome)
		{
			backBtnResponse=false;
			ChangeLabel(LabelTextType.StartButton);
			Platform.Flurry_TutorialStep("SelectLevelBtn");
		}
		else if(curTutorialStep==TutorialStep.CutBegin)
		{
			backBtnResponse=false;
			ChangeLabel(LabelTextType.CameraMov);
			GiveBtnBack(DisplayBtnType.HealthSlider);
			Platform.Flurry_TutorialStep("MoveCamera");
		}
		else if(curTutorialStep==TutorialStep.GetInFinish)
		{
			// The get-in lesson ends by opening the win panel and dropping this panel's depth to
			// -1.
			backBtnResponse=true;
			UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.GameWin);
			Depth=-1;
		}
		else if(curTutorialStep==TutorialStep.RemoveBoneLabel)
		{
			backBtnResponse=false;
			curTutorialStep=TutorialStep.RemoveBone;
			Platform.Flurry_TutorialStep("Opt_RemoveBone");
			// Cancels any pending text reveal and the queued label change, so hiding the nurse is
			// not followed by new text.
			StopCoroutine("ShowTextLabel");
			changeLabel=false;
			HideNurseLabel();
			backBtn.active=false;
		}
		else if(curTutorialStep==TutorialStep.CTBegin)
		{
			backBtnResponse=false;
			backBtn.active=false;
			UIPlaying.Instance.SingleStartTimer();
			OperationCamMov.Instance.LockFinger();
			HideNurseLabel();
			// Two world points on the same x and y, running along z from 18.1 to 7.4, are
			// projected to screen space. Depth is zeroed because SetMovStraightGesture converts
			// screen points through the UI camera.
			Vector3 start=new Vector3(5.03f,5.6f,18.1f);
			Vector3 end=new Vector3(5.03f,5.6f,7.4f);
			Vector3 tempStart=Camera.mainCamera.WorldToScreenPoint(start);
			Vector3 tempEnd=Camera.mainCamera.WorldToScreenPoint(end);
			tempStart.z=0;
			tempEnd.z=0;
			SetMovStraightGesture(tempStart,tempEnd,UITweener.Style.Loop);
		}
		else if(curTutorialStep==TutorialStep.CTStart)
		{
			backBtnResponse=false;
			curTutorialStep=TutorialStep.CTRule;
			ShowHighLightBtn(DisplayBtnType.CTGame,GestureType.Null);
			ChangeLabel(LabelTextType.CTRule);
			Platform.Flurry_TutorialStep("CT_Start");
		}
		else if(curTutorialStep==TutorialStep.CTRule)
		{
			backBtnResponse=false;
			GiveBtnBack(DisplayBtnType.CTGame);
			HideNurseLabel();
			UIPlaying.Instance.SingleStartTimer();
			backBtn.active=false;
		}
		else if(curTutorialStep==TutorialStep.CTResult)
		{
			backBtnResponse=false;
			// After a failed run the step goes back to CTBegin and this method calls itself, so
			// the CTBegin branch restarts the push hint at once. That works because
			// backBtnResponse was set true just before.
			if(UIPlaying.Instance.b_CTBedGameFail)
			{
				curTutorialStep=TutorialStep.CTBegin;
				backBtnResponse=true;
				hasTriedCtGame=true;
				UIPlaying.Instance.OnProfileCrossBtnClick(null);
				OnBackBtnClick(btnBase);
			}
			else
			{
				ChangeLabel(LabelTextType.CTResultAnalysis);
				UISprite sprite=backBtn.GetComponent<UISprite>();
				// Alpha 0.01 makes the back button almost invisible while it stays clickable.
				sprite.color=new Color(1, 1, 1, 0.01f);
				curTutorialStep=TutorialStep.CTAnylasis;
				SetHeartFlash();
			}
		}
		else if(curTutorialStep==TutorialStep.CTAnylasis)
		{
			backBtnResponse=false;
			gameObject.SetActiveRecursively(false);
			DataManager.Instance.curLevelIndex=0;
			// The key is written, with value 0, only when missing; an existing value is kept.
			if(PlayerPrefs.HasKey("ShowCTTutorial")==false)
			{
				PlayerPrefs.SetInt("ShowCTTutorial",0);
				PlayerPrefs.Save();
			}
			UIManager.Instance.LoadScence("OperationScence");
		}
		else if(curTutorialStep==TutorialStep.ChuChanStart)
		{
			backBtn.active=false;
			HideNurseLabel();
			curTutorialStep=TutorialStep.SelectChuChan;
		}
		else if(curTutorialStep==TutorialStep.ChuChanRule)
		{
			GiveBtnBack(DisplayBtnType.CTGame);
			HideNurseLabel();
			backBtn.active=false;
		}
		else if(curTutorialStep==TutorialStep.ChuChanFinish)
		{
			HideNurseLabel();
			// Returns every highlighted button and empties the list.
			GiveAllBtnBack();
			backBtn.active=false;
			UIPlaying.Instance.SingleStartBleeding();
			UIPlaying.Instance.SingleStartTimer();
			UIPlaying.Instance.OnToolCancelBtnClick(null);
			// Position and isIn are restored before SetMaskAvalaible, which runs only if the
			// camera was inside when the tutorial began.
			OperationCamMov.Instance.transform.position=oriCamPos;
			OperationCamMov.Instance.isIn=oriCamPosState;
			if(oriCamPosState)
			{
				OperationCamMov.Instance.SetMaskAvalaible();
			}
			OperationCamMov.Instance.transform.eulerAngles=oriCamEuler;
			UIPlaying.Instance.arrowBoxCollider.enabled=true;
			SetAllToolState();
			UIPlaying.Instance.EnableCamMovBtn();
			UIPlaying.Instance.toolCancelBoxCollider.enabled=true;
			UIPlaying.Instance.shopBtn.GetComponent<BoxCollider>().enabled=true;
			DataManager.Instance.HasShowChuChanTutorial=true;
			UIPlaying.Instance.scrollView.enabled=true;
			if(OperationCamMov.Instance.curScence==OperationCamMov.ScenceName.TencentHospital ||
				OperationCamMov.Instance.curScence==OperationCamMov.ScenceName.BattlefiledHospital)
			{
				// Clearing bit 27 hides layer 27 from the main camera, and this happens only in
				// the two named scenes.
				Camera.mainCamera.cullingMask=Camera.mainCamera.cullingMask & (~(1<<27));
			}
			UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Tutorial);
		}
		else if(curTutorialStep==TutorialStep.ChuChanFail)
		{
			HideNurseLabel();
			curTutorialStep=TutorialStep.ChuChanRule;
			backBtn.active=false;
		}
		else if(curTutorialStep==TutorialStep.AdrenalineStart)
		{
			HideNurseLabel();
			backBtn.active=false;
			curTutorialStep=TutorialStep.SelectAdrenaline;
		}
		else if(curTutorialStep==TutorialStep.AdrenalineEnd)
		{
			HideNurseLabel();
			backBtn.active=false;
			UIPlaying.Instance.SingleStartBleeding();
			UIPlaying.Instance.SingleStartTimer();
			UIPlaying.Instance.OnToolCancelBtnClick(null);
			OperationCamMov.Instance.transform.position=oriCamPos;
			OperationCamMov.Instance.isIn=oriCamPosState;
			OperationCamMov.Instance.transform.eulerAngles=oriCamEuler;
			UIPlaying.Instance.toolCancelBoxCollider.enabled=true;
			UIPlaying.Instance.shopBtn.GetComponent<BoxCollider>().enabled=true;
			if(oriCamPosState)
			{
				OperationCamMov.Instance.SetMaskAvalaible();
			}
			DataManager.Instance.HasShowAdrenalineTutorial=true;
			UIPlaying.Instance.arrowBoxCollider.enabled=true;
			SetAllToolState();
			UIPlaying.Instance.EnableCamMovBtn();
			if(OperationCamMov.Instance.curScence==OperationCamMov.ScenceName.TencentHospital ||
				OperationCamMov.Instance.curScence==OperationCamMov.ScenceName.BattlefiledHospital)
			{
				Camera.mainCamera.cullingMask=Camera.mainCamera.cullingMask & (~(1<<27));
			}
			UIPlaying.Instance.scrollView.enabled=true;
			UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Tutorial);
		}
		else if(curTutorialStep==TutorialStep.OpenBoxHammer)
		{
			// The right-drag highlight hooks OnOtherBtnPressed, but since the step is now
			// SelectHammer, that handler only removes itself.
			UIPlaying.Instance.SingleStartTimer();
			HideNurseLabel();
			curTutorialStep=TutorialStep.SelectHammer;
			ShowHighLightBtn(DisplayBtnType.ToolBoxArrow, GestureType.RightDrag);
			backBtn.active=false;
		}
		else if(curTutorialStep==TutorialStep.AdrenalExise)
		{
			UIPlaying.Instance.SingleStartTimer();
			UIPlaying.Instance.SingleStartBleeding();
			HideGesture();
			HideNurseLabel();
			backBtn.active=false;
			DataManager.Instance.HasShowAdrenalExiseTutorial=true;
			// Clears the static reference so later callers of Instance see null once this panel
			// closes.
			Instance=null;
			UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Tutorial);
		}
	}	
	
	/// <summary>
	/// In these two steps a press counts as a click, so they respond on press rather than on
	/// release.
	/// </summary>
	void OnBackBtnPress(ButtonBase btnBase)
	{
		if(curTutorialStep==TutorialStep.AdrenalExise || curTutorialStep==TutorialStep.RemoveBoneLabel)
		{
			OnBackBtnClick(btnBase);
		}
	}
	#endregion back
	/// <summary>
	/// Finds the CTResult button, walks three first-child levels and then the child named Heart,
	/// and takes that child's first child. If several CTResult entries exist, the last one wins.
	/// Each call adds another TweenColor that ping-pongs alpha between 1 and 0.5 every 0.2 s.
	/// </summary>
	void SetHeartFlash()
	{
		GameObject heart=null;
		foreach(DisplayBtn temp in displayBtnList)
		{
			if(temp.type==DisplayBtnType.CTResult)
			{
				GameObject child=temp.btnGo.transform.GetChild(0).GetChild(0).GetChild(0).gameObject;
				heart=child.transform.FindChild("Heart").GetChild(0).gameObject;
			}
		}
		if(heart!=null)
		{
			TweenColor flashCol= heart.AddComponent<TweenColor>();
			flashCol.from=new Color(1, 1, 1, 1.0f);
			flashCol.to=new Color(1, 1, 1, 0.5f);
			flashCol.duration=ShowNurseDuration;
			flashCol.style=UITweener.Style.PingPong;
			flashCol.ResetToBeginning();
			flashCol.PlayForward();
		}
	}
	#region Throw
	/// <summary>
	/// Runs every frame from PanelUpdate, but acts only when curLevelIndex is negative and the step
	/// is RemoveBone. It counts bones as objects under throwContainer on layer 28 whose screen
	/// point lies within width / 2.5 of the screen centre and whose world y is above 4.2. On a
	/// 1280-wide screen that radius is 512.
	/// </summary>
	public void ThrowBone()
	{
		if(DataManager.Instance.curLevelIndex>=0)
		{
			return;
		}
		if(Instance.curTutorialStep!=TutorialStep.RemoveBone)
		{
			return;
		}
		Vector3 bonePos=Vector3.zero;
		// The centre of the screen, not a touch point, is the reference for the distance test.
		Vector3 touchPos=new Vector3(Screen.width/2, Screen.height/2, 0);
		bool isBoneFlicker=false;
		int validBone=0;
		for(int j=0;j<SelectTool.Instance.throwContainer.transform.childCount;j++)
		{
			if(SelectTool.Instance.throwContainer.transform.GetChild(j).gameObject.layer==28)
			{
				Vector3 worldPos=SelectTool.Instance.throwContainer.transform.GetChild(j).position;
				Vector3 tempBonePos=Camera.mainCamera.WorldToScreenPoint(worldPos);
				tempBonePos.z=0;
				float dis=Vector3.Distance(touchPos, tempBonePos);
				if(dis<Screen.width/2.5f && worldPos.y>4.2f)
				{
					isBoneFlicker=true;
					bonePos=tempBonePos;
					validBone++;
				}
			}
		}
		// While a single finger is down the hint is hidden. On release it reappears from the last
		// counted bone, pointing up-right by a third of the screen width.
		if(Input.touchCount==1)
		{
			Instance.HideGesture();
			if(Input.touches[0].phase==TouchPhase.Ended)
			{
				SetMovStraightGesture(bonePos,bonePos + new Vector3(Screen.width/3,Screen.width/3,0), UITweener.Style.Loop);
			}
		}   // if(Input.touchCount
		// The lesson ends once fewer than three bones remain near the centre: the tool arrow comes
		// back, the step becomes SelectLazer, the cut-heart text shows and the bone objects are
		// deactivated.
		if(!isBoneFlicker || validBone<3)
		{
			UIPlaying.Instance.arrowScript.gameObject.SetActiveRecursively(true);
			curTutorialStep=TutorialStep.SelectLazer;
			ShowNurseLabel(LabelTextType.CutHeart);
			SelectTool.Instance.tutorialBone.SetActiveRecursively(false);
			ShowNurseLabel(LabelTextType.CutHeart);
			SelectTool.Instance.throwContainer.SetActiveRecursively(false);
		}
	}
	#endregion
	
	protected override void PanelUpdate()
	{
		ThrowBone();
	}
	

	#region Highlight Btn
	/// <summary>
	/// Does nothing before any button is registered. It turns on the back button and lifts only the
	/// first button of the given type onto this panel. A click hint hooks OnOtherBtnClick and a
	/// right-drag hint hooks OnOtherBtnPressed; both handlers remove themselves after one call.
	/// </summary>
	public void ShowHighLightBtn(DisplayBtnType type,GestureType gestureType=GestureType.Click)
	{
		if(displayBtnList==null)	
		{
			return;
		}
		backBtn.active=true;
		for(int i=0;i<displayBtnList.Count;i++)
		{
			if(displayBtnList[i].type==type)
			{
				btnBase=displayBtnList[i].btnGo.GetComponent<ButtonBase>();
				SetBtnHighLight(displayBtnList[i].btnGo);
				if(type==DisplayBtnType.TutorialLevel_1)
				{
					// The first tutorial level is shown unlocked by hiding its Lock child.
					displayBtnList[i].btnGo.transform.Find("Lock").gameObject.SetActiveRecursively(false);
				}
				if(gestureType==GestureType.Click)
				{
					SetClickGesture(Vector3.zero,displayBtnList[i].btnGo);
					if(btnBase!=null)
						btnBase.OnClick+=OnOtherBtnClick;
				}
				else if(gestureType==GestureType.RightDrag)
				{
					SetRightDragGesture(Vector3.zero,Vector3.right,displayBtnList[i].btnGo,80);
					if(btnBase!=null)
						btnBase.OnPress+=OnOtherBtnPressed;
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Re-parents under this panel while keeping the same world position. Then it toggles the
	/// button off and on so its components rerun their enable logic under the new parent.
	/// </summary>
	void SetBtnHighLight(GameObject btnGo)
	{
		Vector3 localPos=btnGo.transform.position;
		btnGo.transform.parent=this.transform;
		btnGo.transform.localPosition=transform.InverseTransformPoint(localPos);
		btnGo.SetActiveRecursively(false);
		btnGo.SetActiveRecursively(true);
	}
	
	void GiveAllBtnBack()
	{
		for(int i=0;i<displayBtnList.Count;i++)
		{
			GiveBtnBackToOriParent(displayBtnList[i]);
		}
		displayBtnList.Clear();
	}
	
	/// <summary>
	/// If the original parent no longer exists, the button is destroyed instead of left on this
	/// panel.
	/// </summary>
	void GiveBtnBackToOriParent(DisplayBtn temp)
	{
		if(temp.oriParent==null)
		{
			Destroy(temp.btnGo);
			return;
		}
		temp.btnGo.transform.parent=temp.oriParent.transform;
		temp.btnGo.transform.localPosition=temp.oriLocalPos;
		temp.btnGo.SetActiveRecursively(false);
		temp.btnGo.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Returns and removes only the first entry of the given type; a type that is not registered
	/// does nothing.
	/// </summary>
	void GiveBtnBack(DisplayBtnType type)
	{
		for(int i=0;i<displayBtnList.Count;i++)
		{
			if(displayBtnList[i].type==type)
			{
				GiveBtnBackToOriParent(displayBtnList[i]);
				displayBtnList.RemoveAt(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// Creates the list on first use. It must be called while the button still sits at its original
	/// place, because DisplayBtn records that place.
	/// </summary>
	public void SetDisplayBtn(GameObject btn,DisplayBtnType type)
	{
		if(displayBtnList==null)
		{
			displayBtnList=new List<DisplayBtn>();
		}
		DisplayBtn btnObj=new DisplayBtn(btn,type);
		displayBtnList.Add(btnObj);
	}
	#endregion
	
	#region Set Tutorial Label
	/// <summary>
	/// Sizes the background to the text height plus 40 and moves the text down by half the
	/// background height. Text 60 high gives a background of 100 and a text position of (-123, -50,
	/// 0); ShowTextLabel then shows the box at y -298.
	/// </summary>
	public void SetTutorialLabel(LabelTextType type)
	{
		tutorialText.text=tutorialLabelText[(int)type-1];
		textBack.height=tutorialText.height+40;
		int textHeight=textBack.height>>1;
		tutorialText.transform.localPosition=Vector3.right*(-123f)-Vector3.up*textHeight;
	}
	#endregion
	
	#region Guilde
	/// <summary>
	/// Tints the hint after the other overload has reset it to white.
	/// </summary>
	public void SetClickGesture(Vector3 pos,Color col,GameObject go=null)
	{
		SetClickGesture(pos,go);
		clickGestureSprite.color=col;
	}
	
	/// <summary>
	/// With go given, pos is an offset from that object's position in this panel's local space;
	/// without it, pos is a local position. The hint's parent is moved, and the hint pulses from
	/// 0.8 to full scale over 0.3 s.
	/// </summary>
	public void SetClickGesture(Vector3 pos,GameObject go=null)
	{
		HideGesture();
		clickGesture.gameObject.active=true;
				
		if(go!=null)
		{
			clickGesture.transform.parent.localPosition=transform.InverseTransformPoint(go.transform.position)+pos;
		}
		else
		{
			clickGesture.transform.parent.localPosition=pos;
		}
		
		if(clickGestureSprite==null)
		{
			clickGestureSprite=clickGesture.gameObject.GetComponent<UISprite>();
		}
		clickGestureSprite.color=new Color(1.0f,1.0f,1.0f,1.0f);
		clickGesture.from=Vector3.one*0.8f;
		clickGesture.to=Vector3.one;
		clickGesture.duration=0.3f;
		clickGesture.ResetToBeginning();
		clickGesture.PlayForward();
	}
	
	/// <summary>
	/// Loops from the start point along the normalised dir; with dir right and dis 80, the hint
	/// travels 80 units right each second.
	/// </summary>
	public void SetRightDragGesture(Vector3 pos,Vector3 dir,GameObject go=null,int dis=80)
	{
		HideGesture();
		rightDragGesture.gameObject.SetActiveRecursively(true);
				
		if(go!=null)
		{
			rightDragGesture.transform.localPosition=transform.InverseTransformPoint(go.transform.position)+pos;
		}
		else
		{
			rightDragGesture.transform.localPosition=pos;
		}
		
		rightDragGesture.style=UITweener.Style.Loop;
		rightDragGesture.from=rightDragGesture.transform.localPosition;
		rightDragGesture.to=rightDragGesture.transform.localPosition+dis*dir.normalized;
		rightDragGesture.duration=1.0f;
		rightDragGesture.ResetToBeginning();
		rightDragGesture.PlayForward();
	}
	
	/// <summary>
	/// Two hints move apart from pos along opposite directions, each starting 26 units out. With
	/// dis 80, one runs from +26 to +80 and the other from -26 to -80.
	/// </summary>
	public void SetLeftAndRightDragGesture(Vector3 pos,Vector3 dir,int dis=80)
	{
		HideGesture();
		dir=dir.normalized;
		rightDragGesture.gameObject.SetActiveRecursively(true);
		leftDragGesture.gameObject.SetActiveRecursively(true);
		rightDragGesture.transform.localPosition=pos;
		leftDragGesture.transform.localPosition=pos;
		rightDragGesture.style=UITweener.Style.Loop;
		rightDragGesture.from=rightDragGesture.transform.localPosition+26*dir;
		rightDragGesture.to=rightDragGesture.transform.localPosition+dis*dir;
		rightDragGesture.duration=1.0f;
		rightDragGesture.ResetToBeginning();
		rightDragGesture.PlayForward();
		
		leftDragGesture.style=UITweener.Style.Loop;
		leftDragGesture.from=rightDragGesture.transform.localPosition-26*dir;
		leftDragGesture.to=rightDragGesture.transform.localPosition-dis*dir;
		leftDragGesture.duration=1.0f;
		leftDragGesture.ResetToBeginning();
		leftDragGesture.PlayForward();
	}
	
	/// <summary>
	/// Turns the hint so its x axis follows dir, then ping-pongs it dis units along the normalised
	/// dir.
	/// </summary>
	void SetLeftAndRightGesture(Vector3 pos,Vector3 dir,GameObject go=null, int dis=100)
	{
		HideGesture();
		rightAndLeftGesture.gameObject.SetActiveRecursively(true);
				
		if(go!=null)
		{
			rightAndLeftGesture.transform.localPosition=transform.InverseTransformPoint(go.transform.position)+pos;
		}
		else
		{
			rightAndLeftGesture.transform.localPosition=pos;
		}

		rightAndLeftGesture.transform.right=dir;
		
		rightAndLeftGesture.style=UITweener.Style.PingPong;
		rightAndLeftGesture.from=rightAndLeftGesture.transform.localPosition;
		rightAndLeftGesture.to=rightAndLeftGesture.transform.localPosition+dis*dir.normalized;
		rightAndLeftGesture.duration=1.0f;
		rightAndLeftGesture.ResetToBeginning();
		rightAndLeftGesture.PlayForward();
	}
	
	/// <summary>
	/// Turns off every hint object; each Set*Gesture method calls it first, so a new hint replaces
	/// the previous one.
	/// </summary>
	public void HideGesture()
	{
		clickGesture.gameObject.active=false;
		rightDragGesture.gameObject.SetActiveRecursively(false);
		rightAndLeftGesture.gameObject.SetActiveRecursively(false);
		movAroundGesture.transform.parent.gameObject.SetActiveRecursively(false);
		movStraightGesture.gameObject.SetActiveRecursively(false);
		leftDragGesture.gameObject.SetActiveRecursively(false);
	}
	
	public void SetMovAroundGesture(Vector3 pos,Color col)
	{
		SetMovAroundGesture(pos);
		moveAroundGestreuSprite.color=col;
	}
	/// <summary>
	/// pos is in screen pixels; it is converted through the UI camera into this panel's local
	/// space, with z zeroed. The object must carry an animation clip named MovAroundGesture.
	/// </summary>
	public void SetMovAroundGesture(Vector3 pos)
	{
		HideGesture();
		movAroundGesture.transform.parent.gameObject.SetActiveRecursively(true);
		Vector3 gesturePos=UICamera.currentCamera.ScreenToWorldPoint(pos);
		gesturePos=transform.InverseTransformPoint(gesturePos);
		gesturePos.z=0;
		movAroundGesture.transform.parent.localPosition=gesturePos;
		movAroundGesture.animation["MovAroundGesture"].wrapMode=WrapMode.Loop;
		movAroundGesture.animation.Play("MovAroundGesture");
		if(moveAroundGestreuSprite==null)
		{
			moveAroundGestreuSprite=movAroundGesture.gameObject.GetComponent<UISprite>();
		}
		moveAroundGestreuSprite.color=new Color(1.0f,1.0f,1.0f,1.0f);
	}
	
	/// <summary>
	/// Both points are screen pixels, converted through the UI camera into this panel's local space
	/// before they become the tween's ends.
	/// </summary>
	public void SetMovStraightGesture(Vector3 startPos,Vector3 endPos,UITweener.Style style=UITweener.Style.Loop)
	{
		HideGesture();
		movStraightGesture.gameObject.SetActiveRecursively(true);
		Vector3 start=UICamera.currentCamera.ScreenToWorldPoint(startPos);
		start=transform.InverseTransformPoint(start);
		Vector3 end=UICamera.currentCamera.ScreenToWorldPoint(endPos);
		end=transform.InverseTransformPoint(end);
		movStraightGesture.from=start;
		movStraightGesture.to=end;
		movStraightGesture.duration=1.0f;
		movStraightGesture.style=style;
		movStraightGesture.ResetToBeginning();
		movStraightGesture.PlayForward();
	}
	#endregion guilde

	
	IEnumerator DrawTutorialWound()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// Loads the wound prefab, parents it under the knife-wound container and starts its
		// manager by hand before the mesh is built.
		GameObject wound=Instantiate(Resources.Load("Assistant/Wound")) as GameObject;
		wound.transform.parent=SelectTool.Instance.knifeWoundContainer.transform;
		KnifeWoundMgr woundMgr=wound.GetComponent<KnifeWoundMgr>();
		woundMgr.enabled=true;
		woundMgr.ManualStart();
		MeshFilter meshFilter=wound.GetComponent<MeshFilter>();
		
		//generate wound
		Vector3 posStart=SelectTool.Instance.tutorialPos-Vector3.forward; //leftPos
		Vector3 posEnd=SelectTool.Instance.tutorialPos+Vector3.forward;   //rightPos
		meshFilter.mesh=UIPlaying.DrawMesh(meshFilter,posStart,posEnd);
		woundMgr.GenerateTargetArea();
		
		GenerateSurturePromptArea(meshFilter);
	}
	
	/// <summary>
	/// Builds a hidden quad strip along the wound mesh, whose vertices are read as triangles of
	/// three. One quad is made for every 30 triangles, sampled from the middle triangle of each
	/// group. A mesh of 900 vertices gives 10 quads, 40 vertices and 60 indices; below 90 vertices
	/// no quad is made.
	/// </summary>
	void GenerateSurturePromptArea(MeshFilter woundMesh)
	{
		GameObject surturePromptGo=new GameObject("SurturePrompt");
		surturePromptGo.transform.parent=SelectTool.Instance.surturePromptContainer.transform;
		surturePromptGo.transform.position=woundMesh.transform.position;
		surturePromptGo.transform.rotation=woundMesh.transform.rotation;
		surturePromptGo.layer=9;
		MeshFilter promptMeshFilter=surturePromptGo.AddComponent<MeshFilter>();
		MeshRenderer renderer=surturePromptGo.AddComponent<MeshRenderer>();
		promptMeshFilter.renderer.material=Resources.Load("SurturePrompt") as Material;
		
		int perNum=30;
		int vertexNum=woundMesh.mesh.vertices.Length/3/perNum;
		vertexNum=vertexNum*4;
		Vector3[] vertexs=new Vector3[vertexNum];
		Vector3[] normals=new Vector3[vertexNum];
		Vector2[] uvs=new Vector2[vertexNum];
		int[] indexs=new int[(vertexNum/4)*6];
		float leftDis=0.025f;
		
		// Direction from the wound's first vertex to its third-from-last; each quad's second edge
		// is offset 0.025 along it.
		Vector3 dir2Cen=(woundMesh.mesh.vertices[woundMesh.mesh.vertices.Length-3]-woundMesh.mesh.vertices[0]).normalized;
		for(int i=0;i<vertexNum/4;i++)
		{
			// Quad 0 reads triangle 15, which starts at vertex 45; quad 1 reads triangle 45, which
			// starts at vertex 135.
			int vertIndex=(i*perNum+perNum/2)*3;
			int surIndex=i*4;
			
			Vector3 dir=(woundMesh.mesh.vertices[vertIndex+1]-woundMesh.mesh.vertices[vertIndex]);
			// The first two corners are pushed apart along the edge between the triangle's first
			// two vertices, which widens the quad past the wound.
			vertexs[surIndex]=woundMesh.mesh.vertices[vertIndex+1]+dir;
			vertexs[surIndex+1]=woundMesh.mesh.vertices[vertIndex+2]-dir;
			vertexs[surIndex+2]=vertexs[surIndex]+dir2Cen*leftDis;
			vertexs[surIndex+3]=vertexs[surIndex+1]+dir2Cen*leftDis;
			
			normals[surIndex]=woundMesh.mesh.normals[vertIndex+1];
			normals[surIndex+1]=woundMesh.mesh.normals[vertIndex+2];
			normals[surIndex+2]=normals[surIndex];
			normals[surIndex+3]=normals[surIndex+1];
			
			uvs[surIndex]=new Vector2(1,1);
			uvs[surIndex+1]=new Vector2(0,1);
			uvs[surIndex+2]=new Vector2(1,0);
			uvs[surIndex+3]=new Vector2(0,0);
		}
		for(int i=0;i<indexs.Length;i+=6)
		{
			int surIndex=(i/6)*4;
			indexs[i]=surIndex;
			indexs[i+1]=surIndex+2;
			indexs[i+2]=surIndex+1;
			indexs[i+3]=surIndex+1;
			indexs[i+4]=surIndex+2;
			indexs[i+5]=surIndex+3;
		}
		
		promptMeshFilter.mesh.vertices=vertexs;
		promptMeshFilter.mesh.normals=normals;
		promptMeshFilter.mesh.uv=uvs;
		promptMeshFilter.mesh.triangles=indexs;
		// Created inactive; other code has to turn the prompt on.
		surturePromptGo.active=false;
	}
}
