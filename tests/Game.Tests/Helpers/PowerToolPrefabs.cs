using UnityEngine;

// The prefabs of the hammer, laser, new heart, drill, saws and adrenaline (Resources "Tools/<toolName>"), as they
// hold them: a ToolFunMgr switched off with its type, the tool script with its inspector fields, the children it
// uses, the tip (operatePos, operatPos, bonePiece) at the root's zero. Also the player's hands for them: picking a
// tool, holding a finger on the patient, going into the body.
public static class PowerToolPrefabs
{
    public static void Put()
    {
        Hammer();
        Laser();
        Heart();
        Drill();
        Saw();
        ElecSaw();
        Adrenaline();
    }

    /// <summary>
    /// The prefab is already registered under "Tools/&lt;name&gt;" with ToolFunMgr disabled. Only
    /// the script is added here.
    /// </summary>
    static GameObject Tool<T>(string name, ToolFunMgr.ToolType type, out T script) where T : ToolInterface
    {
        GameObject root = ToolPrefabs.Tool(name, type);
        script = root.AddComponent<T>();
        return root;
    }

    static GameObject Model(GameObject parent, string name)
    {
        GameObject go = OperationScene.Child(parent, name);
        go.AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>
    /// Emission starts off, so only the tool's own code turns the particles on.
    /// </summary>
    static GameObject Particle(GameObject parent, string name)
    {
        GameObject go = OperationScene.Child(parent, name);
        go.AddComponent<ParticleSystem>().enableEmission = false;
        return go;
    }

    // The swing clip calls OnHammerHit.OnHammerHitSth as the head comes down.
    static void Hammer()
    {
        Hammer hammer;
        GameObject root = Tool("Hammer", ToolFunMgr.ToolType.Hammer, out hammer);
        hammer.hammerGO = Model(root, "HammerModel");
        Animation swing = hammer.hammerGO.AddComponent<Animation>();
        swing.playAutomatically = false;
        swing.AddClip("Swing", 0.5f);
        // The hit event fires 0.3 s into the 0.5 s swing. Animation events reach scripts on the
        // same GameObject, so OnHammerHit must sit on hammerGO.
        swing.AddEvent("Swing", 0.3f, "OnHammerHitSth");
        hammer.hammerGO.AddComponent<OnHammerHit>().hammerScript = hammer;
        hammer.operatPos = OperationScene.Child(root, "OperatPos");
        // HammerParticle and the Bone and Flesh children start off, so a swing that hits nothing
        // shows no debris.
        hammer.operatPos.AddComponent<HammerParticle>().enabled = false;
        OperationScene.Child(hammer.operatPos, "Bone").SetActive(false);
        OperationScene.Child(hammer.operatPos, "Flesh").SetActive(false);
    }

    static void Laser()
    {
        LazerFunc laser;
        // The resource name is "jiguang". Picking the laser must use this name, not "Laser".
        GameObject root = Tool("jiguang", ToolFunMgr.ToolType.Lazer, out laser);
        Model(root, "LaserModel");
        laser.tail = OperationScene.Child(root, "Tail");
        laser.lazerLine = Model(root, "LazerLine");
        laser.lazerLine1 = Model(laser.lazerLine, "LazerLine1");
        laser.smoke = Particle(root, "Smoke");
        laser.blackLineMat = new Material((Shader)null);
        // lazerEffect is a separate prefab, not a child of the tool. It is registered as its own
        // resource and carries its own timed destroy.
        laser.lazerEffect = Host.NewPrefab("LazerEffect");
        laser.lazerEffect.AddComponent<ParticleSystem>();
        laser.lazerEffect.AddComponent<DestroyLazerByTime>();
    }

    // The new organ, a Rigidbody held without gravity until it is dropped.
    static void Heart()
    {
        HeartTool tool;
        GameObject root = Tool("ZZHeart", ToolFunMgr.ToolType.Heart, out tool);
        tool.heartGO = Model(root, "NewHeart");
        // With gravity off, the heart stays in the hand until the tool's code drops it.
        tool.heartGO.AddComponent<Rigidbody>().useGravity = false;
    }

    // child(0) is the drill model that ToolBegin poses; bonePiece, the bit's tip, throws the chips.
    static void Drill()
    {
        Drill drill;
        GameObject root = Tool("Drill", ToolFunMgr.ToolType.TweezersCutton, out drill);
        Model(root, "DrillModel");
        drill.bonePiece = Particle(root, "BonePiece");
        drill.bloodParticle = Particle(root, "Blood");
    }

    // The hand saw lies on the skin itself (no ToolMove): "SawGo" slides, its child(0) plays the sawing.
    static void Saw()
    {
        Saw saw;
        GameObject root = Tool("Saw", ToolFunMgr.ToolType.TweezersCutton, out saw);
        Particle(root, "Blood");
        GameObject sawGo = OperationScene.Child(root, "SawGo");
        // The clip is 0.4 s and sits on SawGo's child 0, as Saw reads it.
        Model(sawGo, "SawModel").AddComponent<Animation>().AddClip("Sawing", 0.4f);
    }

    // child(0) is the saw model, whose blade spins (TurnAround, off until ToolBegin).
    static void ElecSaw()
    {
        ElecSaw saw;
        GameObject root = Tool("zhuanlun1", ToolFunMgr.ToolType.TweezersCutton, out saw);
        saw.saw = Model(root, "SawModel");
        saw.turnScript = Model(saw.saw, "Blade").AddComponent<TurnAround>();
        saw.turnScript.enabled = false;
        saw.operatePos = OperationScene.Child(root, "OperatePos");
        saw.particle = Particle(root, "BonePiece");
        saw.bloodParticle = Particle(root, "Blood");
    }

    // The syringe: the plunger (tuijinGo) pushes the medicine out.
    static void Adrenaline()
    {
        Adrenaline adrenaline;
        GameObject root = Tool("Adrenaline", ToolFunMgr.ToolType.Syringe, out adrenaline);
        adrenaline.operatePos = OperationScene.Child(root, "OperatePos");
        GameObject syringe = Model(root, "Syringe");
        adrenaline.medicine = Model(syringe, "Medicine");
        adrenaline.tuijinGo = Model(syringe, "Tuijin");
    }

    // ---- the player's hands ----

    // Taps the tool's button in the tool box; returns the tool, begun.
    public static GameObject Pick(string itemName)
    {
        ToolPrefabs.Pick(itemName);
        // curTool is read after ToolPrefabs.Pick has stepped one frame. By then the tool has
        // begun.
        return SelectTool.Instance.curTool;
    }

    // One finger held at `at` for `seconds`, then lifted unless told not to.
    public static void Touch(Vector2 at, float seconds, bool lift = true)
    {
        Host.SetTouches(new Touch(at, TouchPhase.Began));
        Host.Step();
        // Held in 1/30 s increments, so 0.5 s gives about 15 Stationary frames. With seconds = 0
        // there are none: Began, then Ended.
        for (float t = 0f; t < seconds; t += 1f / 30f)
        {
            Host.SetTouches(new Touch(at, TouchPhase.Stationary));
            Host.Step();
        }
        if (lift)
        {
            Host.SetTouches(new Touch(at, TouchPhase.Ended));
            Host.Step();
            // The lift gets two frames, so whatever reacts to Ended has run before the caller goes
            // on.
            Host.Step();
        }
    }

    // Into the body through the camera button, wired as the retractor wires it once the wound is open (J45), over the
    // patient unless told where.
    public static void GoInside(Vector3? over = null)
    {
        UIPlaying p = UIPlaying.Instance;
        p.camStartPos = OperationCamMov.Instance.transform.position;
        // The middle and target camera points are the same spot, 4 units above the patient or
        // `over`.
        p.camTarPos = p.camMidPos = (over ?? OperationScene.PatientPos) + Vector3.up * 4f;
        // This adds a handler. Calling GoInside twice in one level wires CanMoveIn twice.
        p.OnMovInBtnClick += OperationCamMov.Instance.CanMoveIn;
        p.EnableCamMovBtn();
        OperationScene.Tap(p.camMovBtn);
        // The 3 s wait is not asserted. A caller that needs to be inside should check isIn.
        Host.RunUntil(() => OperationCamMov.Instance.isIn, 3f);
    }
}
