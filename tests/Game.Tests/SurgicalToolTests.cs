/*
 * Start registers the room, puts all tool prefabs, enters level 5, closes the case and steps one
 * frame, so each test begins with health 4000 and no tool. Cut draws a scalpel stroke along Along,
 * Stitch swipes the needle across it, and SetRetractor holds a finger on a wound for four frames.
 * Tests build on that order: a wound exists before it is retracted, stitched or gauzed. Health is
 * read against the 500 per counted scalpel wound seen in J42, and LoseHealthVal against its 20 per
 * wound.
 */
using UnityEngine;
using Xunit;

// J28 and the tools of section E that work on the skin from outside: scalpel, disinfection forceps, retractor,
// suture needle, gauze, and loose parts pushed by finger. Level 5 in the operation room: no step advice and the
// health and bleeding are taken as the tools give them.
public class SurgicalToolTests : GameTest
{
    /// <summary>
    /// Cuts and strokes run along the patient's z axis, and Stitch crosses them along x.
    /// </summary>
    static readonly Vector3 Along = Vector3.forward;

    static UIPlaying Start()
    {
        OperationScene.Register();
        ToolPrefabs.PutAll();
        OperationScene.Enter("OperationScence", 5);
        UIPlaying p = UIPlaying.Instance;
        NGUIHost.Tap(p.profileCrossBtn);   // the case shown at the start is closed
        // One step lets the tap close the case before the test starts.
        Host.Step();
        return p;
    }

    // A cut of that length along the patient, centred at `at`.
    static GameObject Cut(Vector3 at, float length)
    {
        // Endpoints sit at plus and minus half the length. For example, length 1 at z = 0 cuts
        // from z = 0.5 to z = -0.5.
        return ToolPrefabs.Cut(at + Along * length / 2, at - Along * length / 2);
    }

    // The needle across the wound at `at`: one stitch from one side to the other.
    static void Stitch(Vector3 at)
    {
        ToolPrefabs.Pick("zhen");
        // One unit across the wound, from x + 0.5 to x - 0.5.
        ToolPrefabs.Swipe(at + Vector3.right * 0.5f, at - Vector3.right * 0.5f);
    }

    [Fact]
    public void J28_ToolBox_PickSpendsStockOnceShowsTheEquippedModelAndCancels()
    {
        UIPlaying p = Start();
        DataManager dm = DataManager.Instance;
        // The knife is equipped with 2 in stock. The Tweezers are equipped with none in stock, and
        // the test expects them to fall back to LowTweezers.
        dm.SetToolEquipped(DataManager.ShopToolType.Knife);
        dm.SetToolNum(DataManager.ShopToolType.Knife, 2);
        dm.SetToolEquipped(DataManager.ShopToolType.Tweezers);   // premium forceps, none in stock

        NGUIHost.Tap(p.arrowScript.gameObject);
        // 0.5 s lets the tool box slide out to x = -156.
        Host.Run(0.5f);
        Assert.Equal(-156f, p.arrowScript.toolBackUI.transform.localPosition.x);
        Transform box = SelectTool.Instance.transform;
        Assert.True(box.Find("Knife/shoushudao_jin").gameObject.activeSelf);
        Assert.False(box.Find("Knife/shoushudao_bai").gameObject.activeSelf);
        Assert.True(dm.IsToolEquipped(DataManager.ShopToolType.LowTweezers));
        Assert.True(box.Find("TweezersCutton/niezi_zhi").gameObject.activeSelf);

        ToolPrefabs.Pick("Knife");
        GameObject knife = SelectTool.Instance.curTool;
        int k = SelectTool.Instance.toolList.FindIndex(t => t.name == "Knife");
        // Picking spends one knife, 2 to 1.
        Assert.Equal(1, dm.GetToolNum(DataManager.ShopToolType.Knife));
        Assert.True(knife.GetComponent<ToolFunMgr>().enabled);
        // The knife works without ToolMove. The forceps picked below have one.
        Assert.Null(knife.GetComponent<ToolMove>());
        Assert.True(knife.transform.Find("Model/LowKnife").gameObject.activeSelf);   // the premium model (X.8)
        // The selected button k gets the "beijing_li" sprite and moves to x = 8. It returns to
        // "beijing" on cancel.
        Assert.Equal("beijing_li", p.btnSpriteList[k].spriteName);
        Assert.Equal(8f, p.btnSpriteList[k].transform.localPosition.x);
        Assert.True(p.toolCancelBtn.activeInHierarchy);

        ToolPrefabs.Pick("TweezersCutton");
        // Picking another tool destroys the knife, so Unity's == null holds.
        Assert.True(knife == null);
        Assert.NotNull(SelectTool.Instance.curTool.GetComponent<ToolMove>());
        ToolPrefabs.Pick("Knife");
        // Picking the knife again spends no more stock, so the count is still 1.
        Assert.Equal(1, dm.GetToolNum(DataManager.ShopToolType.Knife));

        NGUIHost.Tap(p.toolCancelBtn);
        Host.Step();
        Assert.True(SelectTool.Instance.curTool == null);
        Assert.False(p.toolCancelBtn.activeInHierarchy);
        Assert.Equal("beijing", p.btnSpriteList[k].spriteName);
    }

    [Fact]
    public void ToolBox_EachGridRepositionKeepsOneButtonATool()
    {
        UIPlaying p = Start();
        p.toolGrid.Reposition();   // as PrepareDisease does after adding the new organ
        p.toolGrid.Reposition();
        // After two repositions there is still one sprite and one label per tool, with no
        // duplicated buttons.
        Assert.Equal(SelectTool.Instance.toolList.Count, p.btnSpriteList.Count);
        Assert.Equal(p.btnLabelList.Count, p.btnSpriteList.Count);
    }

    [Fact]
    public void TargetArea_OnAStripNarrowerThanTheArea_IsAnEmptyMesh()
    {
        // A free strip on layer 12, only 0.02 wide in x, 1 high and 2 deep.
        OperationScene.Part(null, "Strip", 12, Vector3.zero, new Vector3(0.02f, 1f, 2f));
        MeshFilter area = new GameObject("Area").AddComponent<MeshFilter>();
        // An area 0.2 wide over the strip's top, from z = -0.8 to z = 0.8. The strip is narrower
        // than the area, so no vertices are produced.
        Mesh mesh = UIPlaying.DrawMesh(area, new Vector3(0f, 0.5f, -0.8f), new Vector3(0f, 0.5f, 0.8f), 0.2f, false);
        Assert.Empty(mesh.vertices);
    }

    [Fact]
    public void J42_Scalpel_CutBecomesAWoundThatCostsHealthAndBleeds()
    {
        UIPlaying p = Start();
        GameObject wound = Cut(ToolPrefabs.Skin(), 1f);

        Assert.Equal(SelectTool.Instance.knifeWoundContainer.transform, wound.transform.parent);
        // More than 12 vertices, and hit areas on both layer 23 and layer 24.
        Assert.True(wound.GetComponent<MeshFilter>().mesh.vertices.Length > 12);
        KnifeWoundMgr mgr = wound.GetComponent<KnifeWoundMgr>();
        Assert.True(mgr.hitAreaList.Count >= 2);
        Assert.Contains(mgr.hitAreaList, a => a.layer == 23);
        Assert.Contains(mgr.hitAreaList, a => a.layer == 24);
        Transform prompt = SelectTool.Instance.surturePromptContainer.transform.GetChild(0);
        // The suture prompt stays hidden while the scalpel is held. J46 shows it when the needle
        // is picked.
        Assert.False(prompt.gameObject.activeSelf);
        Assert.InRange(p.CurHalth, 3490f, 3500f);   // the plain scalpel: 500 for one wound
        Assert.Equal(20, p.LoseHealthVal);
    }

    [Fact]
    public void Scalpel_CountsOnlyWithTheUseAreaHeld_ThenPerWound()
    {
        UIPlaying p = Start();
        Vector3 c = ToolPrefabs.Skin();
        ToolPrefabs.Pick("Knife");
        // Without UseArea the swipe still leaves a wound but costs nothing.
        ToolPrefabs.Swipe(c + Along * 0.5f, c - Along * 0.5f);
        Assert.Equal(1, SelectTool.Instance.knifeWoundContainer.transform.childCount);
        Assert.Equal(4000f, p.CurHalth);
        Assert.Equal(0, p.LoseHealthVal);

        // Cut charges both wounds, including the uncounted first one: 2 x 500 and 2 x 20.
        Cut(c + Along * 2f, 1f);
        Assert.InRange(p.CurHalth, 2990f, 3000f);   // 500 for each of the two wounds
        Assert.Equal(40, p.LoseHealthVal);
    }

    [Fact]
    public void ScalpelAndGauze_AFingerDownWithoutABeganDrawsNothing()
    {
        Start();
        Vector3 c = ToolPrefabs.Skin();
        ToolPrefabs.Pick("Knife");
        MeshFilter prefab = ((GameObject)Resources.Load("Assistant/Wound")).GetComponent<MeshFilter>();
        Mesh prefabMesh = prefab.sharedMesh;
        // A Stationary touch with no Began must not replace the shared mesh of the Wound prefab.
        Host.SetTouches(new Touch(ToolPrefabs.Screen(c), TouchPhase.Stationary));   // the finger that picked the tool
        Host.Step();
        Assert.True(prefab.sharedMesh == prefabMesh);

        GameObject wound = Cut(c, 1f);
        Vector3[] cut = wound.GetComponent<MeshFilter>().mesh.vertices;
        // A Moved touch with no Began leaves the cut's vertices and the wound count unchanged.
        Host.SetTouches(new Touch(ToolPrefabs.Screen(c + Along), TouchPhase.Moved));   // one of two fingers lifted
        Host.Step();
        Assert.Equal(cut, wound.GetComponent<MeshFilter>().mesh.vertices);
        Assert.Equal(1, SelectTool.Instance.knifeWoundContainer.transform.childCount);

        ToolPrefabs.Pick("Bandage");   // the gauze alike, before its first strip and after one
        Host.SetTouches(new Touch(ToolPrefabs.Screen(c), TouchPhase.Moved));
        Host.Step();
        // A strip is laid from 2.4 to 1.6 along. The Moved touch below must not extend it.
        ToolPrefabs.Swipe(c + Along * 2.4f, c + Along * 1.6f);
        MeshFilter strip = SelectTool.Instance.bandageContainer.transform.GetChild(0).GetComponent<MeshFilter>();
        Vector3[] laid = strip.mesh.vertices;
        Host.SetTouches(new Touch(ToolPrefabs.Screen(c + Along * 3f), TouchPhase.Moved));
        Host.Step();
        Assert.Equal(laid, strip.mesh.vertices);
    }

    // The scalpel's wound and the swab's mark are drawn anew each frame of a stroke; the meshes they replace are freed.
    [Fact]
    public void Strokes_FreeTheMeshesTheyReplace()
    {
        Start();
        Vector3 c = ToolPrefabs.Skin();
        foreach (string tool in new[] { "Knife", "TweezersCutton" })
        {
            ToolPrefabs.Pick(tool);
            // Swab marks appear under MedcineContainer only after the first frame, so drawn is
            // looked up lazily.
            Transform drawn = tool == "Knife" ? SelectTool.Instance.knifeWoundContainer.transform : null;
            Mesh[] meshes = new Mesh[4];
            for (int i = 0; i < meshes.Length; i++)
            {
                // The four points run along at -0.5, -0.2, 0.1 and 0.4, with Began only on the
                // first.
                Host.SetTouches(new Touch(ToolPrefabs.Screen(c + Along * (0.3f * i - 0.5f)), i == 0 ? TouchPhase.Began : TouchPhase.Moved));
                Host.Step();
                drawn = drawn ?? GameObject.Find("MedcineContainer").transform;
                meshes[i] = drawn.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
            }
            // Meshes from frames 1 and 2 are destroyed once replaced. The last one is current and
            // has more than 12 vertices.
            Assert.True(meshes[1] == null && meshes[2] == null, tool);
            Assert.True(meshes[3].vertices.Length > 12);
            // The stroke ends before the next tool is picked.
            Host.SetTouches(new Touch(ToolPrefabs.Screen(c + Along), TouchPhase.Ended));
            Host.Step();
        }
    }

    [Fact]
    public void J43_Swab_MarksTheSkinAndSoftensTheCutThere()
    {
        UIPlaying p = Start();
        Vector3 c = ToolPrefabs.Skin();
        ToolPrefabs.Pick("TweezersCutton");
        // An 8-step stroke, hence at least 4 x 8 vertices in the combined mark.
        ToolPrefabs.Swipe(c + Along * 0.5f, c - Along * 0.5f, 8);
        Host.Step();

        Transform marks = GameObject.Find("MedcineContainer").transform;
        Assert.Equal(1, marks.childCount);
        Assert.Equal("CombinedMesh", marks.GetChild(0).name);
        Assert.True(marks.GetChild(0).GetComponent<MeshFilter>().mesh.vertices.Length >= 4 * 8);
        // The swab records a disinfection point near c and no anaesthesia point.
        Assert.Empty(SelectTool.Instance.anesthesiaPosList);
        Assert.True(Vector3.Distance(c, SelectTool.Instance.disinfectionPosList[0]) < 0.1f);

        Cut(c, 1f);
        Assert.InRange(p.CurHalth, 3590f, 3600f);   // 500 less a fifth
    }

    // The retractor picked and set in the wound by a finger on its centre.
    static void SetRetractor(GameObject wound)
    {
        ToolPrefabs.Pick("Retractor");
        Vector3[] v = wound.GetComponent<MeshFilter>().mesh.vertices;
        // v.Length / 6 * 3 uses integer division. For 24 vertices it gives 4 * 3 = 12, and the
        // wound's position makes that vertex a world point.
        Vector2 centre = ToolPrefabs.Screen(v[v.Length / 6 * 3] + wound.transform.position);
        Host.SetTouches(new Touch(centre, TouchPhase.Began));
        // A Began and then three Stationary frames, four steps in all.
        for (int i = 0; i < 3; i++)
        {
            Host.Step();
            Host.SetTouches(new Touch(centre, TouchPhase.Stationary));
        }
        Host.Step();
    }

    [Fact]
    public void J45_Retractor_SpreadsTheWoundAndOpensTheWayIn()
    {
        UIPlaying p = Start();
        GameObject wound = Cut(ToolPrefabs.Skin(), 1f);
        float health = p.CurHalth;
        SetRetractor(wound);
        Assert.InRange(health - p.CurHalth, 10f, 15f);   // 10, and the wound bleeding meanwhile
        // LoseHealthVal goes from the wound's 20 to 21, and camMovBtn stays inactive until the
        // wound is spread.
        Assert.Equal(21, p.LoseHealthVal);
        Assert.False(p.camMovBtn.GetComponent<ButtonBase>().isActive);

        for (int i = 0; i < 3; i++)   // two fingers spread apart, three times
        {
            // The fingers start 20 px apart, at x 230 and 250, and move to x 30 and 450, 420 px
            // apart.
            Host.SetTouches(new Touch(new Vector2(230, 300), TouchPhase.Began), new Touch(new Vector2(250, 300), TouchPhase.Began));
            Host.Step();
            Host.SetTouches(new Touch(new Vector2(30, 300), TouchPhase.Moved), new Touch(new Vector2(450, 300), TouchPhase.Moved));
            Host.Step();
            Host.Step();
        }
        Assert.True(wound.GetComponent<KnifeWoundMgr>().isRetracted);
        // uv[1].x reaches 0.3. The test below reads 0.15 after SetRetractor when no spread counts.
        Assert.Equal(0.3f, wound.GetComponent<MeshFilter>().mesh.uv[1].x, 3);
        // The camera's middle point becomes the wound's position, and the move button turns
        // active.
        Assert.Equal(wound.transform.position, p.camMidPos);
        Assert.True(p.camMovBtn.GetComponent<ButtonBase>().isActive);
        NGUIHost.Tap(p.camMovBtn);
        Host.Step();
        Assert.True(OperationCamMov.Instance.isMoving);   // on the way in
    }

    [Fact]
    public void Retractor_TwoFingersHeldOneAboveTheOther_SpreadNothing()
    {
        Start();
        GameObject wound = Cut(ToolPrefabs.Skin(), 1f);
        SetRetractor(wound);
        // The fingers are 200 px apart vertically on the same x, and both stay in place.
        Host.SetTouches(new Touch(new Vector2(240, 200), TouchPhase.Began), new Touch(new Vector2(240, 400), TouchPhase.Began));
        Host.Step();
        Host.SetTouches(new Touch(new Vector2(240, 200), TouchPhase.Moved), new Touch(new Vector2(240, 400), TouchPhase.Moved));
        Host.Run(0.1f);
        Assert.Equal(0.15f, wound.GetComponent<MeshFilter>().mesh.uv[1].x, 3);
    }

    [Fact]
    public void J46_Needle_StitchClosesTheWound()
    {
        UIPlaying p = Start();
        Vector3 c = ToolPrefabs.Skin();
        GameObject wound = Cut(c, 0.5f);
        ToolPrefabs.Pick("zhen");
        // Picking the needle shows the suture prompt for the open wound.
        Assert.True(SelectTool.Instance.surturePromptContainer.transform.GetChild(0).gameObject.activeSelf);

        Stitch(c);
        // After the stitch, the wound moves to cureWoundContainer, is marked sutured, loses its
        // children and leaves no prompt.
        Assert.Equal(SelectTool.Instance.cureWoundContainer.transform, wound.transform.parent);
        Assert.True(wound.GetComponent<KnifeWoundMgr>().isSutured);
        Assert.Equal(0, wound.transform.childCount);
        Assert.Equal(0, SelectTool.Instance.surturePromptContainer.transform.childCount);
        Assert.Equal(4, p.LoseHealthVal);   // 20 less four fifths
        GameObject line = GameObject.Find("SurtureLine(Clone)");
        Assert.True(line.GetComponent<MeshFilter>().mesh.vertices.Length > 0);
    }

    [Fact]
    public void J48_Gauze_CoversTheSuturedWound()
    {
        UIPlaying p = Start();
        Vector3 c = ToolPrefabs.Skin();
        GameObject wound = Cut(c, 0.5f);
        Cut(c + Along * 2f, 0.5f);   // a second wound, left open: 20 + 2 x 20
        Stitch(c);
        // 60 before the stitch; the stitch takes four fifths of 20, 16, leaving 44.
        Assert.Equal(44, p.LoseHealthVal);

        ToolPrefabs.Pick("Bandage");
        // A 0.8 swipe covers the 0.5 wound.
        ToolPrefabs.Swipe(c + Along * 0.4f, c - Along * 0.4f);
        Host.Step();
        // Both the wound and the strip are removed, and the gauze takes 4 more: 44 to 40.
        Assert.True(wound == null);
        Assert.Equal(0, SelectTool.Instance.cureWoundContainer.transform.childCount);
        Assert.Equal(0, SelectTool.Instance.bandageContainer.transform.childCount);
        Assert.Equal(40, p.LoseHealthVal);   // the plain gauze takes a fifth of the wound's 20
    }

    [Fact]
    public void Gauze_EachRowOfTheStripLiesAcrossItsOwnPoint()
    {
        Start();
        // 1.95 right of the skin point, next to the skin's side edge.
        Vector3 c = ToolPrefabs.Skin() + Vector3.right * 1.95f;   // along the skin's side edge
        Host.Deferred(() =>
        {
            for (int i = -1; i <= 1; i += 2)   // skin beside the edge, with a gap where the strip's right side finds none
                OperationScene.Part(SelectTool.Instance.patientBody, "Side", 12, Vector3.zero, new Vector3(0.5f, 0.02f, 0.5f))
                    .transform.position = c + new Vector3(0.3f, -0.01f, 0.35f * i);
        });
        Host.Step();
        ToolPrefabs.Pick("Bandage");
        // A 1.1 stroke, long enough for at least three rows.
        ToolPrefabs.Swipe(c - Along * 0.55f, c + Along * 0.55f);

        Vector3[] v = SelectTool.Instance.bandageContainer.transform.GetChild(0).GetComponent<MeshFilter>().mesh.vertices;
        Assert.True(v.Length >= 9);
        // Vertices come in triples. The right and left points of each row must differ from its
        // centre by less than 0.02 along Along.
        for (int i = 0; i < v.Length; i += 3)   // centre, right, left
            Assert.True(Mathf.Abs(Vector3.Dot(v[i + 1] - v[i], Along)) < 0.02f && Mathf.Abs(Vector3.Dot(v[i + 2] - v[i], Along)) < 0.02f, "row " + i / 3);
    }

    [Fact]
    public void J57_Throw_FingerPushesTheLoosePart()
    {
        UIPlaying p = Start();
        GameObject part = null;
        Host.Deferred(() =>
        {
            // A loose part under throwContainer on layer 14, the layer of the cut-off arm, with a
            // collider and CanBeMovedByFinger.
            part = OperationScene.Child(SelectTool.Instance.throwContainer, "Bone");
            part.transform.position = ToolPrefabs.Skin() + Vector3.up * 0.3f;
            part.layer = 14;
            part.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.3f, 0.6f);
            part.AddComponent<CanBeMovedByFinger>();
        });
        Host.Step();
        Vector2 at = ToolPrefabs.Screen(part.transform.position);

        ToolPrefabs.UseArea(true);
        Host.SetTouches(new Touch(at, TouchPhase.Began));
        Host.Step();
        // The finger moves 30 px with a delta of 30.
        Host.SetTouches(new Touch(at + new Vector2(30f, 0f), TouchPhase.Moved, new Vector2(30f, 0f)));
        Host.Step();
        Host.Run(0.2f);
        // After 0.2 s the part has gone more than 50 px, past the finger's 30, so it keeps moving
        // after the push.
        Assert.True(ToolPrefabs.Screen(part.transform.position).x > at.x + 50f);
    }
}
