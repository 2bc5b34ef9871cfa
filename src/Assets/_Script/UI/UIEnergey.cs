/*
 * Energy purchase panel with three offers, each reachable through a logo button and a value
 * button, plus a cross button that closes the panel.
 */
using UnityEngine;

public class UIEnergey : UIPanelFunc
{
    public GameObject logoBtn1;
    public GameObject valBtn1;
    public GameObject logoBtn2;
    public GameObject valBtn2;
    public GameObject logoBtn3;
    public GameObject valBtn3;
    public GameObject crossBtn;


    /// <summary>
    /// Buttons are wired before the opening scale tween starts.
    /// </summary>
    protected override void PanelStart()
    {
        InitAllButton();
        StartTweenScale();
    }

    protected override void InitAllButton()
    {
        // Both buttons of an offer share index 1, 2 or 3, so either one bills the same product.
        ButtonBase levelButton = UIPanelFunc.InitSingleButton(logoBtn1);
        levelButton.index = 1;
        levelButton.OnClick = new ButtonBase.OperateButtonDelegate(OnValBtnClick);
        levelButton.Init(false, true, true);

        levelButton = UIPanelFunc.InitSingleButton(valBtn1);
        levelButton.index = 1;
        levelButton.OnClick = new ButtonBase.OperateButtonDelegate(OnValBtnClick);
        levelButton.Init(false, true, true);

        levelButton = UIPanelFunc.InitSingleButton(logoBtn2);
        levelButton.index = 2;
        levelButton.OnClick = new ButtonBase.OperateButtonDelegate(OnValBtnClick);
        levelButton.Init(false, true, true);

        levelButton = UIPanelFunc.InitSingleButton(valBtn2);
        levelButton.index = 2;
        levelButton.OnClick = new ButtonBase.OperateButtonDelegate(OnValBtnClick);
        levelButton.Init(false, true, true);

        levelButton = UIPanelFunc.InitSingleButton(logoBtn3);
        levelButton.index = 3;
        levelButton.OnClick = new ButtonBase.OperateButtonDelegate(OnValBtnClick);
        levelButton.Init(false, true, true);

        levelButton = UIPanelFunc.InitSingleButton(valBtn3);
        levelButton.index = 3;
        levelButton.OnClick = new ButtonBase.OperateButtonDelegate(OnValBtnClick);
        levelButton.Init(false, true, true);

        levelButton = UIPanelFunc.InitSingleButton(crossBtn);
        levelButton.OnClick = new ButtonBase.OperateButtonDelegate(OnCrossBtnClick);
        levelButton.Init(false, true, true);


    }

    void OnCrossBtnClick(ButtonBase btnBase)
    {
        // Closes whichever panel type this instance was opened as.
        UIManager.Instance.DisableUIPanel(curPanelType);
    }

    void OnValBtnClick(ButtonBase btnBase)
    {
        // Shifts the offer index by five, so offers 1 to 3 bill products 6 to 8.
        Platform.Billing(btnBase.index + 5);
    }
}
