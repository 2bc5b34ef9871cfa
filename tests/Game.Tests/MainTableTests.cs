/*
 * Drives the main table through taps and key presses, checking the counters it shows and the panel
 * that UIManager reports on top. The first test boots a returning player and closes the daily
 * bonus. For each menu button it then taps the button, checks that exactly one panel of the
 * expected type is open, and closes it with Escape before the next. Each check counts on an empty
 * panel stack, so the close step must finish before the next tap. The second test boots a first
 * run and checks that the tutorial welcome comes up instead of the daily bonus, and that Escape
 * opens nothing there.
 */
using UnityEngine;
using Xunit;
using T = UIManager.UIPanelType;

public class MainTableTests : GameTest
{
    [Fact]
    public void J10_MainTable_ShowsCountersAndOpensEachPanel()
    {
        MainUIScene.PutBarePanels(T.Shop, T.Energy, T.Cash, T.PlayerProfile, T.LevelSelect, T.Setting, T.Sale, T.Exit);
        UIMainTable table = MainUIScene.Boot(returningPlayer: true);

        // a returning player's first visit opens the daily bonus; its cross closes it
        Assert.Equal(T.DailyBonus, UIManager.Instance.TopPanelType);
        NGUIHost.Tap(MainUIScene.OpenPanel("DailyBonus").GetComponent<UIDailyBonus>().crossBtn);
        // One frame lets the close take effect, after which the stack count must be zero and the
        // DailyBonus panel object is gone.
        Frames();
        Assert.Equal(0, UIManager.Instance.PanelNum);
        Assert.Null(MainUIScene.OpenPanel("DailyBonus"));

        Assert.Equal("0", table.cashNum.text);
        Assert.Equal("10/10", table.energyNumLabel.text);
        DataManager.Instance.CashNum = 300;
        DataManager.Instance.EnergyNum = 7;
        // The labels are not checked right after the assignments; only after 1.2 s of run time
        // must they read 300 and 7/10, with energy shown over its cap of 10.
        Host.Run(1.2f);
        Assert.Equal("300", table.cashNum.text);
        Assert.Equal("7/10", table.energyNumLabel.text);

        // Pairs each table button with the panel type it must open: the patient profile button
        // opens LevelSelect, and the daily bonus, already closed once, opens again from its own
        // button.
        var buttons = new (GameObject, T)[]
        {
            (table.shopBtn, T.Shop), (table.energeyBtn, T.Energy), (table.cashBtn, T.Cash),
            (table.playerProfileBtn, T.PlayerProfile), (table.patientProfileBtn, T.LevelSelect),
            (table.settingBtn, T.Setting), (table.dailyBonusBtn, T.DailyBonus), (table.saleBtn, T.Sale),
        };
        foreach ((GameObject button, T type) in buttons)
        {
            NGUIHost.Tap(button);
            Assert.Equal(type, UIManager.Instance.TopPanelType);
            Assert.Equal(1, UIManager.Instance.PanelNum);
            Assert.NotNull(MainUIScene.OpenPanel(type.ToString()));
            Host.KeyUp(KeyCode.Escape);   // Escape closes the top panel
            Frames();
            Assert.Equal(T.Null, UIManager.Instance.TopPanelType);
            Assert.Null(MainUIScene.OpenPanel(type.ToString()));
        }

        NGUIHost.Tap(table.moreGameBtn);   // more games: the platform's page, marked as seen
        // The more-games sprite changes and the MoreGame pref key now exists, so the seen state is
        // kept across runs.
        Assert.Equal("moregame_02", table.moreGameSprite.spriteName);
        Assert.True(PlayerPrefs.HasKey("MoreGame"));

        // Escape over the bare table asks to exit
        Host.KeyUp(KeyCode.Escape);
        Frames();
        // With no panel open, Escape pushes the Exit panel instead of closing anything.
        Assert.Equal(T.Exit, UIManager.Instance.TopPanelType);
    }

    [Fact]
    public void J10_MainTable_FirstRunWelcomesWithTheTutorial()
    {
        MainUIScene.PutBarePanels(T.Exit);
        MainUIScene.Boot();

        // On a first run the Tutorial panel is open and holds the UITutorial singleton, and no
        // daily bonus is shown beside it.
        GameObject tutorial = MainUIScene.OpenPanel("Tutorial");
        Assert.NotNull(tutorial);
        Assert.Same(UITutorial.Instance, tutorial.GetComponent<UITutorial>());
        Assert.Equal(UITutorial.TutorialStep.Welcome, UITutorial.Instance.curTutorialStep);
        Assert.StartsWith("Good day doctor", UITutorial.Instance.tutorialText.text);
        Assert.Null(MainUIScene.OpenPanel("DailyBonus"));

        // no way out of the welcome: Escape is ignored on a first run
        Host.KeyUp(KeyCode.Escape);
        Frames();
        Assert.Null(MainUIScene.OpenPanel("Exit"));
    }
}
