/*
 * Runs the shop panel: when it opens, it wires four buttons, plays a scale tween, hides the
 * platform feature view, and adjusts equipped tools. It can also pop up the sale panel at most
 * once per day. The three tab buttons pass their label to shopManagerScript and restyle the tab
 * sprites through SetLabelBtnState. Supply is selected one frame after setup. The cross button
 * closes the Shop panel through UIManager. State is shared with other code through
 * DataManager.Instance.
 */
using UnityEngine;
using System.Collections;

public class UIShop : UIPanelFunc
{
	public UISprite supplyBtn;
	public UISprite toolsBtn;
	public UISprite bagBtn;
	
	public GameObject crossBtn;

	public UIPanel scrollViewPanel;
	
	//切换页面
	public ShopLabelManager shopManagerScript;
	
	public UIScrollView scrollView;

	public GameObject sbGesture;

    /// <summary>
    /// 商店页面打开后需要一个缩放动画
    /// </summary>
    protected override void PanelStart()
    {
        // InitAllButton also starts the coroutine that selects the Supply tab at the end of the
        // frame, so that selection lands after the rest of PanelStart has run.
        InitAllButton();
        //状态 进入 从中到大显示

        StartTweenScale(0.2f);
        Platform.HideFeatureView();
        CheckEquipedTool();
        //Set Special Sale
        if (DataManager.Instance.SaleTimeOver == false
            && UIPlaying.Instance == null)
        {
            // Only reached when the sale is not over and no UIPlaying instance exists. The
            // ShowSaleShopDay PlayerPrefs key holds the last day the sale panel was shown, stored
            // as a decimal string.
            long day = DataManager.TimeSec.Today;
            if (!PlayerPrefs.HasKey("ShowSaleShopDay"))
            {
                UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Sale);
                PlayerPrefs.SetString("ShowSaleShopDay", day.ToString());
            }
            else
            {
                // If the stored value is not a valid long, long.Parse throws here.
                long lastDay = long.Parse(PlayerPrefs.GetString("ShowSaleShopDay"));
                // For example, if 100 is stored and Today is 101, the sale panel opens and 101 is
                // stored; on a second opening the same day it stays closed.
                if (day != lastDay)
                {
                    PlayerPrefs.SetString("ShowSaleShopDay", day.ToString());
                    UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Sale);
                    PlayerPrefs.Save();
                }
            }
        }
        sbGesture.SetActive(false);
    }
	
	void OnDestroy()
	{

	}

    protected override void OnPanelDepthSet()
    {
        // Places the scroll view panel one depth above this panel so the list draws over the
        // panel's own widgets.
        scrollViewPanel.depth = Depth + 1;
    }

    protected override void InitAllButton()
    {
        ButtonBase tmpButtonBase;
        // Each of the four buttons gets its own click delegate and the same Init flags.
        tmpButtonBase = InitSingleButton(supplyBtn.gameObject);
        tmpButtonBase.OnClick = new ButtonBase.OperateButtonDelegate(OnSupplyBtnClick);
        tmpButtonBase.Init(false, true, true);

        tmpButtonBase = InitSingleButton(toolsBtn.gameObject);
        tmpButtonBase.OnClick = new ButtonBase.OperateButtonDelegate(OnToolsBtnClick);
        tmpButtonBase.Init(false, true, true);

        tmpButtonBase = InitSingleButton(bagBtn.gameObject);
        tmpButtonBase.OnClick = new ButtonBase.OperateButtonDelegate(OnBagBtnClick);
        tmpButtonBase.Init(false, true, true);

        tmpButtonBase = InitSingleButton(crossBtn);
        tmpButtonBase.OnClick = new ButtonBase.OperateButtonDelegate(OnCrossBtnClick);
        tmpButtonBase.Init(false, true, true);

        // Publishes the bag button's GameObject on DataManager so that other code can reach it.
        DataManager.Instance.bagBtn = bagBtn.gameObject;
        StartCoroutine(ClickSupplyBtn());
    }

    IEnumerator ClickSupplyBtn()
    {
        yield return new WaitForEndOfFrame();
        OnSupplyBtnClick();
    }

    /// <summary>
    /// The parameter defaults to null so the coroutine can call this without a button.
    /// </summary>
    void OnSupplyBtnClick(ButtonBase btnBase = null)
    {
        shopManagerScript.OnLabelChange(ShopLabelManager.LabelType.Supply);
        SetLabelBtnState(1);
    }

    void OnToolsBtnClick(ButtonBase btnBase)
    {
        shopManagerScript.OnLabelChange(ShopLabelManager.LabelType.Tools);
        SetLabelBtnState(2);
    }

    void OnBagBtnClick(ButtonBase btnBase)
    {
        shopManagerScript.OnLabelChange(ShopLabelManager.LabelType.Bag);
        SetLabelBtnState(3);
    }

    void OnCrossBtnClick(ButtonBase BtnBase)
    {
        //Gesture
        if (DataManager.Instance.showSBGesture)
        {
            // The timer restarts only when the gesture flag was set and a play screen exists.
            DataManager.Instance.showSBGesture = false;
            if (UIPlaying.Instance != null)
            {
                UIPlaying.Instance.StartTimer();
            }
        }
        UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Shop);
    }
    void CheckEquipedTool()
    {
        // Walks tool types 1 through 5; type 1 additionally logs its equipped, count and used
        // state.
        for (int i = 1; i < 6; i++)
        {
            DataManager.ShopToolType tmpToolType = (DataManager.ShopToolType)i;
            if (i == 1)
            {
                if (DataManager.Instance.IsToolEquipped(tmpToolType))
                {
                    Debug.Log("Knife is Equipped");
                }
                if (DataManager.Instance.GetToolNum(tmpToolType) <= 0)
                {
                    Debug.Log("Knife num is not enough");
                }
                if (DataManager.Instance.IsToolUsed(tmpToolType))
                {
                    Debug.Log("Knife is used");
                }
            }
            if (DataManager.Instance.IsToolEquipped(tmpToolType)
                 && DataManager.Instance.GetToolNum(tmpToolType) <= 0
                && !DataManager.Instance.IsToolUsed(tmpToolType))
            {
                // An equipped tool with a count of zero or less that is not marked used is swapped
                // for the type i plus 8; for example, i = 3 equips type 11.
                DataManager.Instance.SetToolEquipped((DataManager.ShopToolType)(i + 8));
            }
        }
    }

	/// <summary>
	/// Indices 1, 2 and 3 select supply, tools and bag. The selected tab gets depth 4 and the
	/// xuanZhong sprite, and the others get depth 2 and weiXuanZhong. Any other index changes
	/// nothing.
	/// </summary>
	void SetLabelBtnState (int index)
	{
        string weiXuanZhong = "weixuanzhong";
        string xuanZhong = "xuanzhong";
        switch (index)
		{
			case 1:
                supplyBtn.depth = 4;
                supplyBtn.spriteName = xuanZhong;

                toolsBtn.depth = 2;
                toolsBtn.spriteName = weiXuanZhong;

                bagBtn.depth = 2;
                bagBtn.spriteName = weiXuanZhong;
				break;
			
			case 2:
                supplyBtn.depth = 2;
                supplyBtn.spriteName = weiXuanZhong;

                toolsBtn.depth = 4;
                toolsBtn.spriteName = xuanZhong;

                bagBtn.depth = 2;
                bagBtn.spriteName = weiXuanZhong;
				break;
			
			case 3:
                supplyBtn.depth = 2;
                supplyBtn.spriteName = weiXuanZhong;

                toolsBtn.depth = 2;
                toolsBtn.spriteName = weiXuanZhong;

                bagBtn.depth = 4;
                bagBtn.spriteName = xuanZhong;
				break;
		}
	}
}
