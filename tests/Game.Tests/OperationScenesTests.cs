/*
 * Covers what each gameplay scene adds on top of the shared operation session. Enter loads a named
 * scene at a level index and returns its UIPlaying. The tests then drive it with taps, pans,
 * simulated touches and run time, checking the camera rig, case panel, scene props, countdown and
 * AED health effects. The culture test changes CurrentCulture and restores it in a finally block,
 * so later tests are not left reading numbers under German rules.
 */
using UnityEngine;
using Xunit;
using static MainUIScene;
using static OperationScene;

// What each gameplay scene adds to the session (J36, J38–J41).
public class OperationScenesTests : GameTest
{
    [Fact]
    public void J36_OperationRoom_StartsOverTheTableWithTheCaseOpen()
    {
        // The operation room starts with the camera rig at a fixed local position, the patient at
        // PatientPos, the case panel open and the SBTutorial panel shown.
        UIPlaying p = Enter("OperationScence", 0);
        Assert.Equal(new Vector3(-11f, 18.66f, 3.7421f), OperationCamMov.Instance.transform.localPosition);
        Assert.Equal(OperationScene.PatientPos, SelectTool.Instance.patientBody.transform.position);
        Assert.True(p.profile.activeSelf);
        Assert.NotNull(OpenPanel("SBTutorial"));
    }

    [Fact]
    public void OperationRoom_ReadsTheWoundPlacesAlikeOnACommaDecimalDevice()
    {
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // The German culture uses a comma as the decimal separator. The wound positions must still
        // come out as under an invariant reading, here 76.5 rather than a misparsed value.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Enter("OperationScence", 0);
            Transform patient = SelectTool.Instance.patientBody.transform;   // the first place of the data: 4,76.5,1.5
            // The stored place is the patient-local point turned into world space by the patient's
            // transform.
            Assert.Equal(patient.TransformPoint(new Vector3(4f, 76.5f, 1.5f)), SelectTool.Instance.operatePosList[0]);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void J38_Elevator_WallsStopTheCameraAndTheCaseGivesTheAdvice()
    {
        UIPlaying p = Enter("ElevatorScence", 8);
        Assert.False(p.profile.activeSelf);
        Transform rig = OperationCamMov.Instance.transform;
        float start = rig.position.x;
        // Twenty pan steps move the rig only 2 to 2.75 units, against 1.6 for just five steps in
        // J27, so the elevator walls cap the movement.
        Pan(p, new Vector2(20f, 0f), 20);
        Assert.InRange(rig.position.x, start + 2f, start + 2.75f);

        Tap(p.caseBtn);
        // In the elevator the case starts hidden and opens from its button with the operation
        // text.
        Assert.Equal(DataManager.Instance.operationStr, p.profile.GetComponent<SetPatientInfo>().operationLabel.text);
    }

    [Fact]
    public void J39_Ambulance_IntroThenJoltsMoveTheProps()
    {
        UIPlaying p = Enter("Ambulance", 6);
        GameObject building = CarAniEvent.building;
        // The building prop exists during the intro, while the case button and advice arrow are
        // hidden.
        Assert.True(building != null);
        Assert.False(p.caseBtn.activeSelf || p.arrowScript.gameObject.activeSelf);
        // After 3.2 s the intro has ended: the building is destroyed and the case button and arrow
        // appear.
        Host.Run(3.2f);
        Assert.True(building == null);
        Assert.True(p.caseBtn.activeSelf && p.arrowScript.gameObject.activeSelf);
        // After the intro, layers 20 and 30 are rendered and layer 27 is not.
        Assert.Equal((1 << 20) | (1 << 30), Camera.main.cullingMask & ((1 << 20) | (1 << 27) | (1 << 30)));

        Animation rig = OperationCamMov.Instance.animation;
        Animation prop = GameObject.Find("Prop").animation;
        Assert.False(prop.isPlaying);
        // Waits up to 10 s, in 0.1 s steps, for the rig's jolt animation; within 0.2 s of it the
        // Prop animation is playing too.
        Assert.True(Host.RunUntil(() => rig.isPlaying, 10f, 0.1f));
        Host.Run(0.2f);
        Assert.True(prop.isPlaying);
    }

    [Fact]
    public void J40_Battlefield_CountsDownAndFailsWhenTimeIsUp()
    {
        UIPlaying p = Enter("BattleFieldHospital", 3);
        Host.Run(0.4f);
        Tap(MainUIScene.OpenPanel("SBTutorial").transform.Find("BackBtn").gameObject);   // the nurse's line on the emergency mode, read
        Time.fixedDeltaTime = 1f;   // nothing here needs physics steps; the countdown runs minutes
        int limit = DataManager.Instance.levelTimeList[3];
        // The timer starts white with the limit's whole minutes, for example "05" for a limit of
        // 300 s.
        Assert.StartsWith("[ffffff]" + (limit / 60).ToString("00"), p.timeFromStartLabel.text);
        // Runs to 30 s before the limit in 2 s steps, where the label turns yellow at 00:2x; 15 s
        // later it is red at 00:1x.
        Host.Run(limit - 30, 2f);
        Assert.StartsWith("[ffff58]00:2", p.timeFromStartLabel.text);
        Host.Run(15f, 0.5f);
        Assert.StartsWith("[ff0000]00:1", p.timeFromStartLabel.text);
        Assert.True(Host.RunUntil(() => OpenPanel("GameFail") != null, 20f, 0.5f));
        // The failure comes within a second of the limit, measured in milliseconds.
        Assert.InRange(DataManager.Instance.milliSecPast, limit * 1000 - 1000, limit * 1000 + 1000);
        Host.Step();
        // One more step after the failure turns off the BombLight renderer.
        Assert.False(GameObject.Find("BombLight").renderer.enabled);
    }

    [Fact]
    public void J41_AED_ShockInTheZoneRestoresHealthAndAMissCostsIt()
    {
        // Gives the heart tool prefab a ChuChan component, so picking it uses the AED.
        ToolPrefabs.Tool("ChuChan", ToolFunMgr.ToolType.Heart).AddComponent<ChuChan>();
        UIPlaying p = Enter("OperationScence", 5);
        Tap(p.profileCrossBtn);
        p.CurHalth = 2000f;
        ToolPrefabs.Pick("ChuChan");
        Host.Step();
        // Picking the AED shows the slider with its health-bar sprite.
        Assert.True(p.bedSpeedSlider.transform.parent.gameObject.activeSelf);
        Assert.Equal("xuetiao", p.bedSpeedSprite.spriteName);

        NGUIHost.Press(p.toolUsedBtn, true);
        // Holding the used button starts the bar moving; the test waits up to 4 s for it to pass
        // 0.8.
        Assert.True(Host.RunUntil(() => p.bedSpeedSlider.fillAmount > 0.8f, 4f));
        Host.SetTouches(new Touch(new Vector2(240f, 400f), TouchPhase.Began));
        Host.Step();
        // A touch while the bar is high adds 300: 2000 becomes 2300, counted as an AED use, and
        // shakes the camera.
        Assert.Equal(2300f, p.CurHalth, 0);
        Assert.True(DataManager.Instance.HasUsedAED);
        Assert.Equal(1, DataManager.Instance.TodayChuChanNum);
        Assert.True(SelectTool.Instance.mainCamera.animation.IsPlaying("ChuChanShake"));

        Assert.True(Host.RunUntil(() => p.bedSpeedSlider.fillAmount < 0.1f, 4f));
        Host.SetTouches(new Touch(new Vector2(240f, 400f), TouchPhase.Began));
        Host.Step();
        // A touch while the bar is below 0.1 costs 500: 2300 becomes 1800.
        Assert.Equal(1800f, p.CurHalth, 0);

        Tap(p.toolCancelBtn);
        // Cancelling the tool hides the slider again.
        Assert.False(p.bedSpeedSlider.transform.parent.gameObject.activeSelf);
    }
}
