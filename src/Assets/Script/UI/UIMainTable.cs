/*
 * Runs the home screen, whose buttons open other panels and whose labels show cash, energy and a
 * sale countdown. PanelStart shows a FakeLoading overlay. PanelUpdate hides it once
 * Platform.GetTimeLeft() turns negative and starts a coroutine that may open the tutorial, daily
 * bonus, a full-screen ad or the sale panel. That coroutine then starts a one-second timer for
 * energy and the sale clock. DataManager's cash and energy events animate the labels over about a
 * second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMainTable : UIPanelFunc 
{
	public GameObject shopBtn;
	public GameObject energeyBtn;
	public GameObject cashBtn;
	public GameObject playerProfileBtn;
	public GameObject patientProfileBtn;
	public GameObject moreGameBtn;
    public GameObject settingBtn;
    public GameObject dailyBonusBtn;
	public GameObject saleBtn;
	public GameObject ganTanHao;

	public UILabel energyTimeLabel;
	public UILabel energyNumLabel;
	public UILabel saleTimeLabel;

	public UISprite medalSprite;

	public UISprite saleBackSprite;
	public UISprite saleFontSprite;
	public UILabel cashNum;

	GameObject fakeLoading;

	bool showAds;
	bool canShowSale;

	public UISprite moreGameSprite;

	bool isCashChange;
	bool isEnergyChange;
	/// <summary>
	/// Animation progress from 0 to 1; the start fields hold the value shown before the change.
	/// </summary>
	float cashCeof;
	float energyCeof;
	float startCash;
	float startEnergy;

	/// <summary>
	/// Opens the daily bonus and clears canShowSale in three cases: first play is over,
	/// IsFirstBackMainTable is set and no panel is open; or on a first arrival while offline; or
	/// when the server day differs from the last bonus day.
	/// </summary>
	void ShowDailyBonuse()
	{
		showAds = true;
		if (!DataManager.Instance.IsFirstPlay && DataManager.Instance.IsFirstBackMainTable && UIManager.Instance.PanelNum == 0)
		{
			DataManager.Instance.IsFirstBackMainTable = false;
			DataManager.Instance.showSale = true;
			OnDailBonusBtnClick();
			showAds = false;
			canShowSale = false;
		}
		if (!DataManager.Instance.isFirstIn || DataManager.Instance.IsFirstPlay) 
		{
			return;
		}
		DataManager.Instance.IsFirstBackMainTable = false;
		
		if (!Platform.IsNetworkAccess())
		{
			OnDailBonusBtnClick();
			showAds = false;
			canShowSale = false;
			return;
		}

		// A negative server time skips the day check.
		if (DataManager.TimeSec.ServerTime < 0)
		{
			return;
		}

		// Integer division drops the partial day; any difference from the saved day, earlier or
		// later, opens the bonus.
		long serverDay = DataManager.TimeSec.ServerTime / DataManager.SecOfOneDay;
		int timeSpan = (int)(serverDay - DataManager.Instance.LastGetBonusDay);
		Debug.Log("Span:" + timeSpan);
		if (timeSpan != 0)
		{
			OnDailBonusBtnClick();
			showAds = false;
			canShowSale = false;
		}
	}

	protected override void PanelStart()
	{
		if (DataManager.Instance.isFirstIn)
		{
			AudioManager.Instance.InitialAudio();
		}
		
		Platform.GetServerTime();

		DataManager.Instance.ResetShopToolUsedState();

		fakeLoading = transform.Find("FakeLoading").gameObject;
		fakeLoading.SetActiveRecursively(true);
		InitAllButton();

		// Restores normal speed, since the label animation uses scaled Time.deltaTime.
		Time.timeScale = 1f;

		if (AchievementMgr.Instance.HasNewAchievementFinish())
		{
			ganTanHao.active = true;
			ganTanHao.animation["GanTanAni"].wrapMode = WrapMode.Loop;
			ganTanHao.animation.Play();
		}
		else
		{
			ganTanHao.active = false;
		}

		AchievementMgr.Instance.canChange = true;

		// The flag is consumed and level select opens at once.
		if (DataManager.Instance.gotoNextStage)
		{
			DataManager.Instance.gotoNextStage = false;
			OnPatientProfileBtnClick();
		}

	}

	/// <summary>
	/// canShowSale starts true and each popup that opens clears it, so the sale shows only if
	/// nothing else did. A first arrival always clears it. Otherwise the ShowSaleHomeDay key limits
	/// the sale to one automatic showing per day. isFirstIn is cleared last, so later returns take
	/// the other paths.
	/// </summary>
	IEnumerator ShowScreenSmallOnGameStart()
	{
		yield return new WaitForEndOfFrame();
		
		canShowSale = true;

		PrepareTutorial();

		ShowDailyBonuse();


		AudioManager.Instance.PlayMusic(AudioManager.AudioType.M_MainTable);
		if (Platform.IsFullScreenSmallReady() && DataManager.Instance.isFirstIn)
		{
			Platform.ShowFullScreenSmall();
			canShowSale = false;
			if (!DataManager.Instance.IsFirstPlay)
			{
				Platform.ShowFeatureView();
			}
		}
		else if (DataManager.Instance.isFirstIn)
		{
			canShowSale = false;
		}

		// Starts the one-second energy and sale refresh.
		InvokeRepeating("SetEnergyTime", 0, 1);
		

		if (!DataManager.Instance.isFirstIn && !DataManager.Instance.SaleTimeOver)
		{
			long today = DataManager.TimeSec.Today;
			if (!PlayerPrefs.HasKey("ShowSaleHomeDay"))
			{
				PlayerPrefs.SetString("ShowSaleHomeDay", today.ToString());
				PlayerPrefs.Save();
			}
			else
			{
				long oldDay = long.Parse(PlayerPrefs.GetString("ShowSaleHomeDay"));
				if (today != oldDay)
				{
					PlayerPrefs.SetString("ShowSaleHomeDay", today.ToString());
					PlayerPrefs.Save();
				}
				else
				{
					canShowSale = false;
				}
			}
		}

		if (canShowSale)
		{
			OnSaleBtnClick(null);
		}
		DataManager.Instance.isFirstIn = false;
	}	

	void PrepareTutorial()
	{
		if (UIManager.Instance.IsFirstPlay)
		{
			UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Tutorial);

			UITutorial.Instance.ShowWelcom();
			UITutorial.Instance.SetDisplayBtn(patientProfileBtn, UITutorial.DisplayBtnType.SelectLevelBtn);
			UITutorial.Instance.curTutorialStep = UITutorial.TutorialStep.Welcome;
		}
	}

	/// <summary>
	/// A negative LocalTimeSpan restarts the sale clock from now and persists it. Remaining seconds
	/// split into 172800-second blocks: the count becomes curSaleIndex and the remainder shows as
	/// hours 0 to 47. For 180000 seconds left, the index is 1 and the label reads 02:00:00.
	/// </summary>
	void SetSaleTime()
	{
		// Runs every tick while no panel is open and first play is over.
		if ((UIManager.Instance.PanelNum == 0) && !UIManager.Instance.IsFirstPlay)
		{
			Platform.ShowFeatureView();
		}
		if (DataManager.Instance.SaleTimeOver)
		{
			SetSaleTimeOverState();
			return;
		}
		if (DataManager.TimeSec.LocalTimeSpan < 0)
		{
			DataManager.FirstStartTime = DataManager.TimeSec.LocalTime;
			PlayerPrefs.SetString("StartTime", DataManager.FirstStartTime.ToString());
			PlayerPrefs.Save();
		}

		if (DataManager.TimeSec.LocalTimeSpan > DataManager.Instance.SaleTime)
		{
			SetSaleTimeOverState();
		}
		else
		{
			DataManager.Instance.leftSaleTime = (int)(DataManager.Instance.SaleTime - DataManager.TimeSec.LocalTimeSpan);
			DataManager.Instance.curSaleIndex = DataManager.Instance.leftSaleTime / 172800;
			int tmp = DataManager.Instance.leftSaleTime % 172800;
			int hour = tmp / 3600;
			int minute = (tmp % 3600) / 60;
			int second = tmp % 60;
			saleTimeLabel.text = hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00");
		}
	}

	void SetSaleTimeOverState()
	{
		saleBtn.SetActiveRecursively(false);
	}

	/// <summary>
	/// At the maximum, the last-give time follows now so counting starts when energy drops, and the
	/// label hides. Otherwise only whole intervals are added and the last-give time advances by
	/// them, keeping partial progress. With a 300-second interval and 700 seconds elapsed, energy
	/// rises 2, the time is set 100 seconds back and the label reads 03:20.
	/// </summary>
	void SetEnergyTime()
	{
		SetSaleTime();

	
		if (DataManager.Instance.EnergyNum >= DataManager.MaxEnergyNum)
		{
			energyTimeLabel.text = 10.ToString("00") + ":" + 0.ToString("00");
			DataManager.Instance.LastGiveEnergyTime = DataManager.TimeSec.LocalTime;
			if (energyTimeLabel.enabled)
			{
				energyTimeLabel.enabled = false;
			}
			return;
		}

		if (!energyTimeLabel.enabled)
		{
			energyTimeLabel.enabled = true;
		}

		long oldTime = DataManager.TimeSec.LocalTime - DataManager.Instance.LastGiveEnergyTime;
		// A negative elapsed time restarts the count from now.
		if (oldTime < 0)
		{
			DataManager.Instance.LastGiveEnergyTime = DataManager.TimeSec.LocalTime;
			oldTime = 0;
		}
		int energySpan = (int)(oldTime / DataManager.EnergyInterval);
		int leftTime = DataManager.EnergyInterval - (int)(oldTime % DataManager.EnergyInterval);
		if (energySpan > 0)
		{
			DataManager.Instance.EnergyNum = Mathf.Min(DataManager.Instance.EnergyNum + energySpan, DataManager.MaxEnergyNum);
			DataManager.Instance.LastGiveEnergyTime = DataManager.TimeSec.LocalTime - (int)(oldTime % DataManager.EnergyInterval);
		}

		int minu = leftTime / 60;
		int seco = leftTime % 60;
		energyTimeLabel.text = minu.ToString("00") + ":" + seco.ToString("00");
	}

	protected override void InitAllButton()
	{
		ButtonBase tmpButton = UIPanelFunc.InitSingleButton(shopBtn);
		tmpButton.OnClick = OnShopBtnClick;
		tmpButton.Init(true, true, true);

		tmpButton = UIPanelFunc.InitSingleButton(energeyBtn);
		tmpButton.OnClick = OnEnergyBtnClick;
		tmpButton.Init(true, true, true);

		tmpButton = UIPanelFunc.InitSingleButton(cashBtn);
		tmpButton.OnClick = OnCashBtnClick;
		tmpButton.Init(true, true, true);

		tmpButton = UIPanelFunc.InitSingleButton(playerProfileBtn);
		tmpButton.OnClick = OnPlayerProfileBtnClick;
		tmpButton.Init(true, true, true);

		tmpButton = UIPanelFunc.InitSingleButton(patientProfileBtn);
		tmpButton.OnClick = OnPatientProfileBtnClick;
		tmpButton.Init(true, true, true);

        

        tmpButton = UIPanelFunc.InitSingleButton(moreGameBtn);
        tmpButton.OnClick = OnMoreGameBtnClick;
        tmpButton.Init(false, true, true);

		tmpButton = UIPanelFunc.InitSingleButton(settingBtn);
        tmpButton.OnClick = OnSettingBtnClick;
        tmpButton.Init(true, true, true);

		tmpButton = UIPanelFunc.InitSingleButton(dailyBonusBtn);
		tmpButton.OnClick = OnDailBonusBtnClick;
		tmpButton.Init(true, true, true);

		// The sale button is wired only while the sale runs; otherwise it is hidden.
		if (!DataManager.Instance.SaleTimeOver)
		{
			tmpButton = UIPanelFunc.InitSingleButton(saleBtn);
			tmpButton.OnClick = OnSaleBtnClick;
			tmpButton.Init(true, true, true);
		}
		else
		{
			SetSaleTimeOverState();
		}

		
		cashNum.text = DataManager.Instance.CashNum.ToString();
		energyNumLabel.text = DataManager.Instance.EnergyNum.ToString() + "/" + DataManager.MaxEnergyNum.ToString();

		// Removed again in OnDisable.
		DataManager.Instance.OnCashChange += this.OnCashChange;
		DataManager.Instance.OnEnergyChange += this.OnEnergyChange;
		isEnergyChange = false;
		isCashChange = false;

		
		// The MoreGame key, written when that button is used online, selects the visited sprite.
		if (PlayerPrefs.HasKey("MoreGame"))
		{
			moreGameSprite.spriteName = "moregame_02";
		}
		else
		{
			moreGameSprite.spriteName = "moregame_01";
		}

        SetMedal();
	}

    /// <summary>
    /// One medal step per 24 stars, capped at 7: 50 stars give Medal2, 200 give Medal7, and under
    /// 24 hides the medal.
    /// </summary>
    void SetMedal()
    {
        int medalLevel = Mathf.Min( DataManager.Instance.TotalStarNum / 24, 7);
        if (medalLevel == 0)
        {
            medalSprite.gameObject.active = false;
            return;
        }

        medalSprite.gameObject.active = true;
        medalSprite.spriteName = "Medal" + medalLevel;
    }

	void OnShopBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Shop);
	}

	void OnEnergyBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Energy);
	}

	void OnCashBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Cash);
	}

	void OnPlayerProfileBtnClick(ButtonBase btnBase)
	{
		AchievementMgr.Instance.GetAchievementState();
		ganTanHao.active = false;
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.PlayerProfile);
	}

	void OnPatientProfileBtnClick(ButtonBase btnBase = null)
	{
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.LevelSelect);
	}

	void OnMoreGameBtnClick(ButtonBase btnBase)
	{
		// Offline it does nothing; otherwise it records the visit before opening.
		if (Platform.IsNetworkAccess())
		{
			moreGameSprite.spriteName = "moregame_02";
			PlayerPrefs.SetInt("MoreGame", 0);
			PlayerPrefs.Save();
			Platform.ShowMoreGames();
		}
	}

    void OnSettingBtnClick(ButtonBase btnBase)
    {
        UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Setting);
    }

	void OnDailBonusBtnClick(ButtonBase btnBase = null)
	{

		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.DailyBonus);
	}

	void OnSaleBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Sale);
	}

	/// <summary>
	/// Escape here opens the exit panel instead of closing this one.
	/// </summary>
	protected override void OnEscapeKeyBtnClick()
	{
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Exit);
	}

	protected override void PanelUpdate()
	{
		// Once the overlay is hidden this test fails, so the coroutine starts once per panel
		// start.
		if (fakeLoading.active && Platform.GetTimeLeft() < 0)
		{
			fakeLoading.SetActiveRecursively(false);
			StartCoroutine(ShowScreenSmallOnGameStart());
		}

		if (isCashChange)
		{
			// The target is read live from DataManager and the int cast truncates: from 100 to 150
			// at progress 0.5 shows 125.
			cashCeof += Time.deltaTime;
			if (cashCeof > 1f)
			{
				cashCeof = 1f;
				isCashChange = false;
			}

			cashNum.text = ((int)Mathf.Lerp(startCash, DataManager.Instance.CashNum, cashCeof)).ToString();
		}
		if (isEnergyChange)
		{
			energyCeof += Time.deltaTime;
			if (energyCeof > 1f)
			{
				energyCeof = 1f;
				isEnergyChange = false;
			}

			energyNumLabel.text = ((int)Mathf.Lerp(startEnergy, DataManager.Instance.EnergyNum, energyCeof)).ToString() 
					+ "/" + DataManager.MaxEnergyNum.ToString();
		}
	}

	/// <summary>
	/// Each change restarts the animation from the passed value, even mid-animation.
	/// </summary>
	void OnEnergyChange(float startVal)
	{
		isEnergyChange = true;
		energyCeof = 0.0f;
		startEnergy = startVal;
	}
	void OnCashChange(float startVal)
	{
		isCashChange = true;
		cashCeof = 0.0f;
		startCash = startVal;

	}
	void OnDisable()
	{
		// Stops DataManager calling into this panel after it is disabled.
		DataManager.Instance.OnCashChange -= this.OnCashChange;
		DataManager.Instance.OnEnergyChange -= this.OnEnergyChange;
	}
}
