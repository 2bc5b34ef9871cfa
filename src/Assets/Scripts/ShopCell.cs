/*
 * One row of the shop or bag list. ShopLabelManager binds a tool type, name, description and price
 * through OnLabelChange and SetToolInfo, and UpdateRemainNum redraws the count label and the
 * action button from DataManager. In bag mode, the button equips the tool and refreshes the bag
 * list, the tool selector and the playing UI. In shop mode, it stores the price and type on
 * DataManager and opens the Purchase panel. Start reads the ShopLabelManager from the parent, so
 * each cell must sit directly under it.
 */
using UnityEngine;

public class ShopCell : MonoBehaviour {

	public GameObject buyBtn;
	
	public UISprite toolSprite;
	public UILabel remainNumLabel;
	public UILabel toolNameLabel;	
	public UILabel toolDescriptionLabel;
	
	private DataManager.ShopToolType curType;
	private UISprite buyBtnSprite;
	private UILabel buyBtnLabel;
	private BoxCollider buyBtnBoxCollider;
	private ShopLabelManager shopLabelMgr;
	
	/// <summary>
	/// Set by OnLabelChange; chooses between equipping and buying when the button is clicked.
	/// </summary>
	private bool IsBag;
	private int toolPrice;
	
	// Use this for initialization
	void Start () {
		ButtonBase script = UIPanelFunc.InitSingleButton(buyBtn);
		script.OnClick = OnBuyBtnClick;
		script.Init(true,true,true);
		buyBtnSprite = buyBtn.GetComponent<UISprite>();
		// The button's label is expected to be its first child.
		buyBtnLabel = buyBtn.transform.GetChild(0).GetComponent<UILabel>();
		buyBtnBoxCollider = buyBtn.GetComponent<BoxCollider>();
		shopLabelMgr = transform.parent.GetComponent<ShopLabelManager>();
	}
		
	public void OnLabelChange(DataManager.ShopToolType type, bool isBag = false)
	{
		curType = type;
		IsBag = isBag;
		toolSprite.spriteName = GetSpriteName(type);
		
		UpdateRemainNum(isBag);
	}
	
	public void UpdateRemainNum(bool isBag = false)
	{
		int remainNum = DataManager.Instance.GetToolNum(curType);
		
		#region ToolRemainNumLabelSetter
		// Tools from ElecSaw through Drill in enum order, once owned, show "Owned". The count
		// label's parent and the whole button are hidden.
		if(curType >= DataManager.ShopToolType.ElecSaw && curType <= DataManager.ShopToolType.Drill && remainNum > 0)
		{
			remainNumLabel.transform.localEulerAngles = Vector3.zero;
			remainNumLabel.transform.localPosition = Vector3.right * 50;
			remainNumLabel.transform.parent.gameObject.active = false;
			remainNumLabel.text = "Owned";
			
			buyBtn.SetActiveRecursively(false);
		}
		else
		{
			// The label's parent is reactivated only while this cell is active.
			if(gameObject.active)
				remainNumLabel.transform.parent.gameObject.active = true;
			// Types after Drill, and tools DataManager reports as infinite, show the text "8"
			// rotated 90 degrees at size 22 instead of a count.
			if(curType > DataManager.ShopToolType.Drill)
			{
				remainNumLabel.transform.localPosition = new Vector3(55,-5,0);
				remainNumLabel.transform.localEulerAngles = Vector3.forward * 90;
				
				remainNumLabel.text = "8";
				remainNumLabel.fontSize = 22;
			}
			else if(DataManager.Instance.IsToolInfinity(curType))
			{
				remainNumLabel.transform.localPosition = new Vector3(55,-5,0);
				remainNumLabel.transform.localEulerAngles = Vector3.forward * 90;
				
				remainNumLabel.text = "8";
				remainNumLabel.fontSize = 22;
			}
			else
			{
				// All other tools show the plain count at size 18, unrotated.
				remainNumLabel.transform.localPosition = Vector3.right * 50;
				remainNumLabel.transform.localEulerAngles = Vector3.zero;
				
				remainNumLabel.text = remainNum.ToString();	
				remainNumLabel.fontSize = 18;
			}
		}
		#endregion
		
		// This uses the isBag argument, not the stored IsBag field; UpdateShopToolNum passes the
		// current tab.
		if(isBag)
		{
			// The equipped tool's button is disabled; every other bag tool gets a clickable
			// "Equip".
			if(DataManager.Instance.IsToolEquipped(curType))
			{
				buyBtnLabel.text = "Equipped";
				buyBtnSprite.spriteName = "anniu_hui";
				buyBtnLabel.color = Color.white;
				buyBtnBoxCollider.enabled = false;
			}
			else
			{
				buyBtnLabel.text = "Equip";
				buyBtnLabel.color = Color.green;
				buyBtnSprite.spriteName = "anniu_liang";
				buyBtnBoxCollider.enabled = true;
			}			
		}
		else
		{
			buyBtnLabel.text = "Buy";
			buyBtnLabel.color = Color.green;
			buyBtnSprite.spriteName = "anniu_liang";
			buyBtnBoxCollider.enabled = true;
		}
	}
	
	public void SetToolInfo(int price, string _toolName, string _toolDescription)
	{
		toolNameLabel.text = _toolName;
		toolDescriptionLabel.text = _toolDescription;
		toolPrice = price;
	}
	
	private void OnBuyBtnClick(ButtonBase btnBase)
	{
		if(IsBag)
		{
			// Equip first, then rebuild the bag rows so the "Equipped" state moves. The tool
			// selector and the playing UI are refreshed only if they exist.
			DataManager.Instance.SetToolEquipped(curType);
			shopLabelMgr.SetBagState();
			if(SelectTool.Instance != null)
				SelectTool.Instance.UPdateToolEquipState();			
			if(UIPlaying.Instance != null)
				UIPlaying.Instance.OnToolCancelBtnClick(null);			
		}
		else
		{
			DataManager.Instance.curToolPrice = toolPrice;
			DataManager.Instance.curShopToolType = curType;
			// The Purchase panel reads the price and type just stored on DataManager.
			UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Purchase);	
		}
	}
	
	public static string GetSpriteName(DataManager.ShopToolType type)
	{
		switch(type)
		{
		//p1	
		case DataManager.ShopToolType.Knife:
			return "shoushudao_01";
		case DataManager.ShopToolType.NeedleA:
			return "mazuizhen";
		case DataManager.ShopToolType.Tweezers:
			return "haimianqian_01";
		case DataManager.ShopToolType.Spray:
			return "penhu";
		case DataManager.ShopToolType.Bandage:
			return "shabu_01";
		
		//p2
		case DataManager.ShopToolType.NeedleB:
			return "shenshangxiansu";
		case DataManager.ShopToolType.ElecSaw:
			return "zhuanzuan_01";
		
		case DataManager.ShopToolType.Drill:
			return "dianzuan_01";
		case DataManager.ShopToolType.LowKnife:
			return "baizhuang_dao";
		case DataManager.ShopToolType.LowSyrine:
			return "jinyangzhen_01";
		case DataManager.ShopToolType.LowTweezers:
			return "baizhuang_niezi";
		case DataManager.ShopToolType.LowSpray:
			return "baizhuang_penhu";
		case DataManager.ShopToolType.LowBandage:
			return "baizhuang_bengdai";
		
		}
		
		// Any type not listed, such as the enum's zero value, gets an empty sprite name.
		return string.Empty;
	}
}
