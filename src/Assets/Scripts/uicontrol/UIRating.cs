/*
 * Shows the rating prompt with a page sound and a scale tween. Yes calls Platform.Rating and then
 * closes the panel; No and the cross button only close it.
 */
using UnityEngine;

public class UIRating : UIPanelFunc {

	public GameObject yesBtn;
	public GameObject noBtn;
	public GameObject crossBtnClick;
	/// <summary>
	/// The cross button and the No button do the same thing, so both just disable the Rating panel.
	/// </summary>
	private void OnCrossBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Rating);
	}
	private void OnYesBtnClick (ButtonBase btnBase)
	{
		Platform.Rating();
		UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Rating);
	}
	private void OnNoBtnClick (ButtonBase btnBase)
	{
		UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Rating);
	}
	
	protected override void InitAllButton ()
	{
		ButtonBase	tempBase;
		tempBase = InitSingleButton ( yesBtn );//这里初始化
		tempBase.OnClick = OnYesBtnClick;
		tempBase.Init ( false, true, true );
		
		tempBase = InitSingleButton ( noBtn );//这里初始化
		tempBase.OnClick = OnNoBtnClick;
		tempBase.Init ( false, true, true );

		tempBase = InitSingleButton ( crossBtnClick );//这里初始化
		tempBase.OnClick = OnCrossBtnClick;
		tempBase.Init ( false, true, true );
	}
	protected override void PanelStart ()
	{
		this.StartTweenScale ( 0.2f );
		InitAllButton ();
		AudioManager.Instance.PlaySound ( AudioManager.AudioType.S_Page );
	}
}
