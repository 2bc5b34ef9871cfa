/*
 * Shows the player's completed operations, rescues and deaths, each as a fraction of the total
 * operation count from DataManager, and closes the panel through UIManager when the cross button
 * is clicked.
 */
using UnityEngine;

public class UIPlayerProfile : UIPanelFunc {
	
	//============== UI PUBLIC ATTRIBUTES =====================
	public GameObject crossBtn;
	public UILabel operationCompletLabel;
	public UILabel rescueCompleteLabel;
	public UILabel deathLabel;
	public UIPanel scrollViewPanel;
	public UIScrollView scrollView;
	//==========================================================
	
	#region implemented abstract members of UIPanelFunc
	protected override void PanelStart()
	{
		InitAllButton();
		StartTweenScale(0.2f, null);
		Platform.HideFeatureView();
	}
	
	protected override void InitAllButton()
	{
		ButtonBase btn	=	InitSingleButton(crossBtn);
		btn.OnClick	=	OnCrossBtnClick;
		btn.Init(false, true, true);
		
		// The labels are filled once here, during button setup; nothing in this panel refreshes
		// them afterwards.
		UpdateData();
	}
	
	private void UpdateData()
	{
		// All three labels share this denominator, so with 12 operations in total and 5 completed,
		// the operation label reads "5/12".
		string max	=	DataManager.Instance.TotalOperationNum.ToString();
		operationCompletLabel.text	=	DataManager.Instance.OperationCompletenum.ToString()+"/"+max;
		rescueCompleteLabel.text	=	DataManager.Instance.RescueNum.ToString()+"/"+max;
		deathLabel.text				=	DataManager.Instance.DeathNum.ToString()+"/"+max;
	}
	
	protected override void OnPanelDepthSet ()
	{	
		// One above the panel's own depth, so the scroll view's content draws over this panel.
		scrollViewPanel.depth	=	Depth+1;
	}
	
	//Button click is here
	private void OnCrossBtnClick(ButtonBase btnBase)
	{
		UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.PlayerProfile);
	}
	#endregion
}
