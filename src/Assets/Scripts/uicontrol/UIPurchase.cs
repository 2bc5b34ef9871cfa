/*
 * Runs the shop purchase dialog for the tool held in DataManager.Instance.curShopToolType, letting
 * the player choose a quantity from 0 to 100 and pay for it in cash. PanelStart wires the buttons,
 * reads the unit price and sets the count to 1. From then on every change goes through the
 * CommodityNum setter, which refreshes the labels and enables or greys out the confirm button.
 * PanelUpdate repeats plus or minus while one of them is held. Confirm takes the cash, records the
 * tools, reports the purchase through Platform, may open the tutorial and then closes the panel.
 */
using UnityEngine;

public class UIPurchase : UIPanelFunc
{
		private int CommodityNum {
				get {
						return commodityNum;
				}
				set {
						// Every change is clamped, so the count stays in 0..100: setting 101
						// stores 100 and setting -1 stores 0.
						commodityNum = Mathf.Clamp ( value, 0, MaxCommodityNum );
						numLabel.text = commodityNum.ToString ();
						int needCash = price * commodityNum;
						priceLabel.text = "$" + needCash.ToString ();
						// Confirm is greyed out and stops taking touches when the player cannot
						// pay or the count is zero. For example, a price of 30 and a count of 4
						// need $120, so with 100 cash it is disabled.
						if ( needCash > DataManager.Instance.CashNum || commodityNum == 0 ) {
								confirmCollider.enabled = false;
								confirmSprite.spriteName = "anniu_hui";
						} else {
								confirmCollider.enabled = true;
								confirmSprite.spriteName = "anniu_liang";
						}
				}
		}
		private const float		firstTouchInterval	= 0.5f;
		private const float		changeInterval		= 0.1f;
		private const int		MaxCommodityNum		= 100;
		public GameObject		plusBtn;//加号按钮
		public GameObject		minusBtn;//减号按钮
		public GameObject		cancelBtn;//取消按钮
		public GameObject		confirmBtn;//确认按钮
		private UILabel			confirmLabel;//确认文字
		private UISprite		confirmSprite;//确实经灵
		private BoxCollider		confirmCollider;
		public UISprite			toolSprite;
		public UILabel			numLabel;
		public UILabel			priceLabel;
		private int				price;//单价
		private float			startTouchTime;//开始点击按钮的时间 为了允许按住自动变化
		private float			lastChangeTime;
		private int				commodityNum;
		private ButtonBase		plusBtnBase;
		private ButtonBase		minusBtnBase;
		protected override void PanelStart ()
		{
				// This must run before CommodityNum is set, because the setter uses
				// confirmCollider and confirmSprite, which are fetched here. price must also be
				// read first, since the setter multiplies by it.
				InitAllButton ();
				this.StartTweenScale ( 0.2f );
				price = DataManager.Instance.curToolPrice;
				CommodityNum = 1;
				// Drill and ElecSaw can only be bought one at a time, so their quantity buttons
				// are hidden.
				if ( DataManager.Instance.curShopToolType == DataManager.ShopToolType.Drill || DataManager.Instance.curShopToolType == DataManager.ShopToolType.ElecSaw ) {
						plusBtn.active = false;
						minusBtn.active = false;
				}
				else {
						plusBtn.active = true;
						minusBtn.active = true;
				}
				toolSprite.spriteName = ShopCell.GetSpriteName ( DataManager.Instance.curShopToolType );
		}
		protected override void InitAllButton ()
		{
				// plusBtnBase is reused as a scratch variable for cancel and confirm. It is left
				// pointing at the plus button's ButtonBase, which PanelUpdate polls.
				plusBtnBase = InitSingleButton ( cancelBtn );
				plusBtnBase.OnClick = OnCancelBtnClick;
				plusBtnBase.Init ( false, true, true );

				plusBtnBase = InitSingleButton ( confirmBtn );
				plusBtnBase.OnClick = OnConfirmBtnClick;
				plusBtnBase.Init ( false, true, true );

				plusBtnBase = InitSingleButton ( plusBtn );
				plusBtnBase.OnClick = OnPlusBtnClick;
				plusBtnBase.OnTouch = OnBtnTouch;
				plusBtnBase.Init ( false, true, true );

				minusBtnBase = InitSingleButton ( minusBtn );
				minusBtnBase.OnClick = OnMinusBtnClick;
				minusBtnBase.OnTouch = OnBtnTouch;
				minusBtnBase.Init ( false, true, true );

				confirmLabel = confirmBtn.transform.GetChild ( 0 ).GetComponent<UILabel> ();
				confirmSprite = confirmBtn.GetComponent<UISprite> ();
				confirmCollider = confirmBtn.GetComponent<BoxCollider> ();
		}
		/// <summary>
		/// Auto-repeats while plus or minus is held. Example: a touch at t=2.0 gives the first
		/// repeat at t&gt;=2.5, then at most one every 0.1s (2.6, 2.7, ...). Plus wins if both are
		/// pressed.
		/// </summary>
		protected override void PanelUpdate ()
		{
				if ( !plusBtnBase.m_ButtonIsPressed && !minusBtnBase.m_ButtonIsPressed ) {//减号加号 或者被按住
						return;
				}
				if ( Time.time < startTouchTime + firstTouchInterval || Time.time < lastChangeTime + changeInterval ) {
						return;
				}
				lastChangeTime = Time.time;
				if ( plusBtnBase.m_ButtonIsPressed ) {
						OnPlusBtnClick ( plusBtnBase );
				}
				else if ( minusBtnBase.m_ButtonIsPressed ) {
						OnMinusBtnClick ( minusBtnBase );
				}
				// No click sound once the count sits at 0 or 100 after the step.
				if ( CommodityNum != 0 && CommodityNum != MaxCommodityNum ) {
						AudioManager.Instance.PlaySound ( AudioManager.AudioType.S_Button );
				}
		}
		/// <summary>
		/// Both times restart on each new touch, so the 0.5s delay is counted from this press.
		/// </summary>
		private void OnBtnTouch ( ButtonBase btnBase )
		{
				startTouchTime = Time.time;
				lastChangeTime = Time.time;
		}
		private void OnPlusBtnClick ( ButtonBase btnBase )
		{
				CommodityNum++;
		}
		private void OnMinusBtnClick ( ButtonBase btnBase )
		{
				CommodityNum--;
		}
		private void OnCancelBtnClick ( ButtonBase btnBase )
		{
				UIManager.Instance.DisableUIPanel ( UIManager.UIPanelType.Purchase );
		}
		private void OnConfirmBtnClick ( ButtonBase btnBase )
		{
				// The count and cash check is repeated here; if it fails, the Cash panel opens
				// instead of completing the sale.
				int needCash = price * commodityNum;
				if ( commodityNum > 0 && DataManager.Instance.CashNum >= needCash ) {
						DataManager.Instance.CashNum -= needCash;
						DataManager.Instance.SetToolNum ( DataManager.Instance.curShopToolType, commodityNum );
						DataManager.Instance.isShopToolNumDirty = true;
						FlurryCnt(DataManager.Instance.curShopToolType);
						// The equip-tool tutorial only appears on a first purchase of a tool type
						// whose enum value is below Drill.
						if(commodityNum>0 && DataManager.Instance.IsFirstBuyShopTool && (int)DataManager.Instance.curShopToolType<(int)DataManager.ShopToolType.Drill)
						{
							UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Tutorial);
							UITutorial.Instance.SetDisplayBtn(DataManager.Instance.bagBtn,UITutorial.DisplayBtnType.BagBtn);
							UITutorial.Instance.SetDisplayBtn(DataManager.Instance.equipBtn,UITutorial.DisplayBtnType.EquipBtn);
							UITutorial.Instance.ShowEquipToolTutorial();
						}
						// Closing goes through the same path as the cancel button.
						OnCancelBtnClick ( btnBase );
				} else {
						UIManager.Instance.EnableUIPanel ( UIManager.UIPanelType.Cash );
				}
		}
		
	/// <summary>
	/// Sends the purchased count to the Platform call that matches the tool type; any other type
	/// sends nothing.
	/// </summary>
	private void FlurryCnt(DataManager.ShopToolType type)
	{
		switch(type)
		{
		case DataManager.ShopToolType.Knife:
			Platform.Flurry_BuyScalpel(commodityNum);
			break;
		case DataManager.ShopToolType.Bandage:
			Platform.Flurry_BuyGauze(commodityNum);
			break;
		case DataManager.ShopToolType.NeedleA:
			Platform.Flurry_BuyNarcotic(commodityNum);
			break;
		case DataManager.ShopToolType.Spray:
			Platform.Flurry_BuyStyptic(commodityNum);
			break;
		case DataManager.ShopToolType.Tweezers:
			Platform.Flurry_BuyForceps(commodityNum);
			break;
		case DataManager.ShopToolType.NeedleB:
			Platform.Flurry_BuyEpinephrine(commodityNum);
			break;
		case DataManager.ShopToolType.Drill:
			Platform.Flurry_BuyDrill(commodityNum);
			break;
		case DataManager.ShopToolType.ElecSaw:
			Platform.Flurry_BuySaw(commodityNum);
			break;
		default:
			break;
		}
		
	}

}
