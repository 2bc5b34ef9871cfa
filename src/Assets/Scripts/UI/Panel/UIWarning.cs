/*
 * Runs a warning panel with three buttons: close it, open the shop, or continue into the current
 * level anyway. On start it wires the buttons and shows icons for the shop tool types returned by
 * DataManager.CheckShopToolNum. Continuing spends one energy, counts an operation, logs the level
 * start through Platform and loads a scene chosen from curLevelIndex.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIWarning : UIPanelFunc
{
    public GameObject crossBtn;
    public GameObject shopBtn;
    public GameObject continueBtn;
    public UISprite[] unavailableSprite;
    public UIGrid grid;
    override protected void PanelStart()
    {
        InitAllButton();
    }
    override protected void InitAllButton()
    {
        ButtonBase btnBase = InitSingleButton(crossBtn);
        btnBase.OnClick = OnCrossBtnClick;
        btnBase.Init(false, true, true);

        btnBase = InitSingleButton(shopBtn);
        btnBase.OnClick = OnShopBtnClick;
        btnBase.Init(false, true, true);

        btnBase = InitSingleButton(continueBtn);
        btnBase.OnClick = OnContinueBtnClick;
        btnBase.Init(false, true, true);

        SetUnavailableTool();
    }
    /// <summary>
    /// Fills the five icon slots in order from the returned type list and hides the unused ones, so
    /// unavailableSprite needs at least five entries; the grid is repositioned afterwards so the
    /// remaining icons close up.
    /// </summary>
    void SetUnavailableTool()
    {
        List<DataManager.ShopToolType> typeList = DataManager.Instance.CheckShopToolNum();

        for(int i = 0; i < 5; i++)
        {
            if(i < typeList.Count)
            {
                unavailableSprite[i].spriteName = ShopCell.GetSpriteName(typeList[i]);
            }
            else
            {
                unavailableSprite[i].gameObject.active = false;
            }
        }

        grid.Reposition();
    }
    void OnCrossBtnClick(ButtonBase btnBase)
    {
        UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Warning);
    }
    void OnShopBtnClick(ButtonBase btnBase)
    {
        UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.Shop);
        // The shop panel is enabled before this panel is disabled through the close handler.
        OnCrossBtnClick(btnBase);
    }
    void OnContinueBtnClick(ButtonBase btnBase)
    {
        DataManager.Instance.TotalOperationNum++;
        DataManager.Instance.EnergyNum--;
        SetFlurryInfo();
        // Every fourth level index (3, 7, 11, ...) loads the hospital scene directly.
        if (DataManager.Instance.curLevelIndex % 4 == 3)
        {
            UIManager.Instance.LoadScence("BattleFieldHospital");
        }
        else
        {
            // The other three indexes of each group of four map onto levelTypeList without gaps,
            // e.g. curLevelIndex 5 gives 5/4*3 + 5%4 = 3 + 1 = 4. Types other than 1, 2 or 3 load
            // no scene.
            int levelIndex = DataManager.Instance.curLevelIndex / 4 * 3 + DataManager.Instance.curLevelIndex % 4;/*当前level数*/
            switch (DataManager.Instance.levelTypeList[levelIndex])
            {
                case 1:
                    UIManager.Instance.LoadScence("CTRoom");
                    break;
                case 2:
                    UIManager.Instance.LoadScence("ElevatorScence");
                    break;
                case 3:
                    UIManager.Instance.LoadScence("Ambulance");
                    break;
            }
        }
    }

    void SetFlurryInfo()
    {
        Platform.Flurry_LevelStart(DataManager.Instance.curLevelIndex);
        var tmpStr = "FirstPlay" + DataManager.Instance.curLevelIndex;
        // Only the key's presence matters, so the first-play event fires once per level until the
        // PlayerPrefs key is removed.
        if (!PlayerPrefs.HasKey(tmpStr))
        {
            Platform.Flurry_LevelFirstPlay(DataManager.Instance.curLevelIndex);
            PlayerPrefs.SetInt(tmpStr, 0);
            PlayerPrefs.Save();
        } 
    }
}
