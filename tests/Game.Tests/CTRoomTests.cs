/*
 * Plays the CT room's bed-pushing minigame with simulated touches. PushBed drags a finger along
 * the bed's push direction, as the main camera projects it, at a speed that may depend on how far
 * the bed has already moved. The tests check that a steady push completes the scan and that
 * speeding up partway fails it.
 */
using System;
using UnityEngine;
using Xunit;

public class CTRoomTests : GameTest
{
    // Drags along the bed, as the main camera sees it, at speed(distance pushed so far) units a second until the
    // scan is over (or `until`); returns how far the bed went.
    internal static float PushBed(Func<float, float> speed, Func<bool> until = null)
    {
        Transform bed = SelectTool.Instance.CTBed.transform;
        Vector3 dir = bed.GetComponent<CTBedCtl>().pushDir.normalized;
        Vector3 start = bed.position;
        Camera cam = Camera.main;
        Vector3 s = cam.WorldToScreenPoint(start);
        Vector2 finger = new Vector2(s.x, s.y);
        // The press begins and one step runs before any movement, so the game sees a Began touch
        // before the Moved ones.
        Host.SetTouches(new Touch(finger, TouchPhase.Began));
        Host.Step();
        Host.RunUntil(() =>
        {
            Vector3 a = cam.WorldToScreenPoint(bed.position);
            Vector3 b = cam.WorldToScreenPoint(bed.position + dir);
            // The finger moves the screen length of one world unit along dir, times speed, times
            // deltaTime; at 1.5 units a second and a 0.1 s frame, that is the screen length of
            // 0.15 units.
            finger += new Vector2(b.x - a.x, b.y - a.y) * speed(Vector3.Distance(start, bed.position)) * Time.deltaTime;
            Host.SetTouches(new Touch(finger, TouchPhase.Moved));
            // With no until given, pushing stops once DataManager reports the CT game finished, or
            // after 20 seconds.
            return until != null ? until() : DataManager.Instance.finishCTGame;
        }, 20f, 0.1f);
        // The straight-line distance from the start position, not the length of the finger path.
        return Vector3.Distance(start, bed.position);
    }

    [Fact]
    public void J37_CTRoom_SteadyPushWinsTheScan()
    {
        OperationScene.Enter("CTRoom", 5);
        UIPlaying p = UIPlaying.Instance;
        Vector3 patient = SelectTool.Instance.patientBody.transform.position;

        // A steady 1.5 units a second should carry the bed 10 units, compared after rounding to
        // one decimal place.
        Assert.Equal(10f, PushBed(d => 1.5f), 1);

        Assert.False(p.b_CTBedGameFail);
        Assert.Equal("huadongtiao", p.bedSpeedSprite.spriteName);
        Assert.InRange(p.bedSpeedSlider.fillAmount, 0.3f, 0.7f);
        // The patient is expected to move with the bed by the same 10 units.
        Assert.Equal(10f, Vector3.Distance(patient, SelectTool.Instance.patientBody.transform.position), 1);
        Assert.Equal(1, DataManager.Instance.CTNumber);
        Assert.Equal(1, DataManager.Instance.TodayCTNum);
        Assert.True(p.profile.active);
        Assert.Equal("ct_beijing", p.ctBody.spriteName);
    }

    [Fact]
    public void CTRoom_RushedPushLeavesTheZoneAndFailsTheScan()
    {
        OperationScene.Enter("CTRoom", 5);
        UIPlaying p = UIPlaying.Instance;

        // The push speeds up from 1.5 to 6 once the bed is 6 units out, and the game should end it
        // between 6 and 9 units, short of the 10 a successful scan reaches.
        Assert.InRange(PushBed(d => d < 6f ? 1.5f : 6f), 6f, 9f);

        Assert.True(p.b_CTBedGameFail);
        Assert.Equal(0, DataManager.Instance.CTNumber);
        Assert.True(p.profile.active);
        Assert.Equal("mohu_ct", p.ctBody.spriteName);
        Assert.Equal("CT diagnosis has failed, can not make case analysis.", p.profile.GetComponent<SetPatientInfo>().operationLabel.text);
    }
}
