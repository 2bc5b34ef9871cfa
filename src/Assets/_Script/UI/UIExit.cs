/*
 * Exit confirmation panel that shows a small full-screen ad when one is ready and moves its label
 * and buttons by whether that ad is on screen. Layout is rechecked every physics step until the
 * panel starts closing. Yes quits the application, No or the ad's own close hides the ad and
 * disables the Exit panel, and the more-games button opens the platform's list.
 */
using UnityEngine;

public class UIExit : UIPanelFunc
{
    /// <summary>
    /// Label and button heights used while the ad shows (280, 0) or not (104, 197).
    /// </summary>
    const int labelAdsPosY = 280;
    const int labelNoAdsPosY = 104;
    const int btnAdsPosY = 0;
    const int btnNoAdsPosY = 197;
    const int backNoAdsHeight = 350;
    public GameObject moreGameBtn;
    public GameObject yesBtn;
    public GameObject noBtn;
    public GameObject label;
    private bool escapeClick;
    protected override void PanelStart()
    {
        InitAllButton();
        StartTweenScale();
        if (Platform.IsFullScreenSmallReady())
        {
            Platform.ShowFullScreenExitSmall();

        }
        Platform.HideFeatureView();
        escapeClick = false;
        SetPos();
        // Closing the ad from the platform side takes the same path as the No button.
        Platform.Instance.RegisterFullScreenExitClosedListener(OnHideFullScreenSmall);
    }

    void FixedUpdate()
    {
        // Stops repositioning once closing has begun.
        if (escapeClick)
            return;
        SetPos();
    }

    void OnHideFullScreenSmall()
    {
        // Set first so FixedUpdate stops moving the layout while the panel goes away.
        escapeClick = true;
        Platform.HideFullScreenSmall();
        UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.Exit);
    }

    void SetClosePos()
    {
        label.transform.localPosition = new Vector3(0, labelNoAdsPosY, 0);
        // Moves the yes button's parent, so everything under that parent shifts with it.
        yesBtn.transform.parent.localPosition = new Vector3(0, btnNoAdsPosY, 0);
    }

    void SetShowAdsPos()
    {
        label.transform.localPosition = new Vector3(0, labelAdsPosY, 0);
        yesBtn.transform.parent.localPosition = new Vector3(0, btnAdsPosY, 0);
    }

    void SetPos()
    {
        if (Platform.IsFullScreenSmallShowing())
        {
            SetShowAdsPos();
        }
        else
        {
            SetClosePos();
        }
    }

    protected override void InitAllButton()
    {
        ButtonBase yesBase = UIPanelFunc.InitSingleButton(yesBtn);
        yesBase.OnClick = new ButtonBase.OperateButtonDelegate(OnYesBtnClick);
        yesBase.Init(false, true, true);

        ButtonBase noBase = UIPanelFunc.InitSingleButton(noBtn);
        noBase.OnClick = new ButtonBase.OperateButtonDelegate(OnNoBtnClick);
        noBase.Init(false, true, true);

        ButtonBase moreGameBase = UIPanelFunc.InitSingleButton(moreGameBtn);
        moreGameBase.OnClick = new ButtonBase.OperateButtonDelegate(OnMoreGameBtnClick);
        moreGameBase.Init(false, true, true);
    }

    void OnMoreGameBtnClick(ButtonBase btnBase)
    {
        Platform.ShowMoreGames();
    }

    void OnYesBtnClick(ButtonBase btnBase)
    {
        Application.Quit();
    }

    void OnNoBtnClick(ButtonBase btnBase)
    {
        OnHideFullScreenSmall();
    }
}
