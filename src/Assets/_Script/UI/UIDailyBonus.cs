/*
 * Seven-day daily reward panel that polls network and server time once a second and redraws the
 * seven day buttons. Days before ContinousDailyBonus show as claimed, the next day is enlarged and
 * clickable unless a claim already happened today, and later days stay closed. Claiming stores the
 * streak count and server time, grants cash, energy or tools, and locks every button. When the
 * network drops all buttons lock and a banner shows; after it returns, the poll waits two seconds
 * of server-time requests before using the clock again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//每日奖励面板
public class UIDailyBonus : UIPanelFunc
{
    public UISprite[] dailyBtnList;
    public BoxCollider[] boxColliderList;
    public TweenColor noNetWork;



    public GameObject crossBtn;

    public TweenScale[] tweenScaleList;

    public UIAtlas onTableAtlas;
    public UIAtlas mainTableAtlas;


    private List<ButtonBase> dailyBtnBaseList;
    /// <summary>
    /// Reward per day index: cash for days 0, 1 and 4, energy for days 3 and 5; days 2 and 6 give
    /// tools and ignore this table.
    /// </summary>
    private int[] dailyRewardVal = new int[] { 200, 2000, 500, 3, 1200, 5, 2500 };

    /// <summary>
    /// Set while the network is down; blocks claims until a poll sees the network again.
    /// </summary>
    private bool hasNoNetwork = false;
    /// <summary>
    /// Cleared on network loss and set again by WaitToGetNewServerTime; while false the poll
    /// returns before redrawing.
    /// </summary>
    private bool canGetServerTime = true;

    protected override void PanelStart()
    {
        if (DataManager.Instance.IsFirstBackMainTable)
        {
            DataManager.Instance.IsFirstBackMainTable = false;
        }
        
        InitAllButton();
        StartTweenScale();
        // Polls immediately and then every second for the panel's lifetime.
        InvokeRepeating("UpdateDailyBtnState", 0, 1);
    }

    void OnDestroy()
    {
        if (DataManager.Instance.showSale)
        {
            DataManager.Instance.showSale = false;
        }
    }

    void OnCrossBtnClick(ButtonBase btnBase)
    {
        UIManager.Instance.DisableUIPanel(UIManager.UIPanelType.DailyBonus);
    }

    void OnDailyBtnClick(ButtonBase btnBase)
    {
        if (!Platform.IsNetworkAccess() || hasNoNetwork)
            return;

        Platform.Flurry_DailyBonus(btnBase.index + 1);

        // Storing index+1 marks the claimed day itself as claimed, e.g. claiming button 3 sets the
        // streak to 4.
        DataManager.Instance.ContinousDailyBonus = btnBase.index + 1;
        DataManager.Instance.LastGetBonusDay = DataManager.TimeSec.ServerTime;
        // Redraws as claimed today, disabling every button so no second claim is possible.
        SetDailyBonusState(true);


        // Pops the claimed day's marker from 1.5x down to normal size over 0.1 s.
        tweenScaleList[btnBase.index].from = Vector3.one * 1.5f;
        tweenScaleList[btnBase.index].to = Vector3.one;
        tweenScaleList[btnBase.index].duration = 0.1f;

        tweenScaleList[btnBase.index].ResetToBeginning();
        tweenScaleList[btnBase.index].PlayForward();


        if (btnBase.index == 2)
        {
            // Days 2 and 6 pass 3 to SetToolNum for Knife or NeedleB.
            DataManager.Instance.SetToolNum(DataManager.ShopToolType.Knife, 3);
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Energy);

        }
        else if (btnBase.index == 6)
        {
            DataManager.Instance.SetToolNum(DataManager.ShopToolType.NeedleB, 3);
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Energy);

        }
        else if (btnBase.index == 0 || btnBase.index == 1 || btnBase.index == 4)
        {
            DataManager.Instance.CashNum += dailyRewardVal[btnBase.index];
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Cash);
        }
        else
        {
            DataManager.Instance.EnergyNum += dailyRewardVal[btnBase.index];
            AudioManager.Instance.PlaySound(AudioManager.AudioType.S_Energy);
        }

    }

    protected override void InitAllButton()
    {
        noNetWork.gameObject.active = false;
        dailyBtnBaseList = new List<ButtonBase>();
        ButtonBase crossBase = UIPanelFunc.InitSingleButton(crossBtn);
        crossBase.OnClick = new ButtonBase.OperateButtonDelegate(OnCrossBtnClick);
        crossBase.Init(false, true, true);
        for (int i = 0; i < dailyBtnList.Length; ++i)
        {
            crossBase = UIPanelFunc.InitSingleButton(dailyBtnList[i].gameObject);
            crossBase.OnClick = new ButtonBase.OperateButtonDelegate(OnDailyBtnClick);
            crossBase.index = i;
            crossBase.Init(false, true, true);

            dailyBtnBaseList.Add(crossBase);
        }
    }

    /// <summary>
    /// true: all buttons off, the first ContinousDailyBonus shown as claimed. false: those days
    /// claimed, the day at ContinousDailyBonus enlarged to 96 px on onTableAtlas and clickable,
    /// e.g. a streak of 2 makes button 2 claimable. Both paths assume seven entries in each array.
    /// </summary>
    void SetDailyBonusState(bool isCurDay)
    {
        if (isCurDay)
        {
            int num = DataManager.Instance.ContinousDailyBonus;
            for (int i = 0; i < 7; ++i)
            {
                dailyBtnList[i].atlas = mainTableAtlas;
                if (i < num)
                {
                    dailyBtnList[i].spriteName = "yilingqu";
                }
                else
                {
                    dailyBtnList[i].spriteName = "weilingqu";
                }
                dailyBtnList[i].height = 86;
                dailyBtnList[i].width = 86;
                tweenScaleList[i].gameObject.active = i < num;
                boxColliderList[i].enabled = false;
            }
        }
        else
        {
            for (int i = 0; i < 7; ++i)
            {
                if (i < DataManager.Instance.ContinousDailyBonus)
                {
                    dailyBtnList[i].atlas = mainTableAtlas;
                    dailyBtnList[i].spriteName = "yilingqu";
                    dailyBtnList[i].height = 86;
                    dailyBtnList[i].width = 86;
                    boxColliderList[i].enabled = false;
                }
                else if (i == DataManager.Instance.ContinousDailyBonus)
                {
                    dailyBtnList[i].atlas = onTableAtlas;
                    dailyBtnList[i].spriteName = "dangtianlingqu";
                    dailyBtnList[i].height = 96;
                    dailyBtnList[i].width = 96;
                    boxColliderList[i].enabled = true;
                }
                else
                {
                    dailyBtnList[i].atlas = mainTableAtlas;
                    dailyBtnList[i].spriteName = "weilingqu";
                    dailyBtnList[i].height = 86;
                    dailyBtnList[i].width = 86;
                    boxColliderList[i].enabled = false;
                }
                tweenScaleList[i].gameObject.active = i < DataManager.Instance.ContinousDailyBonus;
            }
        }
    }

    void UpdateDailyBtnState()
    {
        // A negative server time is treated as no connection.
        if (!Platform.IsNetworkAccess() || Platform.GetServerTime() < 0 )
        {
            noNetWork.gameObject.active = true;
            SetDailyBonusState(true);
            hasNoNetwork = true;
            canGetServerTime = false ;
            return;
        }
        else
        {
            // The first online tick after an outage starts the server-time wait; this and later
            // ticks return early until it finishes.
            if (hasNoNetwork)
            {
                hasNoNetwork = false;
                StartCoroutine(WaitToGetNewServerTime());
            }
            if(!canGetServerTime)
                return;
        }
        

        noNetWork.gameObject.active = false;

        // 获取天数
        long totalDay = DataManager.TimeSec.ServerTime / (60L * 60L * 24L);
        // Days since last claim: server seconds divided by 86400 minus LastGetBonusDay; 0 means a
        // claim already happened today.
        int differDay = (int)(totalDay - DataManager.Instance.LastGetBonusDay);

        // After all seven days are claimed the streak restarts from day one.
        if (DataManager.Instance.ContinousDailyBonus == 7)
        {
            DataManager.Instance.ContinousDailyBonus = 0;

        }
        SetDailyBonusState(differDay == 0);
    }

    /// <summary>
    /// Requests server time twice, a second apart, discarding the results, and only then lets the
    /// poll continue.
    /// </summary>
    IEnumerator WaitToGetNewServerTime()
    {
        Platform.GetServerTime();
        yield return new WaitForSeconds(1f);
        Platform.GetServerTime();
        yield return new WaitForSeconds(1f);
        canGetServerTime = true;
    }
}
