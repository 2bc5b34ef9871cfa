/*
 * Drives the game's tutorials end to end through the test host. Each test seeds PlayerPrefs, boots
 * the menu or enters a level, then alternates simulated input (NGUI taps, touches, swipes, host
 * time steps) with checks on the tutorial's step and text, on which widgets are highlighted and on
 * the keys saved. Two overlays are followed: UITutorial, read through Tut and advanced by Next,
 * and UISBTutorial, read through SB and SBText and advanced by SBNext. Helpers build a level, open
 * the tool box and pick a tool, spread a wound and laser an organ out, so each test reads as the
 * player's steps in order. Most helpers wait before and after input so tweens and panel slides
 * settle before the next assertion.
 */
using UnityEngine;
using Xunit;
using Step = UITutorial.TutorialStep;

// The tutorials (J58–J68): each from its start to its last step, the player doing what each step asks.
public class TutorialTests : GameTest
{
    /// <summary>
    /// Read afresh on every use, so a test sees a tutorial that was closed and recreated between
    /// steps; tests compare UITutorial.Instance with null to check that it has closed.
    /// </summary>
    static UITutorial Tut { get { return UITutorial.Instance; } }

    // The nurse's "next" once she has said it: a tap on the tutorial's full-screen back button; the label's tweens run out.
    static void Next()
    {
        // Half a second before the tap and one second after it; tests that read Tut.tutorialText
        // straight after Next rely on the second wait.
        Host.Run(0.5f);
        NGUIHost.Tap(Tut.backBtn);
        Host.Run(1f);
    }

    /// <summary>
    /// A widget counts as highlighted while its direct parent is the tutorial's transform. A
    /// released highlight is checked by asserting the widget is back under its own parent, as with
    /// the profile button and the main table.
    /// </summary>
    static bool Highlighted(GameObject button) { return button.transform.parent == Tut.transform; }

    [Fact]
    public void J58_WelcomeTutorial_LeadsFromTheMainTableIntoEx1()
    {
        // The level select panel and the operation scene are prepared before Boot, because the tap
        // on ex1 later in this test loads that scene. The IsFirstPlay key is only asserted at the
        // end, after the welcome has run.
        LevelSelectPanel.Put();
        MainMenu.StubLevelScene("OperationScence");
        UIMainTable table = MainUIScene.Boot();
        Assert.StartsWith("Good day doctor", Tut.tutorialText.text);

        // One Next moves from the welcome line to ShowSelect, which highlights the patient profile
        // button.
        Next();
        Assert.StartsWith("Let's check the patient lists", Tut.tutorialText.text);
        Assert.Equal(Step.ShowSelect, Tut.curTutorialStep);
        Assert.True(Highlighted(table.patientProfileBtn));

        // The tap on the highlighted button advances to SelectLevel, gives the button back to the
        // main table and puts the level select on top; 0.6 s lets the panel open.
        NGUIHost.Tap(table.patientProfileBtn);
        Host.Run(0.6f);
        Assert.Equal(Step.SelectLevel, Tut.curTutorialStep);
        Assert.Same(table.transform, table.patientProfileBtn.transform.parent);
        Assert.Equal(UIManager.UIPanelType.LevelSelect, UIManager.Instance.TopPanelType);
        // Level index -4 is the entry this test and J59 treat as ex1. It must be highlighted and
        // show no active Lock child before the tap can start it.
        SingleLevel ex1 = LevelSelectPanel.Shown(-4);
        Assert.True(Highlighted(ex1.btnBoxCollider.gameObject));
        Assert.False(ex1.btnBoxCollider.transform.Find("Lock").gameObject.activeSelf);

        NGUIHost.Tap(ex1.btnBoxCollider.gameObject);
        // Up to five seconds for the scene load. After it, the level index and the Heart_Change
        // disease must have been set by the level select.
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "OperationScence", 5f));
        Assert.Equal(-4, DataManager.Instance.curLevelIndex);
        Assert.Equal(DiseaseMgr.DiseaseType.Heart_Change, DiseaseMgr.Instance.curDiseaseType);
        Assert.True(PlayerPrefs.HasKey("IsFirstPlay"));   // the welcome does not come back
    }

    [Fact]
    public void J68_PageSwipeHint_ShowsTheFingerOnPageZeroWhileALaterLevelIsOpen()
    {
        // Both Unlock keys are saved before the panel opens. With them the level select starts on
        // page index -1 with the finger hint hidden.
        PlayerPrefs.SetInt("Unlock0", 0);
        PlayerPrefs.SetInt("Unlock5", 0);
        UILevelSelect select = MainMenu.OpenLevelSelect(MainMenu.Open());
        GameObject finger = select.firstPageFinger.gameObject;
        Assert.Equal(-1, select.CurIndex);
        Assert.False(finger.activeSelf);

        // A swipe of -100 moves to page 0, which shows the finger and saves
        // HasShowChangePageTutorial; a swipe of +100 back to page -1 hides it again.
        LevelJobTests.Swipe(select, -100f);
        Assert.Equal(0, select.CurIndex);
        Assert.True(finger.activeSelf);
        Assert.True(PlayerPrefs.HasKey("HasShowChangePageTutorial"));

        LevelJobTests.Swipe(select, 100f);
        Assert.Equal(-1, select.CurIndex);
        Assert.False(finger.activeSelf);
    }

    // An operation level as the level select starts it (the in-game panels with it), with the power tools' prefabs.
    static UIPlaying Level(string scene, int level, DiseaseMgr.DiseaseType disease)
    {
        // Scenes are registered and managers created before Enter, and the power tool prefabs are
        // put in place first as well; the UIPlaying returned is the instance of the level just
        // entered.
        OperationScene.Register();
        OperationScene.Managers();
        PowerToolPrefabs.Put();
        OperationScene.Enter(scene, level, disease);
        return UIPlaying.Instance;
    }

    // A real level tapped in the level select, which draws its disease and patient (laid as exported).
    static UIPlaying Drawn(int level)
    {
        // Unlike Level, the level starts from a tap in the level select, so the disease and the
        // patient index come from the game's own draw. All three tool prefab sets are put first.
        OperationScene.Register();
        ToolPrefabs.PutAll();
        HookToolPrefabs.Put();
        PowerToolPrefabs.Put();
        LevelJobTests.OpenAt(level);
        LevelJobTests.Tap(LevelSelectPanel.Shown(level));
        // The patient prefab is loaded by name, "patient" plus the drawn patientIndex.
        // LiesAsExported changes this loaded asset before OperationScene.Up returns the level's
        // UIPlaying.
        LiesAsExported((GameObject)Resources.Load("PatientPrefab/patient" + DiseaseMgr.Instance.patientIndex));
        return OperationScene.Up();
    }

    /// <summary>
    /// Transform.Find returns null for a missing child, so a wrong name fails here with a
    /// NullReferenceException rather than later in the test.
    /// </summary>
    static GameObject SB(string child) { return UISBTutorial.Instance.transform.Find(child).gameObject; }

    /// <summary>
    /// The nurse's line is the UILabel on the first child of the Sprite child. Tests compare it
    /// with StartsWith because most lines go on past the part that is asserted.
    /// </summary>
    static string SBText { get { return SB("Sprite").transform.GetChild(0).GetComponent<UILabel>().text; } }

    static void SBNext()
    {
        // Same pattern as Next, but for the UISBTutorial overlay and its BackBtn, with 0.4 s
        // before the tap and 0.8 s after it.
        Host.Run(0.4f);
        NGUIHost.Tap(SB("BackBtn"));
        Host.Run(0.8f);
    }

    // The patient model lies as exported, its up along the table: the case's marked places fall on the skin.
    static void LiesAsExported(GameObject body)
    {
        // Entry 1 of normalOperationPos gets the same vector J63 sets as the patient body's euler
        // angles. The skin collider becomes 4 by 8 by 1, so touches at the marked places hit the
        // skin.
        body.GetComponent<SetPatientPos>().normalOperationPos[1] = new Vector3(-90f, 0f, 0f);
        body.transform.Find("Skin").GetComponent<BoxCollider>().size = new Vector3(4f, 8f, 1f);
    }

    // The centre of the place the case marks for the swab and the scalpel (the swab's target area, drawn once picked).
    static Vector3 Marked()
    {
        // Midpoint of the first and last mesh vertex added to the area's world position. Vertices
        // from (-1,0,-2) to (1,0,2) give a local midpoint of zero, so the result is the area's
        // position itself. This holds only while the area is unrotated and unscaled, because local
        // offsets are added directly.
        Vector3[] v = TweezersCutton.tarArea.GetComponent<MeshFilter>().mesh.vertices;
        return TweezersCutton.tarArea.transform.position + (v[0] + v[v.Length - 1]) / 2f;
    }

    // The cut point of the one organ the game picked as diseased (the others' are hidden).
    static Transform PickedCutPoint(string organ)
    {
        // Assert.Single with a predicate passes only if exactly one BadOrgan in the scene is
        // enabled. That one is the organ the game picked, and its name must match the expected
        // organ.
        BadOrgan bad = (BadOrgan)Assert.Single(Object.FindObjectsOfType(typeof(BadOrgan)), b => ((BadOrgan)b).enabled);
        Assert.Equal(organ, bad.name);
        // The liver is checked as one of the hidden cut points, so a visible cut point on an organ
        // that was not picked fails the test.
        Assert.False(SelectTool.Instance.liver.transform.Find("CutPoint").gameObject.activeSelf);
        return bad.transform.Find("CutPoint");
    }

    // The laser held on a cut point until the organ is loose and gone.
    static void LaserOut(Transform cutPoint)
    {
        // The organ is held from the cut point's parent before the laser runs, so the test can
        // still follow it after it is moved and destroyed.
        Transform organ = cutPoint.parent;
        // UseArea is on only for the laser touch. The touch lands 50 pixels right of the cut
        // point's screen position and lasts 0.6 s. The organ must then sit under throwContainer,
        // and the wait uses Unity's overloaded ==, under which a destroyed object compares equal
        // to null.
        ToolPrefabs.UseArea(true);
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(cutPoint.position) + new Vector2(50f, 0f), 0.6f);
        ToolPrefabs.UseArea(false);
        Assert.Same(SelectTool.Instance.throwContainer.transform, organ.parent);
        Assert.True(Host.RunUntil(() => organ == null, 8f));   // loose, it is gone off the table
    }

    [Fact]
    public void J66_NurseAdvice_Level0_LeadsFromTheCaseThroughEachToolToTheSignature()
    {
        UIPlaying p = Drawn(0);   // the heart replacement
        // On this level the profile is already open when the level comes up; half a second lets
        // the first advice line show.
        Host.Run(0.5f);
        Assert.True(p.profile.activeSelf);
        Assert.Equal("As a doctor, you must learn to read patient profile.", SBText);
        // Three SBNext taps page through the profile lesson; the second line also shows the
        // RedArea marker.
        SBNext();
        Assert.StartsWith("The red part in the CT image", SBText);
        Assert.True(SB("RedArea").activeSelf);
        SBNext();
        Assert.StartsWith("The pathologist", SBText);
        SBNext();
        Assert.Equal("Now let's begin.", SBText);

        // Closing the profile with the overlay's cross starts the camera lesson: first the
        // two-finger Finger hint, then the OneFinger hint.
        NGUIHost.Tap(SB("ProfileCrossBtn"));
        Host.Run(0.8f);
        Assert.False(p.profile.activeSelf);
        Assert.StartsWith("As the patient has a heart problem", SBText);
        Assert.True(SB("Finger").activeSelf);
        Host.SetTouches(new Touch(new Vector2(200f, 400f), TouchPhase.Ended));   // the two-finger pinch, let go
        // One frame lets the release register before the hint switches; a single-finger touch then
        // ends the lesson and hides the overlay.
        Frames();
        Assert.False(SB("Finger").activeSelf);
        Assert.True(SB("OneFinger").activeSelf);
        Host.SetTouches(new Touch(new Vector2(200f, 400f), TouchPhase.Began));   // one finger drags the view
        Host.Run(0.5f);
        Assert.False(SB("OneFinger").activeSelf);
        Assert.False(UISBTutorial.Instance.isShown);

        NGUIHost.Tap(p.arrowScript.gameObject);   // the tool box opens on the first step: the forceps alone
        Host.Run(0.5f);
        Assert.StartsWith("Never forget the first step, select the forceps", SBText);
        // OnlyEnabled is given an index taken from toolList, so toolList and generateList are
        // assumed to share one order.
        Assert.True(OnlyEnabled(SelectTool.Instance.toolList.FindIndex(t => t.name == "TweezersCutton")));

        // The box is already open here, so the swab is picked directly. Host.Step lets the pick
        // register before Marked reads the target area.
        ToolPrefabs.Pick("TweezersCutton");   // the swab held on the marked place
        Host.Step();
        Vector3 at = Marked();
        // The same point is reused for the swab (3.2 s), the syringe (1.2 s), the cut, the suture
        // and the bandage.
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(at), 3.2f);
        OpenBoxAndPick("Syrine");
        Assert.StartsWith("Select narcotic", SBText);
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(at), 1.2f);
        OpenBoxAndPick("Knife");
        Assert.StartsWith("Important step is coming, pick up your scalpel", SBText);
        // The cut runs through the marked place along z, from +0.5 to -0.5. The wound object it
        // returns is what Retract spreads.
        GameObject wound = ToolPrefabs.Cut(at + Vector3.forward * 0.5f, at - Vector3.forward * 0.5f);
        OpenBoxAndPick("Retractor");
        Assert.StartsWith("Open cut now", SBText);
        Retract(wound);
        Host.Run(0.5f);
        Assert.StartsWith("Tap thoracoscope", SBText);
        NGUIHost.Tap(SB("CamBtn"));
        // After the thoracoscope button the camera moves in; RunUntil waits up to six seconds for
        // isIn.
        Assert.True(Host.RunUntil(() => OperationCamMov.Instance.isIn, 6f));
        Host.Run(0.5f);
        Assert.StartsWith("Good, you can see the problematic heart now. Pick up a hammar", SBText);
        Assert.False(SelectTool.Instance.generateList[SelectTool.Instance.toolList.FindIndex(t => t.name == "jiguang")].IsEnabled);   // the hammer's step
        // The diseased organ's cut point is found here, while inside, ahead of the laser step.
        Transform cut = PickedCutPoint("heart");

        OpenBoxAndPick("Hammer");   // picking it up is the step (Hammer.ToolBegin)
        // The hammer is put down with the cancel button before the laser is picked.
        NGUIHost.Tap(p.toolCancelBtn);
        OpenBoxAndPick("jiguang");
        Assert.StartsWith("The most important step, user laser", SBText);
        LaserOut(cut);
        Assert.StartsWith("Put down the laser machine and move the bad heart away", SBText);
        // The overlay's CancelBtn puts the laser down, as the advice asks, before the spray is
        // picked.
        NGUIHost.Tap(SB("CancelBtn"));
        OpenBoxAndPick("Spray");
        Assert.StartsWith("The vessels are bleeding terribly!", SBText);
        // The spray is held 2.2 s at the fixed screen point (240, 400); the new heart is later
        // placed at the same point with a 0.2 s touch while UseArea is on.
        PowerToolPrefabs.Touch(new Vector2(240f, 400f), 2.2f);
        OpenBoxAndPick("Heart(Clone)");
        Assert.StartsWith("Choose a new heart", SBText);
        ToolPrefabs.UseArea(true);
        PowerToolPrefabs.Touch(new Vector2(240f, 400f), 0.2f);
        ToolPrefabs.UseArea(false);
        Host.Run(0.5f);
        Assert.StartsWith("Good! You can get out", SBText);
        // The key step is done once the new heart is in, before the camera button takes the
        // surgeon out.
        Assert.True(DataManager.Instance.isKeyStepFinish);
        NGUIHost.Tap(SB("CamBtn"));   // the way out is open once the key step is done
        Assert.True(Host.RunUntil(() => !OperationCamMov.Instance.isIn, 6f));
        OpenBoxAndPick("zhen");
        Assert.StartsWith("It's time to suture", SBText);
        // Swipes cross the wound in x while z steps from -0.4 by 0.2, at most five swipes. They
        // stop as soon as adviceIndex is no longer 8, the value it has while the suture advice
        // shows on this level; level 2 uses 6 for the same step.
        for (float z = -0.4f; z <= 0.4f && p.adviceIndex == 8; z += 0.2f)
            ToolPrefabs.Swipe(at + new Vector3(0.5f, 0f, z), at + new Vector3(-0.5f, 0f, z));
        OpenBoxAndPick("Bandage");
        Assert.StartsWith("Fine, the last step, dress the wound", SBText);
        // The bandage swipe runs along z from 0.6 before the marked place to 0.6 past it, covering
        // the whole cut.
        ToolPrefabs.Swipe(at - Vector3.forward * 0.6f, at + Vector3.forward * 0.6f, 8);
        Host.Run(0.5f);
        Assert.StartsWith("If you think you have done all right", SBText);
        // Signing the case is the last step; the GameWin panel must open within five seconds.
        OperationScene.SignCase(p);
        Assert.True(Host.RunUntil(() => MainUIScene.OpenPanel("GameWin") != null, 5f));
    }

    // Level 2 has only the advice bubble: the way out of the body opens once the appendix is out and the bleeding stopped.
    [Fact]
    public void J66_NurseAdvice_Level2_LetsTheSurgeonOutOnceTheAppendixIsOut()
    {
        UIPlaying p = Drawn(2);   // the appendix excision, in the elevator
        // This level opens with one advice line. After SBNext the overlay hides, and the profile
        // is closed by calling the handler directly.
        Assert.Equal("I hope you can do it well without too many advices.", SBText);
        SBNext();
        Assert.False(UISBTutorial.Instance.isShown);
        p.OnProfileCrossBtnClick();
        // With alone false the test does not require a single enabled tool; only the pick is made.
        OpenBoxAndPick("TweezersCutton", false);
        Vector3 at = Marked();
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(at), 3.2f);
        OpenBoxAndPick("Syrine", false);
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(at), 1.2f);
        OpenBoxAndPick("Knife", false);
        GameObject wound = ToolPrefabs.Cut(at + Vector3.forward * 0.5f, at - Vector3.forward * 0.5f);
        OpenBoxAndPick("Retractor", false);
        Retract(wound);
        // Going in and out uses the level's own camMovBtn through OperationScene.Tap.
        OperationScene.Tap(p.camMovBtn);
        Assert.True(Host.RunUntil(() => OperationCamMov.Instance.isIn, 6f));
        Transform cut = PickedCutPoint("appendix");

        OpenBoxAndPick("jiguang", false);
        LaserOut(cut);
        OpenBoxAndPick("Spray", false);
        PowerToolPrefabs.Touch(new Vector2(240f, 400f), 2.2f);
        OperationScene.Tap(p.camMovBtn);
        Assert.True(Host.RunUntil(() => !OperationCamMov.Instance.isIn, 6f));
        OpenBoxAndPick("zhen", false);
        for (float z = -0.4f; z <= 0.4f && p.adviceIndex == 6; z += 0.2f)
            ToolPrefabs.Swipe(at + new Vector3(0.5f, 0f, z), at + new Vector3(-0.5f, 0f, z));
        OpenBoxAndPick("Bandage", false);
        ToolPrefabs.Swipe(at - Vector3.forward * 0.6f, at + Vector3.forward * 0.6f, 8);
        Host.Run(0.5f);
        Assert.StartsWith("If you think you have done all right", SBText);
        // RedArea is active again while the sign advice shows.
        Assert.True(SB("RedArea").activeSelf);
        OperationScene.SignCase(p);
        Assert.True(Host.RunUntil(() => MainUIScene.OpenPanel("GameWin") != null, 5f));
    }

    // J35: a Yes to the nurse's "wrong step" gives the tool box back as it was before her highlight.
    [Fact]
    public void Advice_DeclinedOnLevel1_LeavesTheToolBoxOpenToTheRest()
    {
        UIPlaying p = Drawn(1);   // in the ambulance
        // Waits up to five seconds for the tool box arrow to show before the first pick.
        Assert.True(Host.RunUntil(() => p.arrowScript.gameObject.activeSelf, 5f));
        OpenBoxAndPick("TweezersCutton");
        Vector3 at = Marked();
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(at), 3.2f);
        OpenBoxAndPick("Syrine");
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(at), 1.2f);
        OpenBoxAndPick("Knife");
        ToolPrefabs.Cut(at + Vector3.forward * 2.5f, at + Vector3.forward * 1.5f);   // away from the marked place
        Host.Run(0.5f);
        // The YesBtn sits under the first child of the SBConfirm panel. After Yes, needAdvice is
        // cleared and the retractor is picked without the single-tool check, becoming curTool.
        OperationScene.Tap(MainUIScene.OpenPanel("SBConfirm").transform.GetChild(0).Find("YesBtn").gameObject);
        Assert.False(p.needAdvice);
        OpenBoxAndPick("Retractor", false);
        Assert.NotNull(SelectTool.Instance.curTool.GetComponent<RetractorFunc>());
    }

    [Fact]
    public void J66_NurseAdvice_Levels1To4_OpenWithTheirOwnLines()
    {
        // Only scenes are registered, with no tool prefabs, because the test reads just each
        // level's opening lines.
        OperationScene.Register();
        LevelJobTests.OpenAt(1);
        LevelJobTests.Tap(LevelSelectPanel.Shown(1));   // level 1 is a ride in the ambulance
        Assert.True(Host.RunUntil(() => UIPlaying.Instance != null && Application.loadedLevelName == "Ambulance", 5f));
        Assert.True(Host.RunUntil(() => UISBTutorial.Instance != null && UISBTutorial.Instance.isShown, 5f));   // once the intro has played
        Assert.StartsWith("A good doctor need to work in any possible places", SBText);
        SBNext();
        Assert.StartsWith("Do not forget read the patient profile first", SBText);
        NGUIHost.Tap(SB("CaseBtn"));
        Host.Run(0.5f);
        Assert.True(UIPlaying.Instance.profile.activeSelf);
        Assert.False(UISBTutorial.Instance.isShown);

        // Levels 3 and 4 are entered directly, level 3 in BattleFieldHospital and level 4 in
        // OperationScence. Each is waited for until its scene is loaded and the overlay shows.
        foreach (int level in new[] { 3, 4 })
        {
            string scene = level == 3 ? "BattleFieldHospital" : "OperationScence";
            OperationScene.Enter(scene, level);
            Assert.True(Host.RunUntil(() => Application.loadedLevelName == scene && UISBTutorial.Instance != null && UISBTutorial.Instance.isShown, 5f));
            Assert.StartsWith(level == 3 ? "In the emergency mode, you have limited time" : "This time, I hope you can select the right tool", SBText);
        }
    }

    [Fact]
    public void J65_EquipTutorial_LeadsTheFirstPurchaseToTheBagAndItsEquipButton()
    {
        // The cash pays for the scalpel. ShowSaleShopDay is saved as DataManager's TimeSec.Today
        // before the menu boots.
        PlayerPrefs.SetInt("CashNum", 200);
        PlayerPrefs.SetString("ShowSaleShopDay", DataManager.TimeSec.Today.ToString());
        UIMainTable table = MenuPanels.Boot();
        NGUIHost.Tap(table.shopBtn);
        Frames(2);
        UIShop shop = Object.FindObjectOfType<UIShop>();
        // bag is the bag tab; equip is the first shop cell's buy button, whose label the tutorial
        // later changes to Equip and then Equipped.
        GameObject bag = shop.bagBtn.gameObject, equip = shop.shopManagerScript.shopCellList[0].buyBtn;
        NGUIHost.Tap(equip);   // the scalpel's Buy
        Frames(2);
        NGUIHost.Tap(Object.FindObjectOfType<UIPurchase>().confirmBtn);
        Frames();
        Assert.Equal(1, DataManager.Instance.GetToolNum(DataManager.ShopToolType.Knife));
        Assert.Equal(UIManager.UIPanelType.Shop, UIManager.Instance.TopPanelType);
        Assert.Equal(Step.ClickBagBtn, Tut.curTutorialStep);
        Assert.True(Highlighted(bag));
        // A bag tab height of 38 before the tap and 576 after it, with the xuanzhong sprite, are
        // the test's signs that the highlighted tab was selected.
        Assert.Equal(38, shop.bagBtn.height);

        NGUIHost.Tap(bag);
        Frames();
        Assert.Equal(Step.ClickEquip, Tut.curTutorialStep);
        // Sharing supplyBtn's parent shows the bag tab has been given back from the tutorial once
        // tapped.
        Assert.Same(shop.bagBtn.transform.parent, shop.supplyBtn.transform.parent);
        Assert.Equal(576, shop.bagBtn.height);
        Assert.Equal("xuanzhong", shop.bagBtn.spriteName);
        Assert.True(Highlighted(equip));
        Assert.Equal("Equip", equip.transform.GetChild(0).GetComponent<UILabel>().text);

        // The same button now equips rather than buys. After the tap it is back in its shop cell
        // and the tutorial object is gone.
        NGUIHost.Tap(equip);
        Frames();
        Assert.Equal("Equipped", equip.transform.GetChild(0).GetComponent<UILabel>().text);
        Assert.True(DataManager.Instance.IsToolEquipped(DataManager.ShopToolType.Knife));
        Assert.Same(shop.shopManagerScript.shopCellList[0].transform, equip.transform.parent);
        Assert.True(UITutorial.Instance == null);   // closed: no tutorial lingers over a level
        Assert.True(PlayerPrefs.HasKey("IsFirstBuyShopTool"));   // once only
    }

    [Fact]
    public void J67_LowHealthHint_SendsToTheShopForAdrenalineOnce()
    {
        // Both tutorial keys are saved as 0 beforehand, and the shop's sale day is set to today as
        // in J65.
        PlayerPrefs.SetInt("HasShowChuChanTutorial", 0);
        PlayerPrefs.SetInt("HasShowAdrenalineTutorial", 0);
        PlayerPrefs.SetString("ShowSaleShopDay", DataManager.TimeSec.Today.ToString());
        ShopPanel.Install();
        UIPlaying p = Level("OperationScence", 5, DiseaseMgr.DiseaseType.Appendix_Excise);
        p.OnProfileCrossBtnClick();
        p.CurHalth = 450f;   // the patient bleeds down to under a tenth of his health
        p.LoseHealthVal = 200;
        // Within three seconds the hint's shop button must show; SBZRH is saved by then.
        Assert.True(Host.RunUntil(() => UISBTutorial.Instance != null && UISBTutorial.Instance.shopBtn.activeSelf, 3f));
        Assert.StartsWith("The patient's HP is low, you can purchase some adrenalins", SBText);
        Assert.True(PlayerPrefs.HasKey("SBZRH"));
        // With LoseHealthVal at 200, any running loss would show within the half second, so equal
        // readings mean the loss is paused.
        float health = p.CurHalth;
        Host.Run(0.5f);
        Assert.Equal(health, p.CurHalth);   // the hint holds the clock and the bleeding

        // The hint's shop button opens the shop with its sbGesture hint and hides the overlay.
        // Closing the shop with crossBtn leaves no top panel, and the health loss resumes.
        NGUIHost.Tap(UISBTutorial.Instance.shopBtn);
        Frames(2);
        UIShop shop = Object.FindObjectOfType<UIShop>();
        Assert.Equal(UIManager.UIPanelType.Shop, UIManager.Instance.TopPanelType);
        Assert.True(shop.sbGesture.activeSelf);
        Assert.False(UISBTutorial.Instance.gameObject.activeSelf);

        NGUIHost.Tap(shop.crossBtn);
        Host.Run(0.5f);
        Assert.Equal(UIManager.UIPanelType.Null, UIManager.Instance.TopPanelType);
        Assert.True(p.CurHalth < health);   // the operation goes on
        Assert.False(UISBTutorial.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void J61_CTTutorial_PushesTheBedThroughTheScanAndOpensLevel0()
    {
        // The CT room is level -2, and its tutorial starts at CTBegin.
        UIPlaying p = Level("CTRoom", -2, DiseaseMgr.DiseaseType.Heart_Change);
        Assert.Equal(Step.CTBegin, Tut.curTutorialStep);
        Assert.StartsWith("Regularly, we need to find out", Tut.tutorialText.text);
        Next();
        Assert.True(Tut.movStraightGesture.gameObject.activeSelf);   // push the bed into the machine

        for (int scan = 0; scan < 2; scan++)   // a rushed scan fails and the lesson starts again
        {
            // The first push goes on until the tutorial's back button is active, meaning the
            // CTStart line is up; each pass passes the constant 1.5.
            CTRoomTests.PushBed(d => 1.5f, () => Tut.backBtn.activeSelf);
            Assert.Equal(Step.CTStart, Tut.curTutorialStep);
            Assert.StartsWith("Well done! CT machine has started", Tut.tutorialText.text);
            Next();
            Assert.Equal(Step.CTRule, Tut.curTutorialStep);
            // The speed bar is checked as highlighted only on the first pass; both passes check it
            // released after Next.
            if (scan == 0) Assert.True(Highlighted(p.bedSpeedSlider.transform.parent.gameObject));
            Assert.StartsWith("Now, you should adjust your push speed", Tut.tutorialText.text);
            Next();
            Assert.False(Highlighted(p.bedSpeedSlider.transform.parent.gameObject));
            // The first pass pushes with 6 and gets the failure line; the second pushes with 1.5
            // and gets the results line.
            CTRoomTests.PushBed(d => scan == 0 ? 6f : 1.5f);
            Assert.Equal(Step.CTResult, Tut.curTutorialStep);
            Assert.True(p.profile.activeSelf);
            Assert.StartsWith(scan == 0 ? "Oops! The result seems to be a failure" : "CT results will be attached", Tut.tutorialText.text);
            Next();
            // finishCTGame is reset after each result. After the second pass the tutorial moves on
            // to CTAnylasis.
            DataManager.Instance.finishCTGame = false;
        }
        Assert.Equal(Step.CTAnylasis, Tut.curTutorialStep);
        Assert.StartsWith("It is obvious this patient has [ff0000]Heart[-] problems", Tut.tutorialText.text);

        Next();
        // The last Next saves ShowCTTutorial and loads the operation scene at level 0.
        Assert.True(PlayerPrefs.HasKey("ShowCTTutorial"));
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "OperationScence" && UIPlaying.Instance != null, 5f));
        Assert.Equal(0, DataManager.Instance.curLevelIndex);
    }

    [Fact]
    public void J64_DragOutTutorial_ShowsInsideLevel5AndEndsOnTheDrag()
    {
        UIPlaying p = Level("OperationScence", 5, DiseaseMgr.DiseaseType.AdrinalGlandRight_Excise);
        p.OnProfileCrossBtnClick();
        p.LoseHealthVal = 100;
        // The gland shenshangxian_r is already under throwContainer when GoInside is called at its
        // position. The drag-out tutorial must then appear within a second.
        PowerToolPrefabs.GoInside(SelectTool.Instance.throwContainer.transform.Find("shenshangxian_r").position);   // loose from the start
        Assert.True(Host.RunUntil(() => UITutorial.Instance != null, 1f));
        Host.Run(0.5f);
        Assert.Equal(Step.AdrenalExise, Tut.curTutorialStep);
        Assert.StartsWith("Some organs do not need to be cut", Tut.tutorialText.text);
        Assert.True(Tut.movStraightGesture.gameObject.activeSelf);
        float health = p.CurHalth;
        Host.Run(0.5f);
        // With LoseHealthVal at 100, equal readings half a second apart show the tutorial pauses
        // the loss.
        Assert.Equal(health, p.CurHalth);

        NGUIHost.Press(Tut.backBtn, true);   // the finger goes down to drag the gland away
        Frames(2);
        // Pressing the back button down, without a release, closes the tutorial and saves its key;
        // health then falls again.
        Assert.Null(UITutorial.Instance);
        Assert.True(PlayerPrefs.HasKey("HasShowAdrenalExiseTutorial"));
        Host.Run(0.5f);
        Assert.True(p.CurHalth < health);
    }

    static bool OnlyEnabled(int index)
    {
        // True when the button at index is enabled and each other one is disabled. Enabled flags
        // [false, true, false] with index 1 give true; also enabling entry 2 gives false. The
        // comparison is by reference, and an empty list gives true, since TrueForAll never calls
        // the predicate.
        return SelectTool.Instance.generateList.TrueForAll(t => t.IsEnabled == (t == SelectTool.Instance.generateList[index]));
    }

    [Fact]
    public void J62_AEDTutorial_TeachesTheShockThenGivesTheOperationBack()
    {
        // A ChuChan tool is created under the Heart tool type and given the ChuChan component
        // before the level loads.
        ToolPrefabs.Tool("ChuChan", ToolFunMgr.ToolType.Heart).AddComponent<ChuChan>();
        UIPlaying p = Level("OperationScence", 5, DiseaseMgr.DiseaseType.Appendix_Excise);
        p.OnProfileCrossBtnClick();
        Vector3 cam = OperationCamMov.Instance.transform.position;
        GameObject bar = p.bedSpeedSlider.transform.parent.gameObject;
        p.CurHalth = 1100f;   // under three tenths
        Assert.Equal(Step.ChuChanStart, Tut.curTutorialStep);
        Assert.StartsWith("Attention! The patient's HP is too low", Tut.tutorialText.text);
        Next();
        Assert.Equal(Step.SelectChuChan, Tut.curTutorialStep);
        NGUIHost.Tap(p.arrowScript.gameObject);   // the tool box opens with the AED alone
        Host.Run(0.5f);
        // AEDIndex is used directly as the index into generateList.
        Assert.True(OnlyEnabled(SelectTool.Instance.AEDIndex));

        ToolPrefabs.Pick("ChuChan");
        Assert.Equal(Step.ChuChanRule, Tut.curTutorialStep);
        Assert.True(Highlighted(bar));
        Next();
        Assert.False(Highlighted(bar));
        // toolUsedBtn is pressed and held while the bar fills and empties. A touch is made when
        // the fill drops under 0.1 for the missed shock and rises over 0.8 for the good one.
        NGUIHost.Press(p.toolUsedBtn, true);
        for (int shock = 0; shock < 2; shock++)   // a shock out of the zone: the nurse has it tried again
        {
            Assert.True(Host.RunUntil(() => shock == 0 ? p.bedSpeedSlider.fillAmount < 0.1f : p.bedSpeedSlider.fillAmount > 0.8f, 4f));
            Host.SetTouches(new Touch(new Vector2(240f, 400f), TouchPhase.Began));
            Host.Step();
            Assert.StartsWith(shock == 0 ? "Oops, do not be nervous" : "Great!The patient is safe now!", Tut.tutorialText.text);
            Next();
        }
        // Health ends at 1400, up from the 1100 set above, and the camera is back where it
        // started.
        Assert.Equal(1400f, p.CurHalth, 0);
        Assert.True(UITutorial.Instance == null);
        Assert.True(PlayerPrefs.HasKey("HasShowChuChanTutorial"));
        Assert.Equal(cam, OperationCamMov.Instance.transform.position);
    }

    [Fact]
    public void J63_AdrenalineTutorial_GivesAFreeInjection()
    {
        PlayerPrefs.SetInt("HasUsedAED", 0);
        UIPlaying p = Level("OperationScence", 5, DiseaseMgr.DiseaseType.Appendix_Excise);
        p.OnProfileCrossBtnClick();
        // the patient model lies as exported, its up along the table: the syringe's camera turns to it from above
        SelectTool.Instance.patientBody.transform.eulerAngles = new Vector3(-90f, 0f, 0f);
        Vector3 cam = OperationCamMov.Instance.transform.position;
        p.CurHalth = 300f;   // under a tenth
        Assert.Equal(Step.AdrenalineStart, Tut.curTutorialStep);
        Assert.StartsWith("Warning! The patient is in the state of shock!", Tut.tutorialText.text);
        Next();
        NGUIHost.Tap(p.arrowScript.gameObject);
        Host.Run(0.5f);
        // toolMap[5] gives the generateList index of the tool that is picked next, the adrenaline.
        Assert.True(OnlyEnabled(SelectTool.Instance.toolMap[5]));

        PowerToolPrefabs.Pick("Adrenaline");
        // The syringe is held 5.1 s on the body's screen position. Health goes from 300 to 3300
        // while the NeedleB count stays 0, so the injection is free.
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(SelectTool.Instance.patientBody.transform.position), 5.1f);
        Assert.Equal(Step.AdrenalineEnd, Tut.curTutorialStep);
        Assert.StartsWith("Wonderful! The patient is rescued back!", Tut.tutorialText.text);
        Assert.Equal(3300f, p.CurHalth, 0);
        Assert.Equal(0, DataManager.Instance.GetToolNum(DataManager.ShopToolType.NeedleB));

        Next();
        Assert.True(UITutorial.Instance == null);
        Assert.True(PlayerPrefs.HasKey("HasShowAdrenalineTutorial"));
        Assert.Equal(cam, OperationCamMov.Instance.transform.position);
    }

    // The tool box opened by a tap on its arrow: the step's tool alone is enabled; then that tool is picked.
    static void OpenBoxAndPick(string tool, bool alone = true)
    {
        Host.Run(0.5f);   // the box has slid shut after the last tool
        NGUIHost.Tap(UIPlaying.Instance.arrowScript.gameObject);
        Host.Run(0.5f);
        // FindIndex gives -1 for an unknown name. With alone true, OnlyEnabled(-1) then throws on
        // a non-empty generateList, failing at once. The tool name is the assertion's message.
        int i = SelectTool.Instance.toolList.FindIndex(t => t.name == tool);
        Assert.True(!alone || OnlyEnabled(i), tool);
        ToolPrefabs.Pick(tool);
        // Host.Step lets the pick take effect before the caller touches.
        Host.Step();
    }

    // The retractor on the cut: a finger on it, then two fingers spread the wound apart.
    static void Retract(GameObject wound)
    {
        Vector3[] v = wound.GetComponent<MeshFilter>().mesh.vertices;
        // The vertex index is computed with integer division first: 24 vertices give 24 / 6 * 3 =
        // 12. The point is offset by the wound's position and touched for 0.1 s.
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(v[v.Length / 6 * 3] + wound.transform.position), 0.1f, false);
        // Three spreads: two touches begin 20 pixels apart at x 230 and 250, then move to x 30 and
        // 450, 420 apart. Two steps after each move let it register.
        for (int i = 0; i < 3; i++)
        {
            Host.SetTouches(new Touch(new Vector2(230, 300), TouchPhase.Began), new Touch(new Vector2(250, 300), TouchPhase.Began));
            Host.Step();
            Host.SetTouches(new Touch(new Vector2(30, 300), TouchPhase.Moved), new Touch(new Vector2(450, 300), TouchPhase.Moved));
            Host.Step();
            Host.Step();
        }
    }

    [Fact]
    public void J59_Ex1_FromTheHPBarToGettingInside()
    {
        ToolPrefabs.PutAll();
        HookToolPrefabs.Put();
        UIPlaying p = Level("OperationScence", -4, DiseaseMgr.DiseaseType.Heart_Change);
        // tutorialPos is the place the ex1 tutorial marks; along, the z axis, is used for the swab
        // strokes and the cut.
        Vector3 at = SelectTool.Instance.tutorialPos, along = Vector3.forward;
        Assert.Equal(Step.CutBegin, Tut.curTutorialStep);
        Assert.StartsWith("This is the HP bar", Tut.tutorialText.text);
        Assert.True(Highlighted(p.healthSlider.gameObject));

        Next();
        Assert.Equal(Step.CameraMov, Tut.curTutorialStep);
        Assert.False(Highlighted(p.healthSlider.gameObject));
        Assert.True(Highlighted(p.toolUsedBtn));
        Assert.Equal(new Vector3(0f, -100f, 0f), Tut.rightAndLeftGesture.from);   // the hint swings from where it is put
        // A 20-pixel drag on the highlighted toolUsedBtn counts as moving the view.
        NGUIHost.Drag(p.toolUsedBtn, new Vector2(20f, 0f));   // the view is dragged
        Host.Run(1f);
        Assert.Equal(Step.OpenBoxTweezers, Tut.curTutorialStep);
        Assert.StartsWith("Before start a surgery, you need to disinfect", Tut.tutorialText.text);
        Assert.True(Tut.rightDragGesture.gameObject.activeSelf);

        OpenBoxAndPick("TweezersCutton");   // the swab goes to and fro over the marked place
        Host.SetTouches(new Touch(ToolPrefabs.Screen(at), TouchPhase.Began));
        // Over 36 steps the swab alternates between 0.3 ahead and 0.3 behind the place along z,
        // even steps ahead and odd behind. Ending the touch completes the disinfection.
        for (int i = 0; i < 36; i++)
        {
            Host.Step();
            Host.SetTouches(new Touch(ToolPrefabs.Screen(at + along * (i % 2 == 0 ? 0.3f : -0.3f)), TouchPhase.Moved));
        }
        Host.SetTouches(new Touch(ToolPrefabs.Screen(at), TouchPhase.Ended));
        Host.Step();
        Assert.Equal(Step.SelectSyrine, Tut.curTutorialStep);
        Assert.StartsWith("After disinfection, we need to make the patient narcosis", Tut.tutorialText.text);

        OpenBoxAndPick("Syrine");
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(at), 1.2f);
        Assert.Equal(Step.SelectKnife, Tut.curTutorialStep);
        Assert.StartsWith("Important step is coming, select scalpel", Tut.tutorialText.text);

        OpenBoxAndPick("Knife");
        GameObject wound = ToolPrefabs.Cut(at + along, at - along);
        Assert.Equal(Step.SelectRetractor, Tut.curTutorialStep);
        Assert.StartsWith("It's time to open cut", Tut.tutorialText.text);

        OpenBoxAndPick("Retractor");
        Retract(wound);
        Assert.True(Highlighted(p.camMovBtn));
        Assert.StartsWith("You can get into the patient", Tut.tutorialText.text);

        NGUIHost.Tap(p.camMovBtn);
        Assert.True(Host.RunUntil(() => Tut.curTutorialStep == Step.GetInFinish, 6f));
        Assert.True(OperationCamMov.Instance.isIn);
        Assert.StartsWith("Great! You have finished open cut", Tut.tutorialText.text);
        Next();
        UIFinish win = Object.FindObjectOfType<UIFinish>();
        Assert.Equal(UIManager.UIPanelType.GameWin, win.curPanelType);
        // Finishing ex1 gives three stars and saves Unlock-3, the key for level -3 used by J60.
        Assert.Equal(3, DataManager.Instance.GetLevelStar(-4));
        Assert.True(PlayerPrefs.HasKey("Unlock-3"));
    }

    // A part inside the tutorial's open chest (the camera starts over it), on a layer the tools know.
    static GameObject ChestPart(GameObject parent, string name, int layer, Vector3 offset, Vector3 size)
    {
        // Each part is placed at the fixed chest point (-85, 15, -27.42) plus its offset, with a
        // box collider of the given size and a MeshRenderer.
        GameObject go = OperationScene.Child(parent, name);
        go.transform.position = new Vector3(-85f, 15f, -27.42f) + offset;
        go.layer = layer;
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<MeshRenderer>();
        return go;
    }

    [Fact]
    public void J60_Ex2_ReplacesTheHeartAndSignsTheCase()
    {
        ToolPrefabs.PutAll();
        HookToolPrefabs.Put();
        UIPlaying p = Level("OperationScence", -3, DiseaseMgr.DiseaseType.Heart_Change);
        SelectTool st = SelectTool.Instance;
        // The floor is an 8 by 1 by 8 box one unit below, on layer 21. Five ribs on layer 20 sit
        // one unit apart in x from -2 to 2, each with BoneConnect. The vessel on layer 22 is the
        // part the laser removes.
        ChestPart(st.tutorialBone.transform.parent.gameObject, "ChestFloor", 21, new Vector3(0f, -1f, 0f), new Vector3(8f, 1f, 8f));
        for (int i = 0; i < 5; i++)
            ChestPart(st.tutorialBone, "Rib" + i, 20, new Vector3(i - 2f, 0f, 1.5f), new Vector3(0.6f, 0.3f, 0.6f)).AddComponent<BoneConnect>();
        GameObject sick = ChestPart(st.heartTutorialGo, "Vessel", 22, new Vector3(0f, 0f, -1.5f), new Vector3(0.6f, 0.3f, 0.6f));
        Assert.True(OperationCamMov.Instance.isIn);
        Assert.Equal(Step.OpenBoxHammer, Tut.curTutorialStep);
        Assert.StartsWith("This patient's heart need to be replaced", Tut.tutorialText.text);
        Next();

        OpenBoxAndPick("Hammer");
        // Each rib is hit with a 0.6 s hammer touch at its screen position.
        for (int i = 0; i < 5; i++)
            PowerToolPrefabs.Touch(ToolPrefabs.Screen(st.tutorialBone.transform.Find("Rib" + i).position), 0.6f);
        Assert.Equal(Step.RemoveHammer, Tut.curTutorialStep);
        Assert.StartsWith("Do not forget to put the hammer back", Tut.tutorialText.text);
        Assert.True(Highlighted(p.toolCancelBtn));
        NGUIHost.Tap(p.toolCancelBtn);
        Host.Run(1f);
        Assert.True(st.curTool == null);
        Assert.StartsWith("Before doing the next step, you need to move these bones away", Tut.tutorialText.text);
        Next();
        Assert.True(Host.RunUntil(() => Tut.curTutorialStep == Step.SelectLazer, 3f));   // the broken ribs are gone
        Assert.StartsWith("Now it is the most important step, cut the current broken heart", Tut.tutorialText.text);

        OpenBoxAndPick("jiguang");
        ToolPrefabs.UseArea(true);
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(sick.transform.position) + new Vector2(50f, 0f), 0.6f);
        ToolPrefabs.UseArea(false);
        // The vessel is deactivated by the laser rather than destroyed, so the test checks
        // activeSelf.
        Assert.False(sick.activeSelf);
        Assert.Equal(Step.SelectSpray, Tut.curTutorialStep);
        Assert.StartsWith("The vessel is bleeding terribly!", Tut.tutorialText.text);

        OpenBoxAndPick("Spray");
        PowerToolPrefabs.Touch(new Vector2(240f, 400f), 2.2f);
        Assert.Equal(Step.SelectHeart, Tut.curTutorialStep);
        Assert.StartsWith("That's it! Choose a new heart", Tut.tutorialText.text);

        OpenBoxAndPick("Heart(Clone)");
        ToolPrefabs.UseArea(true);
        PowerToolPrefabs.Touch(new Vector2(240f, 400f), 0.2f);
        ToolPrefabs.UseArea(false);
        Host.Run(0.5f);
        Assert.StartsWith("Good! You can get out of the patient's chest now.", Tut.tutorialText.text);
        Assert.True(Highlighted(p.camMovBtn));
        NGUIHost.Tap(p.camMovBtn);   // out of the chest
        Assert.True(Host.RunUntil(() => Tut.curTutorialStep == Step.SelectNeedle, 6f));
        Assert.False(OperationCamMov.Instance.isIn);
        Assert.StartsWith("It's time to suture the wound", Tut.tutorialText.text);

        OpenBoxAndPick("zhen");
        Vector3 at = st.tutorialPos;
        // Here z runs from -0.8 to 0.8, twice the span of level 0, and the swipes stop once the
        // step leaves SelectNeedle.
        for (float z = -0.8f; z <= 0.8f && Tut.curTutorialStep == Step.SelectNeedle; z += 0.2f)
            ToolPrefabs.Swipe(at + new Vector3(0.5f, 0f, z), at + new Vector3(-0.5f, 0f, z));
        Assert.Equal(Step.SelectBandage, Tut.curTutorialStep);
        Assert.StartsWith("Fine, the last step, dress the wound", Tut.tutorialText.text);

        OpenBoxAndPick("Bandage");
        // The bandage swipe runs along z from 1.2 before tutorialPos to 1.2 past it.
        ToolPrefabs.Swipe(at - Vector3.forward * 1.2f, at + Vector3.forward * 1.2f, 8);
        Assert.True(Host.RunUntil(() => Tut.curTutorialStep == Step.SurtureFinish, 2f));
        Assert.StartsWith("Looks great! Now you can sign", Tut.tutorialText.text);
        Assert.True(Highlighted(p.caseBtn));

        OperationScene.SignCase(p);
        Assert.True(Host.RunUntil(() => MainUIScene.OpenPanel("GameWin") != null, 5f));
        // After GameWin the tutorial is at SignName; the Rating panel then opens and Unlock0 is
        // saved.
        Assert.Equal(Step.SignName, Tut.curTutorialStep);
        Assert.True(Host.RunUntil(() => MainUIScene.OpenPanel("Rating") != null, 5f));
        Assert.True(PlayerPrefs.HasKey("Unlock0"));
    }
}
