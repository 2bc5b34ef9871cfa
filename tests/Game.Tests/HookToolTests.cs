/*
 * Drives the syringe, spray and plate forceps through a real operation level with faked touches.
 * StartLevel registers the scene, puts the tool prefabs and enters the level; Pick taps a tool-box
 * button; Skin and Hold press one finger on the patient for a set time. Each test then reads the
 * game's lists, counters and labels to see what the hold did.
 */
using UnityEngine;
using Xunit;

public class HookToolTests : GameTest
{
    // A real level in the operation room, the case closed, with the syringe, spray and plate forceps prefabs.
    static UIPlaying StartLevel(DiseaseMgr.DiseaseType disease = DiseaseMgr.DiseaseType.Appendix_Excise)
    {
        OperationScene.Register();
        HookToolPrefabs.Put();
        OperationScene.Enter("OperationScence", 5, disease);
        UIPlaying p = UIPlaying.Instance;
        NGUIHost.Tap(p.profileCrossBtn);
        Host.Step();
        return p;
    }

    // Taps the tool's button in the tool box.
    static GameObject Pick(string toolName)
    {
        int index = SelectTool.Instance.toolList.FindIndex(t => t.name == toolName);
        NGUIHost.Tap(UIPlaying.Instance.btnSpriteList[index].gameObject);
        // Two frames pass before curTool is read, where ToolPrefabs.Pick steps only one.
        Host.Step();
        Host.Step();
        return SelectTool.Instance.curTool;
    }

    // The screen point of the skin at `offset` from the patient's middle.
    static Vector2 Skin(Vector3 offset)
    {
        // The point is half a unit above PatientPos, the height ToolPrefabs.Skin also uses for the
        // skin, projected by the main camera and cut to x and y.
        Vector3 s = Camera.main.WorldToScreenPoint(OperationScene.PatientPos + Vector3.up * 0.5f + offset);
        return new Vector2(s.x, s.y);
    }

    // The finger pressed at `at` for `seconds`, then lifted.
    static void Hold(Vector2 at, float seconds)
    {
        Host.SetTouches(new Touch(at, TouchPhase.Began));
        Host.Step();
        // Each pass sends one Stationary touch and steps 0.1 s until t reaches seconds, so 1.2
        // gives about twelve frames; float rounding of the sum can add one more.
        for (float t = 0; t < seconds; t += 0.1f)
        {
            Host.SetTouches(new Touch(at, TouchPhase.Stationary));
            Host.Step(0.1f);
        }
        Host.SetTouches(new Touch(at, TouchPhase.Ended));
        Host.Step();
    }

    [Fact]
    public void J44_Narcosis_InjectionIsKeptForTheScalpel()
    {
        // The scalpel prefab is needed for the Cut at the end, because StartLevel puts only the
        // hook tool prefabs.
        ToolPrefabs.PutAll();
        UIPlaying p = StartLevel();
        Assert.IsType<SyringeFunc>(Pick("Syrine").GetComponent<ToolInterface>());

        Hold(Skin(Vector3.zero), 0.5f);
        // A half-second hold records no anesthesia point, while the longer hold below does.
        Assert.Empty(SelectTool.Instance.anesthesiaPosList);

        Hold(Skin(Vector3.zero), 1.2f);
        Assert.Empty(SelectTool.Instance.disinfectionPosList);
        Vector3 at = SelectTool.Instance.anesthesiaPosList[0];
        Assert.InRange(Vector3.Distance(at, OperationScene.PatientPos + Vector3.up * 0.5f), 0f, 0.2f);
        Assert.Equal("100%", p.completePercentLabel.text);

        // The cut runs one unit along the forward axis, centred on the injection point.
        ToolPrefabs.Cut(at + Vector3.forward * 0.5f, at - Vector3.forward * 0.5f);
        Assert.InRange(p.CurHalth, 3690f, 3700f);   // 500 less two fifths
    }

    [Fact]
    public void J47_StypticSpray_StopsTheBleedingBlob()
    {
        UIPlaying p = StartLevel();
        // a bleeding blob inside, as a bad cut leaves it
        GameObject blob = Object.Instantiate(SelectTool.Instance.wrongOptBloodPrb) as GameObject;
        blob.transform.parent = SelectTool.Instance.wrongOptBloodContainer.transform;
        blob.transform.position = OperationScene.PatientPos + Vector3.up * 0.5f;
        // The blob's MarkNum of 20 matches the 20 added to LoseHealthVal, which the spray must
        // bring back to zero.
        blob.GetComponent<MarkNum>().num = 20;
        p.LoseHealthVal += 20;
        Pick("Spray");

        // Three units to the right misses the blob, so its emission and the lost health stay as
        // they were.
        Hold(Skin(Vector3.right * 3f), 0.5f);
        Assert.True(blob.particleSystem.enableEmission);
        Assert.Equal(20, p.LoseHealthVal);

        Hold(Skin(Vector3.zero), 2.5f);
        Assert.False(blob.particleSystem.enableEmission);
        Assert.Equal(0, p.LoseHealthVal);
        Assert.Equal("100%", p.completePercentLabel.text);
    }

    [Fact]
    public void J56_PlateForceps_TakeOutTheForeignBodies()
    {
        StartLevel(DiseaseMgr.DiseaseType.ForeignBody);
        // a wound with three foreign bodies, as the scalpel leaves it in a foreign-body disease
        GameObject wound = Object.Instantiate(Resources.Load("Assistant/Wound")) as GameObject;
        wound.transform.parent = SelectTool.Instance.knifeWoundContainer.transform;
        KnifeWoundMgr woundMgr = wound.GetComponent<KnifeWoundMgr>();
        woundMgr.enabled = true;
        Host.Step();
        // The wound mesh gets twelve zero vertices after one frame of KnifeWoundMgr running.
        wound.GetComponent<MeshFilter>().mesh.vertices = new Vector3[12];
        Vector3[] at = { Vector3.forward, Vector3.zero, Vector3.back };
        foreach (Vector3 offset in at)
        {
            GameObject ring = Object.Instantiate(Resources.Load("ForeignBody/ring")) as GameObject;
            ring.transform.position = OperationScene.PatientPos + Vector3.up * 0.5f + offset;
            ring.transform.parent = wound.transform;
            // Each ring is counted on the wound and in DiseaseMgr.
            woundMgr.forignBodyNum++;
            DiseaseMgr.Instance.foreignBodyAppear++;
        }
        Pick("Tweezers");

        // A hold 1.5 units to the right, away from every ring, must leave all three rings in
        // place.
        Hold(Skin(Vector3.right * 1.5f), 0.2f);
        Assert.Equal(3, woundMgr.forignBodyNum);

        foreach (Vector3 offset in at)
            Hold(Skin(offset), 0.2f);
        Assert.Equal(0, woundMgr.forignBodyNum);
        // The wound must end with no children and the throw container with three, so each ring
        // taken is moved there.
        Assert.Equal(0, wound.transform.childCount);
        Assert.Equal(3, SelectTool.Instance.throwContainer.transform.childCount);
        Assert.True(DataManager.Instance.isKeyStepFinish);
    }
}
