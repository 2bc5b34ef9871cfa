/*
 * Drives the HUD panel during an operation: it drains and animates patient health, runs a level
 * clock, animates energy and cash, and aligns 3D tools seen through a separate tool camera with a
 * grid of tool buttons. PanelStart wires buttons by DataManager.Instance.curLevelIndex, where
 * negative indices take tutorial branches, and PanelUpdate then runs each frame, gated by
 * isOperationFinish, canTimerWork and canResponse. Signing the case profile starts a three-second
 * bleed that opens GameWin or GameFail. Health changes go through the CurHalth and LoseHealthVal
 * setters, which soften damage on levels 0 to 4. UIManager and DataManager subscriptions are
 * removed in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPlaying : UIPanelFunc
{

    public delegate void OnButtonClick();
    public event OnButtonClick OnToolBackBtnClick;
    /// <summary>
    /// Taken from signName in PanelStart. On the Normal scene it is switched off right after the
    /// opening case profile is shown, and OnCaseBtnClick switches it back on.
    /// </summary>
    public BoxCollider signBoxCollider;
    public UISprite ctBlack;
    public UISprite ctBody;
    /// <summary>
    /// Filled by GetAdviceList only for levels 0 to 2. Entry n here and entry n of
    /// toolDescriptionList describe the same advice step, and adviceIndex indexes both lists
    /// together.
    /// </summary>
    public List<ToolFunMgr.ToolType> toolAdviceList;
    public List<OperateDescriptin> toolDescriptionList;

    #region enum
    /// <summary>
    /// Numbering starts at 1, so every user subtracts 1 before indexing operateDescription. FORCEPS
    /// maps to slot 0 and SAW to slot 13.
    /// </summary>
    public enum OperateDescriptin
    {
        FORCEPS = 1, SCALPEL, RETRACTOR, LASER, NARCOSIS, STYPTIC, NEEDLE, GAUZE, HAMMER, AED, ADRENALIN, POWERSAW, POWERDRILL, SAW, Null
    }
    public enum LevelType
    {
        Categology1,
        Categology2,
        Categology3,
        Emergency,
        Colonoscopy
    }
    public enum AdviceType
    {
        CutOpen = 2
    }
    #endregion

    /// <summary>
    /// True only while the tool-use button is held down. It is false until InitAllButton has
    /// created toolUsedBtnScript. The ChuChan tap counts only while this is true.
    /// </summary>
    public bool CanToolUsed
    {
        get
        {
            if (toolUsedBtnScript == null)
                return false;
            return toolUsedBtnScript.m_ButtonIsPressed;
        }
    }

    /// <summary>
    /// The sprite is resized to a width of 100 and keeps the atlas aspect ratio. For example, a
    /// 200x150 atlas sprite gets a height of 150 * (100 / 200) = 75. If the name has no atlas
    /// sprite, the size is left as it was.
    /// </summary>
    public string SelectedToolName
    {
        set
        {
            selectedTool.spriteName = value;
            if (selectedTool.GetAtlasSprite() != null)
            {
                selectedTool.width = 100;
                selectedTool.height = (int)(selectedTool.GetAtlasSprite().height * (100f / selectedTool.GetAtlasSprite().width));
            }
        }
    }

    /// <summary>
    /// Subscribed to UIManager in PanelStart. Any panel opening switches off the tool camera, so
    /// the 3D tools are hidden while that panel is up.
    /// </summary>
    private void OnGeneratePanel()
    {
        DisableToolCamera();
    }
    /// <summary>
    /// Turns the tool camera back on only when UIManager reports no open panels. Closing one of two
    /// stacked panels keeps the tools hidden.
    /// </summary>
    private void OnDisablePanel()
    {
        if (UIManager.Instance.PanelNum == 0)
        {
            EnableToolCamera();
        }
    }

    /// <summary>
    /// Seconds the completion label stays visible after its last update. CompletePercentMgr
    /// enforces it.
    /// </summary>
    private const float competePerLiveTime = 1f;
    /// <summary>
    /// Energy cap. SetEnergyTime stops regenerating at this value, and the labels print energy as
    /// "n/10".
    /// </summary>
    private const int MaxEnergy = 10;
    /// <summary>
    /// Seconds of wall time per regenerated energy point. SetEnergyTime divides the elapsed seconds
    /// by this value.
    /// </summary>
    private const int EnergyTime = 600;

    /// <summary>
    /// OnMovInBtnClick receives camStartPos, camTarPos and camMidPos from OnCamMovBtnClick when the
    /// camera moves in. OnMovOutBtnClick takes no arguments.
    /// </summary>
    public delegate void OnCamBtnClick(Vector3 startPos, Vector3 tarPos, Vector3 midPos);
    public event OnCamBtnClick OnMovInBtnClick;
    public delegate void OnCamOutBtnClick();
    public event OnCamOutBtnClick OnMovOutBtnClick;

    public UISprite healthSliderSprite;
    private Material heartMat;

    public GameObject completePercentGo;
    public UISprite completePercetnSprite;
    public UILabel completePercentLabel;

    public Vector3 camStartPos;
    public Vector3 camTarPos;
    public Vector3 camMidPos;

    public GameObject toolUsedBtn;

    public UISprite bedSpeedSlider;
    public ButtonBase toolUsedBtnScript;

    public GameObject signName;
    /// <summary>
    /// Set when the result check starts after signing. While it is true, SetPlayingTutorialState
    /// does nothing, so no AED or adrenaline tutorial interrupts the observation.
    /// </summary>
    private bool isObserving;

    public UIGrid toolGrid;
    public UIScrollView scrollView;
    public List<UISprite> btnSpriteList;
    public List<UILabel> btnLabelList;
    /// <summary>
    /// Button scripts of the tool grid. Entry i drives SelectTool.Instance.toolList[i] in
    /// SetToolsPos and carries index i back to OnSelectToolBtnClick.
    /// </summary>
    private List<ButtonBase> btnFuncList;
    public GameObject camMovBtn;
    /// <summary>
    /// Background sprite names for an idle and a selected tool button. OnSelectToolBtnClick and
    /// OnToolCancelBtnClick swap between them.
    /// </summary>
    private string OriToolBtnSpriteName = "beijing";
    private string SelectedToolBtnSpriteName = "beijing_li";

    /// <summary>
    /// Time.time of the last SetCompletePercentLabel call. CompletePercentMgr measures the label's
    /// lifetime from this value.
    /// </summary>
    private float completePerResetTime;
    private const float TotalLoseHealthTime = 3f;

    public UISBTutorial sbTutorial;
    public UISprite healthSlider;
    public UILabel healthVal;
    public UILabel loseHealth;

    /// <summary>
    /// Tracks whether the camera is moved in. OnCamMovBtnClick flips it, and tutorial level -3
    /// starts with it already true.
    /// </summary>
    public bool isIn;

    /// <summary>
    /// Bleed rate in health per second. DisplayCurHealth drains it every frame, and LoseHealth
    /// subtracts it once per 0.1 s tick.
    /// </summary>
    private int loseHeathVal;

    /// <summary>
    /// These three fields animate the bleed label from oldLoseHealthVal to loseHeathVal.
    /// loseHPCtlFloat runs from 0 to 1 in half a second.
    /// </summary>
    private bool canDisplayLoseHealth;
    private float loseHPCtlFloat;
    private int oldLoseHealthVal;

    /// <summary>
    /// Maximum health, copied from DataManager.totalHealth in PanelStart. It is the upper clamp in
    /// CurHalth and the denominator of the health bar fill and the tutorial thresholds.
    /// </summary>
    public float startHealth;

    private float curHealth;

    private bool canDisplayCurHealth;

    public GameObject cameraSprite;
    public GameObject shopLabel;

    private TweenColor warningTweenColor;

    private GameObject toolContainer;
    public UISprite selectedTool;
    public UILabel energyLabel;
    public UILabel cashLabel;
    public UISprite backButton;

    public UIPanel casePanel;
    public GameObject toolCancelBtn;
    public GameObject energyBtn;
    public GameObject moneyBtn;
    public GameObject shopBtn;
    public GameObject icdBtn;
    public GameObject skipBtn;
    public GameObject caseBtn;
    public GameObject profileCrossBtn;
    public GameObject pauseBtn;
    public UISlider hpSlider;
    public UILabel hpLabel;
    public UILabel descriptionLabel;
    /// <summary>
    /// Set in Awake only when it is still empty, and cleared in OnDisable.
    /// </summary>
    public static UIPlaying Instance;
    private TweenPosition tweenPos;

    private Camera uiCamera;
    private Camera toolCamera;

    public UISprite toolSprirte;

    public UILabel cashNum;
    /// <summary>
    /// Progress (0 to 1) and start value of the animated health label. The CurHalth setter resets
    /// the progress.
    /// </summary>
    private float displayCurHealthCtl;
    private float oldHealthVal;
    private bool isOperationFinish;
    public UIPlayingArrow arrowScript;

    public GameObject nurse;

    public GameObject profile;
    private TweenScale profileTweenScale;
    private bool canSign;
    public UILabel observingLabel;

    /// <summary>
    /// Cleared by the second sign click. After that, buttons and most of PanelUpdate stop
    /// responding, while health keeps being shown during the observation.
    /// </summary>
    public bool canResponse;
    private float loseHealthTime;

    private TweenPosition profileTweenPos;

    public BoxCollider toolCancelBoxCollider;
    public BoxCollider arrowBoxCollider;
    public List<UILabel> toolNameLabelList;

    /// <summary>
    /// Grid index of the highlighted tool button, or -1 when none is selected.
    /// </summary>
    private int lastBtnIndex;
    /// <summary>
    /// Colour passed to the tutorial click and drag gestures.
    /// </summary>
    private Color col = new Color(0f, 0.78f, 1f, 1f);

    /// <summary>
    /// Rebuilds btnSpriteList, btnFuncList and toolNameLabelList from the grid children in their
    /// current order. Every button index is reassigned as child position minus one, which overrides
    /// the indices that AdaptToolNumber gave to clones. Names are written only when there are at
    /// least as many labels as tools.
    /// </summary>
    private void SetToolName()
    {
        if (toolNameLabelList == null)
            toolNameLabelList = new List<UILabel>();
        else
            toolNameLabelList.Clear();
        btnSpriteList.Clear();
        btnFuncList.Clear();
        UILabel firstChildLabel;
        // Child 0 is the template that AdaptToolNumber clones. It is not a tool button, so its
        // label is hidden and the loop below starts at child 1.
        firstChildLabel = toolGrid.transform.GetChild(0).GetChild(0).GetComponent<UILabel>();
        firstChildLabel.gameObject.active = false;
        for (int i = 1; i < toolGrid.transform.childCount; i++)
        {
            ButtonBase baseScript;
            baseScript = UIPanelFunc.InitSingleButton(toolGrid.transform.GetChild(i).gameObject);
            baseScript.index = i - 1;
            baseScript.OnClick = OnSelectToolBtnClick;
            baseScript.Init(false);

            btnSpriteList.Add(toolGrid.transform.GetChild(i).GetComponent<UISprite>());
            btnFuncList.Add(baseScript);

            UILabel toolNameLabel;
            toolNameLabel = baseScript.transform.GetChild(0).GetComponent<UILabel>();
            toolNameLabelList.Add(toolNameLabel);
        }
        // With fewer labels than tools, toolNameLabelList[i] would go out of range, so no names
        // are written.
        if (toolNameLabelList.Count < SelectTool.Instance.toolList.Count)
        {
            return;
        }
        for (int i = 0; i < SelectTool.Instance.toolList.Count; i++)
        {
            toolNameLabelList[i].fontSize = 18;
            toolNameLabelList[i].text = GetToolName(SelectTool.Instance.toolList[i]);
        }
    }

    /// <summary>
    /// Maps the toolName string on a tool's GenerateToolByName component to the button caption.
    /// Bandage, Knife, Spray, Syrine and TweezersCutton show an upgraded caption when the matching
    /// shop tool is equipped. Any unlisted name gives an empty caption.
    /// </summary>
    private string GetToolName(GameObject toolObj)
    {
        GenerateToolByName toolGenerater = toolObj.GetComponent<GenerateToolByName>();
        switch (toolGenerater.toolName)
        {
            case "Adrenaline":
                return "ADRENALIN";
            case "Bandage":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Bandage))
                    return "SILK GAUZE";
                return "GAUZE";
            case "ChuChan":
                return "AED";
            case "Drill":
                return "POWER DRILL";
            case "Hammer":
                return "HAMMER";
            case "jiguang":
                return "LASER";
            case "Knife":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Knife))
                    return "TITANIUM SCALPEL";
                return "SCALPEL";
            case "Retractor":
                return "RETRACTOR";
            case "Saw":
                return "SAW";
            case "Spray":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Spray))
                    return "MIRACLE STYPTIC";
                return "STYPTIC";
            case "Syrine":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.NeedleA))
                    return "PRO NARCOSIS";
                return "NARCOSIS";
            case "Tweezers":
                return "FORCEPS";
            case "TweezersCutton":
                if (DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Tweezers))
                    return "ALLOY FORCEPS";
                return "FORCEPS";
            case "zhen":
                return "NEEDLE";
            case "zhuanlun1":
                return "POWER SAW";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Increases in bleed rate are softened on levels 0 to 4 by (0.5 - 0.1 * level) of the rise. On
    /// level 0, going from 10 to 20 stores 20 - 10 * 0.5 = 15. On level 4, the same rise stores 19.
    /// Decreases pass unchanged. The result is rounded and never below 0.
    /// </summary>
    public int LoseHealthVal
    {
        get { return loseHeathVal; }
        set
        {
            oldLoseHealthVal = loseHeathVal;
            float tmpVal = value;
            if (DataManager.Instance.curLevelIndex < 5 && DataManager.Instance.curLevelIndex >= 0)
            {
                if (tmpVal > loseHeathVal)
                    tmpVal -= (tmpVal - loseHeathVal) * (0.5f - DataManager.Instance.curLevelIndex * 0.1f);
            }

            loseHeathVal = Mathf.Max(0, Mathf.RoundToInt(tmpVal));

            // Restarts the label animation from oldLoseHealthVal, which was captured before the
            // new value was stored.
            loseHPCtlFloat = 0;

            canDisplayLoseHealth = true;
        }
    }

    /// <summary>
    /// Shows tutorial advice 0 on levels 2 to 4. It shows it again for level 0 and negative levels
    /// when sbTutorial is set. PanelStart calls this after creating sbTutorial for levels 0 to 4.
    /// </summary>
    public void ShowSbTutorial()
    {
        if (DataManager.Instance.curLevelIndex >= 2 && DataManager.Instance.curLevelIndex <= 4)
            sbTutorial.ShowAdvice(0, true, 0, false);

        if (sbTutorial == null || DataManager.Instance.curLevelIndex > 0)
            return;

        sbTutorial.ShowAdvice(0, true, 0, false);
    }

    /// <summary>
    /// Damage is softened on levels 0 to 4: a drop is given back by (0.9 - 0.2 * level) of its
    /// size. On level 0 with 1000 health, setting 900 stores 900 + 100 * 0.9 = 990. On level 3 it
    /// stores 930. Gains are unchanged. Every set also restarts the label animation and rechecks
    /// the low-health tutorials.
    /// </summary>
    public float CurHalth
    {
        get { return curHealth; }
        set
        {
            canDisplayCurHealth = true;

            oldHealthVal = curHealth;

            float tmpVal = value;
            if (DataManager.Instance.curLevelIndex < 5 && DataManager.Instance.curLevelIndex >= 0)
            {
                if (tmpVal < curHealth)
                    tmpVal += (curHealth - tmpVal) * (0.9f - DataManager.Instance.curLevelIndex * 0.2f);
            }
            // The clamp keeps health between 0 and startHealth, so AED bonuses cannot overfill the
            // bar.
            curHealth = Mathf.Clamp(tmpVal, 0, startHealth);

            displayCurHealthCtl = 0;

            SetPlayingTutorialState();
        }
    }

    /// <summary>
    /// Write-only. Selects the caption by enum value minus one, for example SCALPEL (2) shows
    /// operateDescription[1].
    /// </summary>
    public OperateDescriptin Description
    {
        set
        {
            descriptionLabel.text = operateDescription[(int)value - 1];
        }
    }
    /// <summary>
    /// Captions in the same order as OperateDescriptin from FORCEPS to SAW. ShowAdvice uses the
    /// same offset.
    /// </summary>
    private string[] operateDescription = { "FORCEPS", "SCALPEL", "RETRACTOR", "LASER", "NARCOSIS", "STYPTIC", "NEEDLE", "GAUZE", "HAMMER", "AED", "ADRENALIN", "POWER SAW", "POWER DRILL", "SAW"};

    /// <summary>
    /// Only the first panel instance claims the static Instance. PanelScreenAdapt adjusts the panel
    /// to the screen before PanelStart runs.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        PanelScreenAdapt(gameObject);
    }

    /// <summary>
    /// Grows the grid until it has one template child plus one button per SelectTool tool, then
    /// refreshes names through SetToolName. Existing children are kept, so the grid never shrinks.
    /// </summary>
    public void AdaptToolNumber()
    {
        toolSprirte.width = 150;
        toolSprirte.height = 140;

        // Example: 5 tools and 3 children give needAddCount = 5 + 1 - 3 = 3. The three clones get
        // indices 2, 3 and 4, and SetToolName later renumbers every button from child order.
        if (toolGrid.transform.childCount < SelectTool.Instance.toolList.Count + 1)
        {
            if (btnFuncList == null)
                btnFuncList = new List<ButtonBase>();
            if (btnSpriteList == null)
                btnSpriteList = new List<UISprite>();
            if (btnLabelList == null)
                btnLabelList = new List<UILabel>();

            int needAddCount = SelectTool.Instance.toolList.Count + 1 - toolGrid.transform.childCount;
            int spaceArea = toolGrid.transform.childCount;
            for (int i = 0; i < needAddCount; i++)
            {
                GameObject clone;
                // Each new button is a copy of child 0, so it shares the template's layout and
                // label child.
                clone = Instantiate(toolGrid.transform.GetChild(0).gameObject) as GameObject;
                clone.transform.parent = toolGrid.transform;
                // Resets the scale, because reparenting under the grid can change it.
                clone.transform.localScale = Vector3.one;

                ButtonBase baseScript;
                baseScript = UIPanelFunc.InitSingleButton(clone);
                baseScript.index = spaceArea - 1 + i;
                baseScript.OnClick = OnSelectToolBtnClick;
                baseScript.Init(false);

                btnSpriteList.Add(clone.GetComponent<UISprite>());
                btnLabelList.Add(clone.transform.GetChild(0).GetComponent<UILabel>());
                btnFuncList.Add(baseScript);
            }
        }
        // Runs even when no clones were needed, so names and lists are rebuilt on every call.
        SetToolName();
    }


    /// <summary>
    /// Lines up the tool container with the grid, then each tool i with button i. btnFuncList must
    /// hold at least as many entries as toolList, which AdaptToolNumber ensures just before this
    /// call in OnReposition.
    /// </summary>
    private void SetToolsPos(GameObject toolCon, GameObject gridObj)
    {
        if (toolCon == null || gridObj == null || SelectTool.Instance == null)
            return;

        SetPosWithScreenPos(uiCamera, toolCamera, toolCon, gridObj);

        for (int i = 0; i < SelectTool.Instance.toolList.Count; i++)
        {
            SetPosWithScreenPos(uiCamera, toolCamera, SelectTool.Instance.toolList[i], btnFuncList[i].gameObject);
        }

    }

    /// <summary>
    /// Projects the UI object to the screen with the UI camera and the tool with the tool camera.
    /// It takes the UI x and y but keeps the tool's own screen depth, then unprojects. The tool
    /// ends up drawn over the button without moving nearer or farther. Skipped in the CT room.
    /// </summary>
    private void SetPosWithScreenPos(Camera uiCam, Camera toolCam, GameObject toolObj, GameObject uiObj)
    {
        if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom)
            return;
        Vector3 tmpVec = uiCam.WorldToScreenPoint(uiObj.transform.position);
        Vector3 tmpVec2 = toolCam.WorldToScreenPoint(toolObj.transform.position);
        tmpVec2.x = tmpVec.x;
        tmpVec2.y = tmpVec.y;
        toolObj.transform.position = toolCam.ScreenToWorldPoint(tmpVec2);
    }

    /// <summary>
    /// Waits two end-of-frame points before the first alignment, so the grid has had two frames to
    /// lay out its children. After that, every grid reposition re-runs the alignment through the
    /// event.
    /// </summary>
    private IEnumerator IEReposition()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        toolGrid.onReposition += OnReposition;
        OnReposition();
    }

    /// <summary>
    /// Pins the grid's local x to 0, then adds missing buttons and realigns the 3D tools. Without
    /// SelectTool there are no tools, so only the x reset happens.
    /// </summary>
    private void OnReposition()
    {
        Vector3 tmpVec = toolGrid.transform.localPosition;
        tmpVec.x = 0f;
        toolGrid.transform.localPosition = tmpVec;
        if (SelectTool.Instance == null)
        {
            return;
        }
        AdaptToolNumber();
        SetToolsPos(toolContainer, toolGrid.gameObject);
    }

    /// <summary>
    /// Runs once when the panel starts. It resets per-operation DataManager state, finds the
    /// cameras and tool container, wires the buttons, starts the energy timer and grid alignment,
    /// and then opens the case profile or tutorials according to the level index.
    /// </summary>
    protected override void PanelStart()
    {
        DataManager.Instance.knifeTimes = 0;
        DataManager.Instance.knifeTimesValid = true;
        signBoxCollider = signName.GetComponent<BoxCollider>();

        canTimerWork = true;
        isObserving = false;
        DataManager.Instance.canDropNewOrgan = false;

        BadOrgan.getCurDarkCtl = false;
        uiCamera = transform.parent.Find("Camera").GetComponent<Camera>();
        startHealth = DataManager.totalHealth;
        // curHealth is set first so the CurHalth setter records startHealth as the previous value,
        // and the health label does not animate up from 0.
        curHealth = startHealth;
        CurHalth = startHealth;
        // Zero bleed at the start. The setter also primes the bleed label animation.
        LoseHealthVal = 0;
        healthSlider.fillAmount = startHealth / DataManager.totalHealth;
        isOperationFinish = false;
        DataManager.Instance.isKeyStepFinish = false;
        isIn = false;
        toolCamera = GameObject.FindGameObjectWithTag("ToolCamera").GetComponent<Camera>();
        toolContainer = GameObject.FindGameObjectWithTag("Tools");
        selectedTool.spriteName = "nothing";

        InitAllButton();

        // Runs SetEnergyTime at once and then every second of scaled time.
        InvokeRepeating("SetEnergyTime", 0, 1);

        // Tool alignment is deferred to the coroutine, because the grid is not laid out yet at
        // this point.
        StartCoroutine(IEReposition());

        DataManager.Instance.ResetShopToolUsedState();

        canResponse = true;

        DrawStomachTarArea();

        b_SinglerTimer = true;
        b_SingleBleeding = true;

        PrepareTutorial();

        observingLabel.gameObject.active = false;

        UIManager.Instance.OnGeneratePanel += OnGeneratePanel;
        UIManager.Instance.OnDisablePanel += OnDisablePanel;

        Platform.HideFeatureView();

        toolCancelBtn.transform.parent.gameObject.SetActiveRecursively(false);

        cameraSprite.active = OperationCamMov.Instance.curScence != OperationCamMov.ScenceName.CTRoom;

        b_StartChuChanGame = false;

        AudioManager.Instance.PlayMusic(AudioManager.AudioType.M_Play);
        hookSprite = transform.Find("Hook").GetComponent<UISprite>();
        hookSprite.enabled = false;
        Time.timeScale = 1;
        // One PanelUpdate before the first frame, so the labels and the clock show values
        // immediately.
        PanelUpdate();

        // Real levels in the Normal scene open with the case profile shown. The sign collider is
        // disabled after the call, because OnCaseBtnClick enables it.
        if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.Normal && DataManager.Instance.curLevelIndex >= 0)
        {
            OnCaseBtnClick();
            signBoxCollider.enabled = false;
        }

        // Levels 0 to 4 get the SBTutorial panel here, so sbTutorial is set before ShowSbTutorial
        // and GetAdviceList use it.
        if (DataManager.Instance.curLevelIndex >= 0 && DataManager.Instance.curLevelIndex <= 4)
        {
            UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.SBTutorial);
            sbTutorial = transform.parent.Find("SBTutorial").GetComponent<UISBTutorial>();
            sbTutorial.Init();
        }

        ShowSbTutorial();
        GetAdviceList();
    }

    /// <summary>
    /// b_SinglerTimer gates only the clock. PauseTimer and StartTimer also toggle canTimerWork,
    /// which gates health display as well.
    /// </summary>
    public void SinglePauseTimer()
    {
        b_SinglerTimer = false;
    }

    public void SingleStartTimer()
    {
        b_SinglerTimer = true;
    }

    /// <summary>
    /// b_SingleBleeding gates only the per-frame health drain in DisplayCurHealth.
    /// </summary>
    public void SinglePauseBleeding()
    {
        b_SingleBleeding = false;
    }

    public void SingleStartBleeding()
    {
        b_SingleBleeding = true;
    }

    /// <summary>
    /// Only levels -2, -3 and -4 pass the first check. Each pauses the clock, opens the Tutorial
    /// panel, registers the HUD objects the tutorial highlights and starts its own opening
    /// sequence. The tool scroll view is locked for all three.
    /// </summary>
    private void PrepareTutorial()
    {
        if (DataManager.Instance.curLevelIndex > -2)
        {
            return;
        }
        if (DataManager.Instance.curLevelIndex < 0)
        {
            SinglePauseTimer();
            UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Tutorial);
            if (DataManager.Instance.curLevelIndex < -2)
            {
                // Levels -3 and -4 register the full set of HUD controls. Level -2 registers only
                // the CT game bar and the camera button.
                UITutorial.Instance.SetDisplayBtn(healthSlider.gameObject, UITutorial.DisplayBtnType.HealthSlider);
                UITutorial.Instance.SetDisplayBtn(arrowScript.gameObject, UITutorial.DisplayBtnType.ToolBoxArrow);
                UITutorial.Instance.SetDisplayBtn(toolUsedBtn, UITutorial.DisplayBtnType.ToolUsedBtn);
                UITutorial.Instance.SetDisplayBtn(toolCancelBtn, UITutorial.DisplayBtnType.ToolCancelBtn);
                UITutorial.Instance.SetDisplayBtn(profile, UITutorial.DisplayBtnType.Case);
                UITutorial.Instance.SetDisplayBtn(caseBtn, UITutorial.DisplayBtnType.CaseBtn);
            }
            
            if (DataManager.Instance.curLevelIndex == -4)
            {
                UITutorial.Instance.ShowEx1Begin();
            }
            else if (DataManager.Instance.curLevelIndex == -3)
            {
                UITutorial.Instance.ShowEx2Begin();
                
                // Level -3 starts with the camera already in. Only the move-out handler is hooked,
                // the plus icon is hidden and reparented to the panel, and isIn is set to true.
                OnMovOutBtnClick += OperationCamMov.Instance.CanMoveOut;
                camMovBtnPlusSprite.gameObject.active = false;
                camMovBtnPlusSprite.transform.parent = transform;
                
                isIn = true;
            }
            else
            {
                UITutorial.Instance.SetDisplayBtn(bedSpeedSlider.transform.parent.gameObject, UITutorial.DisplayBtnType.CTGame);
                UITutorial.Instance.ShowEx3Begin();
            }
            UITutorial.Instance.SetDisplayBtn(camMovBtn, UITutorial.DisplayBtnType.CamMovBtn);
            scrollView.enabled = false;
        }
    }

    /// <summary>
    /// Called every frame. Drawing happens only after the first sign click has zoomed the profile
    /// and set canSign.
    /// </summary>
    private void SignName()
    {
        if (!canSign)
            return;
        DrawSignTexture();


    }

    /// <summary>
    /// Per-frame order: the health display runs whenever the timer works, even after canResponse
    /// turns false, so the bleed during the result check stays visible. Tool alignment, labels,
    /// minigames, the clock, counters and signature drawing run only while responsive.
    /// </summary>
    protected override void PanelUpdate()
    {
        if (isOperationFinish)
            return;

        if (canTimerWork)
            DisplayCurHealth();

        if (!canResponse)
            return;

        SetPosWithScreenPos(uiCamera, toolCamera, toolContainer, toolGrid.gameObject);

        DisplayLoseHealth();

        CompletePercentMgr();

        CTBedGameCtl();

        if (canTimerWork && b_SinglerTimer)
            SetTimeFromStart();

        if (b_StartChuChanGame)
        {
            ChuChanGameCtl();
        }

        // Cash and energy labels count from the old value to the current one. Each frame adds 0.04
        // to the progress, so the count takes 25 frames regardless of frame time.
        if (isCashChange)
        {
            cashCeof += 0.04f;
            if (cashCeof > 1)
            {
                cashCeof = 1;
                isCashChange = false;
            }

            cashNum.text = ((int)Mathf.Lerp(startCash, DataManager.Instance.CashNum, cashCeof)).ToString();
        }
        if (isEnergyChange)
        {
            energyCeof += 0.04f;
            if (energyCeof > 1)
            {
                energyCeof = 1;
                isEnergyChange = false;
            }

            // Energy is shown as "current/10", with the cap taken from MaxEnergy.
            energyNumLabel.text = ((int)Mathf.Lerp(startEnergy, DataManager.Instance.EnergyNum, energyCeof)).ToString() + "/" + MaxEnergy.ToString();
        }
        SignName();

    }

    /// <summary>
    /// Eases the bleed label from the old rate to the new one over 0.5 s (deltaTime * 2 per frame).
    /// The displayed value is truncated, so 4.9 shows as 4.
    /// </summary>
    private void DisplayLoseHealth()
    {
        if (!canDisplayLoseHealth)
            return;

        loseHPCtlFloat += Time.deltaTime * 2;
        if (loseHPCtlFloat > 1)
        {
            canDisplayLoseHealth = false;
            loseHPCtlFloat = 1;
        }

        float tmpVal = Mathf.Lerp(oldLoseHealthVal, loseHeathVal, loseHPCtlFloat);

        loseHealth.text = ((int)tmpVal).ToString();
    }

    /// <summary>
    /// Skipped while observing, while the camera moves, or below level 3. Under 30% health, with no
    /// AED used and the AED tutorial not yet shown, it opens that tutorial. Otherwise, under 10%
    /// without adrenaline used, it opens the adrenaline tutorial.
    /// </summary>
    private void SetPlayingTutorialState()
    {
        if (isObserving || OperationCamMov.Instance.isMoving || DataManager.Instance.curLevelIndex < 3 )
            return;
        // The ratio uses startHealth, so with 1000 maximum health the AED tutorial starts below
        // 300 and the adrenaline tutorial below 100.
        if (DataManager.Instance.curLevelIndex >= 0 && !DataManager.Instance.HasShowChuChanTutorial && curHealth / startHealth < 0.3f && !DataManager.Instance.HasUsedAED)
        {
            if (UITutorial.Instance == null)
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Tutorial);
            UITutorial.Instance.SetDisplayBtn(bedSpeedSlider.transform.parent.gameObject, UITutorial.DisplayBtnType.CTGame);
            UITutorial.Instance.ShowChuChanTutorial();
        }
        else if (DataManager.Instance.curLevelIndex >= 0 && !DataManager.Instance.HasShowAdrenalineTutorial && curHealth / startHealth < 0.1f && !DataManager.Instance.HasUsedAdrenaline)
        {
            if (UITutorial.Instance == null)
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Tutorial);
            UITutorial.Instance.ShowAdrenalineTutorial();
        }
        // After the adrenaline tutorial has been shown, a health ratio under 10% shows the SB
        // gesture. This happens once per install, because the saved key stops every later attempt.
        // Low-performance mode skips it.
        if (DataManager.Instance.curLevelIndex >= 0 && DataManager.Instance.HasShowAdrenalineTutorial && curHealth / startHealth < 0.1f)
        {
            if (DataManager.Instance.IsLowPerformance)
                return;

            if (PlayerPrefs.HasKey("SBZRH"))
                return;

            Debug.Log("!!!!!!!!!12222222211");

            if (sbTutorial == null)
            {
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.SBTutorial);
                sbTutorial = transform.parent.Find("SBTutorial").GetComponent<UISBTutorial>();
                sbTutorial.Init();
            }
            // The key's presence is the flag checked above. Its stored value is not read.
            PlayerPrefs.SetInt("SBZRH", 0);
            PlayerPrefs.Save();
            sbTutorial.ShowSBGesture();
        }

    }

    /// <summary>
    /// Pause flags for the clock and for bleeding. The Single* methods toggle them.
    /// DisplayCurHealth clears the bleeding flag itself when health reaches 0.
    /// </summary>
    private bool b_SinglerTimer;
    private bool b_SingleBleeding;

    /// <summary>
    /// Makes the two-finger advice in OnProfileCrossBtnClick appear only on the first profile close
    /// of level 0.
    /// </summary>
    public bool hasShownTwoFinger = false;

    /// <summary>
    /// Each frame it stores finalHealth and, while bleeding, drains LoseHealthVal per second
    /// directly from curHealth, bypassing the setter's softening. A setter-driven change is then
    /// eased in over 0.5 s. Real levels fail when health reaches 1 or less.
    /// </summary>
    private void DisplayCurHealth()
    {
        DataManager.Instance.finalHealth = (int)curHealth;

        if (b_SingleBleeding)
        {
            // Example: a bleed rate of 5 at 50 fps removes 0.1 per frame, which is 5 health per
            // second. Hitting 0 stops the drain by clearing b_SingleBleeding.
            curHealth -= Time.deltaTime * LoseHealthVal;
            if (curHealth < 0)
            {
                curHealth = 0;
                b_SingleBleeding = false;
            }
            SetPlayingTutorialState();
            healthVal.text = ((int)curHealth).ToString();
            healthSlider.fillAmount = curHealth / startHealth;
        }
        // Runs after the raw drain, so during an eased change it overwrites the label and bar with
        // the value between oldHealthVal and the current health.
        if (canDisplayCurHealth)
        {
            displayCurHealthCtl += Time.deltaTime * 2f;
            if (displayCurHealthCtl > 1f)
            {
                displayCurHealthCtl = 1;
                canDisplayCurHealth = false;
            }
            float tmpVal = Mathf.Lerp(oldHealthVal, curHealth, displayCurHealthCtl);
            healthVal.text = ((int)tmpVal).ToString();
            healthSlider.fillAmount = tmpVal / startHealth;
        }
        // Checked every frame with a threshold of 1, so fractional health left by the drain still
        // counts as failed. Tutorial levels never fail here.
        if (CurHalth <= 1 && DataManager.Instance.curLevelIndex >= 0)
        {
            Platform.Flurry_LevelFail(DataManager.Instance.curLevelIndex);
            UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.GameFail);
        }
    }

    /// <summary>
    /// With isScreenPos, screenPos is a 0..1 fraction mapped to a 480x800 layout centred on the
    /// panel and raised 50 units. Otherwise it is used as a local position. The percent is clamped
    /// to 0..1 and shown truncated, so 0.999 reads as 99%.
    /// </summary>
    public void SetCompletePercentLabel(Vector3 screenPos, float percent, bool isScreenPos = true)
    {
        if (!completePercentGo.active)
            completePercentGo.SetActiveRecursively(true);
        percent = Mathf.Clamp01(percent);
        completePerResetTime = Time.time;
        if (isScreenPos)
        {
            Vector3 tmpVec = Vector3.zero;
            // Example: (0.5, 0.7) maps to x = 0.5 * 480 - 240 = 0 and y = 0.7 * 800 - 400 + 50 =
            // 210.
            tmpVec.x = screenPos.x * 480 - 240;
            tmpVec.y = screenPos.y * 800 - 400;
            tmpVec.y += 50;
            completePercentGo.transform.localPosition = tmpVec;
        }
        else
        {
            completePercentGo.transform.localPosition = screenPos;
        }

        completePercetnSprite.fillAmount = percent;
        completePercentLabel.text = ((int)(percent * 100)).ToString() + "%";
    }

    /// <summary>
    /// Same display at the fixed fraction (0.5, 0.7), which is local (0, 210). It also plays the
    /// success sound once progress passes 99%.
    /// </summary>
    public void SetCompletePercentLabel(float percent)
    {
        Vector3 screenPos = new Vector3(0.5f, 0.7f, 0);
        if (!completePercentGo.active)
            completePercentGo.SetActiveRecursively(true);
        percent = Mathf.Clamp01(percent);
        completePerResetTime = Time.time;
        Vector3 tmpVec = Vector3.zero;
        tmpVec.x = screenPos.x * 480 - 240;
        tmpVec.y = screenPos.y * 800 - 400;
        tmpVec.y += 50;
        completePercentGo.transform.localPosition = tmpVec;

        completePercetnSprite.fillAmount = percent;
        completePercentLabel.text = ((int)(percent * 100)).ToString() + "%";

        if (percent > 0.99f)
        {
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Right);
        }
    }

    /// <summary>
    /// Hides the completion label one second after its last update, or at once when two fingers
    /// touch the screen.
    /// </summary>
    private void CompletePercentMgr()
    {
        if (!completePercentGo.active)
            return;
        if (Time.time - completePerResetTime > competePerLiveTime || Input.touchCount == 2)
        {
            completePercentGo.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Hooked as the tool-use button's press callback. Holding the button is read through
    /// CanToolUsed, so the handler only retracts the tool box.
    /// </summary>
    private void OnToolUseBtnClick(ButtonBase btnBase)
    {
        arrowScript.HideToolAuto();

    }

    /// <summary>
    /// In tutorials, it first hides the gesture and disables this button's collider so it cannot be
    /// pressed twice. While advice is on and the camera is in on levels 0, 1 or 2, moving out waits
    /// until the advice index reaches 6, 8 or 5 and the key step is finished.
    /// </summary>
    public void OnCamMovBtnClick(ButtonBase btnBase)
    {
        if (DataManager.Instance.curLevelIndex < 0)
        {
            UITutorial.Instance.HideGesture();
            BoxCollider b = btnBase.gameObject.GetComponent<BoxCollider>();
            if (b != null)
                b.enabled = false;
            UITutorial.Instance.HideNurseLabel();

            if (DataManager.Instance.curLevelIndex == -3)
            {
                UITutorial.Instance.backBtn.active = false;
            }
        }

        if (needAdvice)
        {
            if (DataManager.Instance.curLevelIndex == 0 && OperationCamMov.Instance.isIn)
            {
                if (adviceIndex < 6 || !DataManager.Instance.isKeyStepFinish)
                    return;
            }
            if (DataManager.Instance.curLevelIndex == 1 && OperationCamMov.Instance.isIn)
            {
                if (adviceIndex < 8 || !DataManager.Instance.isKeyStepFinish)
                    return;
            }
            if (DataManager.Instance.curLevelIndex == 2 && OperationCamMov.Instance.isIn)
            {
                if (adviceIndex < 5 || !DataManager.Instance.isKeyStepFinish)
                    return;
            }
        }
        arrowScript.HideToolAuto();

        // Ignores the click while the camera is still moving, so isIn cannot drift from the real
        // camera state.
        if (OperationCamMov.Instance != null && OperationCamMov.Instance.isMoving)
            return;

        // Moving in passes the three stored camera points and hides the plus icon. Moving out
        // shows the icon and greys the button again. Each direction fires only when a handler is
        // attached.
        if (!isIn && OnMovInBtnClick != null)
        {
            OnMovInBtnClick(camStartPos, camTarPos, camMidPos);
            camMovBtnPlusSprite.gameObject.active = false;

            isIn = true;
        }
        else if (isIn && OnMovOutBtnClick != null)
        {
            OnMovOutBtnClick();
            camMovBtnPlusSprite.gameObject.active = true;
            DisableCamMovBtn();

            isIn = false;
        }

    }

    /// <summary>
    /// Closes the case profile first, which resumes the timer, then opens the Energy panel, whose
    /// opening pauses the timer again on real levels.
    /// </summary>
    private void OnEnergyBtnClick(ButtonBase btnBase)
    {
        arrowScript.HideToolAuto();
        OnProfileCrossBtnClick(btnBase);

        UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Energy);
    }

    private void OnCashBtnClick(ButtonBase btnBase)
    {
        arrowScript.HideToolAuto();
        OnProfileCrossBtnClick(btnBase);

        UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Cash);
    }

    /// <summary>
    /// Places the drag gesture on the signature area once the zoom tween ends. The callback is
    /// removed so later profile tweens do not repeat it.
    /// </summary>
    private void OnTweenScaleFinish()
    {
        Vector3 screenPos = signName.transform.position;
        UITutorial.Instance.SetMovAroundGesture(UICamera.currentCamera.WorldToScreenPoint(screenPos), col);
        profileTweenScale.onFinished.Clear();
    }

    /// <summary>
    /// The first click zooms the profile to 4x, shifted by (-649, 1160), and enables drawing. The
    /// second click plays the zoom back and locks the HUD. The check starts when the scale tween
    /// ends. Both tweens run 0.6 s from their beginning, with from and to swapped instead of
    /// reversing.
    /// </summary>
    private void OnSignNameClick(ButtonBase btnBase)
    {
        if (OperationCamMov.Instance != null && OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom)
            return;

        if (!canResponse)
            return;
        float tipITime = 0.6f;
        profileTweenPos.ResetToBeginning();
        profileTweenPos.duration = tipITime;
        profileTweenScale.ResetToBeginning();
        profileTweenScale.duration = tipITime;
        if (!canSign)
        {
            canSign = true;
            profileTweenPos.from = Vector3.zero;
            profileTweenPos.to = new Vector3(-649f, 1160f, 0f);

            profileTweenScale.from = Vector3.one;
            profileTweenScale.to = (Vector3.one * 4);

            profileTweenPos.PlayForward();
            profileTweenScale.PlayForward();

            if (DataManager.Instance.curLevelIndex == -3)
            {
                UITutorial.Instance.HideGesture();
                profileTweenScale.AddOnFinished(OnTweenScaleFinish);
            }
        }
        else
        {
            // Tutorial levels advance the tutorial to the SignName step and pass -1 to
            // UIManager.SetDisableDepth.
            if (DataManager.Instance.curLevelIndex < 0)
            {
                UITutorial.Instance.HideGesture();
                UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.SignName;
                UIManager.Instance.SetDisableDepth(-1);
            }
            profileTweenPos.to = Vector3.zero;
            profileTweenPos.from = new Vector3(-649f, 1160f, 0f);
            profileTweenScale.to = Vector3.one;
            profileTweenScale.from = Vector3.one * 4;

            profileTweenPos.PlayForward();
            profileTweenScale.PlayForward();

            // canResponse is cleared before the tween ends, so no button can interrupt the
            // zoom-out. StartTimer lets the health display and drain run during the result check.
            canResponse = false;
            StartTimer();
            profileTweenScale.AddOnFinished(StartCheckOperationResult);
        }
    }

    /// <summary>
    /// Closes the profile, plays the CheckOperation camera animation and starts the three-second
    /// bleed with an animated "Observing" label. Tutorials -3 and -4 restore the case button and
    /// close the Tutorial panel.
    /// </summary>
    private void StartCheckOperationResult()
    {
        OnProfileCrossBtnClick();

        Camera.mainCamera.gameObject.animation.Play("CheckOperation");
        loseHealthTime = 0;
        if (DataManager.Instance.curLevelIndex < -2)
        {
            caseBtn.active = true;
            UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Tutorial);
        }
        StartCoroutine(LoseHealth());
        observingLabel.gameObject.active = true;
        isObserving = true;
        StartCoroutine(ShowObserving());
    }

    private string observingStr = "Observing";
    /// <summary>
    /// Cycles one, two and three dots every 0.5 s. It restarts itself at the end, so it runs until
    /// the object or its coroutines stop.
    /// </summary>
    private IEnumerator ShowObserving()
    {
        observingLabel.text = observingStr + ".";
        yield return new WaitForSeconds(0.5f);
        observingLabel.text = observingStr + "..";
        yield return new WaitForSeconds(0.5f);
        observingLabel.text = observingStr + "...";
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(ShowObserving());
    }

    /// <summary>
    /// Every 0.1 s it removes 0.1 * rate * 10, which is one full bleed rate, through the CurHalth
    /// setter, so softening still applies. This repeats until about three seconds have accumulated.
    /// Example: a rate of 4 on level 5 or higher costs 4 per tick, about 120 in total.
    /// </summary>
    private IEnumerator LoseHealth()
    {
        yield return new WaitForSeconds(0.1f);

        CurHalth -= 0.1f * loseHeathVal * 10;

        loseHealthTime += 0.1f;
        if (loseHealthTime < TotalLoseHealthTime)
            StartCoroutine(LoseHealth());
        else
        {
            // Win when health is left and the key step is done, or on any tutorial level.
            // Otherwise it is a failure, and an incomplete level with health left is reported as
            // uncompleted first.
            if (CurHalth > 0 && DataManager.Instance.isKeyStepFinish || DataManager.Instance.curLevelIndex < 0)
            {
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.GameWin);
            }

            else
            {
                if (CurHalth > 0 && !DataManager.Instance.isKeyStepFinish)
                {
                    Platform.Flurry_LevelUncomplete(DataManager.Instance.curLevelIndex);
                }
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.GameFail);
            }
        }
    }

    void OnNurseBtnClick(ButtonBase btnBase)
    {
        UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.SBAdvice);
    }
    /// <summary>
    /// Wires the buttons according to the level index. Tutorial levels get only the controls their
    /// script uses. It then resets the tool lists, sets up either the CT room layout or the camera
    /// button, sizes the CT target, starts the clock and subscribes to cash and energy changes.
    /// </summary>
    protected override void InitAllButton()
    {
        nurse = transform.Find("Nurse").gameObject;

        canSign = false;

        toolCancelBoxCollider = toolCancelBtn.GetComponent<BoxCollider>();

        ButtonBase tmpScript;

        tmpScript = UIPanelFunc.InitSingleButton(camMovBtn);
        tmpScript.OnClick = OnCamMovBtnClick;
        tmpScript.Init(false);


        tmpScript = UIPanelFunc.InitSingleButton(nurse);
        tmpScript.OnClick = OnNurseBtnClick;
        tmpScript.Init(false);

        toolUsedBtnScript = UIPanelFunc.InitSingleButton(toolUsedBtn);
        toolUsedBtnScript.OnPress = OnToolUseBtnClick;
        toolUsedBtnScript.Init(false, false);

        tmpScript = UIPanelFunc.InitSingleButton(pauseBtn);
        tmpScript.OnClick = OnPauseBtnClick;
        tmpScript.Init(true);

        // Level -3 wires the cancel button but disables its collider, so the tutorial decides when
        // it becomes clickable.
        if (DataManager.Instance.curLevelIndex == -3)
        {
            tmpScript = UIPanelFunc.InitSingleButton(toolCancelBtn);
            tmpScript.OnClick = OnToolCancelBtnClick;
            tmpScript.Init(false);
            toolCancelBoxCollider.enabled = false;
        }

        // Real levels also get the cancel, shop, profile close, energy and money buttons.
        if (DataManager.Instance.curLevelIndex > -1)
        {
            tmpScript = UIPanelFunc.InitSingleButton(toolCancelBtn);
            tmpScript.OnClick = OnToolCancelBtnClick;
            tmpScript.Init(false);


            tmpScript = UIPanelFunc.InitSingleButton(shopBtn);
            tmpScript.OnClick = OnShopBtnClick;
            tmpScript.Init(true);

            tmpScript = UIPanelFunc.InitSingleButton(profileCrossBtn);
            tmpScript.OnClick = OnProfileCrossBtnClick;
            tmpScript.Init(false);

            tmpScript = UIPanelFunc.InitSingleButton(energyBtn);
            tmpScript.OnClick = OnEnergyBtnClick;
            tmpScript.Init(true);

            tmpScript = UIPanelFunc.InitSingleButton(moneyBtn);
            tmpScript.OnClick = OnCashBtnClick;
            tmpScript.Init(true);
        }

        if (DataManager.Instance.curLevelIndex > -4)
        {
            tmpScript = UIPanelFunc.InitSingleButton(caseBtn);
            tmpScript.OnClick = OnCaseBtnClick;
            tmpScript.Init(true);
        }
        // The signature area is clickable on every level above -4 except -2.
        if (DataManager.Instance.curLevelIndex != -2 && DataManager.Instance.curLevelIndex > -4)
        {

            tmpScript = UIPanelFunc.InitSingleButton(signName);
            tmpScript.OnClick = OnSignNameClick;
            tmpScript.Init(false);
        }
        if (btnSpriteList == null)
        {
            btnSpriteList = new List<UISprite>();
        }
        else
        {
            btnSpriteList.Clear();
        }

        if (btnFuncList == null)
            btnFuncList = new List<ButtonBase>();
        else
        {
            btnFuncList.Clear();
        }
        // No tool is highlighted at the start.
        lastBtnIndex = -1;

        profileTweenScale = profile.GetComponent<TweenScale>();
        profileTweenPos = profile.GetComponent<TweenPosition>();

        StopCTBedGame();

        // Closes the case profile if it is open at this point.
        OnProfileCrossBtnClick(tmpScript);

        completePercentGo.SetActiveRecursively(false);

        // In the CT room, the tool box, camera button and tool preview are hidden and the bed bar
        // is shown. The case button is moved. The skip button appears and is wired only on real
        // levels.
        if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom)
        {
            arrowScript.gameObject.SetActiveRecursively(false);
            camMovBtn.SetActiveRecursively(false);
            selectedTool.transform.parent.gameObject.SetActiveRecursively(false);
            bedSpeedSlider.transform.parent.gameObject.SetActiveRecursively(true);
            caseBtn.transform.localPosition = new Vector3(198, 238);
            b_CTBedGameFail = false;
            skipBtn.SetActiveRecursively(DataManager.Instance.curLevelIndex >= 0);
            if (DataManager.Instance.curLevelIndex >= 0)
            {
                tmpScript = UIPanelFunc.InitSingleButton(skipBtn);
                tmpScript.OnClick = OnSkipBtnClick;
                tmpScript.Init(false);
            }
        }
        else
        {
            // Outside the CT room, the camera button parts are cached for Enable/DisableCamMovBtn,
            // and the button starts greyed out.
            camMovBtnBase = camMovBtn.GetComponent<ButtonBase>();
            camMovBtnSprite = camMovBtn.GetComponent<UISprite>();
            camMovBtnPlusSprite = camMovBtn.transform.GetChild(0).gameObject.GetComponent<UISprite>();
            bedSpeedSlider.transform.parent.gameObject.SetActiveRecursively(false);
            DisableCamMovBtn();
            skipBtn.SetActiveRecursively(false);
        }

        UISprite ctGameTarAreaSprite = CTGameTarArea.GetComponent<UISprite>();
        if (DataManager.Instance.curLevelIndex >= 0)
        {
            int battleLevelNum = 0;
            // Counts how many levelTypeList entries up to the current level equal 1, using level /
            // 4 * 3 + level % 4 + 1 entries capped at 48. Example: level 5 gives 1 * 3 + 1 + 1 = 5
            // entries.
            int hasPassedLevelNum = DataManager.Instance.curLevelIndex / 4 * 3 + DataManager.Instance.curLevelIndex % 4 + 1;
            hasPassedLevelNum = Mathf.Clamp(hasPassedLevelNum, 0, 48);
            for (int i = 0; i < hasPassedLevelNum; i++)
            {
                if (DataManager.Instance.levelTypeList[i] == 1)
                    battleLevelNum++;
            }

            // More such levels shrink the target. One level gives 156 + 64 = 220, five give 0.75 *
            // 156 + 64 = 181. Outside the CT room, before the AED tutorial has been shown, the
            // height is fixed at 100.
            ctGameTarAreaSprite.height = (int)((1f - (battleLevelNum - 1) / 16f) * (180 - 24)) + 64;
            if (!DataManager.Instance.HasShowChuChanTutorial && OperationCamMov.Instance.curScence != OperationCamMov.ScenceName.CTRoom)
            {
                ctGameTarAreaSprite.height = 100;
            }

        }
        else
        {
            ctGameTarAreaSprite.height = 220;
            // Tutorial levels use the tallest target, with the local position keeping only its x.
            ctGameTarAreaSprite.transform.localPosition = Vector3.right * ctGameTarAreaSprite.transform.localPosition.x;
        }
        // The stored value is half the target's height. The amplitude is at most 50, and the
        // offset makes the swing's far edge reach exactly 132. Example: height 220 gives half 110,
        // amplitude min(50, 22) = 22 and offset 0. Height 100 gives half 50, amplitude 50 and
        // offset 32.
        CTGameTarAreaHeight = CTGameTarArea.GetComponent<UISprite>().height / 2;
        ctGameAmplitude = Mathf.Min(50, 132 - CTGameTarAreaHeight);
        ctGameOffset = 132 - CTGameTarAreaHeight - ctGameAmplitude;

        CTGameTarArea.transform.localPosition = Vector3.right * (ctGameAmplitude + ctGameOffset);

        // The battlefield hospital counts down from the level's time limit in milliseconds. Other
        // scenes continue counting up from the stored elapsed time.
        if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.BattlefiledHospital)
        {
            milliSecFromStart = DataManager.Instance.levelTimeList[DataManager.Instance.curLevelIndex] * 1000;
        }
        else
        {
            milliSecFromStart = DataManager.Instance.milliSecPast;
        }
        // On real levels, any other panel opening pauses the clock and health, and closing it
        // resumes them. OnDisable removes this pair under the same condition.
        if (DataManager.Instance.curLevelIndex >= 0)
        {
            UIManager.Instance.OnGeneratePanel += PauseTimer;
            UIManager.Instance.OnDisablePanel += StartTimer;
        }
        DataManager.Instance.OnCashChange += OnCashChange;
        DataManager.Instance.OnEnergyChange += OnEnergyChange;
        energyNumLabel.text = DataManager.Instance.EnergyNum.ToString() + "/" + MaxEnergy.ToString();
        cashLabel.text = DataManager.Instance.CashNum.ToString();

        // Tutorials draw the clock and health once, then hold the clock until their script starts
        // it. Real levels run immediately.
        if (DataManager.Instance.curLevelIndex < 0)
        {
            SetTimeFromStart();
            DisplayCurHealth();
            SinglePauseTimer();
        }
        else
        {
            StartTimer();
        }
        arrowBoxCollider = arrowScript.gameObject.GetComponent<BoxCollider>();

        PlayCaseBtnTweenScale();
    }

    /// <summary>
    /// Removes the subscriptions made by PanelStart and InitAllButton and releases the static
    /// Instance.
    /// </summary>
    void OnDisable()
    {
        if (DataManager.Instance.curLevelIndex >= 0)
        {
            UIManager.Instance.OnGeneratePanel -= PauseTimer;
            UIManager.Instance.OnDisablePanel -= StartTimer;
        }
        DataManager.Instance.OnCashChange -= OnCashChange;
        DataManager.Instance.OnEnergyChange -= OnEnergyChange;
        UIManager.Instance.OnGeneratePanel -= OnGeneratePanel;
        UIManager.Instance.OnDisablePanel -= OnDisablePanel;
        Instance = null;
    }


    /// <summary>
    /// Loads OperationScence. Skipping the CT room and finishing its case review both go through
    /// here.
    /// </summary>
    private void OnSkipBtnClick(ButtonBase btnBase)
    {
        UIManager.Instance.LoadScence("OperationScence");
    }
    private void OnShopBtnClick(ButtonBase btnBase)
    {
        if (!canResponse)
            return;

        arrowScript.HideToolAuto();

        UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Shop);
        OnProfileCrossBtnClick(btnBase);
    }

    /// <summary>
    /// Greys a tool button to half brightness and makes it inactive. If it is the selected tool,
    /// the selection is cancelled. Indices outside btnSpriteList are ignored.
    /// </summary>
    public void DisableSelectToolBtn(int index)
    {
        if (index < 0 || index >= btnSpriteList.Count)
            return;
        float darkCeof = 0.5f;
        Color tmpColor = new Color(darkCeof, darkCeof, darkCeof, 1f);
        btnSpriteList[index].color = tmpColor;
        btnLabelList[index].color = tmpColor;
        btnFuncList[index].isActive = false;
        if (index == lastBtnIndex)
        {
            OnToolCancelBtnClick(btnFuncList[0]);
        }
    }

    /// <summary>
    /// Restores full colour and activity. Indices outside btnSpriteList are ignored.
    /// </summary>
    public void EnableSelectToolBtn(int index)
    {
        if (index < 0 || index >= btnSpriteList.Count)
            return;
        btnSpriteList[index].color = Color.white;
        btnLabelList[index].color = Color.white;
        btnFuncList[index].isActive = true;
    }

    /// <summary>
    /// Shows the cancel group, returns the previous button to its idle sprite and x = 0, and then
    /// shifts the clicked one 8 units right with the selected sprite. SelectTool receives the
    /// index. On the first selection there is no previous button to restore.
    /// </summary>
    private void OnSelectToolBtnClick(ButtonBase btnBase)
    {
        Vector3 tmpVec = Vector3.zero;

        toolCancelBtn.transform.parent.gameObject.SetActiveRecursively(true);
        if (lastBtnIndex < 0)
        {
            lastBtnIndex = btnBase.index;
        }
        else
        {
            btnSpriteList[lastBtnIndex].spriteName = OriToolBtnSpriteName;

            tmpVec = btnSpriteList[lastBtnIndex].transform.localPosition;
            tmpVec.x = 0;
            btnSpriteList[lastBtnIndex].transform.localPosition = tmpVec;
        }
        tmpVec = btnSpriteList[btnBase.index].transform.localPosition;
        tmpVec.x = 8;
        btnSpriteList[btnBase.index].transform.localPosition = tmpVec;
        btnSpriteList[btnBase.index].spriteName = SelectedToolBtnSpriteName;

        lastBtnIndex = btnBase.index;

        if (SelectTool.Instance != null)
        {
            SelectTool.Instance.ToolIndex = btnBase.index;
            SendFlurryInfo(btnBase.index);
        }

        if (sbTutorial != null)
            sbTutorial.isShown = false;


        arrowScript.HideToolAuto();
    }
    /// <summary>
    /// On tutorials -4 and -3, it reports a tutorial step name for the first four or six tool
    /// buttons through Platform. Other indices and levels report nothing.
    /// </summary>
    private void SendFlurryInfo(int buttonIndex)
    {
        if (DataManager.Instance.curLevelIndex == -4)
        {
            switch (buttonIndex)
            {
                case 0:
                    Platform.Flurry_TutorialStep("Opt_Forceps");
                    break;
                case 1:
                    Platform.Flurry_TutorialStep("Opt_Narcosis");
                    break;
                case 2:
                    Platform.Flurry_TutorialStep("Opt_Scalpel");
                    break;
                case 3:
                    Platform.Flurry_TutorialStep("Opt_Retractor");
                    break;
            }
        }
        else if (DataManager.Instance.curLevelIndex == -3)
        {

            switch (buttonIndex)
            {
                case 0:
                    Platform.Flurry_TutorialStep("Opt_Hammer");
                    break;
                case 1:
                    Platform.Flurry_TutorialStep("Opt_Laser");
                    break;
                case 2:
                    Platform.Flurry_TutorialStep("Opt_Styptic");
                    break;
                case 3:
                    Platform.Flurry_TutorialStep("Opt_Heart");
                    break;
                case 4:
                    Platform.Flurry_TutorialStep("Opt_Needle");
                    break;
                case 5:
                    Platform.Flurry_TutorialStep("Opt_Gauze");
                    break;
            }
        }
    }

    /// <summary>
    /// Does nothing unless the profile is open. It brings back the tool camera and resumes the
    /// timer while responsive. On level 0, with no panels open, the two-finger advice is shown the
    /// first time only. In the CT room on a real level, a finished CT game continues straight to
    /// the operation scene.
    /// </summary>
    public void OnProfileCrossBtnClick(ButtonBase btnBase = null)
    {
        if (!profile.active)
            return;

        EnableToolCamera();
        if (canResponse)
            StartTimer();
        profile.SetActiveRecursively(false);

        if (UIManager.Instance.panelList.Count == 0 && DataManager.Instance.curLevelIndex == 0 && !hasShownTwoFinger)
        {
            sbTutorial.ShowAdvice(0, true, 4, true);
            hasShownTwoFinger = true;
        }

        if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom && DataManager.Instance.finishCTGame && DataManager.Instance.curLevelIndex >= 0)
        {
            OnSkipBtnClick(btnBase);
        }
    }

    private void DisableToolCamera()
    {
        if (SelectTool.Instance != null)
        {
            SelectTool.Instance.toolCamera.enabled = false;
        }
    }
    private void EnableToolCamera()
    {
        if (SelectTool.Instance != null)
        {
            SelectTool.Instance.toolCamera.enabled = true;
        }
    }

    /// <summary>
    /// Opens the case profile with a quick 0.8-to-1 pop, pausing the clock and hiding the tool
    /// camera. A real level ignores the click while a tutorial panel is up. Tutorials -3 and -2
    /// accept it only at their SurtureFinish and CTResult steps.
    /// </summary>
    public void OnCaseBtnClick(ButtonBase btnBase = null)
    {
        if (!canResponse)
            return;

        if (DataManager.Instance.curLevelIndex >= 0 && UITutorial.Instance != null)
            return;

        signBoxCollider.enabled = true;
        StopCaseBtnTweenScale();

        // Level -3 highlights the case and points the click gesture at the signature area. The
        // case panel is raised to depth 99, depth 98 is passed to SetDisableDepth, and the case
        // button itself is hidden.
        if (DataManager.Instance.curLevelIndex == -3)
        {
            if (UITutorial.Instance.curTutorialStep != UITutorial.TutorialStep.SurtureFinish)
                return;

            arrowScript.gameObject.active = false;
            UITutorial.Instance.ShowHighLightBtn(UITutorial.DisplayBtnType.Case, UITutorial.GestureType.Click);
            UITutorial.Instance.HideNurseLabel();
            Vector3 tmpVec = new Vector3(20, -20, 0);
            UITutorial.Instance.SetClickGesture(tmpVec, col, signName);
            UITutorial.Instance.backBtn.active = false;
            UIPanel casePanel = profile.GetComponent<UIPanel>();
            casePanel.depth = 99;

            UIManager.Instance.SetDisableDepth(98);

            Platform.Flurry_TutorialStep("SignName");

            btnBase.gameObject.active = false;
        }
        else if (DataManager.Instance.curLevelIndex == -2)
        {
            // Level -2 shows the nurse message and reports a step according to whether the CT bed
            // game failed.
            if (UITutorial.Instance.curTutorialStep != UITutorial.TutorialStep.CTResult)
                return;
            if (b_CTBedGameFail)
            {
                UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.CTFail);
                Platform.Flurry_TutorialStep("CT_Fail");
            }
            else
            {
                UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.CTResult);
                Platform.Flurry_TutorialStep("CT_Finish");
            }
        }
        DisableToolCamera();
        PauseTimer();
        if (caseBtn.animation.isPlaying)
            caseBtn.animation.Stop();
        // A second click while the profile is open only repeats the pause and stops the animation.
        if (profile.active)
            return;

        arrowScript.HideToolAuto();
        
        profile.SetActiveRecursively(true);

        if (OperationCamMov.Instance.curScence != OperationCamMov.ScenceName.CTRoom) // in the CT room only the bed game gives a result
        {
            if (!DataManager.Instance.finishCTGame) DataManager.Instance.winCTGame = true;
            DataManager.Instance.finishCTGame = true;
        }

        // Outside the CT room, finishCTGame was just set to true, so the blank picture can only
        // appear in the CT room before its game ends. Otherwise the PI frame is shown, with a
        // clear or blurred scan in the CT room and Normal scene according to winCTGame, or a clear
        // scan on other scenes up to level 20.
        if (!DataManager.Instance.finishCTGame && (DataManager.Instance.curLevelIndex > 20 || OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom || OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.Normal))
        {
            ctBlack.spriteName = "null";
            ctBlack.width = 228;
            ctBlack.height = 226;
            ctBody.gameObject.SetActiveRecursively(false);
        }
        else
        {
            ctBlack.spriteName = "PI";
            ctBlack.width = 384;
            ctBlack.height = 366;
            if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom || OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.Normal)
            {
                if (DataManager.Instance.winCTGame)
                {
                    ctBody.spriteName = "ct_beijing";
                    ctBody.transform.GetChild(0).gameObject.SetActiveRecursively(true);
                }
                else
                {
                    ctBody.spriteName = "mohu_ct";
                    ctBody.transform.GetChild(0).gameObject.SetActiveRecursively(false);
                }
            }
            else if (DataManager.Instance.curLevelIndex < 21)
            {
                ctBody.spriteName = "ct_beijing";
                ctBody.transform.GetChild(0).gameObject.SetActiveRecursively(true);
            }
        }

        // The pop tween is reset before playing, so it starts from 0.8 each time.
        profileTweenScale.from = Vector3.one * 0.8f;
        profileTweenScale.to = Vector3.one;
        profileTweenScale.duration = 0.2f;
        profileTweenScale.ResetToBeginning();
        profileTweenScale.PlayForward();
    }
    /// <summary>
    /// The back key is ignored on tutorials, while unresponsive or with a tutorial panel up. In the
    /// CT room, with the scan won and the profile open, it closes the profile, which then skips to
    /// the operation. Otherwise it opens the pause panel.
    /// </summary>
    protected override void OnEscapeKeyBtnClick()
    {

        if (!canResponse || DataManager.Instance.curLevelIndex < 0)
            return;

        if (UITutorial.Instance != null)
            return;

        if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.CTRoom && DataManager.Instance.winCTGame && DataManager.Instance.finishCTGame && profile.active)
        {
            OnProfileCrossBtnClick();
            return;
        }
        OnPauseBtnClick();
    }
    /// <summary>
    /// Gates the health display and, together with b_SinglerTimer, the clock.
    /// </summary>
    private bool canTimerWork;
    /// <summary>
    /// The timer state just before pausing, kept public for whoever resumes the game.
    /// </summary>
    public bool oldTimerState;
    public void PauseTimer()
    {
        canTimerWork = false;
        SinglePauseTimer();
    }

    public void StartTimer()
    {
        canTimerWork = true;
        SingleStartTimer();
    }

    /// <summary>
    /// Freezes scaled time, stores the timer state and pauses. On tutorials, the tutorial panel
    /// depth is set to 1 before the Pause panel opens. The profile is then closed, and if it was
    /// open this calls StartTimer again.
    /// </summary>
    private void OnPauseBtnClick(ButtonBase btnBase = null)
    {
        if (!canResponse)
            return;

        Time.timeScale = 0f;
        oldTimerState = canTimerWork;
        PauseTimer();
        Platform.Flurry_LevelPause(DataManager.Instance.curLevelIndex);
        if (DataManager.Instance.curLevelIndex < 0)
            UITutorial.Instance.Depth = 1;
        arrowScript.HideToolAuto();
        UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Pause);

        OnProfileCrossBtnClick(btnBase);
    }

    /// <summary>
    /// On level 0 at SB tutorial step 13, which ShowAdvice opens for advice index 6, the advice
    /// index is set back to 6. The highlighted button slides back, but lastBtnIndex is kept. Only a
    /// live tool is destroyed, and every button sprite is reset.
    /// </summary>
    public void OnToolCancelBtnClick(ButtonBase btnBase = null)
    {
        if (!canResponse)
            return;

        if (DataManager.Instance.curLevelIndex == 0 && UISBTutorial.Instance != null && UISBTutorial.Instance.curIndex == 13)
        {
            adviceIndex = 6;
        }
        if (lastBtnIndex >= 0)
        {
            Vector3 tmpVec;
            tmpVec = btnSpriteList[lastBtnIndex].transform.localPosition;
            tmpVec.x = 0;
            btnSpriteList[lastBtnIndex].transform.localPosition = tmpVec;
        }

        // The cancel group is hidden only while it still sits directly under this panel.
        if (toolCancelBtn.transform.parent.parent == transform)
            toolCancelBtn.transform.parent.gameObject.SetActiveRecursively(false);
        
        selectedTool.spriteName = "nothing";
        if (SelectTool.Instance != null && SelectTool.Instance.curTool != null)
        {
            SelectTool.Instance.toolIndex = -1;
            for (int i = 0; i < btnSpriteList.Count; i++)
            {
                btnSpriteList[i].spriteName = OriToolBtnSpriteName;
            }
            Destroy(SelectTool.Instance.curTool);
        }
    }

    private UISprite camMovBtnSprite;
    private UISprite camMovBtnPlusSprite;
    private ButtonBase camMovBtnBase;
    /// <summary>
    /// Greys the button and plus icon to 0.51 and makes the button ignore clicks. EnableCamMovBtn
    /// restores white and activity. Both need the cached parts that exist only outside the CT room.
    /// </summary>
    public void DisableCamMovBtn()
    {
        camMovBtnBase.isActive = false;
        camMovBtnPlusSprite.color = new Color(0.51f, 0.51f, 0.51f, 1);
        camMovBtnSprite.color = camMovBtnPlusSprite.color;
    }

    public void EnableCamMovBtn()
    {
        camMovBtnBase.isActive = true;
        camMovBtnPlusSprite.color = Color.white;
        camMovBtnSprite.color = Color.white;
    }

    /// <summary>
    /// ChuChan bar state: running flag, position 0..1 before shaping, and direction (true means
    /// rising).
    /// </summary>
    private bool b_StartChuChanGame;
    private float f_ChuChanGameCeof;
    public UISprite bedSpeedSprite;
    private bool b_ChuChanGameDir;

    /// <summary>
    /// The fill is clamped to 0..1 whatever the caller passes.
    /// </summary>
    public void SetBedSpeedSlider(float ceof)
    {
        ceof = Mathf.Clamp01(ceof);
        bedSpeedSlider.fillAmount = ceof;
    }
    /// <summary>
    /// Starts the bar at empty and moving up, and shows the bed bar. pushTime = -2 puts the last
    /// tap at least two seconds in the past, so the bar moves on the first frame.
    /// </summary>
    public void StartChuChanGame()
    {
        b_StartChuChanGame = true;
        b_ChuChanGameDir = true;
        AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Electric2);
        bedSpeedSprite.spriteName = "xuetiao";
        f_ChuChanGameCeof = 0f;
        pushTime = -2;
        SetBedSpeedSlider(f_ChuChanGameCeof);
        bedSpeedSlider.transform.parent.gameObject.SetActiveRecursively(true);
    }
    public void StopChuChanGame()
    {
        b_StartChuChanGame = false;
        AudioManager.Instance.StopSound(AudioManager.AudioType.S_Electric2);
        if (bedSpeedSprite != null)
            bedSpeedSlider.transform.parent.gameObject.SetActiveRecursively(false);

    }

    private float pushTime;
    /// <summary>
    /// After each tap, the bar holds for one second. Then it sweeps 0.5 per second, taking two
    /// seconds each way and bouncing at both ends. The fill shown is the position cubed, so the bar
    /// crawls near empty and races near full. For example, a position of 0.5 shows a fill of 0.125.
    /// </summary>
    private void ChuChanGameCtl()
    {
        if (Time.time - pushTime < 1f )
            return;

        AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Electric2);
        float speed = 0.5f;
        if (b_ChuChanGameDir)
        {
            f_ChuChanGameCeof += Time.deltaTime * speed;
        }
        else
        {
            f_ChuChanGameCeof -= Time.deltaTime * speed;
        }
        if (f_ChuChanGameCeof > 1f)
        {
            f_ChuChanGameCeof = 1f;
            b_ChuChanGameDir = !b_ChuChanGameDir;
        }
        else if (f_ChuChanGameCeof < 0)
        {
            f_ChuChanGameCeof = 0f;
            b_ChuChanGameDir = !b_ChuChanGameDir;
        }
        SetBedSpeedSlider(f_ChuChanGameCeof * f_ChuChanGameCeof * f_ChuChanGameCeof);
        CheckChuChanState();
    }

    /// <summary>
    /// A hit needs exactly one touch that begins this frame while the tool-use button is pressed.
    /// The tap shakes the camera, restarts the one-second hold and scores the bar.
    /// </summary>
    void CheckChuChanState()
    {

        bool tapped = Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began;

        if (tapped && CanToolUsed)
        {
            AudioManager.Instance.StopSound(AudioManager.AudioType.S_Electric2);
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Electric);

            SelectTool.Instance.mainCamera.gameObject.animation.Play("ChuChanShake");
            pushTime = Time.time;
            ChuChanReward();
        }
    }

    /// <summary>
    /// The fill times the sprite width, minus half the width, is the bar tip measured from the
    /// bar's centre. A hit needs that tip within the target's half-height of the target's x.
    /// Example: width 264, fill 0.6, target x 22 gives 158.4 - 22 - 132 = 4.4, a hit when
    /// half-height is above 4.4.
    /// </summary>
    void ChuChanReward()
    {
        if (Mathf.Abs(bedSpeedSlider.fillAmount * bedSpeedSprite.width - CTGameTarArea.transform.localPosition.x - bedSpeedSprite.width / 2) < CTGameTarAreaHeight)
        {
            DataManager.Instance.HasUsedAED = true;
            DataManager.Instance.TodayChuChanNum++;
            // A hit adds 300 through the setter, which does not soften gains and clamps at
            // startHealth. A miss on a real level costs 500, softened on levels 0 to 4.
            CurHalth += 300;
            if (UITutorial.Instance != null)
            {
                UITutorial.Instance.backBtn.active = true;
                UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.ChuChanFinish);
                UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.ChuChanFinish;
            }
        }
        else
        {
            if (UITutorial.Instance != null)
            {
                UITutorial.Instance.backBtn.active = true;
                UITutorial.Instance.ShowNurseLabel(UITutorial.LabelTextType.ChuChanFail);
                UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.ChuChanFail;
            }
            else
                CurHalth -= 500;
        }
    }

    /// <summary>
    /// Switches the bar sprite to the bed style and lets PanelUpdate move the target.
    /// </summary>
    public void StartCTBedGame()
    {
        b_StartCTBedGame = true;
        bedSpeedSprite.spriteName = "huadongtiao";
    }

    public void StopCTBedGame()
    {
        b_StartCTBedGame = false;
    }

    private bool b_StartCTBedGame;
    public GameObject CTGameTarArea;
    public int CTGameTarAreaHeight;

    public bool b_CTBedGameFail;

    private int ctGameAmplitude;
    private int ctGameOffset;
    /// <summary>
    /// The target swings along x as sin(Time.time) * amplitude + offset, so one full swing takes
    /// about 6.28 s of scaled time and freezes while paused.
    /// </summary>
    private void CTBedGameCtl()
    {
        if (!b_StartCTBedGame)
            return;

        CTGameTarArea.transform.localPosition = Vector3.right * (Mathf.Sin(Time.time) * ctGameAmplitude + ctGameOffset);
    }

    /// <summary>
    /// Records the result: a win unless b_CTBedGameFail was set. Real levels count a won scan twice
    /// in DataManager. It then opens the case profile to show the scan.
    /// </summary>
    public void CTBedGameFinish()
    {
        DataManager.Instance.finishCTGame = true;
        if (DataManager.Instance.curLevelIndex < 0)
        {
            UITutorial.Instance.backBtn.active = true;
            UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.CTResult;
        }
        DataManager.Instance.winCTGame = !b_CTBedGameFail;
        if (DataManager.Instance.winCTGame && DataManager.Instance.curLevelIndex >= 0)
        {
            DataManager.Instance.CTNumber++;
            DataManager.Instance.TodayCTNum++;
        }

        OnCaseBtnClick();
    }

    public UILabel timeFromStartLabel;
    private long milliSecFromStart;
    /// <summary>
    /// Counting down, under 20 s the clock is tinted red and under 40 s yellow. At zero the level
    /// fails. Counting up, the elapsed time is stored for the next scene. The label reads
    /// minutes:seconds:milliseconds.
    /// </summary>
    private void SetTimeFromStart()
    {

        string tmp = "[ffffff]";

        if (OperationCamMov.Instance.curScence == OperationCamMov.ScenceName.BattlefiledHospital)
        {
            // Milliseconds are truncated per frame, so a 16.7 ms frame counts as 16.
            milliSecFromStart -= (int)(Time.deltaTime * 1000);
            DataManager.Instance.milliSecPast = DataManager.Instance.levelTimeList[DataManager.Instance.curLevelIndex] * 1000 - milliSecFromStart;
            if (milliSecFromStart < 20000)
            {
                tmp = "[ff0000]";
            }
            else if (milliSecFromStart < 40000)
            {
                tmp = "[ffff58]";
            }
            if (milliSecFromStart <= 0)
            {
                milliSecFromStart = 0;
                Platform.Flurry_LevelFail(DataManager.Instance.curLevelIndex);
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.GameFail);
                return;
            }
        }
        else
        {
            milliSecFromStart += (int)(Time.deltaTime * 1000);
            DataManager.Instance.milliSecPast = milliSecFromStart;
        }

        // Example: 125430 ms reads 02:05:430. Above 99 minutes it sticks at 99:59:999.
        int minutes = (int)(milliSecFromStart / (1000 * 60));
        int seconds = (int)(milliSecFromStart % (1000 * 60) / 1000);
        int milliSec = (int)(milliSecFromStart % 1000);
        if (minutes > 99)
        {
            minutes = 99;
            seconds = 59;
            milliSec = 999;
        }
        timeFromStartLabel.text = tmp + minutes.ToString("00") + ":" + seconds.ToString("00") + ":" + milliSec.ToString("000");
    }

    public UILabel energyTimeLabel;
    public UILabel energyNumLabel;
    /// <summary>
    /// Runs every second. At the cap, it hides the countdown and keeps the last grant time at now,
    /// so regeneration starts fresh after energy is spent. Below the cap, it grants one point per
    /// 600 s since the last grant and keeps the remainder.
    /// </summary>
    private void SetEnergyTime()
    {
        if (DataManager.Instance.EnergyNum >= MaxEnergy)
        {
            energyTimeLabel.text = (10).ToString("00") + ":" + (0).ToString("00");

            DataManager.Instance.LastGiveEnergyTime = DataManager.TimeSec.LocalTime;

            if (energyTimeLabel.enabled)
                energyTimeLabel.enabled = false;

            return;
        }

        if (!energyTimeLabel.enabled)
            energyTimeLabel.enabled = true;

        // Example: 1450 s elapsed grants 2 points, 250 s carry over through the new grant time,
        // and 350 s remain, shown as 05:50.
        long subSec = DataManager.TimeSec.LocalTime - DataManager.Instance.LastGiveEnergyTime;

        int giveEnergyNum = (int)(subSec / EnergyTime);

        int remainSec = EnergyTime - (int)(subSec % EnergyTime);
        if (giveEnergyNum > 0)
        {
            DataManager.Instance.EnergyNum = Mathf.Min(DataManager.Instance.EnergyNum + giveEnergyNum, MaxEnergy);
            DataManager.Instance.LastGiveEnergyTime = DataManager.TimeSec.LocalTime - subSec % EnergyTime;
            energyNumLabel.text = DataManager.Instance.EnergyNum.ToString() + "/" + MaxEnergy.ToString();
        }
        int minute = remainSec / 60;
        int sec = remainSec % 60;
        energyTimeLabel.text = (minute).ToString("00") + ":" + (sec).ToString("00");
    }

    private bool isCashChange;
    private bool isEnergyChange;
    private float cashCeof;
    private float energyCeof;
    private float startCash;
    private float startEnergy;
    /// <summary>
    /// DataManager passes the old value, and PanelUpdate eases the label from it to the current
    /// amount over 25 frames.
    /// </summary>
    private void OnEnergyChange(float startVal)
    {
        isEnergyChange = true;
        energyCeof = 0;
        startEnergy = startVal;
    }

    private void OnCashChange(float startVal)
    {
        isCashChange = true;
        cashCeof = 0;
        startCash = startVal;
    }

    /// <summary>
    /// Signature canvas state. Its size is 130x120 layout units scaled by screen size over the
    /// 480x800 layout. lastPos (-1, -1) means the next point starts a new stroke.
    /// </summary>
    private Texture2D signRealTexture;
    private UITexture signNameTexture;
    private int SignAreaWidth = 130;
    private int SignAreaHeight = 120;
    private float HeightRatio;
    private float WidthRatio;
    private Color transparent = new Color(0, 0, 0, 0);
    private bool signSomething = false;
    private float scale = 1f;
    private Vector2 lastPos = Vector2.one * -1f;

    /// <summary>
    /// Lazily builds a transparent canvas sized to the screen and binds it to the signature area's
    /// texture. Then each single-finger frame draws black at the touch. A finger that lifts after
    /// something was drawn on a tutorial makes the click gesture appear.
    /// </summary>
    private void DrawSignTexture()
    {

        #region 生成动态贴图

        if (signRealTexture == null)
        {
            // Example: a 960x1600 screen gives ratios of 2 and 2, so the canvas is 260x240 pixels.
            HeightRatio = Screen.height * 1f / 800;
            WidthRatio = Screen.width * 1f / 480;
            SignAreaWidth = (int)(130 * WidthRatio * scale);
            SignAreaHeight = (int)(120 * HeightRatio * scale);
            signRealTexture = new Texture2D(SignAreaWidth, SignAreaHeight);
            for (int i = 0; i < SignAreaWidth; i++)
            {
                for (int j = 0; j < SignAreaHeight; j++)
                {
                    signRealTexture.SetPixel(i, j, transparent);
                }
            }
            signSomething = false;
            signRealTexture.Apply();
        }

        #endregion

        #region 贴纸贴图为生成的动态贴图。

        if (signNameTexture == null)
        {
            signNameTexture = signName.GetComponent<UITexture>();
            signNameTexture.mainTexture = signRealTexture;
        }

        #endregion

        #region 在动态贴图绘制颜色

        if (Input.touchCount == 1)
        {

            if (Input.touches[0].phase == TouchPhase.Began)
            {
                // A new touch clears lastPos, so separate strokes are not joined by a line.
                lastPos = Vector2.one * -1;
            }
            // The touch becomes local coordinates of the signature area, which are centred on it,
            // and is scaled by the screen ratios into canvas pixels.
            Vector3 tmpVec = ScreenPos2TexturePos(Input.touches[0].position, signName);
            FillPixels(tmpVec * scale, Color.black);

            if (DataManager.Instance.curLevelIndex < 0 && Input.touches[0].phase == TouchPhase.Ended && signSomething)
            {
                UITutorial.Instance.SetClickGesture(Vector3.zero, col, signName);
            }
        }
        #endregion

    }

    /// <summary>
    /// Ignores points outside the centred canvas, then shifts to pixel coordinates by half the
    /// size. From the previous point it draws a diagonal run for the shorter span and then a
    /// straight run for the rest. Each pixel also sets the one below and the one to the right for
    /// thickness. The texture is uploaded after every point.
    /// </summary>
    private void FillPixels(Vector3 curPos, Color col)
    {
        if (IsInRect(curPos, SignAreaWidth, SignAreaHeight))
        {
            int x = (int)(curPos.x + SignAreaWidth / 2);
            int y = (int)(curPos.y + SignAreaHeight / 2);

            if (lastPos.x >= 0)
            {
                int p0x = (int)lastPos.x;
                int p0y = (int)lastPos.y;
                int xMin = Mathf.Min(p0x, x);
                int xMax = Mathf.Max(p0x, x);

                int yMin = Mathf.Min(p0y, y);
                int yMax = Mathf.Max(p0y, y);

                // Example: from (10, 10) to (15, 12), the diagonal covers 2 steps, (10,10) to
                // (12,12), and the remaining 3 run flat along y = 12 to x = 15.
                int sameLen = Mathf.Min(xMax - xMin, yMax - yMin);
                int diffLen = Mathf.Max(xMax - xMin, yMax - yMin) - sameLen;

                int xDir = p0x == x ? 0 : (x - p0x) / Mathf.Abs(p0x - x);
                int yDir = p0y == y ? 0 : (y - p0y) / Mathf.Abs(p0y - y);

                for (int i = 0; i <= sameLen; i++)
                {
                    signRealTexture.SetPixel(p0x + i * xDir, p0y + i * yDir, col);
                    signRealTexture.SetPixel(p0x + i * xDir, p0y + i * yDir - 1, col);
                    signRealTexture.SetPixel(p0x + i * xDir + 1, p0y + i * yDir, col);
                }
                // If the diagonal already reached the target x, the rest runs vertically at x.
                // Otherwise it runs horizontally at y.
                if (p0x + sameLen * xDir == x)
                {
                    for (int i = 0; i <= diffLen; i++)
                    {
                        signRealTexture.SetPixel(x, p0y + (sameLen + i) * yDir, col);
                        signRealTexture.SetPixel(x, p0y + (sameLen + i) * yDir - 1, col);
                        signRealTexture.SetPixel(x + 1, p0y + (sameLen + i) * yDir, col);
                    }
                }
                else
                {
                    for (int i = 0; i <= diffLen; i++)
                    {
                        signRealTexture.SetPixel(p0x + (sameLen + i) * xDir, y, col);
                        signRealTexture.SetPixel(p0x + (sameLen + i) * xDir, y - 1, col);
                        signRealTexture.SetPixel(p0x + (sameLen + i) * xDir + 1, y, col);
                    }
                }
            }
            else
            {
                signRealTexture.SetPixel(x, y, col);
            }
            lastPos.x = x;
            lastPos.y = y;
            signSomething = true;
            signRealTexture.Apply();

        }
    }

    /// <summary>
    /// The point must be strictly inside the half-extents, using integer halves, so on a 130-wide
    /// canvas |x| must be below 65.
    /// </summary>
    private bool IsInRect(Vector3 pos, int width, int height)
    {
        bool b_IsInWidth = Mathf.Abs(pos.x) < width / 2;
        bool b_IsInheight = Mathf.Abs(pos.y) < height / 2;
        return b_IsInWidth && b_IsInheight;
    }

    /// <summary>
    /// The screen position is turned into a world point by the NGUI camera, brought into the
    /// target's local space and multiplied by the screen ratios.
    /// </summary>
    private Vector3 ScreenPos2TexturePos(Vector3 screenPos, GameObject texture)
    {
        Vector3 vec3 = UICamera.currentCamera.ScreenToWorldPoint(screenPos);
        vec3 = texture.transform.InverseTransformPoint(vec3);
        vec3.x *= WidthRatio;
        vec3.y *= HeightRatio;
        return vec3;
    }

    public GameObject stomachTarArea;
    /// <summary>
    /// Level 1 only. It builds a 0.3-wide guide strip between two fixed world points, raycasting
    /// against layer 17 only, on layer 9 with the KnifeTarArea material and plain 0..1 UVs.
    /// </summary>
    private void DrawStomachTarArea()
    {
        if (DataManager.Instance.curLevelIndex != 1)
            return;

        Vector3 startPos = new Vector3(-87.133f, 6.945f, -22.4f);
        Vector3 endPos = new Vector3(-86.314f, 6.945f, -21.22f);
        GameObject stomachTarAreaObj = new GameObject("StomachTarArea");
        stomachTarAreaObj.AddComponent<MeshRenderer>();
        stomachTarAreaObj.layer = 9;
        MeshFilter meshFilter = stomachTarAreaObj.AddComponent<MeshFilter>();
        meshFilter.renderer.material = Resources.Load("KnifeTarArea") as Material;
        meshFilter.mesh = DrawMesh(meshFilter, startPos, endPos, 0.3f, false, (1 << 17));
        stomachTarArea = stomachTarAreaObj;

    }
    /// <summary>
    /// Drapes a strip over colliders in layerMask from start to end. A coarse pass finds the
    /// covered run, and a fine pass every 0.015 samples points and normals. Rays from above the
    /// midpoint place the two edges, and the rows become a triangle mesh. The filter is moved to
    /// the strip's centre. When fewer than two points hit, an empty mesh is returned.
    /// </summary>
    public static Mesh DrawMesh(MeshFilter woundMeshFilter, Vector3 startWolrdPos, Vector3 endWorldPos, float woundWidth = 0.2f, bool isWound = true, int layerMask = (1 << 29) | (1 << 12))
    {
        Mesh mesh = new Mesh();
        List<Vector3> detectVertices = new List<Vector3>(); // 检测受伤区域去除多余体积的点
        List<Vector3> setedNormals = new List<Vector3>();
        List<Vector3> rightArea = new List<Vector3>();
        List<Vector3> leftArea = new List<Vector3>();
        Vector3 curDirection = (endWorldPos - startWolrdPos).normalized;
        float distance = Vector3.Dot(endWorldPos - startWolrdPos, curDirection);
        float detectInterval = 0.2f;
        // Coarse samples every 0.2 units. For the stomach points, about 1.436 units apart, that
        // gives 7 samples. Rays start 5 units above and cast 100 down.
        int detectNum = (int)(distance / detectInterval);
        bool hasStartedStack = false;
        Ray ray = new Ray();
        RaycastHit hit = new RaycastHit();
        for (int i = 0; i < detectNum; i++)
        {
            Vector3 curDetectPos = startWolrdPos + i * detectInterval * curDirection;
            ray = new Ray(curDetectPos + Vector3.up * 5, -Vector3.up);
            if (Physics.Raycast(ray, out hit, 100, layerMask))
            {
                detectVertices.Add(hit.point);
                hasStartedStack = true;
            }
            else
            {
                // Stops at the first miss after a hit, so only the first continuous covered run is
                // kept.
                if (hasStartedStack)
                    break;
            }
        }

        if (detectVertices.Count < 2) // 检测不到点 直接返回
        {
            return mesh;
        }

        Vector3 accurateDirection = (detectVertices[detectVertices.Count - 1] - detectVertices[0]).normalized;
        float accurateDistance = Vector3.Distance(detectVertices[0], detectVertices[detectVertices.Count - 1]);
        float maxWoundWidth = 0.4f;
        // Wounds are 10% of the covered length wide, capped at 0.4. A 2-unit cut gets 0.2. The
        // guide strip keeps the width passed in.
        if (isWound)
            woundWidth = Mathf.Min(maxWoundWidth, accurateDistance * 0.1f);
        Vector3 actualStartPos = detectVertices[0];

        float accurateInterval = 0.015f;

        detectVertices.Clear();
        // The fine pass restarts from the first hit along the hit-to-hit direction. A 1.2-unit run
        // gives 80 samples. Misses are skipped here rather than stopping the pass.
        detectNum = (int)(accurateDistance / accurateInterval);
        for (int i = 0; i < detectNum; i++)
        {
            Vector3 curDetectPos = actualStartPos + accurateDirection * accurateInterval * i + Vector3.up * 5;
            ray = new Ray(curDetectPos, -Vector3.up);
            if (Physics.Raycast(ray, out hit, 100, layerMask))
            {
                detectVertices.Add(hit.point);
                setedNormals.Add(hit.normal);
            }
        }

        Vector3 curNormal = Vector3.zero;
        Vector3 rayPos = (startWolrdPos + endWorldPos) / 2;
        for (int i = 0; i < detectVertices.Count; i++)
        {
            // Replaces each normal with the running average of all normals so far, which smooths
            // the strip's tilt along its length.
            curNormal = (curNormal * i + setedNormals[i]) / (i + 1);
            setedNormals[i] = curNormal;
            Vector3 wideDir = Vector3.Cross(setedNormals[i], accurateDirection).normalized;
            Vector3 rightWardPos = detectVertices[i] - wideDir * woundWidth;
            Vector3 leftWardPos = detectVertices[i] + wideDir * woundWidth;
            // Edge points are found by rays from 5 units above the segment midpoint toward each
            // side offset. Rows end at the first side that misses, so both edge lists stay in step
            // with the centre list.
            ray = new Ray(rayPos + Vector3.up * 5, rightWardPos - rayPos - Vector3.up * 5);
            if (Physics.Raycast(ray, out hit, 100, layerMask))
            {
                rightArea.Add(hit.point);
            }
            else
            {
                break;
            }
            ray = new Ray(rayPos + Vector3.up * 5, leftWardPos - rayPos - Vector3.up * 5);
            if (Physics.Raycast(ray, out hit, 100, layerMask))
            {
                leftArea.Add(hit.point);
            }
            else
            {
                break;
            }
        }
        // Only rows hit on both sides become vertices.
        int realVertexCount = Mathf.Min(leftArea.Count, rightArea.Count);
        if (realVertexCount < 2) // too few rows hit on both sides: nothing to draw
        {
            return mesh;
        }
        // Three vertices per row, in the order centre, right, left, relative to the centre. Each
        // pair of rows adds four triangles, 12 indices.
        Vector3[] vertices = new Vector3[realVertexCount * 3];
        Vector3[] normals = new Vector3[realVertexCount * 3];
        Vector2[] uvs = new Vector2[realVertexCount * 3];
        int[] triangles = new int[(realVertexCount - 1) * 4 * 3];
        Vector3 centerPos = (detectVertices[0] + detectVertices[detectVertices.Count - 1]) / 2;
        woundMeshFilter.transform.position = centerPos;
        for (int i = 0; i < realVertexCount * 3; i += 3)
        {
            vertices[i] = detectVertices[i / 3] - centerPos;
            vertices[i + 1] = rightArea[i / 3] - centerPos;
            vertices[i + 2] = leftArea[i / 3] - centerPos;

            normals[i] = setedNormals[i / 3];
            normals[i + 1] = normals[i];
            normals[i + 2] = normals[i];

            // V runs from 1 on the first row to 0 on the last. Wounds stretch U from -0.8 to 1.8,
            // so the texture covers the middle of the strip; the guide uses 0 to 1.
            float uv_VerticalPos = 1f - i / 3f / ((float)realVertexCount - 1);
            uvs[i] = new Vector2(0.5f, uv_VerticalPos);
            if (isWound)
            {
                uvs[i + 1] = new Vector2(-0.8f, uv_VerticalPos);
                uvs[i + 2] = new Vector2(1.8f, uv_VerticalPos);
            }
            else
            {
                uvs[i + 1] = new Vector2(0, uv_VerticalPos);
                uvs[i + 2] = new Vector2(1f, uv_VerticalPos);
            }
        }

        // i / 4 steps 0, 3, 6 and so on, the first vertex of each row. Taking c, r, l for this row
        // and c', r', l' for the next, the triangles are (c, r', c'), (c, r, r'), (c, l', l) and
        // (c, c', l').
        for (int i = 0; i < (realVertexCount - 1) * 12; i += 12)
        {
            triangles[i] = i / 4;
            triangles[i + 1] = triangles[i] + 4;
            triangles[i + 2] = triangles[i] + 3;
            triangles[i + 3] = triangles[i];
            triangles[i + 4] = triangles[i] + 1;
            triangles[i + 5] = triangles[i] + 4;
            triangles[i + 6] = triangles[i];
            triangles[i + 7] = triangles[i] + 5;
            triangles[i + 8] = triangles[i] + 2;
            triangles[i + 9] = triangles[i];
            triangles[i + 10] = triangles[i] + 3;
            triangles[i + 11] = triangles[i] + 5;
        }

        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.uv = uvs;
        mesh.triangles = triangles;

        return mesh;
    }

    /// <summary>
    /// Levels 1 and 2 pulse the case button between 0.9 and 1.1 every 0.3 s until
    /// StopCaseBtnTweenScale.
    /// </summary>
    private void PlayCaseBtnTweenScale()
    {
        if (DataManager.Instance.curLevelIndex > 0 && DataManager.Instance.curLevelIndex < 3)
        {
            TweenScale caseBtnTween = caseBtn.GetComponent<TweenScale>();
            caseBtnTween.from = Vector3.one * 0.9f;
            caseBtnTween.to = Vector3.one * 1.1f;
            caseBtnTween.duration = 0.3f;
            caseBtnTween.style = UITweener.Style.PingPong;
            caseBtnTween.ResetToBeginning();
            caseBtnTween.PlayForward();
        }
    }

    /// <summary>
    /// Switches the pulse to a single play, rewinds it and forces scale 1, so the button stops
    /// pulsing at normal size.
    /// </summary>
    private void StopCaseBtnTweenScale()
    {
        if (DataManager.Instance.curLevelIndex > 0 && DataManager.Instance.curLevelIndex < 3)
        {
            TweenScale caseBtnTween = caseBtn.GetComponent<TweenScale>();
            caseBtnTween.style = UITweener.Style.Once;
            caseBtnTween.ResetToBeginning();
            caseBtnTween.transform.localScale = Vector3.one;

        }
    }

    UISprite hookSprite;
    TweenScale hookTweenScale;
    TweenPosition hookTweeenPosition;
    /// <summary>
    /// Shows the hook sprite at a screen position, growing from half size and rising 100 units over
    /// 0.5 s, then disables the sprite. The tween components are added on first use and reused. The
    /// tweezers' target area is hidden.
    /// </summary>
    public void PlayHookAnimation(Vector3 screenPos)
    {
        float timeDura = 0.5f;
        hookSprite.gameObject.active = true;
        hookSprite.enabled = true;
        if (hookTweenScale == null)
        {
            hookTweenScale = hookSprite.gameObject.AddComponent<TweenScale>();
        }
        if (hookTweeenPosition == null)
        {
            hookTweeenPosition = hookSprite.gameObject.AddComponent<TweenPosition>();
        }
        Vector3 tmpVec = UICamera.currentCamera.ScreenToWorldPoint(screenPos);
        // The screen point is turned into this panel's local space, the space the position tween
        // animates.
        Vector3 beginPos = transform.InverseTransformPoint(tmpVec);
        hookTweenScale.from = Vector3.one * 0.5f;
        hookTweenScale.to = Vector3.one;
        hookTweenScale.duration = timeDura;
        hookTweenScale.ResetToBeginning();

        hookTweeenPosition.from = beginPos;
        hookTweeenPosition.to = beginPos + Vector3.up * 100;
        hookTweeenPosition.duration = timeDura;
        hookTweeenPosition.ResetToBeginning();


        hookTweenScale.PlayForward();
        hookTweeenPosition.PlayForward();
        AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Right);
        StartCoroutine(HideHook(timeDura));
        if (TweezersCutton.tarArea != null)
            TweezersCutton.tarArea.active = false;
    }

    private IEnumerator HideHook(float duration)
    {
        yield return new WaitForSeconds(duration);
        hookSprite.enabled = false;
    }

    #region Advice

    public int adviceIndex;
    public UISprite adviceSprite;
    public UILabel adviceLabel;
    private int needOut;
    private int needIn;
    /// <summary>
    /// Setting it also decides the nurse button. The nurse shows only when advice is turned off on
    /// levels 0 to 2 and low-performance mode is off.
    /// </summary>
    private bool _needAdvice = true;
    public TweenPosition adviceTweenPos;
    public bool needAdvice
    {
        get
        {
            return _needAdvice;
        }
        set
        {
            if (!DataManager.Instance.IsLowPerformance)
            {
                if (!value && DataManager.Instance.curLevelIndex >= 0 && DataManager.Instance.curLevelIndex < 3)
                {
                    nurse.SetActiveRecursively(true);
                }
                else
                {
                    nurse.SetActiveRecursively(false);
                }
            }
            else
            {
                nurse.SetActiveRecursively(false);
            }
            _needAdvice = value;
        }
    }

    /// <summary>
    /// Resets the advice index and hides the card. Above level 4 or in low-performance mode, advice
    /// is turned off. Levels 0 to 2 load their step lists and camera windows. Levels 3 and 4 keep
    /// advice on with empty lists, so ShowAdvice returns at once.
    /// </summary>
    private void GetAdviceList()
    {
        adviceIndex = 0;
        adviceTweenPos.gameObject.SetActiveRecursively(false);

        if (DataManager.Instance.curLevelIndex > 4 || DataManager.Instance.IsLowPerformance)
        {
            needAdvice = false;
            return;
        }

        needAdvice = true;
        toolAdviceList = new List<ToolFunMgr.ToolType>();
        toolDescriptionList = new List<OperateDescriptin>();


        #region levelList
        ToolFunMgr.ToolType[] ToolList1 = new ToolFunMgr.ToolType[]
        { ToolFunMgr.ToolType.TweezersCutton, ToolFunMgr.ToolType.Syringe
        , ToolFunMgr.ToolType.Knife, ToolFunMgr.ToolType.Retractor
        , ToolFunMgr.ToolType.Hammer, ToolFunMgr.ToolType.Lazer
        , ToolFunMgr.ToolType.Spray, ToolFunMgr.ToolType.Heart
        , ToolFunMgr.ToolType.Needle, ToolFunMgr.ToolType.Bandage
        };
        OperateDescriptin[] OperateDescription1 = new OperateDescriptin[]
       {OperateDescriptin.FORCEPS, OperateDescriptin.NARCOSIS
        , OperateDescriptin.SCALPEL, OperateDescriptin.RETRACTOR
       , OperateDescriptin.HAMMER, OperateDescriptin.LASER
       , OperateDescriptin.STYPTIC, OperateDescriptin.HAMMER
       , OperateDescriptin.NEEDLE, OperateDescriptin.GAUZE
       };

        ToolFunMgr.ToolType[] ToolList2 = new ToolFunMgr.ToolType[]
        { ToolFunMgr.ToolType.TweezersCutton, ToolFunMgr.ToolType.Syringe
        ,ToolFunMgr.ToolType.Knife, ToolFunMgr.ToolType.Retractor
        ,ToolFunMgr.ToolType.Knife, ToolFunMgr.ToolType.Tweezers
        , ToolFunMgr.ToolType.Needle, ToolFunMgr.ToolType.Spray
        ,ToolFunMgr.ToolType.Needle, ToolFunMgr.ToolType.Bandage
        };
        OperateDescriptin[] OperateDescription2 = new OperateDescriptin[]
       {OperateDescriptin.FORCEPS, OperateDescriptin.NARCOSIS
       ,OperateDescriptin.SCALPEL, OperateDescriptin.RETRACTOR
       ,OperateDescriptin.SCALPEL, OperateDescriptin.FORCEPS
       , OperateDescriptin.NEEDLE, OperateDescriptin.STYPTIC
       ,OperateDescriptin.NEEDLE, OperateDescriptin.GAUZE
       };

        ToolFunMgr.ToolType[] ToolList3 = new ToolFunMgr.ToolType[]
        { ToolFunMgr.ToolType.TweezersCutton, ToolFunMgr.ToolType.Syringe
        , ToolFunMgr.ToolType.Knife, ToolFunMgr.ToolType.Retractor
        , ToolFunMgr.ToolType.Lazer, ToolFunMgr.ToolType.Spray,
        ToolFunMgr.ToolType.Needle, ToolFunMgr.ToolType.Bandage
        };
        OperateDescriptin[] OperateDescription3 = new OperateDescriptin[]
       {OperateDescriptin.FORCEPS, OperateDescriptin.NARCOSIS
        , OperateDescriptin.SCALPEL, OperateDescriptin.RETRACTOR
       , OperateDescriptin.LASER, OperateDescriptin.STYPTIC
       , OperateDescriptin.NEEDLE, OperateDescriptin.GAUZE
       };

        #endregion
        if (DataManager.Instance.curLevelIndex == 0)
        {
            for (int i = 0; i < ToolList1.Length; i++)
            {
                toolAdviceList.Add(ToolList1[i]);
                toolDescriptionList.Add(OperateDescription1[i]);
            }
            // needIn and needOut bound the steps done inside the body: indices from needIn up to
            // needOut - 1 show only while the camera is in, and from needOut on only while it is
            // out.
            needOut = 8;
            needIn = 4;
        }
        else if (DataManager.Instance.curLevelIndex == 1)
        {
            for (int i = 0; i < ToolList2.Length; i++)
            {
                toolAdviceList.Add(ToolList2[i]);
                toolDescriptionList.Add(OperateDescription2[i]);
            }
            needOut = 8;
            needIn = 4;
        }
        else if (DataManager.Instance.curLevelIndex == 2)
        {
            for (int i = 0; i < ToolList3.Length; i++)
            {
                toolAdviceList.Add(ToolList3[i]);
                toolDescriptionList.Add(OperateDescription3[i]);
            }
            needOut = 6;
            needIn = 4;
        }
    }

    /// <summary>
    /// Shows the card for the current step: the tool sprite at width 100 and its caption. On levels
    /// 0 and 1 it also opens the SB tutorial page offset from the step. Heart steps show only a
    /// tutorial page, and only on level 0.
    /// </summary>
    public void ShowAdvice()
    {
        if (!needAdvice || adviceIndex >= toolAdviceList.Count)
            return;

        // On level 0, the Heart entry is step 7, which opens tutorial page 14.
        if (toolAdviceList[adviceIndex] == ToolFunMgr.ToolType.Heart)
        {
            if (DataManager.Instance.curLevelIndex == 0)
                sbTutorial.ShowAdvice(0, true, adviceIndex + 7, true);
            return;
        }

        // Example on level 0: step 5 waits until the camera is in, and step 8 waits until it is
        // out.
        if (adviceIndex >= needIn && adviceIndex < needOut && !OperationCamMov.Instance.isIn)
            return;

        if (adviceIndex >= needOut && OperationCamMov.Instance.isIn)
            return;

        adviceTweenPos.gameObject.SetActiveRecursively(true);
        adviceSprite.spriteName = ToolFunMgr.GetToolNameByType(toolAdviceList[adviceIndex]);
        adviceLabel.text = operateDescription[(int)toolDescriptionList[adviceIndex] - 1];
        if (adviceSprite.GetAtlasSprite() != null)
        {
            adviceSprite.width = 100;
            adviceSprite.height = (int)(adviceSprite.GetAtlasSprite().height * (100f / adviceSprite.GetAtlasSprite().width));
        }
        adviceTweenPos.PlayForward();

        if (sbTutorial != null)
        {
            // Level 0 offsets: steps 0 to 3 open pages 5 to 8, step 4 only highlights tool 4, step
            // 6 opens 13, steps from 8 add 8 and the rest add 6. Level 1 adds 2, 3 or 4 by range.
            if (DataManager.Instance.curLevelIndex == 0)
            {
                if (adviceIndex <= 3)
                    sbTutorial.ShowAdvice(0, true, adviceIndex + 5, true);
                else
                {
                    if (adviceIndex == 4)
                    {
                        sbTutorial.SetToolHighLight(4);
                        return;
                    }
                    if (adviceIndex == 6)
                        sbTutorial.ShowAdvice(0, true, adviceIndex + 7, true);
                    else if (adviceIndex >= 8)
                        sbTutorial.ShowAdvice(0, true, adviceIndex + 8, true);
                    else
                        sbTutorial.ShowAdvice(0, true, adviceIndex + 6, true);
                }
            }
            else if (DataManager.Instance.curLevelIndex == 1)
            {
                if (adviceIndex <= 3)
                    sbTutorial.ShowAdvice(0, true, adviceIndex + 2, true);
                else if (adviceIndex >= 8)
                    sbTutorial.ShowAdvice(0, true, adviceIndex + 4, true);
                else
                    sbTutorial.ShowAdvice(0, true, adviceIndex + 3, true);
            }
        }
    }

    /// <summary>
    /// A card above y = 400 is treated as already hidden. Otherwise the slide plays back and the
    /// card is deactivated 0.3 s later.
    /// </summary>
    public void HideAdvice()
    {
        if (adviceTweenPos.transform.localPosition.y > 400)
            return;

        adviceTweenPos.PlayReverse();
        StartCoroutine(HideAdviceIE());
    }

    private IEnumerator HideAdviceIE()
    {
        yield return new WaitForSeconds(0.3f);
        adviceTweenPos.gameObject.SetActiveRecursively(false);
    }
    #endregion
}
