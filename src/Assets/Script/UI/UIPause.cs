/*
 * Pause menu with resume, settings and give-up buttons, showing the feature view while open and
 * hiding it on destroy. With a negative curLevelIndex, the tutorial panel drops to depth 0 while
 * paused and returns to 100 on resume.
 */
using UnityEngine;

public class UIPause : UIPanelFunc 
{
	public GameObject resumeBtn;
	public GameObject settingBtn;
	public GameObject giveUpBtn;
	
	protected override void PanelStart()
	{
		StartTweenScale();
		InitAllButton();

		if (DataManager.Instance.curLevelIndex < 0)
		{
			UITutorial.Instance.Depth = 0;
		}
		
		Platform.ShowFeatureView();
	}

	protected override void InitAllButton()
	{
		ButtonBase tmpButton = UIPanelFunc.InitSingleButton(resumeBtn);
		tmpButton.OnClick = OnResumeBtnClick;
		tmpButton.Init(false, true, true);

		tmpButton = UIPanelFunc.InitSingleButton(settingBtn);
		tmpButton.OnClick = OnSettingBtnClick;
		tmpButton.Init(true, true, true);

		tmpButton = UIPanelFunc.InitSingleButton(giveUpBtn);
		tmpButton.OnClick = OnGiveUpBtnClick;
		tmpButton.Init(true, true, true);
	}

	void OnResumeBtnClick(ButtonBase btnBase = null)
	{
		if (DataManager.Instance.curLevelIndex < 0)
		{
			UITutorial.Instance.Depth = 100;
		}

		// Restores game speed, and restarts the playing timer only if UIPlaying's oldTimerState is
		// set and a tutorial instance exists.
		Time.timeScale = 1;
		if (UIPlaying.Instance.oldTimerState &&  UITutorial.Instance != null)
		{
            UIPlaying.Instance.StartTimer();
		}
		UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Pause);
	}

	protected override void OnEscapeKeyBtnClick()
	{
		OnResumeBtnClick();
	}

	void OnSettingBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Setting);
	}

	void OnGiveUpBtnClick(ButtonBase BtnBase)
	{
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.GiveUpComfirm);
	}

	void OnDestroy()
	{
		Platform.HideFeatureView();
	}
}
