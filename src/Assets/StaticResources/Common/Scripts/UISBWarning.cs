/*
 * Runs a yes/no prompt about advice: Yes turns advice off in UIPlaying, logs the choice through
 * Platform and closes the panel, while No undoes a pending cut and turns advice back on. Both
 * buttons are found under the first child in PanelStart.
 */
using UnityEngine;

public class UISBWarning : UIPanelFunc {

	private GameObject yesBtn;
	private GameObject noBtn;
	
	protected override void PanelStart ()
	{
		Transform child = transform.GetChild(0);
		yesBtn = child.Find("YesBtn").gameObject;
		noBtn = child.Find("NoBtn").gameObject;
		InitAllButton();
	}
	
	protected override void InitAllButton ()
	{
		ButtonBase buttonScript = InitSingleButton(yesBtn);
		buttonScript.OnClick = OnYesBtnClick;
		buttonScript.Init(false, true, true);
		
		buttonScript = InitSingleButton(noBtn);
		buttonScript.OnClick = OnNoBtnClick;
		buttonScript.Init(false, true, true);
	}

	private void OnYesBtnClick(ButtonBase btnBase)
	{
		UIPlaying.Instance.needAdvice = false;
		Platform.Flurry_AbandonAdvice(DataManager.Instance.curLevelIndex);
		OnEscapeKeyBtnClick();
	}

	/// <summary>
	/// A stored wound during the CutOpen advice is rolled back by restoring health, bleeding and
	/// knife count and destroying the wound object; the undo data is cleared in either case.
	/// </summary>
	private void OnNoBtnClick(ButtonBase btnBase)
	{
		if(DataManager.Instance.undoWound != null && UIPlaying.Instance.adviceIndex == (int)UIPlaying.AdviceType.CutOpen)
		{
			UIPlaying.Instance.CurHalth += DataManager.Instance.undoHealth;
			UIPlaying.Instance.LoseHealthVal -= DataManager.Instance.undoBleeding;
			DataManager.Instance.knifeTimes--;
			Destroy(DataManager.Instance.undoWound);
		}
		DataManager.Instance.undoHealth = 0;
		DataManager.Instance.undoBleeding = 0;
		DataManager.Instance.undoWound = null;
		UIPlaying.Instance.needAdvice = true;
		UIPlaying.Instance.OnToolCancelBtnClick(btnBase);
		OnEscapeKeyBtnClick();
	}
}
