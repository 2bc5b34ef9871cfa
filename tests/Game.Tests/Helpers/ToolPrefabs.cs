using UnityEngine;

// The tool prefabs SelectTool loads from Resources "Tools/<name>": a root with ToolFunMgr
// (left disabled: SelectTool enables it on the picked copy) and its ToolType, the tool script with its inspector
// fields and the children it finds; a tip (Cutton, ...) sits at the root's local zero, so the tool works under the
// finger. Also what the player does with a tool: pick it in the tool box, hold the use area, swipe on the patient.
public static class ToolPrefabs
{
    // Scalpel, disinfection forceps, retractor, suture needle and gauze.
    public static void PutAll()
    {
        // The scalpel has both models, Knife and LowKnife, under Model. The blood particle is
        // handed to KnifeFunc.
        GameObject knife = Tool("Knife", ToolFunMgr.ToolType.Knife);
        GameObject model = OperationScene.Child(knife, "Model");
        OperationScene.Child(model, "Knife");
        OperationScene.Child(model, "LowKnife");
        GameObject blood = OperationScene.Child(knife, "Blood");
        blood.AddComponent<ParticleSystem>();
        knife.AddComponent<KnifeFunc>().bleedingParticle = blood;

        GameObject swab = Tool("TweezersCutton", ToolFunMgr.ToolType.TweezersCutton);
        OperationScene.Child(swab, "niezi_lan");
        OperationScene.Child(swab, "niezi_zhi");
        OperationScene.Child(swab, "Cutton");
        // A material without a shader, just so the script's field is not null.
        swab.AddComponent<TweezersCutton>().mat = new Material((Shader)null);

        GameObject retractor = Tool("Retractor", ToolFunMgr.ToolType.Retractor);
        RetractorFunc arms = retractor.AddComponent<RetractorFunc>();
        arms.rightGo = OperationScene.Child(retractor, "Right");
        arms.leftGo = OperationScene.Child(retractor, "Left");

        GameObject needle = Tool("zhen", ToolFunMgr.ToolType.Needle);
        OperationScene.Child(needle, "Model");
        needle.AddComponent<NeedleFunc>();

        GameObject gauze = Tool("Bandage", ToolFunMgr.ToolType.Bandage);
        OperationScene.Child(OperationScene.Child(gauze, "Model"), "HighModel");
        gauze.AddComponent<BandageFunc>().highMeshMat = new Material((Shader)null);
    }

    public static GameObject Tool(string name, ToolFunMgr.ToolType type)
    {
        GameObject go = Host.NewPrefab(name);
        ToolFunMgr mgr = go.AddComponent<ToolFunMgr>();
        mgr.curType = type;
        // The prefab stays disabled, so only the copy SelectTool enables ever runs.
        mgr.enabled = false;
        // The prefab name must equal the name in SelectTool.toolList, because Pick finds the
        // button by that name.
        Host.PutResource("Tools/" + name, go);
        return go;
    }

    // Taps the tool's button in the Playing panel's tool box; the next frame the tool begins.
    public static void Pick(string toolName)
    {
        // This relies on toolList and btnSpriteList sharing indexes. An unknown name gives -1, and
        // indexing with it throws.
        int i = SelectTool.Instance.toolList.FindIndex(t => t.name == toolName);
        NGUIHost.Click(UIPlaying.Instance.btnSpriteList[i].gameObject);
        Host.Step();
    }

    // The use area of the HUD, held while a tool should count.
    public static void UseArea(bool held)
    {
        NGUIHost.Press(UIPlaying.Instance.toolUsedBtn, held);
    }

    // The middle of the patient's skin (the top of its collider, layer 12).
    public static Vector3 Skin()
    {
        Transform skin = SelectTool.Instance.patientBody.transform.Find("Skin");
        // The point is half a unit above the Skin transform, at the top of its collider.
        return skin.position + Vector3.up * 0.5f;
    }

    // The screen point of a world point seen by the main camera.
    public static Vector2 Screen(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        // Depth is dropped, leaving only the pixel position a touch needs.
        return new Vector2(p.x, p.y);
    }

    // One finger from world point a to b over the patient: down, `steps` moves a frame each, lifted.
    public static void Swipe(Vector3 a, Vector3 b, int steps = 4)
    {
        Vector2 s = Screen(a), e = Screen(b), last = s;
        Host.SetTouches(new Touch(s, TouchPhase.Began));
        Host.Step();
        // With steps = 4, the finger sits at 1/4, 1/2, 3/4 and all of the way. Each Moved carries
        // the change from the last point. With steps = 0 it goes straight from Began to Ended.
        for (int i = 1; i <= steps; i++)
        {
            Vector2 p = Vector2.Lerp(s, e, i / (float)steps);
            Host.SetTouches(new Touch(p, TouchPhase.Moved, p - last));
            Host.Step();
            last = p;
        }
        Host.SetTouches(new Touch(e, TouchPhase.Ended));
        Host.Step();
    }

    // A scalpel cut from a to b with the use area held; returns the wound.
    public static GameObject Cut(Vector3 a, Vector3 b)
    {
        // Pick happens only when no scalpel is in hand, so a second Cut does not tap the tool box
        // again.
        if (SelectTool.Instance.curTool == null || SelectTool.Instance.curTool.GetComponent<KnifeFunc>() == null)
            Pick("Knife");
        UseArea(true);
        Swipe(a, b);
        UseArea(false);
        Transform wounds = SelectTool.Instance.knifeWoundContainer.transform;
        // The newest wound is the last child. If the cut left no wound, GetChild(-1) throws.
        return wounds.GetChild(wounds.childCount - 1).gameObject;
    }
}
