/*
 * Runs a scripted tutorial overlay in which a nurse sprite and a speech box slide in, show one
 * line of advice for the current level, pause the play timer and steer the player to one button,
 * tool or screen area. Init picks the text list and tool map from DataManager's level index and
 * must run before ShowAdvice, which shows curLabelList[curIndex] and then advances curIndex.
 * HideAdvice reverses the slide, restores tool states, restarts the timer and, when NeedShowNext
 * says so, queues the next ShowAdvice after the same tween duration. Taps reach HideAdvice through
 * the back button, the guided button handlers and the touch checks in Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UISBTutorial : UIPanelFunc
{

	private GameObject backBtn;
	private UISprite nurse;
	private TweenPosition nurseTweenPos;
	private TweenPosition labelTweenPos;
	private UILabel label;
	/// <summary>
	/// One entry per step of the Categology1 level; ShowAdvice ties red areas, buttons and tool
	/// highlights to positions in this array, so inserting or removing a line shifts every later
	/// step.
	/// </summary>
	string[] tutorial1 = new string[]{
		"As a doctor, you must learn to read patient profile.",
		"The red part in the CT image shows the problematic organ of the patient.You can see this patient has a heart problem.",
		"The pathologist also gives a treatment advice listed here.It can help you confirm what kind of surgery you need to opearate.",
		"Now let's begin.",
		"As the patient has a heart problem, you had better enlarge the chest place for easily control.",
		"Never forget the first step, select the forceps to do disinfection.",
		"Select narcotic to make the patient narcosis to avoid painful.",
		"Important step is coming, pick up your scalpel.",
		"Open cut now, be quick!",
		"Tap thoracoscope to get into the patient's body.",
		"Good, you can see the problematic heart now. Pick up a hammar to break his ribs.",
		"The most important step, user laser to cut the heart down.",
		"Put down the laser machine and move the bad heart away.",
		"The vessels are bleeding terribly! Use styptic to stop bleeding.",
		"Choose a new heart and put it into the patient's chest.",
		"Good! You can get out of the patient's chest now.",
		"It's time to suture the wound and stop bleeding.",
		"Fine, the last step, dress the wound.",
		"If you think you have done all right, you can sign your signature to claim accomplishment."
	};

	/// <summary>
	/// Steps for Categology2, with the same coupling between positions and the index branches in
	/// ShowAdvice as tutorial1.
	/// </summary>
	string[] tutorial2 = new string[]{
		"A good doctor need to work in any possible places to help patients.",
		"Do not forget read the patient profile first and check what happened.",
		"Never forget the first step, select the forceps to do disinfection.",
		"Select narcotic to make the patient narcosis to avoid painful.",
		"Important step is coming, pick up your scalpel.",
		"Open cut now, be quick!",
		"Tap thoracoscope to get into the patient's body.",
		"Pick up your scalpel.",
		"Use forceps with plate to remove the foreign bodies.",
		"Suture the wound now.",
		"Use styptic to stop bleeding.",
		"Good! You can get out of the patient's chest now.",
		"It's time to suture the wound and stop bleeding.",
		"Fine, the last step, dress the wound.",
		"If you think you have done all right, you can sign your signature to claim accomplishment."
	};

	string[] tutorial3 = new string[]{
		"I hope you can do it well without too many advices.",
		"If you think you have done all right, you can sign your signature to claim accomplishment."
	};
	string[] tutorial4 = new string[]{
		"This time, I hope you can select the right tool and cure the patient all by yourself."
	};

	string[] tutorial5 = new string[]{
		"In the emergency mode, you have limited time to finish the surgery. Please be hurry!"
	};

	/// <summary>
	/// Text list chosen in Init; it stays empty for any level not matched there, so ShowAdvice
	/// returns at once for such levels.
	/// </summary>
	string[] curLabelList;

	private UISprite labelBack;
	public UISprite backSprite;
	/// <summary>
	/// Shared length in seconds of the slide tweens and of the waits in SetBackBtn and
	/// ShowNextAdvice, so the dismiss button and the next advice only act once a slide has
	/// finished.
	/// </summary>
	private float duration = 0.3f;

	private TweenAlpha redAreaTweenAlpha;
	/// <summary>
	/// Index of the next entry to show; ShowAdvice reads it and then increments it, so after
	/// showing entry k it holds k+1, which is the value NeedShowNext and ShowNextAdvice test.
	/// </summary>
	public int curIndex = 0;
	/// <summary>
	/// Set true by SetBackBtn once the slide-in ends and false by HideAdvice, so OnBtnClick ignores
	/// taps during the animation.
	/// </summary>
	private bool btnActive = false;
	private GameObject finger;
	public GameObject shopBtn;

	public bool isShown;
	public static UISBTutorial Instance;

	/// <summary>
	/// Snapshot of each generated tool's enabled state, taken before the first highlight and
	/// restored by CancelToolHighLight.
	/// </summary>
	private List<bool> oldToolState = new List<bool>();

	public bool canShowTwoFinger;

	/// <summary>
	/// Maps a highlight step to a slot in SelectTool.Instance.generateList; for example Categology1
	/// entry 5 calls SetToolHighLight(0), which picks slot 1.
	/// </summary>
	private int[] toolStep1 = new int[]{
		1,
		2,
		3, 
		4,
		9,
		8,
		7,
		0,
		5,
		6					
	};
	
	/// <summary>
	/// Same mapping for Categology2; repeated slots mean one tool is highlighted at several steps,
	/// e.g. entries 4 and 7 give steps 2 and 4, both slot 2.
	/// </summary>
	private int[] toolStep2 = new int[]{
		0,
		1,
		2,
		3,
		2,
		9,
		4,
		6,
		4,
		5
		
	};

	private GameObject camBtn;
	private GameObject caseBtn;
	private GameObject cancelBtn;
	private GameObject profileCrossBtn;

	private BoxCollider camBoxCollider;
	private BoxCollider caseBoxCollider;
	private BoxCollider cancelBoxCollider;
	private BoxCollider profileBoxClollider;

	private enum ButtonType{
		Cam,
		Case,
		Cancel,
		ProfileCross,
	}

	private GameObject oneFinger;

	/// <summary>
	/// Only the first panel to wake becomes Instance; later copies leave it untouched.
	/// </summary>
	protected override void PanelAwake ()
	{
		if (Instance == null) {
			Instance = this;		
		}
	}
	
	private void OnCaseBtnClick(ButtonBase btnBase)
	{
		UIPlaying.Instance.OnCaseBtnClick(btnBase);
		HideAdvice();
	}

	private void OnMovBtnClick(ButtonBase btnBase)
	{
		UIPlaying.Instance.OnCamMovBtnClick(btnBase);
		HideAdvice();
	}

	private void OnCancelBtnClick(ButtonBase btnBase)
	{
		UIPlaying.Instance.OnToolCancelBtnClick(btnBase);
		HideAdvice();
	}

	/// <summary>
	/// Closes the profile through UIPlaying and sets canShowTwoFinger for other code to read;
	/// unlike the other guided handlers it only hides the red area and does not call HideAdvice.
	/// </summary>
	private void OnProfileCrossBtnClick(ButtonBase btnBase)
	{
		UIPlaying.Instance.OnProfileCrossBtnClick(null);
		canShowTwoFinger = true;
		redAreaTweenAlpha.gameObject.active = false;
	}

	private void DisableAllButtons()
	{
		camBoxCollider.enabled = false;
		caseBoxCollider.enabled = false;
		profileBoxClollider.enabled = false;
		cancelBoxCollider.enabled = false;
	}

	/// <summary>
	/// Clearing every collider first leaves exactly one of the four guided buttons able to take a
	/// tap.
	/// </summary>
	private void EnableBtn(ButtonType type)
	{
		DisableAllButtons();
		switch(type)
		{
			case ButtonType.Cam:
			camBoxCollider.enabled = true;
			break;
			case ButtonType.Case:
			caseBoxCollider.enabled = true;
			break;
			case ButtonType.Cancel:
			cancelBoxCollider.enabled = true;
			break;
			case ButtonType.ProfileCross:
			profileBoxClollider.enabled = true;
			break;
		}
	}

	/// <summary>
	/// Opens the shop from the prompt shown by ShowSBGesture: the tool arrow is hidden, the profile
	/// closed, the dim backing made nearly clear, the slides sent back and the whole tutorial
	/// object deactivated.
	/// </summary>
	private void OnShopBtnClick(ButtonBase btnBase)
	{
		DataManager.Instance.showSBGesture = true;
		UIPlaying.Instance.arrowScript.HideToolAuto();
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Shop);
		UIPlaying.Instance.OnProfileCrossBtnClick(btnBase);
		shopBtn.SetActiveRecursively(false);
		backSprite.color = new Color(0,0,0,0.01f);
		backBtn.active = false;
		nurseTweenPos.PlayReverse();
		labelTweenPos.PlayReverse();
		gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Caches children by name, wires the guided buttons to handlers that forward to UIPlaying and
	/// then call HideAdvice, and resets curIndex and all overlays; ShowAdvice and ShowSBGesture use
	/// these references, so this must run first.
	/// </summary>
	public void Init()
	{
		backBtn = transform.Find("BackBtn").gameObject;
		nurse = transform.Find("Nurse").gameObject.GetComponent<UISprite>();
		labelBack = transform.Find("Sprite").gameObject.GetComponent<UISprite>();
		label = labelBack.transform.GetChild(0).GetComponent<UILabel>();
		nurseTweenPos = nurse.gameObject.GetComponent<TweenPosition>();
		labelTweenPos = labelBack.gameObject.GetComponent<TweenPosition>();
		redAreaTweenAlpha = transform.Find("RedArea").GetComponent<TweenAlpha>();

		camBtn = transform.Find("CamBtn").gameObject;
		ButtonBase buttonScript = InitSingleButton(camBtn);
		buttonScript.OnClick = OnMovBtnClick;
		buttonScript.Init(false, true, true);
		camBoxCollider = camBtn.GetComponent<BoxCollider>();
		
		buttonScript = InitSingleButton(shopBtn);
		buttonScript.OnClick = OnShopBtnClick;
		buttonScript.Init(false, true, true);
		shopBtn.SetActiveRecursively(false);
		
		caseBtn = transform.Find("CaseBtn").gameObject;
		buttonScript = InitSingleButton(caseBtn);
		buttonScript.OnClick = OnCaseBtnClick;
		buttonScript.Init(false, true, true);
		caseBoxCollider = caseBtn.GetComponent<BoxCollider>();
		
		cancelBtn = transform.Find("CancelBtn").gameObject;
		buttonScript = InitSingleButton(cancelBtn);
		buttonScript.OnClick = OnCancelBtnClick;
		buttonScript.Init(false, true, true);
		cancelBoxCollider = cancelBtn.GetComponent<BoxCollider>();

		profileCrossBtn = transform.Find("ProfileCrossBtn").gameObject;
		buttonScript = InitSingleButton(profileCrossBtn);
		buttonScript.OnClick = OnProfileCrossBtnClick;
		buttonScript.Init(false, true, true);
		profileBoxClollider = profileCrossBtn.GetComponent<BoxCollider>();

		finger = transform.Find("Finger").gameObject;
		oneFinger = transform.Find("OneFinger").gameObject;

		curIndex = 0;
		redAreaTweenAlpha.gameObject.active = false;
		backBtn.active = false;
		finger.SetActiveRecursively(false);
		oneFinger.active = false;
		buttonScript = InitSingleButton(backBtn);
		buttonScript.OnClick = OnBtnClick;
		buttonScript.Init(false, true, true);
		// The empty default covers levels not matched below; toolStep is only assigned for
		// Categology1 and Categology2, the only levels whose ShowAdvice branches call
		// SetToolHighLight.
		curLabelList = new string[]{};

		switch(DataManager.Instance.curLevelIndex)
		{
			case (int)UIPlaying.LevelType.Categology1:
			curLabelList = tutorial1;
			toolStep = toolStep1;
			break;
			case (int)UIPlaying.LevelType.Categology2:
			curLabelList = tutorial2;
			toolStep = toolStep2;
			break;
			case (int)UIPlaying.LevelType.Categology3:
			curLabelList = tutorial3;
			break;
			case (int)UIPlaying.LevelType.Emergency:
			curLabelList = tutorial5;
			break;
			case (int)UIPlaying.LevelType.Colonoscopy:
			curLabelList = tutorial4;
			break;
		}
		
	}

	public void ShowGesture(Vector3 pos)
	{
		finger.SetActiveRecursively(true);
		finger.transform.localPosition = pos;
		TweenPosition tweenLeft = finger.transform.Find("Left").GetComponent<TweenPosition>();
		TweenPosition tweenRight = finger.transform.Find("Right").GetComponent<TweenPosition>();
		tweenLeft.PlayForward();
		tweenRight.PlayForward();
	}
	
	/// <summary>
	/// Ignored until btnActive is set; when the two-finger hint is up, the first tap swaps it for
	/// the one-finger hint and the next tap dismisses the advice.
	/// </summary>
	private void OnBtnClick(ButtonBase btnBase)
	{
		if(!btnActive)
		{
			return;
		}
		if(finger.active)
		{
			finger.SetActiveRecursively(false);
			oneFinger.active = true;
			return;
		}
		if(oneFinger.active)
		{
			oneFinger.active = false;
		}
		HideAdvice();
	}

	/// <summary>
	/// Shows a fixed purchase prompt with the same slide-in as ShowAdvice at offset 0 from the
	/// bottom, dims the backing to half alpha and reveals the shop button; curIndex is left
	/// untouched.
	/// </summary>
	public void ShowSBGesture()
	{
		shopBtn.SetActiveRecursively(true);
		if(UIPlaying.Instance != null)
		{
			UIPlaying.Instance.PauseTimer();
		}
		backSprite.color = new Color(0,0,0,0.5f);
		int curLabelshopOffset = 0;
		
		backBtn.active = true;
		label.text = "The patient's HP is low, you can purchase some adrenalins to save this patient's life!";
		
		labelBack.height = label.height + 30;
		Vector3 curLabelshop = label.transform.localPosition;
		curLabelshop.y = -labelBack.height/2;
		label.transform.localPosition = curLabelshop;
		
		Vector3 nurseShow	= new Vector3((nurse.width/2 - 240), nurse.height/2  + curLabelshopOffset - 400, 0);
		Vector3 labelShow	= new Vector3(27, labelBack.height + curLabelshopOffset-400, 0);
		
		Vector3 nurseFrom 	= new Vector3(-nurse.width/2 - 240, nurse.height/2 + curLabelshopOffset-400, 0);
		Vector3 labelFrom 	= new Vector3(27, -400, 0);	
		
		nurseTweenPos.from 	= nurseFrom;
		nurseTweenPos.to 	= nurseShow;
		nurseTweenPos.duration = duration;
		
		labelTweenPos.from = labelFrom;
		labelTweenPos.to = labelShow;
		labelTweenPos.duration = duration;
		nurseTweenPos.PlayForward();
		labelTweenPos.PlayForward();
	}


	/// <summary>
	/// height raises the resting positions, fromBottom picks a rise from below or a slide from the
	/// left for the box, and force jumps curIndex to index before showing. Returns early once the
	/// list is used up, or when advice is off or the device is flagged low performance, hiding the
	/// back button in the latter case.
	/// </summary>
	public void ShowAdvice(int height = 0, bool fromBottom = true, int index = 0, bool force = false)
	{
		DisableAllButtons();
		if(curIndex >= curLabelList.Length)
		{
			return;
		}
		//In low performance device, don't show these advices.
		if(!UIPlaying.Instance.needAdvice || DataManager.Instance.IsLowPerformance)
		{
			backBtn.active = false;
			return;
		}
		backSprite.color = new Color(0,0,0,0.01f);
		isShown = true;
		if(force)
		{
			curIndex = index;
		}

		if(UIPlaying.Instance != null)
		{
			UIPlaying.Instance.PauseTimer();
		}

		backBtn.active = true;
		label.text = curLabelList[curIndex];
		
		// The box is 30 taller than the text and the label sits at minus half the box height by
		// integer division; for a 61-high label the box is 91 and the label y is -45.
		labelBack.height = label.height + 30;
		Vector3 curLabel = label.transform.localPosition;
		curLabel.y = -labelBack.height/2;
		label.transform.localPosition = curLabel;
		
		// The nurse slides right by its own width: for width 200 it moves from x -340 to x -140,
		// while the box rises from y -400 to its own height plus height minus 400.
		Vector3 nurseShow	= new Vector3((nurse.width/2 - 240), nurse.height/2  + height - 400, 0);
		Vector3 labelShow	= new Vector3(27, labelBack.height + height-400, 0);

		Vector3 nurseFrom 	= new Vector3(-nurse.width/2 - 240, nurse.height/2 + height-400, 0);
		Vector3 labelFrom 	= new Vector3(27, -400, 0);	
		if(!fromBottom)
		{
			labelFrom = new Vector3(-labelBack.width/2 - 240, labelBack.height + height-400, 0);
		}

		nurseTweenPos.from 	= nurseFrom;
		nurseTweenPos.to 	= nurseShow;
		nurseTweenPos.duration = duration;
		
		labelTweenPos.from = labelFrom;
		labelTweenPos.to = labelShow;
		labelTweenPos.duration = duration;
		nurseTweenPos.PlayForward();
		labelTweenPos.PlayForward();

		// Each level branch ties extra guidance to the entry about to show; entries inside a range
		// hide the back button and highlight a tool whose step is the entry minus the special
		// entries before it, e.g. Categology1 entry 16 gives step 8 and slot 5.
		if(DataManager.Instance.curLevelIndex == (int)UIPlaying.LevelType.Categology1)
		{
			if(curIndex == 1)
			{
				ShowRedArea(Vector3.up * -76, 390, 370);
			}
			else if(curIndex == 2)
			{
				ShowRedArea(new Vector3(-56, -296, 0), 300, 74);
			}
			else if(curIndex == 3)
			{
				ShowRedArea(new Vector3(197, 264, 0), 50, 50);
				EnableBtn(ButtonType.ProfileCross);
			}
			else if(curIndex == 4)
			{
				ShowGesture(Vector3.zero);
				StartCoroutine(DelayShowGesture());
			}
			else if(curIndex == 9)
			{
				ShowRedArea(new Vector3(196, 168, 0), 80, 80);
				EnableBtn(ButtonType.Cam);
			}
			else if(curIndex == 12)
			{
				ShowRedArea(new Vector3(-124, 280, 0), 50, 50);
				EnableBtn(ButtonType.Cancel);
			}
			else if(curIndex == 15)
			{
				ShowRedArea(new Vector3(196, 168, 0), 80, 80);
				EnableBtn(ButtonType.Cam);
				UIPlaying.Instance.adviceIndex = 8;
			}
			else if(curIndex == 18)
			{
				ShowRedArea(new Vector3(196, 254, 0), 80, 90);
				backBtn.active = false;
			}
			else if(curIndex > 4 && curIndex < 9)
			{
				backBtn.active = false;
				SetToolHighLight(curIndex-5);
			}
			else if(curIndex > 9 && curIndex <12)
			{
				backBtn.active = false;
				SetToolHighLight(curIndex-6);
			}
			else if(curIndex > 12 && curIndex < 15)
			{
				backBtn.active = false;
				SetToolHighLight(curIndex-7);
			}
			else if(curIndex > 15 && curIndex < 18)
			{
				backBtn.active = false;
				SetToolHighLight(curIndex-8);
			}
		}
		else if(DataManager.Instance.curLevelIndex == (int)UIPlaying.LevelType.Categology2)
		{
			if(curIndex == 1)
			{
				ShowRedArea(new Vector3(196, 254, 0), 80, 90);
				EnableBtn(ButtonType.Case);
			}
			else if(curIndex == 6)
			{
				ShowRedArea(new Vector3(196, 168, 0), 80, 80);
				EnableBtn(ButtonType.Cam);
			}
			else if(curIndex == 11)
			{
				ShowRedArea(new Vector3(196, 168, 0), 80, 80);
				EnableBtn(ButtonType.Cam);
			}
			else if(curIndex == 14)
			{
				ShowRedArea(new Vector3(196, 254, 0), 80, 90);
				backBtn.active = false;
			}
			else if(curIndex > 1 && curIndex < 6)
			{
				backBtn.active = false;
				SetToolHighLight(curIndex-2);
			}
			else if(curIndex > 6 && curIndex < 11)
			{
				backBtn.active = false;
				SetToolHighLight(curIndex-3);
			}
			else if(curIndex > 11 && curIndex < 14)
			{
				backBtn.active = false;
				SetToolHighLight(curIndex-4);
			}
		}
		else if(DataManager.Instance.curLevelIndex == (int)UIPlaying.LevelType.Categology3)
		{
			if(curIndex == 1)
			{
				ShowRedArea(new Vector3(196, 254, 0), 80, 90);
				backBtn.active = false;
			}
		}
		// Advancing only after the branches keeps them testing the entry just shown.
		curIndex++;
		StartCoroutine(SetBackBtn());
	}

	/// <summary>
	/// Becomes true half a second after the swipe hint appears, so the touch handling in Update
	/// starts after that delay.
	/// </summary>
	bool showGesture;
	IEnumerator DelayShowGesture()
	{
		yield return new WaitForSeconds(0.5f);
		showGesture = true;
	}
	/// <summary>
	/// Once showGesture is set, the first touch that ends while the two-finger hint shows swaps to
	/// the one-finger hint, and the first touch that begins while that hint shows dismisses the
	/// advice. Otherwise, while no back button or hint is up, a finished first touch dismisses the
	/// advice.
	/// </summary>
	void Update()
	{
		if(showGesture)
		{
		foreach (Touch touch in Input.touches) {
			if (touch.phase == TouchPhase.Ended)
			{
				if(finger.active)
				{
					finger.SetActiveRecursively(false);
					oneFinger.SetActiveRecursively(true);
					backBtn.active = false;
				}
				break;
			}
			else if(touch.phase == TouchPhase.Began)
			{
				if(oneFinger.active)
				{
					oneFinger.SetActiveRecursively(false);
					HideAdvice();
				}
				break;
			}
		}
		}

		// Any visible button or hint means a tap must go through the logic above or OnBtnClick,
		// not this fallback.
		if(backBtn.active || finger.active || oneFinger.active)
		{
			return;
		}

		if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended) {
			HideAdvice();
		}
	}
	private int[] toolStep;
	/// <summary>
	/// Takes a snapshot only when none exists, so chained highlights keep the original states.
	/// Enables only the mapped slot and scrolls it into view: slot 3 puts the view at y 420 and the
	/// clip offset at -420.
	/// </summary>
	public void SetToolHighLight(int index)
	{
		if(oldToolState == null || oldToolState.Count == 0)
			ResistToolState();
		int sortIndex = toolStep[index];
		for(int i = 0; i < SelectTool.Instance.generateList.Count; i++)
		{
			SelectTool.Instance.generateList[i].SetToolState(i == sortIndex);
		}

		Vector3 oldPos = UIPlaying.Instance.scrollView.transform.localPosition;
		float panelY = 140 * sortIndex;
		UIPlaying.Instance.scrollView.transform.localPosition = new Vector3(oldPos.x, panelY, oldPos.z);
		UIPlaying.Instance.scrollView.panel.clipOffset = new Vector2(0, -panelY);
	}

	/// <summary>
	/// Restores each tool from the snapshot by position, so it relies on generateList keeping the
	/// same count, then clears the snapshot so the next highlight takes a fresh one.
	/// </summary>
	private void CancelToolHighLight()
	{
		if(oldToolState == null || oldToolState.Count == 0)
			return;
		for(int i = 0; i < SelectTool.Instance.generateList.Count; i++)
		{
			SelectTool.Instance.generateList[i].SetToolState(oldToolState[i]);
		}

		oldToolState.Clear();
	}

	private void ResistToolState()
	{
		if(oldToolState == null)
		{
			oldToolState = new List<bool>();
		}
		else
		{
			oldToolState.Clear();
		}

		int n = SelectTool.Instance.generateList.Count;
		for(int i = 0; i < n; i++)
		{
			oldToolState.Add(SelectTool.Instance.generateList[i].IsEnabled);
		}
	}

	IEnumerator SetBackBtn()
	{
		yield return new WaitForSeconds(duration);
		btnActive = true;
	}

	/// <summary>
	/// Resizes, moves and fades in the one shared highlight sprite, so each call replaces the
	/// previous area.
	/// </summary>
	public void ShowRedArea(Vector3 pos, int width, int height)
	{
		redAreaTweenAlpha.gameObject.active = true;
		UISprite sprite = redAreaTweenAlpha.gameObject.GetComponent<UISprite>();
		sprite.height = height;
		sprite.width = width;
		sprite.gameObject.transform.localPosition = pos;
		redAreaTweenAlpha.PlayForward();
	}
	
	/// <summary>
	/// Does nothing while the panel is inactive. The back button stays up when another advice is
	/// chained, which keeps Update's tap fallback from firing in between.
	/// </summary>
	public void HideAdvice()
	{
		if(!gameObject.active)
		{
			return;
		}
		backSprite.color = new Color(1,1,1,0.001f);
		CancelToolHighLight();
		DisableAllButtons();

		if(UIPlaying.Instance != null)
		{
			UIPlaying.Instance.StartTimer();
		}
		btnActive = false;
		backBtn.active = NeedShowNext();

		redAreaTweenAlpha.gameObject.active = false;
		finger.SetActiveRecursively(false);
		oneFinger.active = false;
		nurseTweenPos.PlayReverse();
		labelTweenPos.PlayReverse();
		isShown = false;

		StartCoroutine(ShowNextAdvice(NeedShowNext()));
	}

	/// <summary>
	/// Waits for the slide-out before showing the next entry; for level index 0 with curIndex 2
	/// that entry is raised by 200 and slides in from the left.
	/// </summary>
	IEnumerator ShowNextAdvice(bool needNext)
	{
		yield return new WaitForSeconds(duration);
		if(needNext)
		{
			if(DataManager.Instance.curLevelIndex == 0 && curIndex == 2){
				ShowAdvice(200, false);
			}
			else
			{
				ShowAdvice();
			}
		}
	}

	/// <summary>
	/// Decides from the value curIndex holds after ShowAdvice advanced it: for level index 0
	/// entries 0 to 2 each chain to the next, for level index 1 only entry 0 does, and every other
	/// case returns false.
	/// </summary>
	bool NeedShowNext()
	{
		if(DataManager.Instance.curLevelIndex == 0)
		{
			if(curIndex >= 1 && curIndex <= 3)
			{
				return true;
			}
		}
		else if(DataManager.Instance.curLevelIndex == 1)
		{
			if(curIndex == 1)
			{
				return true;
			}
		}
		return false;
	}
}
