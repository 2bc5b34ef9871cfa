/*
 * Credits panel that scales in on start and closes itself through its cross button.
 */
using UnityEngine;

public class UICredits : UIPanelFunc
{
    public GameObject crossBtn;
    protected override void PanelStart()
    {
        InitAllButton();
        StartTweenScale();
    }

    protected override void InitAllButton()
    {
        ButtonBase crossBase = UIPanelFunc.InitSingleButton(crossBtn);
        crossBase.OnClick = new ButtonBase.OperateButtonDelegate(OnCrossBtnClick);
        crossBase.Init(false, true, true);
    }
    void OnCrossBtnClick(ButtonBase btnBase)
    {
        // curPanelType comes from UIPanelFunc, so this closes whichever panel type this instance
        // was opened as.
        UIManager.Instance.DisableUIPanel(curPanelType);
    }

}
