/*
 * Confirms giving up a level: Yes opens the GameFail panel and No closes this dialog.
 */
using UnityEngine;

public class UIGiveUpConfirm : UIPanelFunc 
{
	public GameObject yesBtn;
	public GameObject noBtn;
	
	protected override void PanelStart ()
	{
		// Scales the dialog in over 0.2 s.
		StartTweenScale(0.2f, null);
		
		InitAllButton();
	}
	
	protected override void InitAllButton()
	{
        ButtonBase btnBase = InitSingleButton(yesBtn);
		btnBase.OnClick = OnYesBtnClick;
        btnBase.Init(false, true, true);

        btnBase = InitSingleButton(noBtn);
		btnBase.OnClick = OnNoBtnClick;
        btnBase.Init(false, true, true);

	}
	
	void OnYesBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.GameFail);
	}
	
	void OnNoBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.GiveUpComfirm);
	}
}
