/*
 * Offers to unlock the current level for cash when stars fall short; on yes it deducts the price
 * and writes the level's Unlock key.
 */
using UnityEngine;

public class UINotice : UIPanelFunc 
{
	const int starPrice = 200;
	public GameObject yesBtn;
	public GameObject noBtn;
	public UILabel noticeLabel;

	int starNumNeedToBuy;
	int totalPrice;
	
	protected override void PanelStart()
	{
		InitAllButton();
		StartTweenScale(0.1f);

		//calculate stars number
		starNumNeedToBuy = DataManager.Instance.unlockStarNumList[DataManager.Instance.curLevelIndex] - DataManager.Instance.TotalStarNum;
		// Each missing star costs 200 on top of a flat 500: 3 missing stars give 1100, and no
		// shortfall gives 500.
		totalPrice = Mathf.Max(0, starNumNeedToBuy * starPrice) + 500;
		// The text uses NGUI color codes: black text, the price in green, and [-] restoring the
		// previous color.
		noticeLabel.text = ahead + totalPrice.ToString() + behind;

	}

	string ahead = "[000000]"
				 + "Your stars are not enough to unlock the stage."
				 + System.Environment.NewLine
				 + "Do you want to spend "
				 + "[00ff00]";
	string behind = "[-] "
				  + "to unlock it right now?";

	protected override void InitAllButton()
	{
		ButtonBase tmpButton = UIPanelFunc.InitSingleButton(yesBtn);
		tmpButton.OnClick = OnYesBtnClick;
		tmpButton.Init(false, true, true);

		tmpButton = UIPanelFunc.InitSingleButton(noBtn);
		tmpButton.OnClick = OnNoBtnClick;
		tmpButton.Init(false, true, true);
	}

	void OnYesBtnClick(ButtonBase btnBase)
	{
		// Without enough cash the cash panel opens and this notice stays open.
		if (DataManager.Instance.CashNum < totalPrice)
		{
			UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Cash);
		}
		else
		{
			DataManager.Instance.CashNum -= totalPrice;
			PlayerPrefs.SetInt("Unlock" + DataManager.Instance.curLevelIndex, 0);
			PlayerPrefs.Save();
			// A waiting level cell gets its Index reassigned to the unlocked level, and the
			// reference is then dropped.
			if (DataManager.Instance.singleLevel != null)
			{
				DataManager.Instance.singleLevel.Index = DataManager.Instance.curLevelIndex;
				DataManager.Instance.singleLevel = null;
			}
			// The base escape handler closes this panel.
			OnEscapeKeyBtnClick();
		}
	}

	void OnNoBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Notice);
	}
}
