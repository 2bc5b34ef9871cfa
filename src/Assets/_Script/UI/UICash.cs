/*
 * Purchase panel where each logo button and its matching value button start billing for the same
 * product number, and a cross button closes the panel.
 */
using UnityEngine;

public class UICash : UIPanelFunc
{
    public GameObject[] logoBtnList;
    public GameObject[] valBtnList;
    public GameObject crossBtn;

    protected override void PanelStart()
    {
        InitAllButton();
        StartTweenScale();
    }
    protected override void InitAllButton()
    {
        ButtonBase cashBtn;
        // Pairs by position: valBtnList needs at least as many entries as logoBtnList, and both
        // buttons of pair i carry index i.
        for (int i = 0; i < logoBtnList.Length; i++)
        {
            cashBtn = UIPanelFunc.InitSingleButton(logoBtnList[i]);
            cashBtn.index = i;
            cashBtn.OnClick = new ButtonBase.OperateButtonDelegate(OnCashBtnClick);
            cashBtn.Init(false, true, true);

            cashBtn = UIPanelFunc.InitSingleButton(valBtnList[i]);
            cashBtn.index = i;
            cashBtn.OnClick = new ButtonBase.OperateButtonDelegate(OnCashBtnClick);
            cashBtn.Init(false, true, true);
        }

        cashBtn = UIPanelFunc.InitSingleButton(crossBtn);
        cashBtn.OnClick = new ButtonBase.OperateButtonDelegate(OnCrossBtnClick);
        cashBtn.Init(false, true, true);
    }

    void OnCashBtnClick(ButtonBase btnBase)
    {
        // The button's index goes straight to Platform.Billing as the product number.
        Platform.Billing(btnBase.index);
    }

    void OnCrossBtnClick(ButtonBase btnBase)
    {
        UIManager.Instance.DisableUIPanel(curPanelType);
    }






}
