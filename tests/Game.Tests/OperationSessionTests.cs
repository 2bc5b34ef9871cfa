/*
 * Covers the operation session shared by all gameplay scenes, using OperationScene's Enter, Pan
 * and SignCase and MainUIScene's panel lookups. Each test enters a scene at a level index and
 * usually closes the case panel first, since the timer and health loss hold while it is open. Then
 * it drives health loss, camera moves, signing, pause, give up, finish, the nurse and the advice.
 * The checks look at UIPlaying's labels, DataManager counters and the scene that gets loaded. Win
 * and fail are detected by waiting, with a time limit, for the GameWin or GameFail panel to
 * appear.
 */
using UnityEngine;
using Xunit;
using static MainUIScene;
using static OperationScene;

// The operation session shared by every gameplay scene (J26–J35).
public class OperationSessionTests : GameTest
{
    /// <summary>
    /// Finds a button by name under the first child of an open panel; this throws if the panel is
    /// not open.
    /// </summary>
    static GameObject Btn(string panel, string name) { return OpenPanel(panel).transform.GetChild(0).Find(name).gameObject; }

    [Fact]
    public void J26_Session_HealthBleedsTimerRunsAndFailsAtZero()
    {
        foreach (string seen in new[] { "HasShowChuChanTutorial", "HasShowAdrenalineTutorial", "SBZRH" })
            PlayerPrefs.SetInt(seen, 0);     // the low-health tutorials and hint (J62, J63, J67) were seen
        UIPlaying p = Enter("OperationScence", 5);
        Assert.True(p.profile.activeSelf);
        string held = p.timeFromStartLabel.text;
        Host.Run(0.5f);
        // While the case panel is open the timer does not advance.
        Assert.Equal(held, p.timeFromStartLabel.text);

        Tap(p.profileCrossBtn);
        Assert.Equal("4000", p.healthVal.text);
        // Entering a level spends one energy, so 10 becomes 9.
        Assert.Equal("9/10", p.energyNumLabel.text);
        p.LoseHealthVal = 100;
        Host.Run(2f);
        Assert.Equal("100", p.loseHealth.text);
        // A loss value of 100 over 2 s takes about 200: health reads near 3800, and the bar is at
        // 3800 / 4000 = 0.95.
        Assert.InRange(int.Parse(p.healthVal.text), 3780, 3820);
        Assert.InRange(p.healthSlider.fillAmount, 0.94f, 0.96f);
        Assert.StartsWith("[ffffff]00:0", p.timeFromStartLabel.text);
        // The session time counts in milliseconds, about 2000 after 2 s.
        Assert.InRange(DataManager.Instance.milliSecPast, 1900, 2100);

        p.LoseHealthVal = 4000;
        // A loss of 4000 empties health within 2 s, then the failure panel opens and health shows
        // 0.
        Assert.True(Host.RunUntil(() => OpenPanel("GameFail") != null, 2f));
        Assert.Equal("0", p.healthVal.text);
    }

    [Fact]
    public void J27_Camera_PansZoomsAndGoesIntoTheBodyAndOut()
    {
        UIPlaying p = Enter("OperationScence", 5);
        Tap(p.profileCrossBtn);
        Transform rig = OperationCamMov.Instance.transform;
        Vector3 start = rig.position;
        Pan(p, new Vector2(20f, 0f), 5);
        // Five pan steps of 20 px move the rig 1.6 units along x, 0.32 per step.
        Assert.Equal(start.x + 1.6f, rig.position.x, 2);

        Vector3 panned = rig.position;
        Host.SetTouches(new Touch(new Vector2(200f, 400f), TouchPhase.Began), new Touch(new Vector2(280f, 400f), TouchPhase.Began));
        Host.Step();
        Host.SetTouches(new Touch(new Vector2(180f, 400f), TouchPhase.Moved), new Touch(new Vector2(300f, 400f), TouchPhase.Moved));
        // Spreading two fingers from 80 px to 120 px apart moves the rig 1.6 units, and lowers it.
        Host.Step();
        Assert.Equal(1.6f, Vector3.Distance(panned, rig.position), 2);
        Assert.True(rig.position.y < panned.y);

        // as the retractor does once it holds the wound open (J45): where to go in, and the button that goes
        Vector3 outside = rig.position, inside = PatientPos + Vector3.up * 3f;
        // The mid and target points are the same here, so going in is one straight move to 3 units
        // above the patient.
        p.camStartPos = outside;
        p.camTarPos = p.camMidPos = inside;
        p.OnMovInBtnClick += OperationCamMov.Instance.CanMoveIn;
        p.OnMovOutBtnClick += OperationCamMov.Instance.CanMoveOut;
        // Enabling the button is done only after the handlers are attached, because the button's
        // taps call them.
        p.EnableCamMovBtn();
        Tap(p.camMovBtn);
        Assert.True(Host.RunUntil(() => OperationCamMov.Instance.isIn, 2f));
        // Inside the body the mask is shown, layer 27 is rendered, and the retractor is disabled.
        Assert.Equal(inside, rig.position);
        Assert.True(OperationCamMov.Instance.maskGo.activeSelf);
        Assert.NotEqual(0, Camera.main.cullingMask & (1 << 27));
        GenerateToolByName retractor = SelectTool.Instance.generateList.Find(t => t.toolName == "Retractor");
        Assert.False(retractor.IsEnabled);

        Tap(p.camMovBtn);
        Assert.True(Host.RunUntil(() => !OperationCamMov.Instance.isIn, 3f));
        // Going out returns to within 0.1 of the start point, hides layer 27 again and re-enables
        // the retractor.
        Assert.True(Vector3.Distance(outside, rig.position) < 0.1f);
        Assert.Equal(0, Camera.main.cullingMask & (1 << 27));
        Assert.True(retractor.IsEnabled);
    }

    [Fact]
    public void XRayCamera_SwitchedOffAndOn_StillShowsTheXRay()
    {
        XRayCamMov xRay = null;
        // Builds the X-ray rig before the scene starts: six zero camera limits and its two masks
        // as children.
        Host.Deferred(() =>
        {
            xRay = Child(null, "XRayCamera").AddComponent<XRayCamMov>();
            xRay.camPosLimit = new float[6];
            xRay.scenceMask = Child(xRay.gameObject, "ScenceMask");
            xRay.xRayMask = Child(xRay.gameObject, "XRayMask");
        });
        Host.Step();
        xRay.gameObject.SetActive(false);
        // Switching the object off and on must not lose the setup; the finish call still moves the
        // camera to its X-ray position and shows the X-ray mask.
        xRay.gameObject.SetActive(true);
        Host.Step();
        xRay.OnShowXRayFinish();
        Assert.Equal(new Vector3(-11, 26, 3.5f), xRay.transform.position);
        Assert.True(xRay.xRayMask.activeSelf);
    }

    [Fact]
    public void J29_Case_ShowsThePatientAndTheSickOrgan()
    {
        UIPlaying p = Enter("OperationScence", 5, DiseaseMgr.DiseaseType.Appendix_Excise);
        Host.Step();
        SetPatientInfo info = p.profile.GetComponent<SetPatientInfo>();
        Assert.True(p.profile.activeSelf);
        // The tool camera is off while the case is open and comes back on when the case closes.
        Assert.False(SelectTool.Instance.toolCamera.enabled);
        Assert.Equal("Anna Lee", info.nameLabel.text);
        Assert.Equal(DataManager.Instance.operationStr, info.operationLabel.text);
        Assert.Equal("ct_beijing", p.ctBody.spriteName);
        CTResult ct = p.ctBody.GetComponentInChildren<CTResult>();
        // For an appendix case the CT view marks the first child of the large intestine, and the
        // heart stays hidden.
        Assert.True(ct.dachang.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(ct.heart.gameObject.activeSelf);

        Tap(p.profileCrossBtn);
        Assert.False(p.profile.activeSelf);
        Assert.True(SelectTool.Instance.toolCamera.enabled);
        Tap(p.caseBtn);
        Assert.True(p.profile.activeSelf);
    }

    [Fact]
    public void Case_ClosedInTheCTRoomAfterTheScan_GoesToTheOperationRoom()
    {
        UIPlaying p = Enter("CTRoom", 5);
        Assert.False(p.profile.activeSelf);
        Tap(p.caseBtn);   // before the scan: no CT picture, no diagnosis, and closing stays in the CT room
        Assert.Equal("null", p.ctBlack.spriteName);
        Assert.StartsWith("Lack of CT", p.profile.GetComponent<SetPatientInfo>().operationLabel.text);
        Tap(p.profileCrossBtn);
        Host.Run(0.5f);
        Assert.Equal("CTRoom", Application.loadedLevelName);
        // Pushes the bed through the scanner, which gives the case its CT result.
        CTRoomTests.PushBed(d => 1.5f);
        Tap(p.profileCrossBtn);
        // Closing the case after the scan loads the operation room; the wait also needs the new
        // UIPlaying to exist.
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "OperationScence" && UIPlaying.Instance != null, 3f));
    }

    [Fact]
    public void J30_Sign_DrawsTheSignatureAndWinsWhenTheKeyStepIsDone()
    {
        UIPlaying p = Enter("OperationScence", 5);
        Tap(p.profileCrossBtn);
        // Marks the level's key step as done, so that signing leads to a win.
        DataManager.Instance.isKeyStepFinish = true;
        SignCase(p);
        Texture2D sign = (Texture2D)p.signName.GetComponent<UITexture>().mainTexture;
        // The signature texture has black pixels where the signature was drawn.
        Assert.Contains(sign.GetPixels(), c => c == Color.black);
        // Within 0.8 s the case closes and the camera plays CheckOperation while the observing
        // label shows; the win panel comes up within 4 more seconds.
        Host.Run(0.8f);
        Assert.False(p.profile.activeSelf);
        Assert.True(Camera.main.animation.IsPlaying("CheckOperation"));
        Assert.StartsWith("Observing", p.observingLabel.text);
        Assert.True(Host.RunUntil(() => OpenPanel("GameWin") != null, 4f));
    }

    [Fact]
    public void Sign_WithoutTheKeyStep_FailsTheLevel()
    {
        UIPlaying p = Enter("OperationScence", 5);
        Tap(p.profileCrossBtn);
        SignCase(p);
        // Signing with the key step not done leads to failure, and no win panel appears.
        Assert.True(Host.RunUntil(() => OpenPanel("GameFail") != null, 5f));
        Assert.Null(OpenPanel("GameWin"));
    }

    [Fact]
    public void J31_Pause_StopsTimeUntilResumed()
    {
        UIPlaying p = Enter("OperationScence", 5);
        Tap(p.profileCrossBtn);
        Host.KeyUp(KeyCode.Escape);
        Host.Step();
        // Escape pauses by setting timeScale to 0, and the timer text stays fixed for a second of
        // run time.
        Assert.Equal(0f, Time.timeScale);
        string held = p.timeFromStartLabel.text;
        Host.Run(1f);
        Assert.Equal(held, p.timeFromStartLabel.text);

        Tap(OpenPanel("Pause").GetComponent<UIPause>().resumeBtn);
        Assert.Null(OpenPanel("Pause"));
        // Resume closes the pause panel and restores timeScale to 1, after which the timer moves
        // again.
        Assert.Equal(1f, Time.timeScale);
        Host.Run(0.5f);
        Assert.NotEqual(held, p.timeFromStartLabel.text);
    }

    [Fact]
    public void J32_GiveUp_FailsTheLevelWithNoReward()
    {
        UIPlaying p = Enter("OperationScence", 5);
        Tap(p.profileCrossBtn);
        int cash = DataManager.Instance.CashNum;
        Tap(p.pauseBtn);
        Tap(OpenPanel("Pause").GetComponent<UIPause>().giveUpBtn);
        Tap(OpenPanel("GiveUpComfirm").GetComponent<UIGiveUpConfirm>().noBtn);
        // Answering no closes only the confirm, leaving the pause panel open for the second try.
        Assert.Null(OpenPanel("GiveUpComfirm"));

        Tap(OpenPanel("Pause").GetComponent<UIPause>().giveUpBtn);
        Tap(OpenPanel("GiveUpComfirm").GetComponent<UIGiveUpConfirm>().yesBtn);
        UIFinish fail = OpenPanel("GameFail").GetComponent<UIFinish>();
        Host.Run(2f);
        // After giving up, time runs at normal speed again under the failure panel.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("+0", fail.rewardValLabel.text);
        Assert.DoesNotContain(fail.starList, s => s.spriteName == "xing");
        Assert.Equal(cash, DataManager.Instance.CashNum);
        Assert.Equal(1, DataManager.Instance.DeathNum);
        // A give-up pays +0, earns no star, keeps the cash, records one death and leaves level 5
        // at 0 stars.
        Assert.Equal(0, DataManager.Instance.GetLevelStar(5));

        Tap(fail.homeBtn);
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainUI", 3f));
        // Going home does not count the death a second time.
        Assert.Equal(1, DataManager.Instance.DeathNum);
    }

    [Fact]
    public void J33_Finish_WinKeepsStarsAndRewardAndTryAgainReplays()
    {
        UIPlaying p = Enter("OperationScence", 5);
        Tap(p.profileCrossBtn);
        int cash = DataManager.Instance.CashNum, energy = DataManager.Instance.EnergyNum;
        DataManager.Instance.isKeyStepFinish = true;
        SignCase(p);
        Assert.True(Host.RunUntil(() => OpenPanel("GameWin") != null, 5f));
        UIFinish win = OpenPanel("GameWin").GetComponent<UIFinish>();
        Host.Run(2.5f);

        int reward = int.Parse((Resources.Load("LevelReward") as TextAsset).text.Split('\n')[5]);
        Assert.All(win.starList, s => Assert.Equal("xing", s.spriteName));
        Assert.Equal("+" + reward, win.rewardValLabel.text);
        Assert.Equal(cash + reward, DataManager.Instance.CashNum);
        Assert.Equal(3, DataManager.Instance.GetLevelStar(5));
        // A win gives three stars and the reward, and sets the first-win key for the level and
        // today's hospital count.
        Assert.True(PlayerPrefs.HasKey("FirstWin5"));
        Assert.Equal(1, DataManager.Instance.TodayHospital);

        Tap(win.tryAgainBtn);
        // Try again reloads the level from the CT room and spends one more energy.
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "CTRoom" && UIPlaying.Instance != null, 3f));
        Assert.Equal(energy - 1, DataManager.Instance.EnergyNum);
    }

    [Fact]
    public void J34_Nurse_RestartsTheLevel()
    {
        // Gives the hammer prefab a plain tool component, so picking it in these levels asks for
        // confirmation first.
        ToolPrefabs.Tool("Hammer", ToolFunMgr.ToolType.Hammer).AddComponent<ToolInterface>();
        UIPlaying p = Enter("ElevatorScence", 1);
        Assert.False(p.nurse.activeSelf);
        ToolPrefabs.Pick("Hammer");
        Tap(Btn("SBConfirm", "YesBtn"));
        // Going ahead with the hammer brings the nurse out.
        Assert.True(p.nurse.activeSelf);

        Tap(p.nurse);
        Tap(Btn("SBAdvice", "NoBtn"));
        // Declining the nurse's advice only closes it.
        Assert.Null(OpenPanel("SBAdvice"));
        int energy = DataManager.Instance.EnergyNum, operations = DataManager.Instance.TotalOperationNum;
        Tap(p.nurse);
        Tap(Btn("SBAdvice", "YesBtn"));
        Assert.True(Host.RunUntil(() => UIPlaying.Instance != null && UIPlaying.Instance != p, 3f));
        Assert.Equal("ElevatorScence", Application.loadedLevelName);
        Assert.Equal(energy - 1, DataManager.Instance.EnergyNum);
        // Accepting reloads the same scene with a new UIPlaying, spending one energy and adding
        // one to the operation count.
        Assert.Equal(operations + 1, DataManager.Instance.TotalOperationNum);
    }

    [Fact]
    public void J35_Advice_ShowsTheNextToolAndAWrongToolAsksFirst()
    {
        ToolPrefabs.Tool("Hammer", ToolFunMgr.ToolType.Hammer).AddComponent<ToolInterface>();
        UIPlaying p = Enter("Ambulance", 2);
        Assert.True(Host.RunUntil(() => p.arrowScript.gameObject.activeSelf, 4f));
        // A step after the arrow appears lets it become tappable.
        Host.Step();
        Tap(p.arrowScript.gameObject);
        Host.Run(0.5f);
        Assert.True(p.adviceTweenPos.gameObject.activeSelf);
        Assert.Equal(ToolFunMgr.GetToolNameByType(ToolFunMgr.ToolType.TweezersCutton), p.adviceSprite.spriteName);
        // The advice names the forceps tool as the next one to use.
        Assert.Equal("FORCEPS", p.adviceLabel.text);

        ToolPrefabs.Pick("Hammer");
        Tap(Btn("SBConfirm", "NoBtn"));
        Assert.Null(OpenPanel("SBConfirm"));
        Assert.True(SelectTool.Instance.curTool == null);
        // Declining the hammer leaves no tool in hand, and advice is still wanted.
        Assert.True(p.needAdvice);

        ToolPrefabs.Pick("Hammer");
        Tap(Btn("SBConfirm", "YesBtn"));
        Assert.False(p.needAdvice);
        // Confirming the hammer puts it in hand and clears the need for advice.
        Assert.True(SelectTool.Instance.curTool != null);
    }
}
