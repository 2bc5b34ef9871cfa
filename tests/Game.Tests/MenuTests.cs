/*
 * Covers each menu panel reached from the main table, by tapping its buttons and reading labels,
 * sprite names, PlayerPrefs keys and DataManager counters. Most tests seed PlayerPrefs before
 * MenuPanels.Boot so that the panels read those values on start. Then they open a panel with Open,
 * act on it, and check both the state shown and the state stored. The shop, purchase, bonus, sale,
 * settings, profile, rating and exit flows are covered in turn. Helpers gather the repeated steps:
 * opening a panel and waiting for its Start, opening the shop without the daily sale over it, and
 * reading shop cells.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using PanelType = UIManager.UIPanelType;
using Tool = DataManager.ShopToolType;
using Object = UnityEngine.Object;

// J15–J25: the menu panels, each opened from the main table through UIManager.
public class MenuTests : GameTest
{
    /// <summary>
    /// The panel type on top of UIManager's stack, read fresh on each access.
    /// </summary>
    static PanelType Top { get { return UIManager.Instance.TopPanelType; } }

    // The open panel of that kind once its Start has run.
    static T Open<T>(GameObject button) where T : UIPanelFunc
    {
        // Two frames pass after the tap so that the new panel is created and its Start has filled
        // its labels before the caller reads them.
        NGUIHost.Tap(button);
        Frames(2);
        return Object.FindObjectOfType<T>();
    }

    static UIShop OpenShop(UIMainTable table)
    {
        // Storing today's day under ShowSaleShopDay marks the day's sale as already shown, so the
        // shop opens with Shop on top rather than Sale (compare J15, where the key is unset and
        // Sale shows first).
        PlayerPrefs.SetString("ShowSaleShopDay", DataManager.TimeSec.Today.ToString());
        return Open<UIShop>(table.shopBtn);
    }

    static string[] Shown(ShopCell[] cells)
    {
        // Keeps only cells whose game object is active, in list order, and returns their tool
        // sprite names, so one array compares the whole visible tab.
        return cells.Where(c => c.gameObject.activeSelf).Select(c => c.toolSprite.spriteName).ToArray();
    }

    /// <summary>
    /// The buy button's label is its first child, and it reads Buy, Equip or Equipped depending on
    /// the tab and the state.
    /// </summary>
    static string BuyLabel(ShopCell cell) { return cell.buyBtn.transform.GetChild(0).GetComponent<UILabel>().text; }

    [Fact]
    public void J15_Shop_BrowsesTabsAndEquipsABoughtTool()
    {
        // Seeds a stored count of 2 that the scalpel cell then shows as its remaining number.
        PlayerPrefs.SetInt("ShopToolType1", 2);
        UIMainTable table = MenuPanels.Boot();

        // the day's sale shows over the shop once
        UIShop shop = Open<UIShop>(table.shopBtn);
        // With ShowSaleShopDay unset, opening the shop also brings up the day's sale on top of it.
        Assert.Equal(PanelType.Sale, Top);
        NGUIHost.Tap(Object.FindObjectOfType<UISale>().crossBtn);
        Frames();
        Assert.Equal(PanelType.Shop, Top);

        ShopCell[] cells = shop.shopManagerScript.shopCellList;
        Assert.Equal("xuanzhong", shop.supplyBtn.spriteName);
        Assert.Equal(new[] { "shoushudao_01", "mazuizhen", "haimianqian_01", "penhu", "shabu_01", "shenshangxiansu" }, Shown(cells));
        Assert.Equal("Scalpel", cells[0].toolNameLabel.text);
        Assert.Equal("2", cells[0].remainNumLabel.text);
        Assert.Equal("Buy", BuyLabel(cells[0]));

        NGUIHost.Tap(shop.toolsBtn.gameObject);
        // The tools tab shows two cells and switches the supply tab sprite away from its selected
        // name.
        Assert.Equal(new[] { "zhuanzuan_01", "dianzuan_01" }, Shown(cells));
        Assert.Equal("weixuanzhong", shop.supplyBtn.spriteName);

        NGUIHost.Tap(shop.bagBtn.gameObject);
        // The bag lists the equippable tools; cell 1 starts equipped and shows a count of 8.
        Assert.Equal(new[] { "shoushudao_01", "baizhuang_dao", "jinyangzhen_01", "baizhuang_niezi", "baizhuang_penhu", "baizhuang_bengdai" }, Shown(cells));
        Assert.Equal("Equip", BuyLabel(cells[0]));
        Assert.Equal("Equipped", BuyLabel(cells[1]));
        Assert.Equal("8", cells[1].remainNumLabel.text);

        NGUIHost.Tap(cells[0].buyBtn);
        Assert.Equal("Equipped", BuyLabel(cells[0]));
        Assert.Equal("Equip", BuyLabel(cells[1]));
        // EquippedTool is a bitmask. Masking with bits 1 and 6 (2 | 64 = 66) must leave exactly 2,
        // meaning cell 0's bit is set and bit 6 is clear after the equip.
        Assert.Equal(1 << 1, PlayerPrefs.GetInt("EquippedTool") & (1 << 1 | 1 << 6));
        DataManager.Instance.isShopToolNumDirty = true;   // the counts change (a purchase) while the bag shows
        // A frame lets the shop react to the dirty flag; the labels must still show the new equip
        // choice, not the one from before.
        Frames();
        Assert.Equal("Equipped", BuyLabel(cells[0]));
        Assert.Equal("Equip", BuyLabel(cells[1]));

        NGUIHost.Tap(shop.crossBtn);
        Frames();
        Assert.Equal(PanelType.Null, Top);
        // Reopening in the same day shows only the shop, because the sale pops up once a day.
        Open<UIShop>(table.shopBtn);
        Assert.Equal(PanelType.Shop, Top);
    }

    [Fact]
    public void J16_Purchase_PaysTheChosenQuantityWithCash()
    {
        PlayerPrefs.SetInt("CashNum", 200);
        // Cash of 200 is below four scalpels' price and above three.
        PlayerPrefs.SetInt("IsFirstBuyShopTool", 0);
        UIMainTable table = MenuPanels.Boot();
        ShopCell scalpel = OpenShop(table).shopManagerScript.shopCellList[0];

        UIPurchase purchase = Open<UIPurchase>(scalpel.buyBtn);
        Assert.Equal(PanelType.Purchase, Top);
        Assert.Equal("shoushudao_01", purchase.toolSprite.spriteName);
        // A scalpel costs $60. Three plus taps raise the quantity from 1 to 4, giving $240, which
        // is more than the 200 cash.
        Assert.Equal("$60", purchase.priceLabel.text);
        for (int i = 0; i < 3; i++) NGUIHost.Tap(purchase.plusBtn);
        Assert.Equal("4", purchase.numLabel.text);
        Assert.Equal("$240", purchase.priceLabel.text);

        // more than the cash: confirm is greyed and takes nothing
        Assert.Equal("anniu_hui", purchase.confirmBtn.GetComponent<UISprite>().spriteName);
        NGUIHost.Tap(purchase.confirmBtn);
        Frames();
        Assert.Equal(PanelType.Purchase, Top);
        // Confirm is refused while the price is over the cash: the panel stays and no cash is
        // taken.
        Assert.Equal(200, DataManager.Instance.CashNum);

        NGUIHost.Tap(purchase.minusBtn);
        Assert.Equal("anniu_liang", purchase.confirmBtn.GetComponent<UISprite>().spriteName);
        // At 3 scalpels the price is $180, so confirm is lit; paying leaves 200 − 180 = 20, and
        // the knife count goes from 0 to 3.
        NGUIHost.Tap(purchase.confirmBtn);
        Frames();
        Assert.Equal(PanelType.Shop, Top);
        Assert.Equal(20, PlayerPrefs.GetInt("CashNum"));
        Assert.Equal(3, DataManager.Instance.GetToolNum(Tool.Knife));
        Assert.Equal("3", scalpel.remainNumLabel.text);
        // The table's cash label follows only after about a second of run time, as with the
        // counters in J10.
        Host.Run(1.1f);
        Assert.Equal("20", table.cashNum.text);
    }

    [Fact]
    public void Purchase_HoldingMinusRunsDownToNothingToPay()
    {
        PlayerPrefs.SetInt("CashNum", 1000);
        UIMainTable table = MenuPanels.Boot();
        UIPurchase purchase = Open<UIPurchase>(OpenShop(table).shopManagerScript.shopCellList[0].buyBtn);
        // Four plus taps raise the quantity from 1 to 5.
        for (int i = 0; i < 4; i++) NGUIHost.Tap(purchase.plusBtn);

        NGUIHost.Press(purchase.minusBtn, true);
        Host.Run(0.4f);
        // After 0.4 s of holding, the quantity is still 5: the hold has not yet started to step
        // down.
        Assert.Equal("5", purchase.numLabel.text);
        Host.Run(0.8f);
        NGUIHost.Press(purchase.minusBtn, false);
        // After another 0.8 s of holding, the count has run down to 0 and stops there, and confirm
        // is greyed because there is nothing to pay.
        Assert.Equal("0", purchase.numLabel.text);
        Assert.Equal("anniu_hui", purchase.confirmBtn.GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void Purchase_TheDrillIsBoughtOnceAndThenOwned()
    {
        PlayerPrefs.SetInt("CashNum", 5000);
        UIMainTable table = MenuPanels.Boot();
        UIShop shop = OpenShop(table);
        NGUIHost.Tap(shop.toolsBtn.gameObject);
        // On the tools tab the drill is the second cell.
        ShopCell drill = shop.shopManagerScript.shopCellList[1];

        UIPurchase purchase = Open<UIPurchase>(drill.buyBtn);
        // A drill is bought one at a time, so the quantity buttons are hidden.
        Assert.False(purchase.plusBtn.activeSelf);
        Assert.False(purchase.minusBtn.activeSelf);
        NGUIHost.Tap(purchase.confirmBtn);
        Frames();
        Assert.Equal(1, DataManager.Instance.GetToolNum(Tool.Drill));
        // After the purchase the cell reads Owned and its buy button is hidden, so it cannot be
        // bought twice.
        Assert.Equal("Owned", drill.remainNumLabel.text);
        Assert.False(drill.buyBtn.activeSelf);
    }

    [Fact]
    public void J17_BuyCash_UnpaidBillingGrantsNothingAndThePanelStays()
    {
        PlayerPrefs.SetInt("CashNum", 100);
        UIMainTable table = MenuPanels.Boot();

        UICash cash = Open<UICash>(table.cashBtn);
        // Taps every pack on the cash panel, logo and value buttons alike.
        foreach (GameObject pack in cash.logoBtnList.Concat(cash.valBtnList)) NGUIHost.Tap(pack);
        // After the taps and a second of run time nothing has been granted: the panel is still on
        // top, and both the stored cash and the table label stay at 100.
        Host.Run(1.1f);
        Assert.Equal(PanelType.Cash, Top);
        Assert.Equal(100, DataManager.Instance.CashNum);
        Assert.Equal("100", table.cashNum.text);

        NGUIHost.Tap(cash.crossBtn);
        Frames();
        Assert.Equal(PanelType.Null, Top);
    }

    [Fact]
    public void J18_BuyEnergy_UnpaidBillingGrantsNothingAndThePanelStays()
    {
        PlayerPrefs.SetInt("EnergyNum", 3);
        UIMainTable table = MenuPanels.Boot();

        UIEnergey energy = Open<UIEnergey>(table.energeyBtn);
        // Taps all three energy packs through both their logo and value buttons.
        foreach (GameObject pack in new[] { energy.logoBtn1, energy.valBtn1, energy.logoBtn2, energy.valBtn2, energy.logoBtn3, energy.valBtn3 })
            NGUIHost.Tap(pack);
        Host.Run(1.1f);
        Assert.Equal(PanelType.Energy, Top);
        // Energy stays at 3 and the table still shows 3/10, with the panel still open.
        Assert.Equal(3, DataManager.Instance.EnergyNum);
        Assert.Equal("3/10", table.energyNumLabel.text);

        NGUIHost.Tap(energy.crossBtn);
        Frames();
        Assert.Equal(PanelType.Null, Top);
    }

    // The bonus taken yesterday after a streak of `streak` days: the panel pops up at start.
    static UIDailyBonus BootWithBonusStreak(int streak)
    {
        // Putting the last claim on the day before today keeps the streak alive, so the panel pops
        // up at boot with the next day to claim.
        PlayerPrefs.SetString("LastGetBonusDay", (MenuPanels.Today - 1).ToString());
        PlayerPrefs.SetInt("ContinousDailyBonus", streak);
        MenuPanels.Boot(bonusTaken: false);
        // One frame lets the bonus panel finish opening before its type on top is checked.
        Frames();
        Assert.Equal(PanelType.DailyBonus, Top);
        return Object.FindObjectOfType<UIDailyBonus>();
    }

    [Fact]
    public void J19_DailyBonus_ClaimsTodaysRewardOnce()
    {
        UIDailyBonus bonus = BootWithBonusStreak(2);
        string[] sprites = bonus.dailyBtnList.Select(s => s.spriteName).ToArray();
        // With a streak of 2, the first two cells show as claimed, the third as today's, and the
        // remaining four as not yet claimed, seven days in all.
        Assert.Equal(new[] { "yilingqu", "yilingqu", "dangtianlingqu", "weilingqu", "weilingqu", "weilingqu", "weilingqu" }, sprites);

        NGUIHost.Tap(bonus.dailyBtnList[2].gameObject);
        // The second tap on the same cell grants nothing more: the knife count is 3, not 6.
        NGUIHost.Tap(bonus.dailyBtnList[2].gameObject);
        Assert.Equal(3, DataManager.Instance.GetToolNum(Tool.Knife));
        // Claiming moves the streak from 2 to 3 and stores today as the last bonus day.
        Assert.Equal(3, PlayerPrefs.GetInt("ContinousDailyBonus"));
        Assert.Equal(MenuPanels.Today.ToString(), PlayerPrefs.GetString("LastGetBonusDay"));
        Assert.Equal("yilingqu", bonus.dailyBtnList[2].spriteName);

        NGUIHost.Tap(bonus.crossBtn);
        Frames();
        bonus = Open<UIDailyBonus>(Object.FindObjectOfType<UIMainTable>().dailyBonusBtn);
        Assert.DoesNotContain("dangtianlingqu", bonus.dailyBtnList.Select(s => s.spriteName));
        // Reopened the same day, no cell is offered as today's and every cell's collider is off,
        // so nothing more can be claimed.
        Assert.True(bonus.boxColliderList.All(c => !c.enabled));
    }

    [Fact]
    public void DailyBonus_AfterTheSeventhDayTheStreakStartsAgain()
    {
        UIDailyBonus bonus = BootWithBonusStreak(7);
        // After a streak of 7 the next claim wraps to the first cell, which pays 200 cash and
        // resets the streak to 1.
        Assert.Equal("dangtianlingqu", bonus.dailyBtnList[0].spriteName);
        NGUIHost.Tap(bonus.dailyBtnList[0].gameObject);
        Assert.Equal(200, DataManager.Instance.CashNum);
        Assert.Equal(1, PlayerPrefs.GetInt("ContinousDailyBonus"));
    }

    [Fact]
    public void J20_Sale_ShowsTodaysOfferAndUnpaidBillingGrantsNothing()
    {
        // three days and an hour of the ten-day offer gone: its second 48 h slot, with 22:59:30 left
        PlayerPrefs.SetString("StartTime", (DataManager.TimeSec.LocalTime - 3 * 86400 - 3630).ToString());
        // The elapsed time is 3 × 24 h + 1 h 0 min 30 s = 73 h 0 min 30 s. That falls in the 48
        // h–96 h slot, index 1, with 96 h − 73 h 0 min 30 s = 22 h 59 min 30 s left.
        UIMainTable table = MenuPanels.Boot();

        UISale sale = Open<UISale>(table.saleBtn);
        // The slot index picks the offer's sprite and description from Platform's tables.
        Assert.Equal(Platform.saleToolName[1], sale.toolSprite.spriteName);
        Assert.Equal(Platform.saleToolDes[1], sale.toolNameLabel.text);
        Assert.StartsWith("22:59:", sale.saleTimeLabel.text);
        // The sale panel and the main table show the same countdown.
        Assert.StartsWith("22:59:", table.saleTimeLabel.text);
        Assert.True(sale.toolSprite.animation.IsPlaying("SaleBtnAni"));

        NGUIHost.Tap(sale.buyBtn);
        Frames();
        Assert.Equal(PanelType.Sale, Top);
        // Tapping buy grants no cash and no tool, and the sale stays on top.
        Assert.Equal(0, DataManager.Instance.CashNum);
        Assert.Equal(0, DataManager.Instance.GetToolNum(Tool.NeedleA));
        NGUIHost.Tap(sale.crossBtn);
        Frames();
        Assert.Equal(PanelType.Null, Top);
    }

    [Fact]
    public void Sale_OverAfterTenDaysHidesTheSaleButton()
    {
        // Eleven days after StartTime the ten-day offer has ended, and the table hides its sale
        // button at boot.
        PlayerPrefs.SetString("StartTime", (DataManager.TimeSec.LocalTime - 11 * 86400).ToString());
        Assert.False(MenuPanels.Boot().saleBtn.activeSelf);
    }

    [Fact]
    public void J21_Settings_VolumesAndNotificationsAreKept()
    {
        UISetting setting = Open<UISetting>(MenuPanels.Boot().settingBtn);
        // With no stored settings, music is at 0.5 and notifications are on.
        Assert.Equal(0.5f, setting.musicSlider.value);
        Assert.True(setting.notificationToggle.value);

        setting.musicSlider.value = 0.05f;
        setting.soundSlider.value = 0.8f;
        NGUIHost.Tap(setting.notificationToggle.gameObject);
        // A music value of 0.05 ends at 0: the music mute mark shows and the main table music
        // volume is 0. Sound at 0.8 stays unmuted.
        Assert.Equal(0f, setting.musicSlider.value);
        Assert.True(setting.musicMuse.enabled);
        Assert.False(setting.soundMuse.enabled);
        Assert.Equal(0f, Object.FindObjectOfType<MusicPlay>().M_MainTable.volume);
        NGUIHost.Tap(setting.crossBtn);
        Frames();
        Assert.Equal(PanelType.Null, Top);

        // Boots again with PlayerPrefs kept, so the next panel must read the values saved by the
        // previous one.
        Host.ResetKeepPrefs();
        setting = Open<UISetting>(MenuPanels.Boot().settingBtn);
        Assert.Equal(0f, setting.musicSlider.value);
        Assert.Equal(0.8f, setting.soundSlider.value);
        Assert.False(setting.notificationToggle.value);
        // The notification toggle state is stored in DataManager as well as shown.
        Assert.False(DataManager.Instance.Notification);
    }

    [Fact]
    public void J22_Credits_OpenFromSettingsAndCloseBackToThem()
    {
        UISetting setting = Open<UISetting>(MenuPanels.Boot().settingBtn);
        UICredits credits = Open<UICredits>(setting.creditsBtn);
        Assert.Equal(PanelType.Credits, Top);
        // Credits open over settings with a higher depth, and closing credits leaves Setting on
        // top, so the panels stack.
        Assert.True(credits.Depth > setting.Depth);
        NGUIHost.Tap(credits.crossBtn);
        Frames();
        Assert.Equal(PanelType.Setting, Top);
    }

    [Fact]
    public void J23_Profile_ClaimsAFinishedHonorOnce()
    {
        PlayerPrefs.SetString("AchieveStartDay", DataManager.TimeSec.Today.ToString());
        PlayerPrefs.SetInt("TodayBattleField", 0);
        // Seeds a day of play: one operation completed out of 2, no rescues, one death.
        PlayerPrefs.SetInt("TodayCompleteNum", 1);
        PlayerPrefs.SetInt("OperationCompleteNum", 1);
        PlayerPrefs.SetInt("DeathNum", 1);
        PlayerPrefs.SetInt("TotalOperationNum", 2);
        UIMainTable table = MenuPanels.Boot();
        // The table's ganTanHao object is shown at boot for these seeded counters.
        Assert.True(table.ganTanHao.activeSelf);

        UIPlayerProfile profile = Open<UIPlayerProfile>(table.playerProfileBtn);
        // Each counter is shown over the total operations: 1/2, 0/2 and 1/2.
        Assert.Equal(new[] { "1/2", "0/2", "1/2" }, new[] { profile.operationCompletLabel.text, profile.rescueCompleteLabel.text, profile.deathLabel.text });
        ProfileCell goodStart = Object.FindObjectOfType<ProfileHornorManager>().profileCellList[0];
        Assert.Equal("Achieve5", goodStart.achievementLogo.spriteName);
        Assert.Equal("1/1", goodStart.hornorNumLabel.text);
        Assert.Equal("200", goodStart.rewardNumLabel.text);
        // The first honour cell is done at 1/1, offers 200, and its button uses the lit sprite.
        Assert.Equal("anniu_liang", goodStart.btn.GetComponent<UISprite>().spriteName);

        NGUIHost.Tap(goodStart.btn);
        NGUIHost.Tap(goodStart.btn);
        // Two taps pay the 200 once, and the label changes to CLAIMED.
        Assert.Equal(200, DataManager.Instance.CashNum);
        Assert.Equal("CLAIMED", goodStart.rewardNumLabel.text);
        // RewardReceived is a bitmask, and this honour sets bit 5, so the stored value is 32.
        Assert.Equal(1 << 5, PlayerPrefs.GetInt("RewardReceived"));

        NGUIHost.Tap(profile.crossBtn);
        Frames();
        Open<UIPlayerProfile>(table.playerProfileBtn);
        ProfileCell[] cells = Object.FindObjectOfType<ProfileHornorManager>().profileCellList;
        Assert.Equal("CLAIMED", cells.Single(c => c.achievementLogo.spriteName == "Achieve5").rewardNumLabel.text);
        // After reopening, the claim is still shown and no cell's button collider is enabled.
        Assert.DoesNotContain(cells, c => c.btn.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void J24_Rating_YesOrNoClosesThePrompt()
    {
        MenuPanels.Boot();
        // Runs the same flow twice, answering yes the first time and no the second, each from a
        // freshly opened Rating panel.
        foreach (Func<UIRating, GameObject> answer in new Func<UIRating, GameObject>[] { r => r.yesBtn, r => r.noBtn })
        {
            UIManager.Instance.EnableUIPanel(PanelType.Rating);
            Frames(2);
            Assert.Equal(PanelType.Rating, Top);
            // Opening the rating prompt plays the page sound.
            Assert.True(Object.FindObjectOfType<SoundPlay>().S_Page.isPlaying);
            NGUIHost.Tap(answer(Object.FindObjectOfType<UIRating>()));
            Frames();
            Assert.Equal(PanelType.Null, Top);
        }
    }

    [Fact]
    public void J25_Exit_EscapeAsksAndYesQuits()
    {
        MenuPanels.Boot();
        Host.KeyUp(KeyCode.Escape);
        Frames(2);
        UIExit exit = Object.FindObjectOfType<UIExit>();
        Assert.Equal(PanelType.Exit, Top);
        // The exit label sits at a local y of 104.
        Assert.Equal(104f, exit.label.transform.localPosition.y);
        NGUIHost.Tap(exit.noBtn);
        Frames();
        Assert.Equal(PanelType.Null, Top);
        // No closes the prompt without a quit request.
        Assert.False(Host.QuitRequested);

        Host.KeyUp(KeyCode.Escape);
        Frames(2);
        NGUIHost.Tap(Object.FindObjectOfType<UIExit>().yesBtn);
        // Yes asks the host to quit.
        Assert.True(Host.QuitRequested);
    }
}
