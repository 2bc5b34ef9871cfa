/*
 * Shows a timed sale offer: PanelStart wires the buy and close buttons, hides the feature view,
 * plays the tool animation and calls SetSaleTime every second. SetSaleTime refreshes the shown
 * tool whenever DataManager's sale index changes and writes the remaining time, and OnDestroy
 * shows the feature view again once no panels remain.
 */
using UnityEngine;
using System.Collections;

public class UISale : UIPanelFunc {

	public UISprite toolSprite;
	public GameObject buyBtn;
	public GameObject crossBtn;
	public UILabel toolNameLabel;
	public UILabel saleTimeLabel;
	private int oldSaleIndex;

	protected override void PanelStart ()
	{
		InitAllButton();

		StartCoroutine(PlayToolSpriteTween());
		Platform.Flurry_LTOShow(4 - DataManager.Instance.curSaleIndex);
		oldSaleIndex = -1;
		Platform.HideFeatureView();
		InvokeRepeating("SetSaleTime", 0, 1);
	}
	protected override void InitAllButton ()
	{
		ButtonBase buttonScript = InitSingleButton(buyBtn);
		buttonScript.OnClick = OnBuyBtnClick;
		buttonScript.Init(false, true, true);
		
		buttonScript = InitSingleButton(crossBtn);
		buttonScript.OnClick = OnCrossBtnClick;
		buttonScript.Init(false, true, true);
	}

	IEnumerator PlayToolSpriteTween()
	{
		yield return new WaitForSeconds(0.2f);
		toolSprite.animation.Play("SaleBtnAni");
	}
	private void OnBuyBtnClick(ButtonBase btnBase)
	{
		Platform.Flurry_LTOBuy(4 - DataManager.Instance.curSaleIndex);
		Platform.Billing(13 - oldSaleIndex);
	}
	
	private void OnCrossBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Sale);
	}
	
	private void SetCurSaleTool()
	{
		// Clamping keeps 4 minus the index within 0 to 4 for both lookup arrays.
		oldSaleIndex = Mathf.Clamp(oldSaleIndex,0, 4);
		toolNameLabel.text = Platform.saleToolDes[4-oldSaleIndex];
		toolSprite.spriteName = Platform.saleToolName[4-oldSaleIndex];
		toolSprite.animation.Play("SaleBtnAni");
	}

	private void SetSaleTime()
	{
		if(oldSaleIndex != DataManager.Instance.curSaleIndex)
		{
			oldSaleIndex = DataManager.Instance.curSaleIndex;
			SetCurSaleTool();
		}
		// The time wraps at 172800 and is split into hours, minutes and seconds; 3725 shows as
		// 01:02:05, and hours can reach 47.
		int time = DataManager.Instance.leftSaleTime%172800;
		int hour = time/3600;
		int minute = time%3600/60;
		int second = time%60;
		saleTimeLabel.text = hour.ToString("00")+":"+minute.ToString("00")+":"+second.ToString("00");
	}

	void OnDestroy()
	{
		if(UIManager.Instance.PanelNum == 0)
		{
			Platform.ShowFeatureView();
		}
	}
}
