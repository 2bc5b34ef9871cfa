/*
 * Enter sets up the operation room, optionally edits the patient prefab and stocks one shop tool,
 * then enters the level and closes the opening case. Each test then picks a power tool, touches
 * the screen through PowerToolPrefabs and checks the layers, parents, particles, health and
 * LoseHealthVal that result. Health reads 4000 before any costly move, so a range such as 3700 to
 * 3800 is the cost of the moves so far, including bleeding during the touch. PatientPart reads the
 * live patient body, so it works only after Enter. Tests that switch views with GoInside pick the
 * tool again there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PowerToolTests : GameTest
{
    // The operation room with the power tools' prefabs; `patient` adds what the job hits to the patient prefab;
    // `bought`, a shop tool the player has one of.
    static void Enter(int level, DiseaseMgr.DiseaseType disease, Action<GameObject> patient = null, DataManager.ShopToolType? bought = null)
    {
        // Registration, managers and prefabs come before Enter below, because Enter creates the
        // scene last.
        OperationScene.Register();
        OperationScene.Managers();
        PowerToolPrefabs.Put();
        // Exactly one in stock. J55 checks that this count drops to 0 once the tool is used up.
        if (bought != null)
            DataManager.Instance.SetToolNum(bought.Value, 1);
        if (patient != null)
            patient((GameObject)Resources.Load("PatientPrefab/patient1"));
        OperationScene.Tap(OperationScene.Enter("OperationScence", level, disease).profileCrossBtn);
    }

    static Transform PatientPart(string name)
    {
        // Transform.Find with a plain name matches only direct children of the patient body.
        return SelectTool.Instance.patientBody.transform.Find(name);
    }

    [Fact]
    public void J49_Hammer_BreaksRibOffAndBruisesSkin()
    {
        // A rib on layer 20, joined through BoneConnect to a RibEnd, and a lung on layer 21 for
        // the inside blow.
        Enter(5, DiseaseMgr.DiseaseType.Heart_Change, p =>
        {
            BoneConnect joint = OperationScene.Part(p, "Rib", 20, new Vector3(0f, 0.7f, 0f), new Vector3(1f, 0.4f, 1f)).AddComponent<BoneConnect>();
            // RibEnd is listed as connected, so the loop below expects it to come loose together
            // with the rib.
            joint.connectedBones = new List<GameObject> { OperationScene.Part(p, "RibEnd", 20, new Vector3(-1.2f, 0.7f, 0f), Vector3.one) };
            OperationScene.Part(p, "Lung", 21, new Vector3(1f, 0.7f, -2f), Vector3.one);
        });
        GameObject rib = PatientPart("Rib").gameObject, ribEnd = PatientPart("RibEnd").gameObject;
        PowerToolPrefabs.Pick("Hammer");

        PowerToolPrefabs.Touch(ToolPrefabs.Screen(rib.transform.position), 0.6f);
        foreach (GameObject bone in new[] { rib, ribEnd })
        {
            // Both bones end on layer 28, under throwContainer, each with a Rigidbody.
            Assert.Equal(28, bone.layer);
            Assert.Same(SelectTool.Instance.throwContainer.transform, bone.transform.parent);
            Assert.NotNull(bone.GetComponent<Rigidbody>());
        }
        // The hit effect shows its Bone child and not Flesh, and health stays at 4000, so breaking
        // bone costs nothing.
        Transform effect = GameObject.Find("OperatPos(Clone)").transform;
        Assert.True(effect.Find("Bone").gameObject.activeSelf);
        Assert.False(effect.Find("Flesh").gameObject.activeSelf);
        Assert.Equal(4000f, UIPlaying.Instance.CurHalth);

        // A point off the rib, offset (1.5, 0.5, 2) from the body centre, so the hammer lands on
        // skin for 1.2 s.
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(SelectTool.Instance.patientBody.transform.position + new Vector3(1.5f, 0.5f, 2f)), 1.2f);
        Assert.NotNull(GameObject.Find("HammerWoundCenter(Clone)"));
        Assert.Equal(15, UIPlaying.Instance.LoseHealthVal);
        Assert.InRange(UIPlaying.Instance.CurHalth, 3700f, 3800f);

        // inside, a blow on an organ leaves a bleeding blob
        PowerToolPrefabs.GoInside();
        PowerToolPrefabs.Pick("Hammer");
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(PatientPart("Lung").position), 0.6f);
        // LoseHealthVal goes from 15 to 30, another 15 for the organ blow.
        Assert.Equal(30, UIPlaying.Instance.LoseHealthVal);
        // The first blob under wrongOptBloodContainer records that same 15 and is flagged as a
        // hammer blob.
        MarkNum blob = SelectTool.Instance.wrongOptBloodContainer.transform.GetChild(0).GetComponent<MarkNum>();
        Assert.Equal(15f, blob.num);
        Assert.True(blob.isHammer);
    }

    [Fact]
    public void J50_Laser_CutsTargetAndScoresEachMove()
    {
        Enter(5, DiseaseMgr.DiseaseType.Appendix_Excise, p =>
        {
            // The appendix is on layer 22 and the colon on layer 21, both on the patient prefab.
            OperationScene.Part(p, "Appendix", 22, new Vector3(1f, 0.7f, 0f), new Vector3(0.6f, 0.4f, 0.6f));
            OperationScene.Part(p, "Colon", 21, new Vector3(-1f, 0.7f, 0f), new Vector3(0.6f, 0.4f, 0.6f));
        });
        GameObject appendix = PatientPart("Appendix").gameObject;
        PowerToolPrefabs.Pick("jiguang");
        ToolPrefabs.UseArea(true);

        // the beam falls 50 px left of the finger; outside the body, lasing the skin is a bad move
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(appendix.transform.position) + new Vector2(50f, 0f), 0.6f);
        // The finger is 50 px right of the appendix, so the offset beam falls on it and the
        // appendix is deactivated.
        Assert.False(appendix.activeSelf);
        // LoseHealthVal is 5 and health is 3790 to 3800 after the outside lasing.
        Assert.Equal(5, UIPlaying.Instance.LoseHealthVal);
        Assert.InRange(UIPlaying.Instance.CurHalth, 3790f, 3800f);
        // The burn is a mesh under the swab's medicineContainer with at least 8 vertices.
        Mesh burns = TweezersCutton.medicineContainer.transform.GetChild(0).GetComponent<MeshFilter>().mesh;
        Assert.True(burns.vertices.Length >= 8);

        // inside, lasing an organ is the right move
        PowerToolPrefabs.GoInside();
        PowerToolPrefabs.Pick("jiguang");
        ToolPrefabs.UseArea(true);
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(PatientPart("Colon").position), 0.2f);
        // LoseHealthVal goes from 5 to 10, and health falls from about 3800 to 3680 to 3700 during
        // this 0.2 s touch.
        Assert.Equal(10, UIPlaying.Instance.LoseHealthVal);
        Assert.InRange(UIPlaying.Instance.CurHalth, 3680f, 3700f);
    }

    [Fact]
    public void J51_NewHeart_DropsWhereReleasedWithTheUseAreaHeld()
    {
        Enter(5, DiseaseMgr.DiseaseType.Heart_Change);
        // For Heart_Change the first button in the tool list is generated from the name "ZZHeart".
        Assert.Equal("ZZHeart", SelectTool.Instance.toolList[0].GetComponent<GenerateToolByName>().toolName);
        Vector2 at = new Vector2(240f, 400f);
        Rigidbody heart = PowerToolPrefabs.Pick("Heart(Clone)").GetComponent<HeartTool>().heartGO.rigidbody;
        PowerToolPrefabs.Touch(at, 0.2f);
        // Outside, the heart stays parked at (100, 100, 100), without gravity and at scale 0.3.
        Assert.Equal(Vector3.one * 100f, heart.position);
        Assert.False(heart.useGravity);
        Assert.Equal(Vector3.one * 0.3f, heart.transform.localScale);

        PowerToolPrefabs.GoInside();
        heart = PowerToolPrefabs.Pick("Heart(Clone)").GetComponent<HeartTool>().heartGO.rigidbody;
        ToolPrefabs.UseArea(true);
        // The false argument leaves the finger down, so the release is sent by hand below. Until
        // then the heart stays parked.
        PowerToolPrefabs.Touch(at, 0.2f, false);
        Assert.Equal(Vector3.one * 100f, heart.position);
        Host.SetTouches(new Touch(at, TouchPhase.Ended));
        Host.Step();
        Ray ray = Camera.main.ScreenPointToRay(at);
        // On release the heart sits 10 units along the camera ray through the release point,
        // within 0.1, with gravity on and at full scale.
        Assert.True(Vector3.Distance(Camera.main.transform.position + ray.direction * 10f, heart.position) < 0.1f);
        Assert.True(heart.useGravity);
        Assert.Equal(Vector3.one, heart.transform.localScale);
        float y = heart.position.y;
        Host.Run(0.5f);
        // It must fall more than 0.5 in 0.5 s. Free fall under 9.81 gives about 1.2, so a heart
        // that never fell would fail.
        Assert.True(heart.position.y < y - 0.5f);
    }

    [Fact]
    public void J52_Drill_DetachesBoneAndPunishesSkinOnce()
    {
        // A skull on layer 20, and one Drill bought so that it can be picked.
        Enter(5, DiseaseMgr.DiseaseType.Appendix_Excise, p => OperationScene.Part(p, "Skull", 20, new Vector3(0f, 0.7f, 0f), Vector3.one),
            DataManager.ShopToolType.Drill);
        GameObject skull = PatientPart("Skull").gameObject;
        Drill drill = PowerToolPrefabs.Pick("Drill").GetComponent<Drill>();

        // The finger stays down, so the bone-piece emission is checked while the drill is still
        // running.
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(skull.transform.position), 0.6f, false);
        Assert.Equal(28, skull.layer);
        Assert.Same(SelectTool.Instance.throwContainer.transform, skull.transform.parent);
        // Exactly one Rigidbody after detaching, with no duplicate from repeated frames of
        // drilling.
        Assert.Single(skull.GetComponents<Rigidbody>());
        Assert.True(drill.bonePiece.particleSystem.enableEmission);
        // Drilling bone costs no health.
        Assert.Equal(4000f, UIPlaying.Instance.CurHalth);

        PowerToolPrefabs.Touch(ToolPrefabs.Screen(SelectTool.Instance.patientBody.transform.position + new Vector3(1.5f, 0.5f, 2f)), 1f);
        // After the skin touch ends, the blood particle no longer emits. That touch cost 15 in
        // LoseHealthVal and 150 to 180 in health.
        Assert.False(drill.bloodParticle.particleSystem.enableEmission);
        Assert.Equal(15, UIPlaying.Instance.LoseHealthVal);
        Assert.InRange(UIPlaying.Instance.CurHalth, 3820f, 3850f);
    }

    // The left arm to amputate: its blood (a ParticleSystem) marks the cut, at the patient's middle.
    static void EnterAmputation(DataManager.ShopToolType? bought = null)
    {
        // A disabled ParticleSystem goes on ArmLeftBlood in the prefab, so AssertArmCutOff can see
        // the cut switch it on.
        Enter(5, DiseaseMgr.DiseaseType.ArmLeft_Amputation,
            p => p.transform.Find("ArmLeftBlood").gameObject.AddComponent<ParticleSystem>().enableEmission = false, bought);
    }

    static void AssertArmCutOff()
    {
        // sickBody must be the detached ArmLeft: layer 14, under throwContainer, drag 100, the cut
        // material, blood emitting and the key step finished.
        SetPatientPos patient = SelectTool.Instance.patientBody.GetComponent<SetPatientPos>();
        GameObject arm = patient.sickBody;
        Assert.Equal("ArmLeft", arm.name);
        Assert.Equal(14, arm.layer);
        Assert.Same(SelectTool.Instance.throwContainer.transform, arm.transform.parent);
        Assert.Equal(100f, arm.rigidbody.drag);
        Assert.Same(patient.cutMat, arm.renderer.sharedMaterial);
        Assert.True(patient.amputationBlood.particleSystem.enableEmission);
        Assert.True(DataManager.Instance.isKeyStepFinish);
    }

    [Fact]
    public void J53_Saw_CutsTheLimbOffAtTheMark()
    {
        EnterAmputation();
        // Only the name of the BodyLeft material is checked, as a full resource path.
        Assert.Equal("PatientPrefab/Materials/BadWoman", PatientPart("BodyLeft").renderer.sharedMaterial.name);
        PowerToolPrefabs.Pick("Saw");
        Vector3 mark = SelectTool.Instance.amputationPos;

        // Sawing 1.5 right and 3.5 forward of the mark is off the mark and costs 20.
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(mark + new Vector3(1.5f, 0.5f, 3.5f)), 0.3f);
        Assert.Equal(20, UIPlaying.Instance.LoseHealthVal);
        Assert.InRange(UIPlaying.Instance.CurHalth, 3690f, 3700f);

        // 3.8 s on the mark with the finger still down does not finish the cut. A further 0.3 s
        // touch that lifts the finger does.
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(mark + new Vector3(0f, 0.5f, 0f)), 3.8f, false);
        Assert.False(DataManager.Instance.isKeyStepFinish);
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(mark + new Vector3(0f, 0.5f, 0f)), 0.3f);
        AssertArmCutOff();
        // LoseHealthVal rises from 20 to 35, and health ends at 3250 to 3400.
        Assert.Equal(35, UIPlaying.Instance.LoseHealthVal);
        Assert.InRange(UIPlaying.Instance.CurHalth, 3250f, 3400f);
    }

    [Fact]
    public void J54_PowerSaw_SpinsAndCutsTheLimbOff()
    {
        EnterAmputation(DataManager.ShopToolType.ElecSaw);
        ElecSaw saw = PowerToolPrefabs.Pick("zhuanlun1").GetComponent<ElecSaw>();
        // The blade's starting rotation, compared after the first touch to show it turned.
        Quaternion blade = saw.turnScript.transform.localRotation;
        Vector3 mark = SelectTool.Instance.amputationPos;

        PowerToolPrefabs.Touch(ToolPrefabs.Screen(mark + new Vector3(1.5f, 0.5f, 3.5f)), 0.3f);
        Assert.NotEqual(blade, saw.turnScript.transform.localRotation);
        // Off the mark the power saw costs 10, half the hand saw's 20.
        Assert.Equal(10, UIPlaying.Instance.LoseHealthVal);
        Assert.InRange(UIPlaying.Instance.CurHalth, 3790f, 3800f);

        // One 2.8 s touch on the mark is enough to cut, and lifts the finger at the end.
        PowerToolPrefabs.Touch(ToolPrefabs.Screen(mark + new Vector3(0f, 0.5f, 0f)), 2.8f);
        AssertArmCutOff();
        Assert.Equal(15, UIPlaying.Instance.LoseHealthVal);
        Assert.InRange(UIPlaying.Instance.CurHalth, 3500f, 3600f);
    }

    [Fact]
    public void J55_Adrenaline_FiveSecondsOnTheSkinRestoresHealth()
    {
        Enter(5, DiseaseMgr.DiseaseType.Appendix_Excise, null, DataManager.ShopToolType.NeedleB);
        DataManager.Instance.HasShowChuChanTutorial = true; // low health opens no AED tutorial
        // Health is set to 500 so the restore can be measured. The line above keeps the low-health
        // tutorial closed.
        UIPlaying.Instance.CurHalth = 500f;
        Adrenaline syringe = PowerToolPrefabs.Pick("Adrenaline").GetComponent<Adrenaline>();
        Vector2 at = ToolPrefabs.Screen(SelectTool.Instance.patientBody.transform.position);

        // lifting the finger empties the syringe again
        PowerToolPrefabs.Touch(at, 2f);
        // 2 of the 5 seconds show 40 or 41 percent. The plunger is back at -forward and health is
        // unchanged at 500.
        Assert.Matches("^4[01]%$", UIPlaying.Instance.completePercentLabel.text);
        Assert.Equal(-Vector3.forward, syringe.tuijinGo.transform.localPosition);
        Assert.Equal(500f, UIPlaying.Instance.CurHalth);

        PowerToolPrefabs.Touch(at, 5.1f);
        Assert.Equal("100%", UIPlaying.Instance.completePercentLabel.text);
        // 5.1 s finishes the injection: 500 + 3000 = 3500, the use is saved to PlayerPrefs, the
        // one NeedleB is spent and no tool stays selected.
        Assert.Equal(3500f, UIPlaying.Instance.CurHalth);
        Assert.True(PlayerPrefs.HasKey("HasUsedAdrenaline"));
        Assert.Equal(0, DataManager.Instance.GetToolNum(DataManager.ShopToolType.NeedleB));
        Assert.True(SelectTool.Instance.curTool == null);
    }
}
