/*
 * Drives the Supply, Tools and Bag tabs over a fixed pool of ShopCell rows. Start parses the
 * ShopTool text resource into parallel name, price and description lists, indexed by tool type
 * minus one. OnLabelChange fills the first rows for the chosen tab and deactivates the rest before
 * repositioning the grid. Update redraws every row's count whenever DataManager raises
 * isShopToolNumDirty. The swipe-gesture hint shows at most once, because whichever path first sees
 * showSBGesture clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopLabelManager : MonoBehaviour {
	
	public UIGrid gridScript;
	public UIScrollView scrollView;
	public ShopCell[] shopCellList;
	
	public GameObject sbGesture; 
	public enum LabelType
	{ 
		Supply,
		Tools,
		Bag
	};
	
	private List<string> toolNameList;
	private List<string> toolDescriptionList;
	private List<int> toolPriceList;
	private LabelType curLabelType;
	
	// Use this for initialization
	void Start () {		
		ParseShopToolText();		
		StartCoroutine(WaitForStartEnd());
		// DataManager keeps the first row's button as its equip button.
		DataManager.Instance.equipBtn = shopCellList[0].buyBtn;	
	}
	
	void OnEnable()
	{
		scrollView.ResetPosition();	
	}
	
	public void SetBagState()
	{
		int index = 0;
		// The bag lists types 1 through NeedleB that are infinite, in stock or used. The Low tools
		// always follow, so the pool must hold all of them.
		for(int i=1;i<(int)DataManager.ShopToolType.NeedleB + 1;i++)
		{
			if(DataManager.Instance.IsToolInfinity((DataManager.ShopToolType)i) || 
				DataManager.Instance.GetToolNum((DataManager.ShopToolType)i) > 0 || DataManager.Instance.IsToolUsed((DataManager.ShopToolType)i))
			{
				shopCellList[index].gameObject.SetActiveRecursively(true);
				shopCellList[index].OnLabelChange((DataManager.ShopToolType)i, true);
				// The text line for tool type i is at list position i − 1.
				shopCellList[index].SetToolInfo(toolPriceList[i - 1],	toolNameList[i - 1],	toolDescriptionList[i - 1]);
				index ++;
			}
		}
		
		for(int i=(int)DataManager.ShopToolType.LowKnife;i<(int)DataManager.ShopToolType.LowBandage + 1;i++)
		{
			shopCellList[index].gameObject.SetActiveRecursively(true);
			shopCellList[index].OnLabelChange((DataManager.ShopToolType)i, true);
			shopCellList[index].SetToolInfo(toolPriceList[i - 1],	toolNameList[i - 1],	toolDescriptionList[i - 1]);
			index ++;
		}
				
		for(int i=index;i<shopCellList.Length;i++)
		{
			shopCellList[i].gameObject.SetActiveRecursively(false);
		}
		
		if(DataManager.Instance.showSBGesture)
		{
			sbGesture.active = true;
			DataManager.Instance.showSBGesture = false;
			
			//800 is related with screen size
			scrollView.Scroll(Screen.height * 1.0f / 800 * -5);
		}
	}
	
	public void OnLabelChange(LabelType type)
	{
		curLabelType = type;
		if(type == LabelType.Bag)
		{
			SetBagState();
			gridScript.Reposition();
			scrollView.ResetPosition();	
			return;
		}
		
		int maxIndex = 1;
		int startIndex = 0;
		switch(type)
		{
		case LabelType.Supply:
			maxIndex = 6;
			startIndex = 1;			
			break;
		case LabelType.Tools:
			maxIndex = 2;
			startIndex = 7;
			break;
		} 
		
		for(int i=0;i<shopCellList.Length;i++)
		{
			if(i < maxIndex)
			{
				shopCellList[i].gameObject.SetActiveRecursively(true);
				shopCellList[i].OnLabelChange((DataManager.ShopToolType)(startIndex + i));
				int id = startIndex + i - 1;
				shopCellList[i].SetToolInfo(toolPriceList[id], toolNameList[id], toolDescriptionList[id]);
			}
			else
				shopCellList[i].gameObject.SetActiveRecursively(false);
		}
				
		gridScript.Reposition();
		scrollView.ResetPosition();	
		
		if(DataManager.Instance.showSBGesture)
		{
			sbGesture.active = true;
			DataManager.Instance.showSBGesture = false;
			//800 is related with screen size
			scrollView.Scroll(Screen.height * 1.0f / 800 * -5);
		}
	}
	
	IEnumerator WaitForStartEnd()
	{
		// Resetting after the end of the first frame lets the grid lay out first.
		yield return new WaitForEndOfFrame();
		scrollView.ResetPosition();	
		
		if(DataManager.Instance.showSBGesture)
		{
			sbGesture.active = true;
			DataManager.Instance.showSBGesture = false;
			//800 is related with screen size
			scrollView.Scroll(Screen.height * 1.0f / 800 * -5);
		}
	}
	
	private void UpdateShopToolNum()
	{
		for(int i=0;i < shopCellList.Length;i++)
		{
			shopCellList[i].UpdateRemainNum(curLabelType == LabelType.Bag);
		}
	}
	
	private void ParseShopToolText()
	{
		TextAsset asset = Resources.Load("ShopTool") as TextAsset; 
		
		if(toolNameList == null)
			toolNameList = new List<string>();
		else
			toolNameList.Clear();
		
		if(toolDescriptionList == null)
			toolDescriptionList = new List<string>();
		else
			toolDescriptionList.Clear();
		
		if(toolPriceList == null)
			toolPriceList = new List<int>();
		else
			toolPriceList.Clear();
		
		// Every line, including any empty one after a final newline, must have three '#'-separated
		// fields with an integer price; otherwise the indexing or int.Parse throws.
		string[] lineStr = asset.text.Split('\n');
		
		for(int i=0;i<lineStr.Length;i++)
		{
			string[] propersities = lineStr[i].Split('#');			
			toolNameList.Add(propersities[0]);
			
			toolPriceList.Add(int.Parse(propersities[1]));
			toolDescriptionList.Add(propersities[2]);
		}
	}

	bool update = true;

	void Update()
	{
		// The flag is cleared before the refresh, so each raise triggers one redraw of all rows.
		if(DataManager.Instance.isShopToolNumDirty)
		{
			DataManager.Instance.isShopToolNumDirty = false;
			UpdateShopToolNum();
		}
	}
}
