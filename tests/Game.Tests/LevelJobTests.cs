/*
 * Runs the main menu and level select with PlayerPrefs written before MainMenu.Open, then reads
 * what the menu, DataManager and AchievementMgr made of that saved state. OpenAt, Tap and Swipe
 * are shared helpers: OpenAt writes unlock keys and opens the level select, Tap presses a cell's
 * collider, and Swipe moves the level select by one drag. Asserts check the top panel through
 * UIManager.TopPanelType, the cells LevelSelectPanel.Shown returns, and scene changes through
 * Application.loadedLevelName, with Host.RunUntil allowing up to five seconds.
 */
using Array = System.Array;
using UnityEngine;
using Xunit;

// The level jobs of the main menu: level select, starting, buying and the missing-tool warning, energy, stars,
// achievements, the patient chosen and the tool stock.
public class LevelJobTests : GameTest
{
    // A returning player whose level select opens on the page of `level`, unlocked and never played (level 0 too).
    internal static UIMainTable OpenAt(int level)
    {
        // The Unlock keys are written with 0. The tests treat the key's presence as unlocked, as
        // J08 and J13 check with HasKey.
        PlayerPrefs.SetInt("Unlock0", 0);
        PlayerPrefs.SetInt("Unlock" + level, 0);
        // FirstPlay0 is written only for a level above 0, so OpenAt(0) leaves it unset, and J12
        // and J14 can assert that starting level 0 writes it.
        if (level > 0) PlayerPrefs.SetInt("FirstPlay0", 0);
        PlayerPrefs.SetInt("LevelCurIndex", 0);
        UIMainTable table = MainMenu.Open();
        MainMenu.OpenLevelSelect(table);
        return table;
    }

    internal static void Tap(SingleLevel level)
    {
        // The tap goes to the cell's box collider object, not to the cell root.
        NGUIHost.Tap(level.btnBoxCollider.gameObject);
        Frames();
    }

    internal static void Swipe(UILevelSelect select, float dx)
    {
        Host.SetTouches(new Touch(new Vector2(240f, 400f), TouchPhase.Began));
        Frames();
        // No Moved touches are sent; the scroll view is moved by dx directly between the Began and
        // Ended touches.
        select.scrollView.GetComponent<UIScrollView>().MoveRelative(new Vector3(dx, 0f, 0f));
        Host.SetTouches(new Touch(new Vector2(240f + dx, 400f), TouchPhase.Ended));
        // The half second lets the scroll view settle on a page after the lift; in J11, -100 moves
        // from page -1 to page 0.
        Host.Run(0.5f);
    }

    /// <summary>
    /// Only enabled star sprites are counted, so this is the number of stars the cell shows.
    /// </summary>
    static int StarsShown(SingleLevel level) { return Array.FindAll(level.stars, s => s.enabled).Length; }

    /// <summary>
    /// The text is split on '\n' only, so any '\r' stays at the end of a line.
    /// </summary>
    static string[] Lines(string asset) { return (Resources.Load(asset) as TextAsset).text.Split('\n'); }

    [Fact]
    public void J04_Energy_RegeneratesOnTheMainTableUpToTen()
    {
        PlayerPrefs.SetInt("EnergyNum", 5);
        // The last gift is 1300 s old. The asserts of 7 and 08:20 fit one energy per 600 s: two
        // steps take 1200 s, and the 100 s left leave 500 s, 8:20, on the timer. 19 and 18 allow
        // for the seconds the run takes.
        PlayerPrefs.SetString("LastGiveEnergyTime", (DataManager.TimeSec.LocalTime - 1300).ToString());
        UIMainTable table = MainMenu.Open();
        Host.Run(1.2f);

        Assert.Equal(7, DataManager.Instance.EnergyNum);
        Assert.Equal("7/10", table.energyNumLabel.text);
        Assert.Matches("^08:(20|19|18)$", table.energyTimeLabel.text);
        Assert.True(table.energyTimeLabel.enabled);

        // At 3000 s, five more steps would take 7 to 12, but the count stops at MaxEnergyNum,
        // shown as 10/10, and the timer label turns off.
        DataManager.Instance.LastGiveEnergyTime = DataManager.TimeSec.LocalTime - 3000;   // the clock runs on 50 min
        Host.Run(2.2f);
        Assert.Equal(DataManager.MaxEnergyNum, DataManager.Instance.EnergyNum);
        Assert.Equal("10/10", table.energyNumLabel.text);
        Assert.False(table.energyTimeLabel.enabled);
    }

    [Fact]
    public void J05_Achievements_CountProgressAndResetDailyOnesOnANewDay()
    {
        PlayerPrefs.SetString("AchieveStartDay", DataManager.TimeSec.Today.ToString());
        PlayerPrefs.SetInt("TodayCompleteNum", 1);
        PlayerPrefs.SetInt("TodayBattleField", 0);
        PlayerPrefs.SetInt("OperationCompleteNum", 100);
        // RewardReceived is a bit mask with one bit per AchievementType value.
        int chief = 1 << (int)AchievementMgr.AchievementType.Chief;
        int goodStart = 1 << (int)AchievementMgr.AchievementType.GoodStart;
        PlayerPrefs.SetInt("RewardReceived", chief);
        UIMainTable table = MainMenu.Open();
        // ganTanHao is active when the menu opens and must be off after the profile is opened
        // below.
        Assert.True(table.ganTanHao.activeSelf);

        // Losing and regaining focus with AchieveStartDay moved back one day makes the menu check
        // the day again. TodayCompleteNum and the GoodStart bit are cleared, and the Chief bit is
        // kept.
        Host.Focus(false);   // back the next day
        PlayerPrefs.SetString("AchieveStartDay", (DataManager.TimeSec.Today - 1).ToString());
        PlayerPrefs.SetInt("RewardReceived", chief | goodStart);
        Host.Focus(true);
        Assert.Equal(0, DataManager.Instance.TodayCompleteNum);
        Assert.False(AchievementMgr.Instance.IsReceived(AchievementMgr.AchievementType.GoodStart));
        Assert.True(AchievementMgr.Instance.IsReceived(AchievementMgr.AchievementType.Chief));

        DataManager.Instance.OperationCompletenum += 1;   // a win, as the finish panel counts it
        NGUIHost.Tap(table.playerProfileBtn);
        Frames();
        // infoList is indexed by the type's value minus one.
        AchievementMgr.AchievementInfo good = AchievementMgr.Instance.infoList[(int)AchievementMgr.AchievementType.GoodStart - 1];
        Assert.Equal(1, good.achieveVal);
        Assert.True(good.IsFinished);
        // Chief counts OperationCompletenum: the saved 100 plus the win added above gives 101.
        Assert.Equal(101, AchievementMgr.Instance.infoList[(int)AchievementMgr.AchievementType.Chief - 1].achieveVal);
        Assert.Equal(UIManager.UIPanelType.PlayerProfile, UIManager.Instance.TopPanelType);
        Assert.False(table.ganTanHao.activeSelf);
    }

    [Fact]
    public void J07_PatientAndDisease_ChosenForTheLevelAndKeptIntoItsScene()
    {
        MainMenu.StubLevelScene("BattleFieldHospital");
        OpenAt(3);
        Tap(LevelSelectPanel.Shown(3));
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "BattleFieldHospital", 5f));

        DiseaseMgr disease = DiseaseMgr.Instance;
        Assert.Contains(disease.curDiseaseType, new[] { DiseaseMgr.DiseaseType.ArmLeft_Amputation,
            DiseaseMgr.DiseaseType.ArmRight_Amputation, DiseaseMgr.DiseaseType.LegLeft_Amputation, DiseaseMgr.DiseaseType.LegRight_Amputation });
        // The asserts pair patientIndex 11 with a male name from ManName and 12 with a female name
        // from WomanName.
        Assert.InRange(disease.patientIndex, 11, 12);
        DataManager data = DataManager.Instance;
        Assert.Equal(disease.patientIndex == 11 ? "Male" : "Female", data.patientSex);
        // patientName is a first name and a family name joined by one space, and each part must be
        // a line of its name file.
        string[] name = data.patientName.Split(' ');
        Assert.Contains(name[0], Lines(disease.patientIndex == 11 ? "ManName" : "WomanName"));
        Assert.Contains(name[1], Lines("FamilyName"));
        Assert.Equal(Lines("DiseaseDescription")[48], data.descriptionStr);
        Assert.Equal(Lines("Operation")[48], data.operationStr);
    }

    [Fact]
    public void Patient_WithNoHead_IsStillLaidOnTheTable()
    {
        OperationScene.Register();
        OperationScene.Managers();
        ((GameObject)Resources.Load("PatientPrefab/patient1")).transform.Find("Head").name = "Face";
        // The patient1 prefab's Head child was renamed Face just above, so the level loads a
        // patient with no Head, and its body must still be placed at PatientPos.
        OperationScene.Enter("OperationScence", 5);
        Assert.Equal(OperationScene.PatientPos, SelectTool.Instance.patientBody.transform.position);
    }

    [Fact]
    public void J08_Stars_UnlockLevelsAndRaiseTheMedal()
    {
        PlayerPrefs.SetInt("Unlock0", 0);
        PlayerPrefs.SetInt("LevelCurIndex", 0);
        // Levels -4 to 4, except -1, get 3 stars each: eight levels, or 24 stars, which is what
        // the ":24" label shows.
        for (int i = -4; i <= 4; i++)
        {
            if (i == -1) continue;
            PlayerPrefs.SetInt("LevelStar" + i, 3);
            if (i >= 0) PlayerPrefs.SetInt("FirstPlay" + i, 0);
        }
        PlayerPrefs.SetInt("FirstPlay5", 0);
        UIMainTable table = MainMenu.Open();
        Assert.Equal("Medal1", table.medalSprite.spriteName);
        Assert.True(table.medalSprite.gameObject.activeSelf);

        UILevelSelect select = MainMenu.OpenLevelSelect(table);
        Assert.Equal(":24", select.totalStarNumLabel.text);
        // Opening the select writes Unlock5 and Unlock7 but not Unlock6, and the locked cell 6
        // shows unlockStarNumList[6] as the stars it needs.
        Assert.True(PlayerPrefs.HasKey("Unlock5"));
        Assert.True(PlayerPrefs.HasKey("Unlock7"));
        Assert.False(PlayerPrefs.HasKey("Unlock6"));
        // The select opens on page 1, although LevelCurIndex was saved as 0.
        Assert.Equal(1, select.CurIndex);
        Assert.Equal(3, StarsShown(LevelSelectPanel.Shown(4)));
        Assert.False(LevelSelectPanel.Locked(LevelSelectPanel.Shown(5)));
        Assert.False(LevelSelectPanel.Locked(LevelSelectPanel.Shown(7)));
        SingleLevel locked = LevelSelectPanel.Shown(6);
        Assert.True(LevelSelectPanel.Locked(locked));
        Assert.Equal(DataManager.Instance.unlockStarNumList[6].ToString(), LevelSelectPanel.StarsNeeded(locked));
    }

    [Fact]
    public void J09_ToolStock_AnEquippedToolWithoutStockFallsBackToItsLowVersion()
    {
        OperationScene.Register();
        PlayerPrefs.SetInt("EquippedTool", (1 << 1) | (1 << 5) | (1 << 7) | (1 << 8) | (1 << 9));
        PlayerPrefs.SetInt("ShopToolType5", 2);
        OpenAt(8);
        Tap(LevelSelectPanel.Shown(8));
        UIWarning warning = Object.FindObjectOfType(typeof(UIWarning)) as UIWarning;
        // With this mask and stock, the warning lists only the Knife: its first icon has the Knife
        // sprite and the second icon is hidden.
        Assert.Equal(ShopCell.GetSpriteName(DataManager.ShopToolType.Knife), warning.unavailableSprite[0].spriteName);
        Assert.False(warning.unavailableSprite[1].gameObject.activeSelf);

        NGUIHost.Tap(warning.continueBtn);
        // The wait ends once SelectTool exists and has filled generateList, and 0.2 s more pass
        // before the checks.
        Assert.True(Host.RunUntil(() => SelectTool.Instance != null && SelectTool.Instance.generateList != null
            && SelectTool.Instance.generateList.Count > 0, 5f));
        Host.Run(0.2f);
        DataManager data = DataManager.Instance;
        // The saved equipment swaps the Knife for LowKnife, so the knife button shows the
        // shoushudao_bai model and hides shoushudao_jin.
        Assert.True(data.IsToolEquipped(DataManager.ShopToolType.LowKnife));
        Assert.False(data.IsToolEquipped(DataManager.ShopToolType.Knife));
        Assert.True(data.IsToolEquipped(DataManager.ShopToolType.Bandage));
        SelectTool box = SelectTool.Instance;
        // toolMap turns a slot number into an index in generateList; here slot 0 must be enabled
        // and slots 5 and 6 disabled.
        Transform knife = box.generateList[box.toolMap[0]].transform;
        Assert.True(knife.Find("shoushudao_bai").gameObject.activeSelf);
        Assert.False(knife.Find("shoushudao_jin").gameObject.activeSelf);
        Assert.True(box.generateList[box.toolMap[4]].transform.Find("blue").gameObject.activeSelf);
        Assert.False(box.generateList[box.toolMap[6]].IsEnabled);
        Assert.False(box.generateList[box.toolMap[5]].IsEnabled);
        Assert.True(box.generateList[box.toolMap[0]].IsEnabled);
    }

    [Fact]
    public void J11_LevelSelect_SwipesFromTheTutorialPageToLockedAndUnlockedLevels()
    {
        // The tutorial levels -4 to -2 have 3 stars each, and -3 and 0 are unlocked.
        foreach (int i in new[] { -4, -3, -2 }) PlayerPrefs.SetInt("LevelStar" + i, 3);
        PlayerPrefs.SetInt("Unlock-3", 0);
        PlayerPrefs.SetInt("Unlock0", 0);
        UILevelSelect select = MainMenu.OpenLevelSelect(MainMenu.Open());

        // No LevelCurIndex is written here, and the select opens on page -1, the page holding the
        // Ex. cells.
        Assert.Equal(-1, select.CurIndex);
        SingleLevel ex1 = LevelSelectPanel.Shown(-4);
        Assert.Equal("Ex. 1", ex1.levelIndexLabel.text);
        Assert.Equal("operation1", ex1.levelPic.spriteName);
        Assert.Equal(3, StarsShown(ex1));
        Assert.Equal("Ex. 2", LevelSelectPanel.Shown(-3).levelIndexLabel.text);

        // A drag of 100 units to the left moves one page, from -1 to 0.
        Swipe(select, -100f);
        Assert.Equal(0, select.CurIndex);
        SingleLevel first = LevelSelectPanel.Shown(0);
        Assert.Equal("No. 1", first.levelIndexLabel.text);
        Assert.False(LevelSelectPanel.Locked(first));
        SingleLevel second = LevelSelectPanel.Shown(1);
        Assert.True(LevelSelectPanel.Locked(second));
        Assert.Equal("1", LevelSelectPanel.StarsNeeded(second));
        Assert.Equal("ambulance1", second.levelPic.spriteName);
        // A locked cell's picture is tinted grey at 0.32 and shows the stars it needs, 1 for level
        // 1.
        Assert.Equal(new Color(0.32f, 0.32f, 0.32f, 1f), second.levelPic.color);
        Assert.Equal("battle1", LevelSelectPanel.Shown(3).levelPic.spriteName);
        Assert.False(LevelSelectPanel.Locked(LevelSelectPanel.Shown(3)));

        // Closing the select leaves no panel on top and saves the page as LevelCurIndex.
        NGUIHost.Tap(select.crossBtn);
        Frames();
        Assert.Equal(UIManager.UIPanelType.Null, UIManager.Instance.TopPanelType);
        Assert.Equal(0, PlayerPrefs.GetInt("LevelCurIndex"));
    }

    [Fact]
    public void LockedCells_IgnoreTapsUntilLevelZeroIsUnlocked()
    {
        // No stars or unlocks are written, so Ex. 2 is locked and needs 3 stars. A tap on it
        // leaves LevelSelect on top with nothing opened over it.
        MainMenu.OpenLevelSelect(MainMenu.Open());
        SingleLevel ex2 = LevelSelectPanel.Shown(-3);
        Assert.True(LevelSelectPanel.Locked(ex2));
        Assert.Equal("3", LevelSelectPanel.StarsNeeded(ex2));
        Tap(ex2);
        Assert.Equal(UIManager.UIPanelType.LevelSelect, UIManager.Instance.TopPanelType);
    }

    [Fact]
    public void J12_StartLevel_GoesThroughLoadingToItsSceneAndSpendsEnergy()
    {
        MainMenu.StubLevelScene("OperationScence");
        OpenAt(0);
        SingleLevel level = LevelSelectPanel.Shown(0);
        Assert.False(LevelSelectPanel.Locked(level));
        Tap(level);
        // Loading is the scene right after the tap, and the level's own scene must follow within
        // five seconds.
        Assert.Equal("Loading", Application.loadedLevelName);
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "OperationScence", 5f));

        Assert.NotNull(GameObject.Find("OperationScenceStub"));
        // Starting the level spends one energy, sets curLevelIndex to 0 and counts one operation.
        Assert.Equal(DataManager.MaxEnergyNum - 1, DataManager.Instance.EnergyNum);
        Assert.Equal(0, DataManager.Instance.curLevelIndex);
        Assert.Equal(1, DataManager.Instance.TotalOperationNum);
        Assert.True(PlayerPrefs.HasKey("FirstPlay0"));
    }

    // The CT tutorial's cell (its index set in the inspector) and the nurse's restart there load the CT room, free.
    [Fact]
    public void StartLevel_TheCTTutorialStartsAndRestartsInTheCTRoomWithoutEnergy()
    {
        OperationScene.Register();
        PlayerPrefs.SetInt("Unlock-2", 0);
        MainMenu.OpenLevelSelect(MainMenu.Open());
        SingleLevel ct = LevelSelectPanel.Shown(-4);
        // The cell in the -4 slot gets Index -2 before the tap, so the level it starts comes from
        // the field, not from its slot.
        ct.Index = -2;
        Tap(ct);
        UIPlaying p = OperationScene.Up();
        Assert.Equal("CTRoom", Application.loadedLevelName);

        UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.SBAdvice);   // as the nurse button does
        Frames();
        // The restart presses YesBtn under the SBAdvice panel's first child. A new UIPlaying must
        // appear, still in CTRoom.
        NGUIHost.Tap(MainUIScene.OpenPanel("SBAdvice").transform.GetChild(0).Find("YesBtn").gameObject);
        Assert.True(Host.RunUntil(() => UIPlaying.Instance != null && UIPlaying.Instance != p, 5f));
        Assert.Equal("CTRoom", Application.loadedLevelName);
        // Neither the start nor the restarts spend energy or count an operation.
        Assert.Equal(DataManager.MaxEnergyNum, DataManager.Instance.EnergyNum);
        Assert.Equal(0, DataManager.Instance.TotalOperationNum);

        p = UIPlaying.Instance;   // and "Try again" on its finish panel
        UIManager.Instance.EnableUIPanel(UIManager.UIPanelType.GameFail);
        Frames();
        NGUIHost.Tap(MainUIScene.OpenPanel("GameFail").GetComponent<UIFinish>().tryAgainBtn);
        Assert.True(Host.RunUntil(() => UIPlaying.Instance != null && UIPlaying.Instance != p, 5f));
        Assert.Equal("CTRoom", Application.loadedLevelName);
        Assert.Equal(DataManager.MaxEnergyNum, DataManager.Instance.EnergyNum);
    }

    [Fact]
    public void StartLevel_WithoutEnergy_OpensTheEnergyPanelAndStays()
    {
        // With no energy, the tap must open the Energy panel and keep MainUI loaded, checked after
        // 0.5 s.
        PlayerPrefs.SetInt("EnergyNum", 0);
        OpenAt(0);
        Tap(LevelSelectPanel.Shown(0));
        Host.Run(0.5f);
        Assert.Equal("MainUI", Application.loadedLevelName);
        Assert.Equal(UIManager.UIPanelType.Energy, UIManager.Instance.TopPanelType);
        Assert.Equal(0, DataManager.Instance.TotalOperationNum);
    }

    [Fact]
    public void J13_BuyLockedLevel_UnlocksItForCashOrAsksForCash()
    {
        PlayerPrefs.SetInt("LevelStar-4", 3);
        PlayerPrefs.SetInt("CashNum", 1000);
        OpenAt(0);
        SingleLevel level = LevelSelectPanel.Shown(2);
        Assert.True(LevelSelectPanel.Locked(level));
        Tap(level);
        UINotice notice = Object.FindObjectOfType(typeof(UINotice)) as UINotice;
        // The notice shows the price in NGUI green colour markup: 500 for level 2.
        Assert.Contains("[00ff00]500[-]", notice.noticeLabel.text);

        NGUIHost.Tap(notice.yesBtn);
        Frames();
        // Buying takes 500 of the 1000 cash and writes Unlock2, and the cell unlocks without the
        // select being reopened.
        Assert.Equal(500, DataManager.Instance.CashNum);
        Assert.True(PlayerPrefs.HasKey("Unlock2"));
        Assert.False(LevelSelectPanel.Locked(level));
        Assert.Equal(UIManager.UIPanelType.LevelSelect, UIManager.Instance.TopPanelType);

        Tap(LevelSelectPanel.Shown(3));
        notice = Object.FindObjectOfType(typeof(UINotice)) as UINotice;
        // Level 3 costs 1100, more than the 500 left, so Yes opens the Cash panel and changes
        // neither the cash nor Unlock3.
        Assert.Contains("[00ff00]1100[-]", notice.noticeLabel.text);
        NGUIHost.Tap(notice.yesBtn);
        Frames();
        Assert.Equal(UIManager.UIPanelType.Cash, UIManager.Instance.TopPanelType);
        Assert.Equal(500, DataManager.Instance.CashNum);
        Assert.False(PlayerPrefs.HasKey("Unlock3"));
    }

    [Fact]
    public void J14_MissingToolWarning_ListsTheToolAndContinuesToTheLevel()
    {
        MainMenu.StubLevelScene("CTRoom");
        PlayerPrefs.SetInt("EquippedTool", (1 << 1) | (1 << 7) | (1 << 8) | (1 << 9) | (1 << 10));
        OpenAt(0);
        Tap(LevelSelectPanel.Shown(0));
        UIWarning warning = Object.FindObjectOfType(typeof(UIWarning)) as UIWarning;
        Assert.Equal(UIManager.UIPanelType.Warning, UIManager.Instance.TopPanelType);
        Assert.Equal(ShopCell.GetSpriteName(DataManager.ShopToolType.Knife), warning.unavailableSprite[0].spriteName);
        Assert.False(warning.unavailableSprite[1].gameObject.activeSelf);
        // Energy is still full while the warning is open; it drops by one only once Continue
        // starts the level.
        Assert.Equal(DataManager.MaxEnergyNum, DataManager.Instance.EnergyNum);

        NGUIHost.Tap(warning.continueBtn);
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "CTRoom", 5f));
        Assert.Equal(DataManager.MaxEnergyNum - 1, DataManager.Instance.EnergyNum);
        Assert.True(PlayerPrefs.HasKey("FirstPlay0"));
    }
}
