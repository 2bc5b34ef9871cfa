using System;
using System.Collections.Generic;
using UnityEngine;

// The five gameplay scenes as they hold the common gameplay set, what each adds, the Resources they load, and what
// the player does in them. Tool tests put their prefab under "Tools/<name>" (and may add colliders to
// "PatientPrefab/patient<N>") after Register, then Enter a scene: the main camera looks at the patient's skin.
public static class OperationScene
{
    // The tool-box order of J28.
    public static readonly string[] ToolBox =
        { "Bandage", "Hammer", "jiguang", "Knife", "Retractor", "zhen", "zhuanlun1", "Tweezers", "Drill", "Syrine",
          "TweezersCutton", "Spray", "Saw", "ChuChan", "Adrenaline" };

    public static readonly Vector3 RigPos = new Vector3(-11f, 19.3f, 2f);
    public static readonly Vector3 RigEuler = new Vector3(70f, 180f, 0f);
    /// <summary>
    /// Ten units along the rig's forward. Example: Euler(70, 180, 0) turns forward into about (0,
    /// -0.94, -0.34), so PatientPos is about (-11, 9.9, -1.42).
    /// </summary>
    public static readonly Vector3 PatientPos = RigPos + Quaternion.Euler(RigEuler) * Vector3.forward * 10f;

    // The organs of the inner body and the diseases each stands for (BadOrgan). They lie together at the wound place
    // the camera moves in over; all but the adrenal glands, dragged out whole, have a laser cut point.
    static readonly string[] Organs =
    {
        "heart Heart_Change", "brain Brain_Change", "liver Liver_Change", "appendix Appendix_Excise",
        "stomach Stomach_Change Stomach_Full_Excise Duodenum_Reconstruct", "pancreas Pancreas_Excise",
        "kidneyLeft KidneyLeft_Change KidneyLeft_Excise", "kidneyRight KidneyRight_Change KidneyRight_Excise",
        "spleen Spleen_Excise", "gallbladder GallBladder_Excise", "lungLeft LungLeftMin_Cut LungLeftMax_Cut",
        "lungRight LungRightMin_Cut LungRightMax_Cut", "ovaryLeft Ovary_Left_Excise", "ovaryRight Ovary_Right_Excise",
        "bladder Bladder_Cut Rug_Washing", "uterus Hysterectomy Gynecology_OutLine", "pelvisLeft Pelvis_Left_Change",
        "pelvisRight Pelvis_Right_Change", "eyeballLeft Eyeball_Left_Change", "eyeballRight Eyeball_Right_Change",
        "shenshangxian_l AdrinalGlandLeft_Excise", "shenshangxian_r AdrinalGlandRight_Excise"
    };

    // The managers' object as MainUI holds it (the example's builder), when none has survived a scene load.
    public static GameObject Managers()
    {
        // Managers that already exist are reused. Otherwise they are placed through Host.Deferred,
        // and one Step runs that placement before Instance is read.
        if (UIManager.Instance == null)
        {
            Host.Deferred(() => Scenes.PlaceManagers());
            Host.Step();
        }
        return UIManager.Instance.gameObject;
    }

    // The example's scenes (scene list, MainUI, Loading), the five gameplay scenes, their panels and Resources.
    // Enter calls it when no managers are up yet; a test that boots MainUI first calls it itself.
    public static void Register()
    {
        // Installs the example's scenes, including MainUI and Loading, alongside the gameplay
        // scenes.
        Scenes.Install();
        PlayingPanels.Install();
        string[] scenes = { "Ambulance", "BattleFieldHospital", "CTRoom", "OperationScence", "ElevatorScence" };
        for (int i = 0; i < scenes.Length; i++)
        {
            // Copied out of i on each pass because the lambdas run later. By then a captured i
            // would be 5 for all of them.
            OperationCamMov.ScenceName kind = (OperationCamMov.ScenceName)i;   // the enum's order
            Host.Place(scenes[i], () => Place(kind));
        }
        PutResources();
    }

    // Starts a level as the level select does (first play over, a real level spends one energy), through
    // UIManager.LoadScence and the Loading scene, and runs until the Playing panel and the tool box are ready.
    // The disease is the heart replacement of the first levels unless given.
    public static UIPlaying Enter(string scene, int level, DiseaseMgr.DiseaseType? disease = null, int patient = 1)
    {
        // Registers only when no managers are up. A test that booted MainUI has to call Register
        // itself.
        if (UIManager.Instance == null)
        {
            Register();
            Managers();
        }
        DataManager dm = DataManager.Instance;
        UIManager.Instance.IsFirstPlay = false;
        // A level below 0 spends no energy and counts no operation.
        if (level >= 0)
        {
            dm.TotalOperationNum++;
            dm.EnergyNum--;
        }
        dm.milliSecPast = 0;
        dm.curLevelIndex = level;
        dm.finishCTGame = dm.winCTGame = false;
        dm.patientName = "Anna Lee";
        dm.patientSex = "Female";
        dm.descriptionStr = dm.operationStr = "Remove the sick organ.";
        // Without a given disease, level 0 or below gets Heart_Change and any later level gets
        // Appendix_Excise.
        DiseaseMgr.Instance.curDiseaseType = disease ?? (level <= 0 ? DiseaseMgr.DiseaseType.Heart_Change : DiseaseMgr.DiseaseType.Appendix_Excise);
        DiseaseMgr.Instance.patientIndex = patient;
        UIManager.Instance.LoadScence(scene);
        return Up();
    }

    // Runs until the level being loaded has its Playing panel and tool box ready.
    public static UIPlaying Up()
    {
        // Waits up to 5 s and throws, so no test goes on with a half-built level.
        if (!Host.RunUntil(() => UIPlaying.Instance != null && SelectTool.Instance != null
                && SelectTool.Instance.generateList != null && SelectTool.Instance.generateList.Count > 0, 5f))
            throw new InvalidOperationException("the level did not come up");
        Host.Step();
        return UIPlaying.Instance;
    }

    // ---- what the player does ----

    // A tap on a button, then the frame in which what it opened starts.
    public static void Tap(GameObject button)
    {
        NGUIHost.Tap(button);
        Host.Step();
    }

    // One finger drags over the scene, `step` pixels a frame, while the use area is held.
    public static void Pan(UIPlaying p, Vector2 step, int frames)
    {
        // The use area is held for the whole drag. There are frames + 1 touches: one Began, then
        // `frames` Moved. Example: step (10, 0) with 3 frames moves from x 200 to x 230.
        NGUIHost.Press(p.toolUsedBtn, true);
        for (int i = 0; i <= frames; i++)
        {
            Host.SetTouches(new Touch(new Vector2(200f, 400f) + step * i, i == 0 ? TouchPhase.Began : TouchPhase.Moved));
            Host.Step();
        }
        NGUIHost.Press(p.toolUsedBtn, false);
    }

    // Opens the case, zooms to the signature, draws a stroke and taps it again to have the operation checked.
    public static void SignCase(UIPlaying p)
    {
        Tap(p.caseBtn);
        Tap(p.signName);
        // 0.7 s lets the case zoom in on the signature.
        Host.Run(0.7f);
        for (int i = 0; i < 2; i++)
        {
            // Two touches 20 px apart at screen centre, where the zoomed signature lies.
            Host.SetTouches(new Touch(new Vector2(Screen.width / 2 + 20 * i, Screen.height / 2), i == 0 ? TouchPhase.Began : TouchPhase.Moved));
            Host.Step();
        }
        Tap(p.signName);
    }

    static void Place(OperationCamMov.ScenceName kind)
    {
        GameObject rig = Child(null, "CameraRig", RigPos);
        rig.transform.eulerAngles = RigEuler;
        OperationCamMov mov = rig.AddComponent<OperationCamMov>();
        mov.curScence = kind;
        mov.camPosLimit = new float[] { -40f, 20f, 0f, 40f, -40f, 30f };
        GameObject cam = Child(rig, "Main Camera");
        cam.tag = "MainCamera";
        Camera mainCam = cam.AddComponent<Camera>();
        mainCam.fieldOfView = 40f;
        // The main camera draws every layer but 27.
        mainCam.cullingMask = ~(1 << 27);
        Clips(cam, "CheckOperation", "ChuChanShake");
        cam.AddComponent<TestMask>();
        mov.maskGo = Child(cam, "Mask");

        GameObject toolCam = Child(null, "ToolCamera", new Vector3(0f, -200f, 0f));
        toolCam.tag = "ToolCamera";
        GameObject tools = Child(toolCam, "Tools", new Vector3(0f, 0f, 10f));
        tools.tag = "Tools";
        SelectTool st = tools.AddComponent<SelectTool>();
        tools.AddComponent<PrepareDisease>();
        st.toolList = new List<GameObject>();
        foreach (string name in ToolBox)
            st.toolList.Add(ToolBoxItem(Child(tools, name), name));
        st.toolCam = toolCam;
        st.toolCamera = toolCam.AddComponent<Camera>();
        // Depth 1 draws the tool camera after the main camera, over it.
        st.toolCamera.depth = 1f;
        st.mainCamera = mainCam;
        st.camMovScript = mov;
        st.lineMat = new Material((Shader)null);
        GameObject body = Child(null, "Body");
        st.throwContainer = Child(body, "ThrowContainer");
        // the inner body beside the room, its organs at height 0: loose, one falls for a while before DestroyIfFar
        st.comPatientBody = Child(body, "ComPatientBody", new Vector3(100f, -38f, 0f));
        st.comPatientBody.AddComponent<MeshRenderer>();
        foreach (string organ in new[] { "centerBone", "tutorialBone", "heartTutorialGo" })
            typeof(SelectTool).GetField(organ).SetValue(st, Child(body, organ));
        foreach (string line in Organs)
        {
            List<string> words = new List<string>(line.Split(' '));
            // All organs share one spot on layer 21. Example: the body's y of -38 plus 38 puts
            // them at world height 0, at x 103.7.
            GameObject organ = Part(st.comPatientBody, words[0], 21, new Vector3(3.7f, 38f, 0.4f), Vector3.one);
            System.Reflection.FieldInfo field = typeof(SelectTool).GetField(words[0]);
            // Organs with no SelectTool field of their name are still placed, just not wired.
            if (field != null)
                field.SetValue(st, organ);
            // The adrenal glands ("shen…") get no laser cut point. The others get one on layer 22,
            // 0.6 above the organ.
            if (!words[0].StartsWith("shen"))
                Part(organ, "CutPoint", 22, new Vector3(0f, 0.6f, 0f), new Vector3(0.4f, 0.2f, 0.4f));
            // The words after the organ name are parsed as DiseaseType. A misspelled name throws
            // here, when the scene is placed.
            organ.AddComponent<BadOrgan>().diseases = words.GetRange(1, words.Count - 1)
                .ConvertAll(w => (DiseaseMgr.DiseaseType)Enum.Parse(typeof(DiseaseMgr.DiseaseType), w));
        }
        st.CTBed = Child(null, "CTBed", PatientPos);
        // Only the CT room's bed gets CTBedCtl.
        if (kind == OperationCamMov.ScenceName.CTRoom)
            st.CTBed.AddComponent<CTBedCtl>();
        UIPlaying p = PlaceUI();

        if (kind == OperationCamMov.ScenceName.Ambulance)
        {
            // the rig's jolts tell the props through CamAniCtl; the car's intro ends the start; the HUD waits for it
            rig.AddComponent<CamAniCtl>();
            Animation jolts = Clips(rig, "TurnLeft", "TurnRight", "Brake", "Accelerate", "Bump");
            // Each jolt calls, at 0.1 s, a method of its own name. Bump also calls Shake at 0.5 s.
            foreach (AnimationState s in jolts)
                jolts.AddEvent(s.name, 0.1f, s.name);
            jolts.AddEvent("Bump", 0.5f, "Shake");
            mov.organ = Child(body, "Organ");
            mov.throwCon = Child(body, "ThrowCon");
            mov.road = Child(null, "Road");
            mov.ambulanceCar = Child(null, "AmbulanceCar");
            mov.ambulanceCar.AddComponent<CarAniEvent>().buildingGo = Child(null, "Building");
            // Calls CarAniFinish at 1 s, the end of the car's one-second clip.
            Clips(mov.ambulanceCar, "AmbulanceCar")["AmbulanceCar"].clip.AddEvent(new AnimationEvent { time = 1f, functionName = "CarAniFinish" });
            GameObject prop = Child(Child(null, "PropPivot"), "Prop");
            Child(prop, "PropModel");
            prop.AddComponent<ThingAniCtl>().turnLeftTime = 2f;
            Animation propClips = Clips(prop, "Shake");
            propClips.AddClip("TurnLeft", 4f);   // a bump plays its end, from 2.6 s
            // The arrow and the case button stay hidden while the HUD waits for the car's intro.
            p.arrowScript.gameObject.SetActive(false);
            p.caseBtn.SetActive(false);
        }
        else if (kind == OperationCamMov.ScenceName.BattlefiledHospital)
        {
            GameObject bomb = Child(rig, "BombLight");
            bomb.AddComponent<GodRayCtl>();
            bomb.AddComponent<MeshRenderer>();
        }
        else if (kind == OperationCamMov.ScenceName.Elevator)
        {
            foreach (float side in new[] { -3f, 3f })
            {
                GameObject wall = Child(null, "ElevatorWall", RigPos + Vector3.right * side);
                // One wall on layer 16 three units to each side of the rig.
                wall.layer = 16;
                wall.AddComponent<BoxCollider>().size = new Vector3(0.5f, 20f, 20f);
            }
        }
    }

    // An Animation that plays only when told, with one-second clips of those names.
    static Animation Clips(GameObject go, params string[] clips)
    {
        Animation ani = go.AddComponent<Animation>();
        ani.playAutomatically = false;
        foreach (string clip in clips)
            ani.AddClip(clip, 1f);
        return ani;
    }

    // A tool-box item (or organ prefab): GenerateToolByName and the equip-variant children of its tool.
    static GameObject ToolBoxItem(GameObject item, string name)
    {
        GenerateToolByName gen = item.AddComponent<GenerateToolByName>();
        gen.toolName = name;
        gen.renderGos = new[] { item.AddComponent<MeshRenderer>() };
        // Only these five tools have equip variants. The others get an empty string, which yields
        // no children because empty entries are removed.
        string variants = name == "Knife" ? "shoushudao_jin shoushudao_bai" : name == "TweezersCutton" ? "niezi_lan niezi_zhi"
            : name == "Bandage" ? "blue white" : name == "Spray" ? "Blue Gray" : name == "Syrine" ? "blue gray" : "";
        // The syringe's variants go under "Model", as in HookToolPrefabs.
        GameObject holder = name == "Syrine" ? Child(item, "Model") : item;
        foreach (string v in variants.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            Child(holder, v);
        return item;
    }

    // The example's UI root (camera, UIDisable) with the Playing panel: UIPlaying, each widget of its inspector on a
    // child named after its field, grouped where the code toggles a parent.
    static UIPlaying PlaceUI()
    {
        GameObject go = Child(Scenes.PlaceUIRoot(), "Playing");
        go.AddComponent<UIPanel>();
        UIPlaying p = go.AddComponent<UIPlaying>();
        p.curPanelType = UIManager.UIPanelType.Playing;
        p.toolAdviceList = new List<ToolFunMgr.ToolType>();
        p.toolDescriptionList = new List<UIPlaying.OperateDescriptin>();
        Fields(p, go, "toolSprirte healthSlider healthVal loseHealth timeFromStartLabel energyTimeLabel energyNumLabel cashLabel "
            + "camMovBtn pauseBtn shopBtn energyBtn moneyBtn skipBtn caseBtn cameraSprite backButton observingLabel toolUsedBtn");
        // The cash number and the cash label are the same widget.
        p.cashNum = p.cashLabel;
        Widget<UISprite>(p.camMovBtn, "Plus");
        Clips(p.caseBtn);
        Tween<TweenScale>(p.caseBtn);
        Widget<UISprite>(go, "Hook");
        Scenes.Button(go, "Nurse");
        Fields(p, Child(go, "SelectedTool"), "selectedTool");
        Fields(p, Child(go, "ToolCancel"), "toolCancelBtn");
        Fields(p, Child(go, "CTBar"), "bedSpeedSlider bedSpeedSprite CTGameTarArea");
        p.bedSpeedSprite.width = 264;
        Fields(p, Child(go, "CompletePercent"), "completePercetnSprite completePercentLabel");
        // The CompletePercent group is the parent of the percent label.
        p.completePercentGo = p.completePercentLabel.transform.parent.gameObject;
        GameObject advice = Child(go, "Advice", new Vector3(0f, 300f, 0f));
        Fields(p, advice, "adviceSprite adviceLabel");
        p.adviceTweenPos = Tween<TweenPosition>(advice);
        // The advice panel slides in from y 500 to y 300, where it is placed.
        p.adviceTweenPos.from = new Vector3(0f, 500f, 0f);
        p.adviceTweenPos.to = new Vector3(0f, 300f, 0f);

        // the tool box: a clipped scroll view with the grid of buttons cloned from its template, the arrow that slides it
        GameObject scroll = Child(go, "ToolScroll", new Vector3(-330f, 180f, 0f));
        scroll.AddComponent<UIPanel>();
        p.scrollView = scroll.AddComponent<UIScrollView>();
        p.toolGrid = Child(scroll, "Grid").AddComponent<UIGrid>();
        p.toolGrid.arrangement = UIGrid.Arrangement.Vertical;
        // One column of tool buttons, 90 px apart.
        p.toolGrid.cellHeight = 90f;
        Widget<UILabel>(Scenes.Button(p.toolGrid.gameObject, "ToolBtn"), "Name");
        GameObject arrow = Scenes.Button(go, "Arrow");
        arrow.AddComponent<ButtonBase>();
        p.arrowScript = arrow.AddComponent<UIPlayingArrow>();
        p.arrowScript.toolBackUI = Child(go, "ToolBack");
        p.arrowScript.toolContainerUI = scroll;
        p.arrowScript.toolIconUI = Child(go, "ToolIcon");

        // the case, hidden until opened: the patient's profile, the CT picture and the signature
        p.profile = Child(go, "Case");
        p.profile.AddComponent<UIPanel>();
        Tween<TweenScale>(p.profile);
        Tween<TweenPosition>(p.profile);
        Fields(p.profile.AddComponent<SetPatientInfo>(), p.profile, "nameLabel sexLabel descriptionLabel operationLabel");
        Fields(p, p.profile, "profileCrossBtn ctBlack ctBody");
        p.signName = Widget<UITexture>(p.profile, "SignName").gameObject;
        p.signName.AddComponent<BoxCollider>();
        p.signName.transform.localPosition = new Vector3(162f, -290f, 0f);   // mid-screen when the case zooms in
        GameObject ct = Child(p.ctBody.gameObject, "CTResult");
        CTResult result = ct.AddComponent<CTResult>();
        Fields(result, ct, "kidneyLeft kidneyRight liver lung heart brain dachang gallbladder pancreas spleen");
        foreach (string part in new[] { "ForeignBody/Chang", "ForeignBody/Stomach", "Stomach", "kidneyLeft/Adrenal", "kidneyRight/Adrenal",
                     "dachang/Appendix", "liver/LeftPart", "liver/RightPart", "lung/LeftLung/LungDown", "lung/LeftLung/LungMid",
                     "lung/RightLung/LungDown", "lung/RightLung/LungMid" })
        {
            Transform at = ct.transform;
            foreach (string name in part.Split('/'))
                at = at.Find(name) ?? Widget<UISprite>(at.gameObject, name).transform;
        }
        // Hidden only after it is fully built.
        p.profile.SetActive(false);
        return p;
    }

    // Each named field of the script gets a child of that name: a widget of the field's type, or a button.
    public static void Fields(MonoBehaviour script, GameObject parent, string names)
    {
        foreach (string name in names.Split(' '))
        {
            System.Reflection.FieldInfo field = script.GetType().GetField(name);
            // A GameObject field gets a button; any other field gets a component of its own type.
            // A name with no public field throws.
            field.SetValue(script, field.FieldType == typeof(GameObject) ? (object)Scenes.Button(parent, name) : Child(parent, name).AddComponent(field.FieldType));
        }
    }

    static void PutResources()
    {
        // Patients 1 to 12.
        for (int i = 1; i <= 12; i++)
            Host.PutResource("PatientPrefab/patient" + i, Patient("patient" + i));
        foreach (string mat in new[] { "LowEffect", "HighEffect", "KnifeTarArea", "BandageTarArea", "SurturePrompt",
                     "PatientPrefab/Materials/BadMan", "PatientPrefab/Materials/CutMan", "PatientPrefab/Materials/BadWoman", "PatientPrefab/Materials/CutWoman" })
            Host.PutResource(mat, new Material((Shader)null) { name = mat });
        Prefab("WrongOptBlood", typeof(ParticleSystem), typeof(MarkNum));
        // The wound prefab's KnifeWoundMgr is disabled.
        Prefab("Assistant/Wound", typeof(MeshFilter), typeof(MeshRenderer), typeof(KnifeWoundMgr)).GetComponent<KnifeWoundMgr>().enabled = false;
        Prefab("Assistant/Bandage", typeof(MeshFilter), typeof(MeshRenderer));
        Prefab("SurtureLine", typeof(MeshFilter), typeof(MeshRenderer));
        GameObject stamp = Child(Prefab("LazerBlack"), "Stamp");
        Mesh quad = new Mesh();   // the swab's or the laser's mark: a small square
        quad.vertices = new[] { new Vector3(-0.05f, -0.05f, 0f), new Vector3(-0.05f, 0.05f, 0f), new Vector3(0.05f, -0.05f, 0f), new Vector3(0.05f, 0.05f, 0f) };
        // Two triangles make a 0.1 by 0.1 square.
        quad.triangles = new[] { 0, 1, 2, 2, 1, 3 };
        stamp.AddComponent<MeshFilter>().sharedMesh = quad;
        stamp.AddComponent<MeshRenderer>();
        Prefab("LowEffectLazer", typeof(LineRenderer));
        Prefab("HammerWoundCenter");
        Prefab("ForeignBody/ring");
        foreach (string organ in "Heart KidneyLeft KidneyRight Brain Liver Stomach PelvisLeft PelvisRight EyeballLeft EyeballRight".Split(' '))
            ToolBoxItem(Prefab("Tools/Organ/" + organ), organ == "Heart" ? "ZZHeart" : organ);
    }

    static GameObject Prefab(string path, params Type[] components)
    {
        // Named after the last path step. Example: "Assistant/Wound" gives "Wound".
        GameObject prefab = Host.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
        foreach (Type t in components)
            prefab.AddComponent(t);
        Host.PutResource(path, prefab);
        return prefab;
    }

    // A patient: SetPatientPos (every scene lays it at PatientPos), the head it winks with, the shadow, the tutorial
    // point, the amputation parts, and the skin (layer 12) that the tools hit.
    static GameObject Patient(string name)
    {
        GameObject go = Host.NewPrefab(name);
        SetPatientPos pos = go.AddComponent<SetPatientPos>();
        // All five scene fields share one array, so changing an element changes it for every
        // scene.
        pos.normalOperationPos = pos.elevatorPos = pos.ambulancePos = pos.battleFieldPos = pos.ctRoomPos = new[] { PatientPos, Vector3.zero };
        pos.chuChanLocalPos = new Vector3(0f, 0.6f, 0.5f);
        pos.organRect = new[] { new Vector3(0f, 1f, 0.3f), new Vector3(0f, -1f, 0.3f), new Vector3(0.5f, 0f, 0.3f), new Vector3(-0.5f, 0f, 0.3f), new Vector3(0f, 0f, 0.3f) };
        Child(go, "Head", new Vector3(0f, 0f, -3.5f)).AddComponent<MeshRenderer>();
        Child(go, "Shadow");
        pos.tutorialPosGo = Child(go, "TutorialPos", new Vector3(0f, 0.5f, 0f));
        foreach (string part in new[] { "ArmLeft", "BodyLeft", "ArmRight", "BodyRight", "LegLeft", "LegLeftUp", "LegRight", "LegRightUp" })
        {
            Child(go, part).AddComponent<MeshRenderer>();
            // Arms, and legs other than the "Up" parts, get a Blood child: ArmLeft, ArmRight,
            // LegLeft and LegRight.
            if (part.StartsWith("Arm") || !part.EndsWith("Up") && part.StartsWith("Leg"))
                Child(go, part + "Blood");
        }
        GameObject skin = Child(go, "Skin");
        skin.layer = 12;
        // The tools hit a 4 by 1 by 8 box on layer 12.
        skin.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 8f);
        return go;
    }

    // The example's child (a root when parent is null) at that local position, unrotated.
    public static GameObject Child(GameObject parent, string name, Vector3 localPos = default(Vector3))
    {
        GameObject go = parent == null ? new GameObject(name) : Scenes.Child(parent, name);
        go.transform.localPosition = localPos;
        // The rotation is reset whatever Scenes.Child leaves, so the child is unrotated against
        // its parent.
        go.transform.localRotation = Quaternion.identity;
        return go;
    }

    // A part the tools hit: a child on that layer with a box of that size, drawn.
    public static GameObject Part(GameObject parent, string name, int layer, Vector3 localPos, Vector3 size)
    {
        GameObject go = Child(parent, name, localPos);
        go.layer = layer;
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<MeshRenderer>();
        return go;
    }

    public static T Widget<T>(GameObject parent, string name) where T : UIWidget
    {
        return Child(parent, name).AddComponent<T>();
    }

    // A tween as the inspector leaves it: disabled until the code plays it.
    public static T Tween<T>(GameObject go) where T : UITweener
    {
        T tween = go.AddComponent<T>();
        tween.enabled = false;
        return tween;
    }
}
