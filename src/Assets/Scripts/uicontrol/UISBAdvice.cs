/*
 * Asks whether to start the current level. On yes it runs the start checks and loads a scene; on
 * no it just closes the panel.
 */
using UnityEngine;

public class UISBAdvice : UIPanelFunc
{
	private GameObject		yesBtn;
	private GameObject		noBtn;
		protected override void PanelStart ()
		{
				Transform mt = transform.GetChild ( 0 );
				// The buttons are found by name under the first child, so the hierarchy must keep
				// "YesBtn" and "NoBtn" there. They have to be assigned before InitAllButton uses
				// them.
				yesBtn = mt.Find ( "YesBtn" ).gameObject;
				noBtn = mt.Find ( "NoBtn" ).gameObject;
				InitAllButton ();
		}
		protected override void InitAllButton ()
		{
				ButtonBase tempBase;
				tempBase = InitSingleButton ( yesBtn );
				tempBase.OnClick = OnYesBtnClick;
				tempBase.Init ( false, true, true );
				tempBase = InitSingleButton ( noBtn );
				tempBase.OnClick = OnNoBtnClick;
				tempBase.Init ( false, true, true );
		}
		private void OnYesBtnClick ( ButtonBase btnBase )
		{
				// Reset before any check, so it is cleared even when the Energy or Warning panel
				// returns early.
				DataManager.Instance.milliSecPast = 0;
				// Indexes of -2 and below skip the energy and tool checks. Below -2 loads
				// OperationScence, and exactly -2 loads CTRoom.
				if ( DataManager.Instance.curLevelIndex <= -2 ) {
						if ( DataManager.Instance.curLevelIndex < -2 ) {
								UIManager.Instance.LoadScence ( "OperationScence" );
						}
						if ( DataManager.Instance.curLevelIndex == -2 ) {
								UIManager.Instance.LoadScence ( "CTRoom" );
						}
						Platform.Flurry_LevelStart ( DataManager.Instance.curLevelIndex );
				} else {
						// Each start costs one energy; with none left the Energy panel opens
						// instead.
						if ( DataManager.Instance.EnergyNum < 1 ) {
								UIManager.Instance.EnableUIPanel ( UIManager.UIPanelType.Energy );
								return;
						}
						System.Collections.Generic.List<DataManager.ShopToolType> list = DataManager.Instance.CheckShopToolNum ();
						// A non-empty list from CheckShopToolNum blocks the start and shows the
						// Warning panel.
						if ( list.Count != 0 ) {
								UIManager.Instance.EnableUIPanel ( UIManager.UIPanelType.Warning );
								return;
						}
						Platform.Flurry_LevelStart ( DataManager.Instance.curLevelIndex );
						DataManager.Instance.winCTGame = false;
						DataManager.Instance.finishCTGame = false;
						DataManager.Instance.TotalOperationNum++;
						DataManager.Instance.EnergyNum--;
						DiseaseMgr.Instance.foreignBodyAppear = 0;
						DiseaseMgr.Instance.foreignBodyNum = 3;
						//异物出现几率为0 只展示3个异物
						if ( Application.loadedLevelName == "OperationScence" ) {
								UIManager.Instance.LoadScence ( "CTRoom" );
						} else {
								UIManager.Instance.LoadScence ( Application.loadedLevelName );
						}
				}
				
		}
		private void OnNoBtnClick ( ButtonBase btnBase )
		{
				UIManager.Instance.DisableUIPanel ( UIManager.UIPanelType.SBAdvice );
		}
	
}
