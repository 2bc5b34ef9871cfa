/*
 * Shows the end-of-level result panel for both wins and fails, with `curPanelType` telling them
 * apart. `PanelStart` works out the stars, level unlocks and cash reward, then starts `ShowStar`;
 * once `ShowStar` sets `canDisplay`, `PanelUpdate` counts the labels up from zero. It also
 * switches the music, sends analytics events, and may open a Rating or Sale panel or a full-screen
 * ad, depending on `PlayerPrefs` counters. The buttons go home, retry the level, or (OK) pick the
 * next level's disease and patient and load its scene. State is shared through the `DataManager`
 * and `DiseaseMgr` singletons and `PlayerPrefs` keys; level indices -4 to -2 are tutorial levels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIFinish : UIPanelFunc
{
    /// <summary>
    /// Wait before each star appears, so the first star shows at 0.5 s, the second at 1.0 s and the
    /// third at 1.5 s after the panel starts.
    /// </summary>
    const float starAniInterval = 0.5f;
	
	public GameObject paper;
	
	public GameObject okBtn;
	public GameObject tryAgainBtn;
    public GameObject homeBtn;
	
	public UILabel lifeRemainLabel;
	public UILabel errorLabel;
	public UILabel timeCostLabel;
	public UILabel rewardValLabel;
	
	/// <summary>
	/// `ShowStar` indexes entries 0 to 2, so this array needs at least three sprites.
	/// </summary>
	public UISprite[] starList;
	
	int starNum;
	/// <summary>
	/// Progress of the label count-up, from 0 to 1. `CalculateInfo` resets it and each
	/// `PanelUpdate` adds 0.03 once `canDisplay` is set, so it reaches 1 after 34 updates (1.02,
	/// clamped).
	/// </summary>
	float ceof;
	
	/// <summary>
	/// The final values the labels count up to. `CalculateInfo` and `GetRewardNum` fill them in.
	/// </summary>
	public int errorVal;
	public int lifeRemainVal;
	public int timeCostVal;
	public int rewardNum;

	/// <summary>
	/// `PanelStart` sets this false and `ShowStar` sets it true after its first wait, so the
	/// numbers start counting when the first star appears.
	/// </summary>
	public bool canDisplay;
		
	/// <summary>
	/// The Escape key leaves to the main menu, the same as the Home button.
	/// </summary>
	protected override void OnEscapeKeyBtnClick()
	{
		OnHomeBtnClick(null);
	}

    /// <summary>
    /// Acts only in the battlefield hospital scene: it finds the "BombLight" object under the main
    /// camera's parent and stops its `GodRayCtl` effect.
    /// </summary>
    private void StopBattleAudio()
    {
        if (OperationCamMov.Instance.curScence != OperationCamMov.ScenceName.BattlefiledHospital)
            return;

        GameObject bombLight = Camera.mainCamera.transform.parent.Find("BombLight").gameObject;
        if (bombLight != null)
        {
            GodRayCtl ctrl = bombLight.GetComponent<GodRayCtl>();
            if (ctrl != null)
                ctrl.GodRayStop();
        }
    }

	/// <summary>
	/// `CalculateInfo` must run before `ShowStar` starts, because the coroutine reads `starNum`.
	/// </summary>
	protected override void PanelStart ()
	{
		canDisplay = false;

		// `canRecommend` and `canSale` are cleared whenever another popup has been chosen, so the
		// Rating panel, the Sale panel and the full-screen ad further down do not stack on top of
		// each other.
		bool canRecommend = true;

        StopBattleAudio();

		StartTweenScale(0.4f, paper);	
		bool canSale = true;
		
		CalculateInfo();
		StartCoroutine(ShowStar());	
		InitAllButton();
        // Pauses the level timer so the time shown does not keep growing while this panel is open.
        UIPlaying.Instance.PauseTimer();


        #region RecommendGame

        //如果赢了第一题并且没做过评价，则强制出Rating界面
        if (DataManager.Instance.curLevelIndex == -3 && !DataManager.Instance.HasShowRating)
        {
            // Setting the flag first means the Rating panel is forced on only once; later visits
            // take the feature-view branch instead.
            DataManager.Instance.HasShowRating = true;
            canSale = false;
            canRecommend = false;
            UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Rating);
        }
        else if (DataManager.Instance.HasShowRating)	//如果做了评价，则显示商店推荐墙
        {
            Platform.ShowFeatureView();
        }

        #endregion


        #region Tutorial
		//设指导动画，教其返回怎么点OK
		if((DataManager.Instance.curLevelIndex == -4 && UITutorial.Instance != null && curPanelType == UIManager.UIPanelType.GameWin ))
		{
            UITutorial.Instance.Depth = 100;
            UITutorial.Instance.backBtn.SetActive(false);
			UITutorial.Instance.HideNurseLabel();
			TweenScale panelTs = transform.FindChild("Paper").GetComponent<TweenScale>();
			// The OK-button gesture is set only after the paper's scale tween finishes, so it is
			// placed against the panel at its final size.
			panelTs.AddOnFinished(SetTutorial);
		}
        #endregion
        #region FlurryEvent

        if (curPanelType == UIManager.UIPanelType.GameWin)
        {
            if (DataManager.Instance.curLevelIndex == -4)
                Platform.Flurry_TutorialStep("Ex1_Win");
            if (DataManager.Instance.curLevelIndex == -3)
                Platform.Flurry_TutorialStep("Ex2_Win");
            if (DataManager.Instance.curLevelIndex == -2)
                Platform.Flurry_TutorialStep("Ex3_Win");
        }
        else
        {
            if (DataManager.Instance.curLevelIndex == -4)
                Platform.Flurry_TutorialStep("Ex1_Fail");
            if (DataManager.Instance.curLevelIndex == -3)
                Platform.Flurry_TutorialStep("Ex2_Fail");
            if (DataManager.Instance.curLevelIndex == -2)
                Platform.Flurry_TutorialStep("Ex3_Fail");
        }

        #endregion

        // Cancels any tool still selected in the playing UI.
        UIPlaying.Instance.OnToolCancelBtnClick(null);



        #region Audio

        // Clears all sounds and music before the win or lose track starts.
        AudioManager.Instance.StopAllSounds();
        AudioManager.Instance.StopAllMusics();

        if (curPanelType == UIManager.UIPanelType.GameWin)
        {
            AudioManager.Instance.PlayMusic(AudioManager.AudioType.M_Win);
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Cash);
        }
        else
        {
            AudioManager.Instance.PlayMusic(AudioManager.AudioType.M_Lose);
        }
            

        #endregion

        // `ShowStar` waits with `WaitForSeconds`, which runs on scaled time, so a time scale left
        // at 0 would stop the stars and the count-up. `PanelUpdate` forces it back to 1 as well.
        Time.timeScale = 1;

        #region InterstialAd
        //插屏广告
        if (curPanelType == UIManager.UIPanelType.GameWin && !DataManager.Instance.SaleTimeOver)
        {
            // Win counter kept in `PlayerPrefs`: the first win stores 1 and later wins add 1. On
            // every fifth win (5, 10, …) the ad is skipped, and the Sale panel opens unless the
            // Rating panel was forced above.
            int winTimes = 1;
            if (!PlayerPrefs.HasKey("WinTime"))
            {
                PlayerPrefs.SetInt("WinTime", 1);
            }
            else
            {
                winTimes = PlayerPrefs.GetInt("WinTime") + 1;
                PlayerPrefs.SetInt("WinTime", winTimes);
            }

            if (winTimes % 5 == 0)
            {
                canRecommend = false;
                if(canSale)
                    UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Sale);
            }

        }
        else if(!DataManager.Instance.SaleTimeOver)
        {
            // Fail counter: the first fail stores 0 and later fails add 1. Sale therefore opens
            // when the count is 0 or a multiple of 3, which is the 1st, 4th, 7th … fail.
            int failTimes = 0;
            if (!PlayerPrefs.HasKey("FailTime"))
            {
                PlayerPrefs.SetInt("FailTime", 0);
            }
            else
            {
                failTimes = PlayerPrefs.GetInt("FailTime");
                failTimes++;
                PlayerPrefs.SetInt("FailTime", failTimes);
            }
            Debug.Log("FailTimes:" + failTimes);
            if (failTimes == 0 || failTimes % 3 == 0)
            {
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Sale);
                canRecommend = false;
            }
        }

        #endregion

        // The full-screen ad shows only when no Sale or Rating popup was opened and the rating has
        // already been shown.
        if (canRecommend && DataManager.Instance.HasShowRating)
            Platform.ShowFullScreenSmall();

        if (UIPlaying.Instance.sbTutorial != null)
            UIPlaying.Instance.sbTutorial.HideAdvice();
    }

    /// <summary>
    /// Points the tutorial click gesture at the OK button; it is called when the paper tween
    /// finishes.
    /// </summary>
    private void SetTutorial()
	{
        UITutorial.Instance.SetClickGesture(Vector3.zero, okBtn);
	}
	
	/// <summary>
	/// Forces the time scale back up and, once `canDisplay` is set, advances `ceof` and redraws all
	/// four labels at that fraction of their final values.
	/// </summary>
	protected override void PanelUpdate ()
	{
        if(Time.timeScale < 0.9f)
            Time.timeScale = 1;
		if(!canDisplay)
			return;
		
		ceof += 0.03f;
		
		if(ceof > 1.0f)
			ceof = 1.0f;
		
		// `Lerp` is cast down to an int, so a value counts up in whole steps. For example, with
		// `errorVal` 50 and `ceof` 0.3, the label shows 15.
		int currentErrorVal = (int)Mathf.Lerp(0,errorVal,ceof);
		int currentLifeRemain = (int)Mathf.Lerp(0,lifeRemainVal,ceof);
		int currentTimeCostVal = (int)Mathf.Lerp(0,timeCostVal,ceof);
		int currentReward = (int)Mathf.Lerp(0,rewardNum,ceof);
		
		// Shows remaining health as a percentage of `DataManager.totalHealth` with one decimal:
		// 800 out of 1000 would show "80.0%".
		lifeRemainLabel.text = ( currentLifeRemain * 1.0f / DataManager.totalHealth * 100.0f).ToString("0.0") + "%";
		errorLabel.text = currentErrorVal.ToString();
		// Formats seconds as mm:ss, so 125 shows as "02:05".
		timeCostLabel.text = (currentTimeCostVal / 60).ToString("00") + ":" + (currentTimeCostVal % 60).ToString("00");
		rewardValLabel.text = "+" + currentReward.ToString();
	}
	
	/// <summary>
	/// Fills in the result values, then the stars, then any unlocks and first-win markers, then the
	/// reward. The order matters: the star rules read `errorVal` and `timeCostVal`, and the reward
	/// is scaled by `starNum`.
	/// </summary>
	void CalculateInfo()
	{
		ceof = 0;
		errorVal = UIPlaying.Instance.LoseHealthVal;
		// Converts milliseconds to whole seconds, dropping any fraction.
		timeCostVal = (int)(DataManager.Instance.milliSecPast / 1000);
		lifeRemainVal = DataManager.Instance.finalHealth;
		
		CalculateStarNum();
		
		// Unlocks are written only when at least one star was earned; a fail always has zero
		// stars.
		if(starNum > 0)
		{
            if(DataManager.Instance.curLevelIndex >= 0)
            {
                int unlockNum = 0;
                int totalStarNum = DataManager.Instance.TotalStarNum;
                // Checks all 64 level slots. A slot whose index % 4 == 3 needs no earlier stars.
                // Any other slot needs stars saved on the slot before it, or two before when index
                // % 4 == 0, to skip over a %4==3 slot. For example, slot 4 checks "LevelStar2" and
                // slot 5 checks "LevelStar4". The slot must also meet `unlockStarNumList[slot]`
                // total stars. Unlocks are marked only by the key existing, and a key is never
                // removed, so unlocks only accumulate.
                for (unlockNum = 0; unlockNum < 64; unlockNum++)
                {
                    //获得每一章的第一关之前的3关的总分来判断是否解锁
                    bool canUnlock = true;
                    if (unlockNum % 4 != 3)
                    {
                        int star1Index = unlockNum - 1;
                        if (unlockNum % 4 == 0)
                        {
                            star1Index = unlockNum - 2;
                        }


                        int starGet = PlayerPrefs.GetInt("LevelStar" + star1Index.ToString(), 0);
                        if (starGet == 0)
                        {
                            canUnlock = false;
                        }
                    }
                    if (canUnlock
                        && totalStarNum >= DataManager.Instance.unlockStarNumList[unlockNum]
                        && !PlayerPrefs.HasKey("Unlock" + unlockNum.ToString()))
                    {
                        PlayerPrefs.SetInt("Unlock" + unlockNum.ToString(), 0);
                    }
                }
            }
            else
            {
                // Winning tutorial level -4 unlocks -3, and winning -3 unlocks level 0.
                if (DataManager.Instance.curLevelIndex == -4)
                {
                    PlayerPrefs.SetInt("Unlock" + (-3).ToString(), 0);
                }
                else if (DataManager.Instance.curLevelIndex == -3)
                {
                    PlayerPrefs.SetInt("Unlock" + (0).ToString(), 0);
                }
            }
            
            //解锁教学完成
			
			
			if(!PlayerPrefs.HasKey("FirstWin" + DataManager.Instance.curLevelIndex.ToString()))
			{
				// A marker key makes the first-win analytics event fire only once per level index.
				PlayerPrefs.SetInt("FirstWin" + DataManager.Instance.curLevelIndex.ToString(), 0);
				Platform.Flurry_LevelFirstWin(DataManager.Instance.curLevelIndex);
			}
			
			// Writes the unlock and first-win keys to disk right away.
			PlayerPrefs.Save();
		}
		
		// Runs after `CalculateStarNum` because the reward is scaled by `starNum`.
		GetRewardNum();
		
	}
	
	
	/// <summary>
	/// On a fail, this counts fail and death stats (for non-tutorial levels only) and returns with
	/// zero stars, skipping the completion event and the star save. A tutorial win gives 3 stars. A
	/// normal win gives one star each for health left above 0, bleeding (`errorVal`) within
	/// `levelBleedingList`, and time within `levelTimeList`.
	/// </summary>
	void CalculateStarNum()
	{
		starNum = 0;
		if(curPanelType == UIManager.UIPanelType.GameFail)
		{
            if(DataManager.Instance.curLevelIndex >= 0)
            {
                DataManager.Instance.TodayFailNum++;
                DataManager.Instance.DeathNum++;
            }
			return;
		}
        if (DataManager.Instance.curLevelIndex < 0)
        {
            starNum = 3;
        }
        else
        {
            DataManager.Instance.OperationCompletenum++;

            if(DataManager.Instance.finalHealth > 0)
                starNum++;

            if (errorVal <= DataManager.Instance.levelBleedingList[DataManager.Instance.curLevelIndex])
                starNum++;

            if (timeCostVal <= DataManager.Instance.levelTimeList[DataManager.Instance.curLevelIndex])
                starNum++;


            // Counts wins that finished with less than 800 health.
            if (DataManager.Instance.finalHealth < 800)
            {
                DataManager.Instance.LowHealthFinish++;
            }
        }
		
		Platform.Flurry_LevelComplete(DataManager.Instance.curLevelIndex);

		
		int oldStarNum = DataManager.Instance.GetLevelStar(DataManager.Instance.curLevelIndex);
		// Saves the best star count, so a worse replay never lowers a level's stars.
		DataManager.Instance.SetLevelStar(DataManager.Instance.curLevelIndex, Mathf.Max(oldStarNum,starNum));

	}
											   
	/// <summary>
	/// Clears `gotoNextStage` before loading the main menu, so the menu does not move on to the
	/// next stage.
	/// </summary>
	void OnHomeBtnClick(ButtonBase btnBase = null)
	{
        //不需要保存，因为UIFinish没有碰触UIMainUI实例
        DataManager.Instance.gotoNextStage = false;
		UIManager.Instance.LoadScence("MainUI");
	}
	
	/// <summary>
	/// Home and Try Again are wired on both panel types; OK is wired only on the win panel.
	/// </summary>
	protected override void InitAllButton()
	{
        ButtonBase btnBase = InitSingleButton(homeBtn);
		btnBase.OnClick = OnHomeBtnClick;
        btnBase.Init(false, true, true);

		if(curPanelType == UIManager.UIPanelType.GameWin)
		{
			btnBase = InitSingleButton(okBtn);
			btnBase.OnClick = OnOkBtnClick;
            btnBase.Init(false, true, true);
		}
		
		btnBase = InitSingleButton(tryAgainBtn);
		btnBase.OnClick = OnTryAgainBtnClick;
        btnBase.Init(false, true, true);
	}
	
	void GeneratePatientInfo(int index)
	{
        bool isMale = DiseaseMgr.Instance.patientIndex % 2 == 1;
        DataManager.Instance.patientSex = isMale ? "Male" : "Female";
        DataManager.Instance.patientName = GeneratePatientName(isMale);


        int strIndex = 0;
        if (index < 0)
        {
            if (index < -2)
                strIndex = 0;
            else
                strIndex = 34;
        }
        else
        {
            if (index % 4 == 3)
                strIndex = 48 + index / 4;
            else
                strIndex = index / 4 * 3 + index % 4;
        }

        DataManager.Instance.descriptionStr = GetDiseaseDescription(strIndex);
        DataManager.Instance.operationStr = GetOperationStr(strIndex);
	}
	
	/// <summary>
	/// Picks a random line from a family-name text resource and a random line from a male or female
	/// given-name text resource, then returns "given family". The integer `Random.Range` excludes
	/// its upper bound, so any line can be chosen.
	/// </summary>
	string GeneratePatientName(bool isMale)
	{
		TextAsset familyAsset = Resources.Load("FamilyName") as TextAsset;
		string[] familyNameList;
		familyNameList = familyAsset.text.Split('\n');
		
		string familyName = familyNameList[Random.Range(0,familyNameList.Length)];
		
		TextAsset givenNameAsset;
		if(isMale)
			givenNameAsset = Resources.Load("ManName") as TextAsset;
		else
			givenNameAsset = Resources.Load("WomanName") as TextAsset;
		string[] givenNameList;
		givenNameList = givenNameAsset.text.Split('\n');
		string givenName = givenNameList[Random.Range(0,givenNameList.Length)];
		
		givenNameList = null;
		familyNameList = null;
		givenNameAsset = null;
		familyAsset = null;
		
		return givenName + " " + familyName;
	}
	
	/// <summary>
	/// Returns line `strIndex` of the "DiseaseDescription" text; an index past the last line throws
	/// `IndexOutOfRangeException`.
	/// </summary>
	string GetDiseaseDescription(int strIndex)
	{
		TextAsset diseaseAsset = Resources.Load("DiseaseDescription") as TextAsset;
		string[] diseaseStrList;
		diseaseStrList = diseaseAsset.text.Split('\n');
		return diseaseStrList[strIndex];
	}

    /// <summary>
    /// Returns line `strIndex` of the "Operation" text, with the same bounds rule as the
    /// description.
    /// </summary>
    string GetOperationStr(int strIndex)
    {
        TextAsset operationAsset = Resources.Load("Operation") as TextAsset;
        string[] operationStrList;
        operationStrList = operationAsset.text.Split('\n');
        return operationStrList[strIndex];
    }

    /// <summary>
    /// First sets a default `patientIndex` from 1 to 10, then switches on index + 1, so level 0 is
    /// case 1 and tutorials -4 to -2 are cases -3 to -1. Where a disease has left and right
    /// variants, each side gets an even chance. An index with no case keeps the previous
    /// `curDiseaseType`.
    /// </summary>
    public void SelectDiseaseAndPatient(int index)
    {
        DiseaseMgr.Instance.patientIndex = Random.Range(1, 11);
        switch (index + 1)
        {
            case -3:
            case -2:
            case -1:
            case 1:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Heart_Change;
				// The tutorial levels and level 0 always use patient 1.
				DiseaseMgr.Instance.patientIndex = 1;
                break;
            case 13:
            case 31:
            case 36:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Heart_Change;
                break;
            case 38:
            case 47:
            case 63:
            case 64:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Brain_Change;
                break;
            case 3:
            case 9:
            case 44:
            case 53:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Appendix_Excise;
                break;
            case 17:
            case 24:
            case 33:
            case 42:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Pancreas_Excise;
                break;
            case 16:
            case 30:
            case 37:
            case 46:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Stomach_Change;
                break;
            case 11:
            case 20:
            case 25:
            case 58:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Spleen_Excise;
                break;
            case 2:
            case 7:
            case 8:
            case 22:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.ForeignBody;
                break;
            case 19:
            case 26:
            case 41:
            case 60:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Liver_Change;
                break;
            case 6:
            case 18:
            case 45:
            case 48:
                DiseaseMgr.Instance.curDiseaseType = Random.Range(0,2) == 0 ? DiseaseMgr.DiseaseType.Pelvis_Left_Change : DiseaseMgr.DiseaseType.Pelvis_Right_Change;
                break;
            case 14:
            case 27:
            case 51:
            case 56:
                DiseaseMgr.Instance.curDiseaseType = Random.Range(0,2) == 0 ? DiseaseMgr.DiseaseType.Kidney_Left_Excise : DiseaseMgr.DiseaseType.Kidney_Right_Excise;
                break;
            case 23:
            case 40:
            case 55:
            case 57:
                DiseaseMgr.Instance.curDiseaseType = Random.Range(0,2) == 0 ? DiseaseMgr.DiseaseType.Eyeball_Right_Change : DiseaseMgr.DiseaseType.Eyeball_Left_Change;
                break;
            case 28:
            case 34:
            case 54:
            case 59:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.GallBladder_Excise;
                break;
            case 10:
            case 21:
            case 32:
            case 50:
                DiseaseMgr.Instance.curDiseaseType = Random.Range(0,2) == 0 ? DiseaseMgr.DiseaseType.Ovary_Left_Excise : DiseaseMgr.DiseaseType.Ovary_Right_Excise;
                break;
            case 39:
            case 43:
            case 52:
            case 61:
                DiseaseMgr.Instance.curDiseaseType = DiseaseMgr.DiseaseType.Dachang_ForeignBody;
                break;
            case 5:
            case 12:
            case 15:
            case 35:
                DiseaseMgr.Instance.curDiseaseType = SelectLungOperationType();
               
                //肺切除只适合老头子型
                DiseaseMgr.Instance.patientIndex = Random.Range(0, 5) * 2 + 1;
                break;
            case 4:
            case 29:
            case 49:
            case 62:
                DiseaseMgr.Instance.curDiseaseType = SelectAmputationType();
                
                //截肢只适合男人
                DiseaseMgr.Instance.patientIndex = Random.Range(11, 13);
                
                break;
        }
    }

    /// <summary>
    /// Returns one of the four limb amputations with equal chance.
    /// </summary>
    private DiseaseMgr.DiseaseType SelectAmputationType()
    {
        switch (Random.Range(0, 4))
        {
            case 0:
                return DiseaseMgr.DiseaseType.ArmLeft_Amputation;
            case 1:
                return DiseaseMgr.DiseaseType.ArmRight_Amputation;
            case 2:
                return DiseaseMgr.DiseaseType.LegLeft_Amputation;
            default:
                return DiseaseMgr.DiseaseType.LegRight_Amputation;
        }
    }

    /// <summary>
    /// `Random.Range(0, 4)` yields 0 to 3, so one of the first four cut types is returned with
    /// equal chance.
    /// </summary>
    private DiseaseMgr.DiseaseType SelectLungOperationType()
    {
        switch (Random.Range(0, 4))
        {
            case 0:
                return DiseaseMgr.DiseaseType.LungLeftMin_Cut;
            case 1:
                return DiseaseMgr.DiseaseType.LungRightMin_Cut;
            case 2:
                return DiseaseMgr.DiseaseType.LungLeftMax_Cut;
            case 3:
                return DiseaseMgr.DiseaseType.LungRightMax_Cut;
            case 4:
                return DiseaseMgr.DiseaseType.LungLeft_Excise;
            case 5:
                return DiseaseMgr.DiseaseType.LungRight_Excise;
            default:
                return DiseaseMgr.DiseaseType.LungLeft_Excise;
        }
    }
	
	
	/// <summary>
	/// From tutorial -4, this moves to -3 and reloads the operation scene. From any other level it
	/// moves to the next index, skipping %4==3 slots, and tutorial -3 jumps straight to level 0. If
	/// that level is unlocked, it resets the run state, picks the disease, and checks energy and
	/// shop tools before spending energy and loading the scene for `levelTypeList`. Otherwise it
	/// returns to the main menu.
	/// </summary>
	void OnOkBtnClick(ButtonBase btnBase = null)
	{
        #region 教学关卡
        if (DataManager.Instance.curLevelIndex < -3)
        {
            DataManager.Instance.milliSecPast = 0;
            // After the increment only -3 can occur here, which the switch sends to the operation
            // scene.
            DataManager.Instance.curLevelIndex = DataManager.Instance.curLevelIndex + 1;
            DataManager.Instance.finishCTGame = false;
            DataManager.Instance.winCTGame = false;
            DataManager.Instance.isFirstIn = false;
            SetFlurryInfo();
            GeneratePatientInfo(DataManager.Instance.curLevelIndex);
            switch (DataManager.Instance.curLevelIndex)
            {
                case -4:
                case -3:
                    UIManager.Instance.LoadScence("OperationScence");
                    break;
            }
            return;
        }
        #endregion
		
		int nextLevelIndex = DataManager.Instance.curLevelIndex + 1;
		
		//过滤军事关卡
		if(nextLevelIndex % 4 == 3)
			nextLevelIndex++;
		
		if(DataManager.Instance.curLevelIndex == -3)	//如果赢了第一关教学，则直接开始第二关
		{
			nextLevelIndex = 0;
			DataManager.Instance.curLevelIndex = 0;
		}
		
		// Only whether the "Unlock" key exists is checked, not its value.
		if(PlayerPrefs.HasKey("Unlock" + nextLevelIndex.ToString()))	//如果解锁之后，则开始下一关
		{
			DataManager.Instance.milliSecPast = 0;
			DataManager.Instance.curLevelIndex = nextLevelIndex;
			DataManager.Instance.finishCTGame = false;
			DataManager.Instance.winCTGame = false;
			DataManager.Instance.isFirstIn = false;
			DiseaseMgr.Instance.foreignBodyNum = 3;
			DiseaseMgr.Instance.foreignBodyAppear = 0;
			
			SelectDiseaseAndPatient(nextLevelIndex);
						
			// The level index and disease have already been switched when the Energy or Warning
			// panel stops the start here.
			if (DataManager.Instance.EnergyNum < 1)
			{
				UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Energy);
				return;
			}

            List<DataManager.ShopToolType> shoptoolNotEnough = DataManager.Instance.CheckShopToolNum();

            if (shoptoolNotEnough.Count != 0)
            {
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Warning);
                return;
            }

			
			SetFlurryInfo();
			DataManager.Instance.TotalOperationNum++;
            // Energy is spent only after both checks pass.
            DataManager.Instance.EnergyNum--;
            GeneratePatientInfo(nextLevelIndex);

            if (nextLevelIndex % 4 == 3)
            {
                UIManager.Instance.LoadScence("BattleFieldHospital");
                return;
            }
            // Maps the level to an index in the list that has no %4==3 slots: next level 5 gives
            // 1*3 + 1 = 4. A `levelTypeList` value other than 1, 2 or 3 loads no scene.
            int levelIndex = nextLevelIndex / 4 * 3 + nextLevelIndex % 4;
            
			
			switch(DataManager.Instance.levelTypeList[levelIndex])
            {
                case 1:
                    UIManager.Instance.LoadScence("CTRoom");
                    break;
                case 2:
                    UIManager.Instance.LoadScence("ElevatorScence");
                    break;
                case 3:
                    UIManager.Instance.LoadScence("Ambulance");
                    break;
            }
			
		}
		else
		{
            //当前关卡是否获准进入下一关	
            if (curPanelType == UIManager.UIPanelType.GameWin)
            {
                // Only a win asks the main menu to go on to the next stage.
                DataManager.Instance.gotoNextStage = true;	
            }				
			UIManager.Instance.LoadScence("MainUI");
		}
		
	}
	
	/// <summary>
	/// Sends a level-start event, plus a first-play event once per level through a marker key;
	/// tutorial level -2 sends neither.
	/// </summary>
	void SetFlurryInfo()
	{
        if (DataManager.Instance.curLevelIndex == -2)
            return;
		Platform.Flurry_LevelStart(DataManager.Instance.curLevelIndex);
		//统计关卡第一次玩的数据
		string firstPlayKey = "FirstPlay" + DataManager.Instance.curLevelIndex.ToString();
		if(!PlayerPrefs.HasKey(firstPlayKey))
		{
			Platform.Flurry_LevelFirstPlay(DataManager.Instance.curLevelIndex);
			PlayerPrefs.SetInt(firstPlayKey,0);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Tutorial levels (-2 and below) restart free: -2 reloads the CT room and the others reload
	/// the operation scene. Other levels need energy and enough shop tools, spend one energy, reset
	/// the foreign-body counters, and reload the current scene, except that the operation scene
	/// goes back to the CT room.
	/// </summary>
	void OnTryAgainBtnClick(ButtonBase btnBase)
	{
        DataManager.Instance.milliSecPast = 0;
        if(DataManager.Instance.curLevelIndex <= -2)
        {
            UIManager.Instance.LoadScence(DataManager.Instance.curLevelIndex == -2 ? "CTRoom" : "OperationScence");

            Platform.Flurry_LevelStart(DataManager.Instance.curLevelIndex);
            return;
        }
		
		if (DataManager.Instance.EnergyNum < 1)
		{
			UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Energy);
			return;
		}
		

        List<DataManager.ShopToolType> shoptoolNotEnough = DataManager.Instance.CheckShopToolNum();

        if (shoptoolNotEnough.Count != 0)
        {
            UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Warning);
            return;
        }
		
		Platform.Flurry_LevelStart(DataManager.Instance.curLevelIndex);
		DataManager.Instance.winCTGame = false;
		DataManager.Instance.finishCTGame = false;
		DataManager.Instance.TotalOperationNum++;
        DataManager.Instance.EnergyNum--;

		DiseaseMgr.Instance.foreignBodyAppear = 0;
		DiseaseMgr.Instance.foreignBodyNum = 3;
		
		
		if(Application.loadedLevelName == "OperationScence")
		{
			UIManager.Instance.LoadScence("CTRoom");
		}
		else
			UIManager.Instance.LoadScence(Application.loadedLevelName);
	}
	
	/// <summary>
	/// Reveals the earned stars one at a time, `starAniInterval` apart, swapping each sprite to
	/// "xing" and playing its "Star" animation; stars beyond `starNum` stay unchanged.
	/// </summary>
	IEnumerator ShowStar()
	{
		yield return new WaitForSeconds(starAniInterval);
		canDisplay =true;
		if(starNum > 0)
		{
			starList[0].spriteName = "xing";
			starList[0].gameObject.animation.Play("Star");
		}
		
		yield return new WaitForSeconds(starAniInterval);
		
		if(starNum > 1)
		{
			starList[1].spriteName = "xing";
			starList[1].gameObject.animation.Play("Star");
		}
		
		yield return new WaitForSeconds(starAniInterval);
		
		if(starNum > 2)
		{
			starList[2].spriteName = "xing";
			starList[2].gameObject.animation.Play("Star");
		}
		
	}
	
	/// <summary>
	/// A fail gets no cash. A win gets the level reward scaled by stars out of three: a reward of
	/// 300 with 2 stars gives (int)(600 / 3.0) = 200. The amount is added to `CashNum` at once,
	/// before the label finishes counting.
	/// </summary>
	void GetRewardNum()
	{
		rewardNum = ParseRewardText();
		if(rewardNum < 0)
		{
			Debug.Log("Parse Level Reward Text Fail....");
		}
		
		if(curPanelType == UIManager.UIPanelType.GameFail)
		{
			rewardNum = 0;
		}
		else
			rewardNum = (int)(starNum * rewardNum / 3.0f );
				
		DataManager.Instance.CashNum += rewardNum;

	}
	
	/// <summary>
	/// Tutorials return 0. Otherwise it reads the integer on line `curLevelIndex` of "LevelReward",
	/// returns -1 if the file has too few lines, and `int.Parse` throws if the line is not a
	/// number.
	/// </summary>
	int ParseRewardText()
	{
        if (DataManager.Instance.curLevelIndex < 0)
            return 0;
		TextAsset textAsset = Resources.Load("LevelReward") as TextAsset;
		string[] rewardLines;
		rewardLines = textAsset.text.Split('\n');
		if(rewardLines.Length < DataManager.Instance.curLevelIndex + 1)
		{
			return -1;
		}
		return int.Parse(rewardLines[DataManager.Instance.curLevelIndex]);		
	}
}
