/*
 * Puts the prefab of each main-table panel into Resources under "UIPanel/<name>" and boots MainUI
 * for a returning player. Each builder goes through Prefab, which returns the panel script and its
 * Back child, then hangs the script's inspector fields on named children of Back, so a test can
 * tap or read them through the script. Boot can first record today's bonus as taken in
 * PlayerPrefs. It installs every prefab and only then starts the scene, so panels opened at
 * start-up already find their resources.
 */
using UnityEngine;

// The main table's other panels as their prefabs hold them (Cash, Energy, Sale, Setting, Credits, PlayerProfile with
// its ProfileCells, Rating, Exit), with the Shop's, and a returning player's start on the main table.
public static class MenuPanels
{
    /// <summary>
    /// Counts whole days of the server time: integer division makes every second within one day
    /// give the same number, which Boot stores as the last bonus day.
    /// </summary>
    public static long Today { get { return DataManager.TimeSec.ServerTime / DataManager.SecOfOneDay; } }

    // Every menu panel in Resources, then MainUI up for a player who has played before; with today's bonus taken,
    // nothing pops up.
    public static UIMainTable Boot(bool bonusTaken = true)
    {
        // Both keys are written before MainUI loads, so the start-up check already sees today's
        // bonus as claimed. With bonusTaken false, the keys are left untouched.
        if (bonusTaken)
        {
            PlayerPrefs.SetInt("IsFirstBackMainTable", 0);
            PlayerPrefs.SetString("LastGetBonusDay", Today.ToString());
        }
        // Every resource goes in before the scene boots, because each panel loads its prefab from
        // these paths when it opens.
        ShopPanel.Install();
        Host.PutResource("UIPanel/Cash", Cash());
        Host.PutResource("UIPanel/Energy", Energy());
        Host.PutResource("UIPanel/Sale", Sale());
        Host.PutResource("UIPanel/Setting", Setting());
        Host.PutResource("UIPanel/Credits", Credits());
        Host.PutResource("UIPanel/PlayerProfile", PlayerProfile());
        Host.PutResource("UIPanel/Rating", Rating());
        Host.PutResource("UIPanel/Exit", Exit());
        return MainUIScene.Boot(returningPlayer: true);
    }

    // A panel prefab with the back that StartTweenScale scales in.
    static GameObject Prefab<T>(string name, out T panel, out GameObject back) where T : UIPanelFunc
    {
        GameObject prefab = Host.NewPrefab(name);
        prefab.AddComponent<UIPanel>();
        panel = prefab.AddComponent<T>();
        // The out parameters hand back the script and Back, so each builder can assign fields
        // without a GetComponent lookup.
        back = Scenes.Child(prefab, "Back");
        back.AddComponent<TweenScale>();
        return prefab;
    }

    static GameObject Cash()
    {
        UICash cash;
        GameObject back;
        GameObject prefab = Prefab("Cash", out cash, out back);
        // Logo and value buttons are parallel arrays: index i in both holds the pair Logo i and
        // Val i.
        cash.logoBtnList = new GameObject[6];
        cash.valBtnList = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            cash.logoBtnList[i] = Scenes.Button(back, "Logo" + i);
            cash.valBtnList[i] = Scenes.Button(back, "Val" + i);
        }
        cash.crossBtn = Scenes.Button(back, "CrossBtn");
        return prefab;
    }

    static GameObject Energy()
    {
        UIEnergey energy;
        GameObject back;
        GameObject prefab = Prefab("Energy", out energy, out back);
        // Three numbered pairs of logo and value buttons, kept as separate fields rather than
        // arrays.
        energy.logoBtn1 = Scenes.Button(back, "Logo1");
        energy.valBtn1 = Scenes.Button(back, "Val1");
        energy.logoBtn2 = Scenes.Button(back, "Logo2");
        energy.valBtn2 = Scenes.Button(back, "Val2");
        energy.logoBtn3 = Scenes.Button(back, "Logo3");
        energy.valBtn3 = Scenes.Button(back, "Val3");
        energy.crossBtn = Scenes.Button(back, "CrossBtn");
        return prefab;
    }

    static GameObject Sale()
    {
        UISale sale;
        GameObject back;
        GameObject prefab = Prefab("Sale", out sale, out back);
        sale.toolSprite = Scenes.Child(back, "Tool").AddComponent<UISprite>();
        // An empty clip is registered under SaleBtnAni, so code that plays that name on the tool
        // sprite finds a clip.
        sale.toolSprite.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "SaleBtnAni" }, "SaleBtnAni");
        sale.buyBtn = Scenes.Button(back, "BuyBtn");
        sale.crossBtn = Scenes.Button(back, "CrossBtn");
        sale.toolNameLabel = Scenes.Child(back, "ToolName").AddComponent<UILabel>();
        sale.saleTimeLabel = Scenes.Child(back, "SaleTime").AddComponent<UILabel>();
        return prefab;
    }

    // The sliders and the toggle call the panel back through the onChange the inspector wires.
    static GameObject Setting()
    {
        UISetting setting;
        GameObject back;
        GameObject prefab = Prefab("Setting", out setting, out back);
        setting.creditsBtn = Scenes.Button(back, "CreditsBtn");
        setting.crossBtn = Scenes.Button(back, "CrossBtn");
        setting.musicSlider = Scenes.Child(back, "MusicSlider").AddComponent<UISlider>();
        setting.musicSlider.onChange.Add(new EventDelegate(setting, "OnMusicSliderValChange"));
        // Each mute sprite is a child of its slider, and the sound thumb is a button under the
        // sound slider.
        setting.musicMuse = Scenes.Child(setting.musicSlider.gameObject, "Mute").AddComponent<UISprite>();
        setting.soundSlider = Scenes.Child(back, "SoundSlider").AddComponent<UISlider>();
        setting.soundSlider.onChange.Add(new EventDelegate(setting, "OnSoundSliderValChange"));
        setting.soundMuse = Scenes.Child(setting.soundSlider.gameObject, "Mute").AddComponent<UISprite>();
        setting.soundThumb = Scenes.Button(setting.soundSlider.gameObject, "Thumb");
        // The toggle sits on a button object, so it has the collider that a tap needs.
        setting.notificationToggle = Scenes.Button(back, "Notification").AddComponent<UIToggle>();
        setting.notificationToggle.onChange.Add(new EventDelegate(setting, "OnNotificationChange"));
        return prefab;
    }

    static GameObject Credits()
    {
        UICredits credits;
        GameObject back;
        GameObject prefab = Prefab("Credits", out credits, out back);
        credits.crossBtn = Scenes.Button(back, "CrossBtn");
        return prefab;
    }

    // The statistics labels and the honors list: one ProfileCell a line of the Achievement file.
    static GameObject PlayerProfile()
    {
        UIPlayerProfile profile;
        GameObject back;
        GameObject prefab = Prefab("PlayerProfile", out profile, out back);
        profile.crossBtn = Scenes.Button(back, "CrossBtn");
        profile.operationCompletLabel = Scenes.Child(back, "OperationComplete").AddComponent<UILabel>();
        profile.rescueCompleteLabel = Scenes.Child(back, "RescueComplete").AddComponent<UILabel>();
        profile.deathLabel = Scenes.Child(back, "Death").AddComponent<UILabel>();
        GameObject scroll = Scenes.Panel(back, "ScrollView");
        profile.scrollViewPanel = scroll.GetComponent<UIPanel>();
        profile.scrollView = scroll.AddComponent<UIScrollView>();
        GameObject grid = Scenes.Child(scroll, "Grid");
        grid.AddComponent<UIGrid>();
        ProfileHornorManager honors = grid.AddComponent<ProfileHornorManager>();
        // Twenty cells fill the honors list, and the loop follows the array's length, so resizing
        // the array here changes the cell count.
        honors.profileCellList = new ProfileCell[20];
        for (int i = 0; i < honors.profileCellList.Length; i++)
        {
            ProfileCell cell = Scenes.Child(grid, "Cell" + i).AddComponent<ProfileCell>();
            cell.achievementLogo = Scenes.Child(cell.gameObject, "Logo").AddComponent<UISprite>();
            cell.hornorNumSlider = Scenes.Child(cell.gameObject, "Progress").AddComponent<UISlider>();
            cell.hornorNumLabel = Scenes.Child(cell.gameObject, "ProgressNum").AddComponent<UILabel>();
            cell.descriptionLabel = Scenes.Child(cell.gameObject, "Description").AddComponent<UILabel>();
            cell.btn = Scenes.Button(cell.gameObject, "ClaimBtn");
            // The reward sprite and its count are children of the claim button, so they go
            // inactive whenever the button does.
            cell.rewardTypeSprite = Scenes.Child(cell.btn, "RewardType").AddComponent<UISprite>();
            cell.rewardNumLabel = Scenes.Child(cell.btn, "RewardNum").AddComponent<UILabel>();
            honors.profileCellList[i] = cell;
        }
        return prefab;
    }

    static GameObject Rating()
    {
        UIRating rating;
        GameObject back;
        GameObject prefab = Prefab("Rating", out rating, out back);
        rating.yesBtn = Scenes.Button(back, "YesBtn");
        rating.noBtn = Scenes.Button(back, "NoBtn");
        // UIRating calls its close-button field crossBtnClick, but it is still a button child
        // named CrossBtn.
        rating.crossBtnClick = Scenes.Button(back, "CrossBtn");
        return prefab;
    }

    // The question label and the row of buttons, which UIExit moves up when the exit ad shows.
    static GameObject Exit()
    {
        UIExit exit;
        GameObject back;
        GameObject prefab = Prefab("Exit", out exit, out back);
        // label is a GameObject field, so the UILabel is added on the child instead of being
        // assigned.
        exit.label = Scenes.Child(back, "Label");
        exit.label.AddComponent<UILabel>();
        // Yes and No share the Buttons parent, so moving that parent moves both, while the
        // more-games button stays directly under Back.
        GameObject buttons = Scenes.Child(back, "Buttons");
        exit.yesBtn = Scenes.Button(buttons, "YesBtn");
        exit.noBtn = Scenes.Button(buttons, "NoBtn");
        exit.moreGameBtn = Scenes.Button(back, "MoreGameBtn");
        return prefab;
    }
}
