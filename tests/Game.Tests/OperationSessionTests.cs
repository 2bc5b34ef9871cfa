using UnityEngine;
using Xunit;

// The operation session shared by every gameplay scene (J26–J35).
public class OperationSessionTests : GameTest
{
    internal static UIPlaying Start(string scene, int level, DiseaseMgr.DiseaseType? disease = null)
    {
        OperationScene.Enter(scene, level, disease);
        return UIPlaying.Instance;
    }

    internal static GameObject Panel(string name) { return MainUIScene.OpenPanel(name); }

    // A tap on a button, and the frame in which what it opened starts.
    internal static void Tap(GameObject button)
    {
        NGUIHost.Tap(button);
        Frames();
    }

    internal static void CloseCase(UIPlaying p) { Tap(p.profileCrossBtn); }

    // Opens the case, zooms to the signature, draws a stroke with one finger and taps it again to have it checked.
    internal static void SignCase(UIPlaying p)
    {
        Tap(p.caseBtn);
        Tap(p.signName);
        Host.Run(0.7f);
        Vector2 mid = new Vector2(Screen.width / 2, Screen.height / 2);
        Host.SetTouches(new Touch(mid, TouchPhase.Began));
        Frames();
        Host.SetTouches(new Touch(mid + new Vector2(20f, 10f), TouchPhase.Moved));
        Frames();
        Tap(p.signName);
    }

    // A tool prefab as Resources "Tools/<name>" holds it: ToolFunMgr (disabled) over the tool's script.
    internal static void PutTool<T>(string name, ToolFunMgr.ToolType type) where T : ToolInterface
    {
        GameObject prefab = Host.NewPrefab(name);
        ToolFunMgr fun = prefab.AddComponent<ToolFunMgr>();
        fun.curType = type;
        fun.enabled = false;
        prefab.AddComponent<T>();
        Host.PutResource("Tools/" + name, prefab);
    }

    // Taps the tool-box button of that tool.
    internal static void PickTool(UIPlaying p, string name)
    {
        int index = SelectTool.Instance.toolList.FindIndex(t => t.name == name);
        Tap(p.toolGrid.transform.GetChild(index + 1).gameObject);
    }

    // One finger drags over the scene, `step` pixels a frame, while the use area is held.
    internal static void Pan(UIPlaying p, Vector2 step, int frames)
    {
        NGUIHost.Press(p.toolUsedBtn, true);
        Vector2 at = new Vector2(200f, 400f);
        Host.SetTouches(new Touch(at, TouchPhase.Began));
        Frames();
        for (int i = 1; i <= frames; i++)
        {
            Host.SetTouches(new Touch(at + step * i, TouchPhase.Moved));
            Frames();
        }
        NGUIHost.Press(p.toolUsedBtn, false);
    }

    static GameObject Btn(GameObject panel, string name) { return panel.transform.GetChild(0).Find(name).gameObject; }

    [Fact]
    public void J26_Session_HealthBleedsTimerRunsAndFailsAtZero()
    {
        PlayerPrefs.SetInt("HasShowChuChanTutorial", 0);     // the low-health tutorials and hint (J62, J63, J67) were seen
        PlayerPrefs.SetInt("HasShowAdrenalineTutorial", 0);
        PlayerPrefs.SetInt("SBZRH", 0);
        UIPlaying p = Start("OperationScence", 5);
        Assert.True(p.profile.activeSelf);
        string held = p.timeFromStartLabel.text;
        Host.Run(0.5f);
        Assert.Equal(held, p.timeFromStartLabel.text);

        CloseCase(p);
        Assert.Equal("4000", p.healthVal.text);
        Assert.Equal("9/10", p.energyNumLabel.text);
        Assert.Equal(DataManager.Instance.CashNum.ToString(), p.cashLabel.text);

        p.LoseHealthVal = 100;
        Host.Run(2f);
        Assert.Equal("100", p.loseHealth.text);
        Assert.InRange(int.Parse(p.healthVal.text), 3780, 3820);
        Assert.InRange(p.healthSlider.fillAmount, 0.94f, 0.96f);
        Assert.StartsWith("[ffffff]00:0", p.timeFromStartLabel.text);
        Assert.InRange(DataManager.Instance.milliSecPast, 1900, 2100);

        p.LoseHealthVal = 4000;
        Assert.True(Host.RunUntil(() => Panel("GameFail") != null, 2f));
        Assert.Equal("0", p.healthVal.text);
    }

    [Fact]
    public void J27_Camera_PansZoomsAndGoesIntoTheBodyAndOut()
    {
        UIPlaying p = Start("OperationScence", 5);
        CloseCase(p);
        Transform rig = OperationCamMov.Instance.transform;
        Vector3 start = rig.position;

        Pan(p, new Vector2(20f, 0f), 5);
        Assert.Equal(start.x + 1.6f, rig.position.x, 2);

        Vector3 panned = rig.position;
        Host.SetTouches(new Touch(new Vector2(200f, 400f), TouchPhase.Began), new Touch(new Vector2(280f, 400f), TouchPhase.Began));
        Frames();
        Host.SetTouches(new Touch(new Vector2(180f, 400f), TouchPhase.Moved), new Touch(new Vector2(300f, 400f), TouchPhase.Moved));
        Frames();
        Assert.Equal(1.6f, Vector3.Distance(panned, rig.position), 2);
        Assert.True(rig.position.y < panned.y);

        // as the retractor does once it holds the wound open (J45): where to go in, and the button that goes
        Vector3 inside = OperationScene.PatientPos + Vector3.up * 3f;
        p.camStartPos = rig.position;
        p.camTarPos = inside;
        p.camMidPos = inside;
        p.OnMovInBtnClick += OperationCamMov.Instance.CanMoveIn;
        p.OnMovOutBtnClick += OperationCamMov.Instance.CanMoveOut;
        p.EnableCamMovBtn();
        Vector3 outside = rig.position;

        Tap(p.camMovBtn);
        Assert.True(Host.RunUntil(() => OperationCamMov.Instance.isIn, 2f));
        Assert.Equal(inside, rig.position);
        Assert.True(OperationCamMov.Instance.maskGo.activeSelf);
        Assert.NotEqual(0, Camera.main.cullingMask & (1 << 27));
        int retractor = SelectTool.Instance.toolList.FindIndex(t => t.name == "Retractor");
        Assert.False(SelectTool.Instance.generateList[retractor].IsEnabled);
        Assert.False(p.cameraSprite.activeSelf);

        Tap(p.camMovBtn);
        Assert.True(Host.RunUntil(() => !OperationCamMov.Instance.isIn, 3f));
        Assert.True(Vector3.Distance(outside, rig.position) < 0.1f);
        Assert.Equal(0, Camera.main.cullingMask & (1 << 27));
        Assert.True(SelectTool.Instance.generateList[retractor].IsEnabled);
    }

    [Fact]
    public void J29_Case_ShowsThePatientAndTheSickOrgan()
    {
        UIPlaying p = Start("OperationScence", 5, DiseaseMgr.DiseaseType.Appendix_Excise);
        Frames();
        SetPatientInfo info = p.profile.GetComponent<SetPatientInfo>();
        Assert.True(p.profile.activeSelf);
        Assert.False(SelectTool.Instance.toolCamera.enabled);
        Assert.Equal("Anna Lee", info.nameLabel.text);
        Assert.Equal("Female", info.sexLabel.text);
        Assert.Equal(DataManager.Instance.operationStr, info.operationLabel.text);
        Assert.Equal("ct_beijing", p.ctBody.spriteName);
        CTResult ct = p.ctBody.GetComponentInChildren<CTResult>();
        Assert.True(ct.dachang.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(ct.heart.gameObject.activeSelf);

        CloseCase(p);
        Assert.False(p.profile.activeSelf);
        Assert.True(SelectTool.Instance.toolCamera.enabled);
        Tap(p.caseBtn);
        Assert.True(p.profile.activeSelf);
    }

    [Fact]
    public void Case_ClosedInTheCTRoomAfterTheScan_GoesToTheOperationRoom()
    {
        UIPlaying p = Start("CTRoom", 5);
        Assert.False(p.profile.activeSelf);
        Tap(p.caseBtn);
        CloseCase(p);
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "OperationScence" && UIPlaying.Instance != null, 3f));
    }

    [Fact]
    public void J30_Sign_DrawsTheSignatureAndWinsWhenTheKeyStepIsDone()
    {
        UIPlaying p = Start("OperationScence", 5);
        CloseCase(p);
        DataManager.Instance.isKeyStepFinish = true;
        SignCase(p);
        Texture2D sign = (Texture2D)p.signName.GetComponent<UITexture>().mainTexture;
        Assert.Contains(sign.GetPixels(), c => c == Color.black);
        Assert.False(p.canResponse);

        Host.Run(0.8f);
        Assert.False(p.profile.activeSelf);
        Assert.True(Camera.main.animation.IsPlaying("CheckOperation"));
        Assert.StartsWith("Observing", p.observingLabel.text);
        Assert.True(Host.RunUntil(() => Panel("GameWin") != null, 4f));
    }

    [Fact]
    public void Sign_WithoutTheKeyStep_FailsTheLevel()
    {
        UIPlaying p = Start("OperationScence", 5);
        CloseCase(p);
        SignCase(p);
        Assert.True(Host.RunUntil(() => Panel("GameFail") != null, 5f));
        Assert.Null(Panel("GameWin"));
    }

    [Fact]
    public void J31_Pause_StopsTimeUntilResumed()
    {
        UIPlaying p = Start("OperationScence", 5);
        CloseCase(p);
        Host.KeyUp(KeyCode.Escape);
        Frames();
        UIPause pause = Panel("Pause").GetComponent<UIPause>();
        Assert.Equal(0f, Time.timeScale);
        string held = p.timeFromStartLabel.text;
        Host.Run(1f);
        Assert.Equal(held, p.timeFromStartLabel.text);

        Tap(pause.resumeBtn);
        Assert.Null(Panel("Pause"));
        Assert.Equal(1f, Time.timeScale);
        Host.Run(0.5f);
        Assert.NotEqual(held, p.timeFromStartLabel.text);
    }

    [Fact]
    public void J32_GiveUp_FailsTheLevelWithNoReward()
    {
        UIPlaying p = Start("OperationScence", 5);
        CloseCase(p);
        int cash = DataManager.Instance.CashNum;
        Tap(p.pauseBtn);
        Tap(Panel("Pause").GetComponent<UIPause>().giveUpBtn);
        Tap(Panel("GiveUpComfirm").GetComponent<UIGiveUpConfirm>().noBtn);
        Assert.Null(Panel("GiveUpComfirm"));

        Tap(Panel("Pause").GetComponent<UIPause>().giveUpBtn);
        Tap(Panel("GiveUpComfirm").GetComponent<UIGiveUpConfirm>().yesBtn);
        UIFinish fail = Panel("GameFail").GetComponent<UIFinish>();
        Host.Run(2f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("+0", fail.rewardValLabel.text);
        Assert.DoesNotContain(fail.starList, s => s.spriteName == "xing");
        Assert.Equal(cash, DataManager.Instance.CashNum);
        Assert.Equal(1, DataManager.Instance.DeathNum);
        Assert.Equal(0, DataManager.Instance.GetLevelStar(5));
    }

    [Fact]
    public void J33_Finish_WinKeepsStarsAndRewardAndTryAgainReplays()
    {
        UIPlaying p = Start("OperationScence", 5);
        CloseCase(p);
        int cash = DataManager.Instance.CashNum;
        int energy = DataManager.Instance.EnergyNum;
        DataManager.Instance.isKeyStepFinish = true;
        SignCase(p);
        Assert.True(Host.RunUntil(() => Panel("GameWin") != null, 5f));
        UIFinish win = Panel("GameWin").GetComponent<UIFinish>();
        Host.Run(2.5f);

        int reward = int.Parse((Resources.Load("LevelReward") as TextAsset).text.Split('\n')[5]);
        Assert.All(win.starList, s => Assert.Equal("xing", s.spriteName));
        Assert.Equal("+" + reward, win.rewardValLabel.text);
        Assert.Equal("100.0%", win.lifeRemainLabel.text);
        Assert.Equal(cash + reward, DataManager.Instance.CashNum);
        Assert.Equal(3, DataManager.Instance.GetLevelStar(5));
        Assert.True(PlayerPrefs.HasKey("FirstWin5"));
        Assert.Equal(1, DataManager.Instance.OperationCompletenum);
        Assert.Equal(1, DataManager.Instance.TodayHospital);

        Tap(win.tryAgainBtn);
        Assert.True(Host.RunUntil(() => Application.loadedLevelName == "CTRoom" && UIPlaying.Instance != null, 3f));
        Assert.Equal(energy - 1, DataManager.Instance.EnergyNum);
    }

    [Fact]
    public void J34_Nurse_RestartsTheLevel()
    {
        PutTool<ToolInterface>("Hammer", ToolFunMgr.ToolType.Hammer);
        UIPlaying p = Start("ElevatorScence", 1);
        Assert.False(p.nurse.activeSelf);
        PickTool(p, "Hammer");
        Tap(Btn(Panel("SBConfirm"), "YesBtn"));
        Assert.True(p.nurse.activeSelf);

        Tap(p.nurse);
        Tap(Btn(Panel("SBAdvice"), "NoBtn"));
        Assert.Null(Panel("SBAdvice"));

        int energy = DataManager.Instance.EnergyNum;
        int operations = DataManager.Instance.TotalOperationNum;
        Tap(p.nurse);
        Tap(Btn(Panel("SBAdvice"), "YesBtn"));
        Assert.True(Host.RunUntil(() => UIPlaying.Instance != null && UIPlaying.Instance != p, 3f));
        Assert.Equal("ElevatorScence", Application.loadedLevelName);
        Assert.Equal(energy - 1, DataManager.Instance.EnergyNum);
        Assert.Equal(operations + 1, DataManager.Instance.TotalOperationNum);
    }

    [Fact]
    public void J35_Advice_ShowsTheNextToolAndAWrongToolAsksFirst()
    {
        PutTool<ToolInterface>("Hammer", ToolFunMgr.ToolType.Hammer);
        UIPlaying p = Start("Ambulance", 2);
        Assert.True(Host.RunUntil(() => p.arrowScript.gameObject.activeSelf, 4f));
        Frames();
        Tap(p.arrowScript.gameObject);
        Host.Run(0.5f);
        Assert.True(p.adviceTweenPos.gameObject.activeSelf);
        Assert.Equal(ToolFunMgr.GetToolNameByType(ToolFunMgr.ToolType.TweezersCutton), p.adviceSprite.spriteName);
        Assert.Equal("FORCEPS", p.adviceLabel.text);

        PickTool(p, "Hammer");
        Tap(Btn(Panel("SBConfirm"), "NoBtn"));
        Assert.Null(Panel("SBConfirm"));
        Assert.True(SelectTool.Instance.curTool == null);
        Assert.True(p.needAdvice);

        PickTool(p, "Hammer");
        Tap(Btn(Panel("SBConfirm"), "YesBtn"));
        Assert.Null(Panel("SBConfirm"));
        Assert.False(p.needAdvice);
        Assert.True(SelectTool.Instance.curTool != null);
    }
}
