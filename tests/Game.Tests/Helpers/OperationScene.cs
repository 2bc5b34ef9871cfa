using System;
using System.Collections.Generic;
using UnityEngine;

// Places the gameplay scenes (OperationScence, CTRoom, ElevatorScence, Ambulance, BattleFieldHospital) as the scenes
// hold them (jobs.md Appendix S, "Common gameplay set"): the camera rig with OperationCamMov over the main camera, the
// tool camera with the tool box (SelectTool and its 15 tool-box items), the UI root with the Playing panel, and the
// Resources they load (patients, materials, effect prefabs). Tool tests put their prefab under "Tools/<name>" (and may
// add colliders to the patient prefab, Resources "PatientPrefab/patient<N>") after Register, then Enter a scene.
public static class OperationScene
{
    // The tool-box order of J28 (index 12 and 13 hold Saw and ChuChan, 7 holds Tweezers).
    public static readonly string[] ToolBox =
        { "Bandage", "Hammer", "jiguang", "Knife", "Retractor", "zhen", "zhuanlun1", "Tweezers", "Drill", "Syrine",
          "TweezersCutton", "Spray", "Saw", "ChuChan", "Adrenaline" };

    // Where the rig starts and looks, and where the patient lies: at the centre of the main camera's view.
    public static readonly Vector3 RigPos = new Vector3(-11f, 19.3f, 2f);
    public static readonly Vector3 RigEuler = new Vector3(70f, 180f, 0f);
    public static readonly Vector3 PatientPos = RigPos + Quaternion.Euler(RigEuler) * Vector3.forward * 10f;

    // The managers' object as MainUI holds it (the example's builder), when none has survived a scene load.
    public static GameObject Managers()
    {
        if (UIManager.Instance == null)
        {
            Host.Deferred(() => Scenes.PlaceManagers());
            Host.Step();
        }
        return UIManager.Instance.gameObject;
    }

    // The example's scenes (scene list, MainUI, Loading), the five gameplay scenes, their panels and Resources.
    public static void Register()
    {
        Scenes.Install();
        PlayingPanels.Install();
        Host.Place("OperationScence", () => Place(OperationCamMov.ScenceName.Normal));
        Host.Place("CTRoom", () => Place(OperationCamMov.ScenceName.CTRoom));
        Host.Place("ElevatorScence", () => Place(OperationCamMov.ScenceName.Elevator));
        Host.Place("Ambulance", () => Place(OperationCamMov.ScenceName.Ambulance));
        Host.Place("BattleFieldHospital", () => Place(OperationCamMov.ScenceName.BattlefiledHospital));
        PutResources();
    }

    // Starts level `level` in `scene` as the level select does, through UIManager.LoadScence and the Loading scene,
    // and runs until the Playing panel and the tool box are ready.
    // The disease is the heart replacement of the first levels (as the level select picks it) unless given.
    public static void Enter(string scene, int level, DiseaseMgr.DiseaseType? disease = null, int patient = 1)
    {
        if (UIManager.Instance == null)
        {
            Register();
            Managers();
        }
        DataManager dm = DataManager.Instance;
        dm.milliSecPast = 0;
        dm.curLevelIndex = level;
        dm.finishCTGame = false;
        dm.winCTGame = false;
        dm.patientName = "Anna Lee";
        dm.patientSex = "Female";
        dm.descriptionStr = "Pain in the lower right #.";
        dm.operationStr = "Cut open and remove the sick organ.";
        DiseaseMgr.Instance.curDiseaseType = disease ?? (level <= 0 ? DiseaseMgr.DiseaseType.Heart_Change : DiseaseMgr.DiseaseType.Appendix_Excise);
        DiseaseMgr.Instance.patientIndex = patient;
        UIManager.Instance.LoadScence(scene);
        if (!Host.RunUntil(() => UIPlaying.Instance != null && SelectTool.Instance != null
                && SelectTool.Instance.generateList != null && SelectTool.Instance.generateList.Count > 0, 5f))
            throw new InvalidOperationException(scene + " did not come up");
        Host.Step();
    }

    // ---- the scene ----

    static void Place(OperationCamMov.ScenceName kind)
    {
        // camera rig, main camera
        GameObject rig = new GameObject("CameraRig");
        rig.transform.position = RigPos;
        rig.transform.eulerAngles = RigEuler;
        OperationCamMov mov = rig.AddComponent<OperationCamMov>();
        mov.curScence = kind;
        mov.camPosLimit = new float[] { -40f, 20f, 0f, 40f, -40f, 30f };
        GameObject cam = Child(rig, "Main Camera");
        cam.tag = "MainCamera";
        Camera mainCam = cam.AddComponent<Camera>();
        mainCam.fieldOfView = 40f;
        mainCam.cullingMask = ~(1 << 27);
        Animation camAni = cam.AddComponent<Animation>();
        camAni.playAutomatically = false;
        camAni.AddClip("CheckOperation", 1f);
        camAni.AddClip("ChuChanShake", 0.5f);
        cam.AddComponent<TestMask>();
        mov.maskGo = Child(cam, "Mask");

        // tool camera and tool box
        GameObject toolCam = Child(null, "ToolCamera");
        toolCam.tag = "ToolCamera";
        toolCam.transform.position = new Vector3(0f, -200f, 0f);
        Camera toolCamera = toolCam.AddComponent<Camera>();
        toolCamera.depth = 1f;
        GameObject tools = Child(toolCam, "Tools", new Vector3(0f, 0f, 10f));
        tools.tag = "Tools";
        SelectTool st = tools.AddComponent<SelectTool>();
        tools.AddComponent<PrepareDisease>();
        st.toolList = new List<GameObject>();
        foreach (string name in ToolBox)
            st.toolList.Add(ToolBoxItem(tools, name));
        st.toolCam = toolCam;
        st.toolCamera = toolCamera;
        st.mainCamera = mainCam;
        st.camMovScript = mov;
        st.lineMat = new Material((Shader)null);
        GameObject body = Child(null, "Body");
        st.throwContainer = Child(body, "ThrowContainer");
        st.comPatientBody = Child(body, "ComPatientBody", new Vector3(0f, -300f, 0f));
        st.comPatientBody.AddComponent<MeshRenderer>();
        st.brain = Child(body, "Brain");
        st.liver = Child(body, "Liver");
        st.heart = Child(body, "Heart");
        st.stomach = Child(body, "Stomach");
        st.kidneyLeft = Child(body, "KidneyLeft");
        st.kidneyRight = Child(body, "KidneyRight");
        st.centerBone = Child(body, "CenterBone");
        st.tutorialBone = Child(body, "TutorialBone");
        st.heartTutorialGo = Child(body, "HeartTutorial");
        st.CTBed = Child(null, "CTBed", PatientPos);
        if (kind == OperationCamMov.ScenceName.CTRoom)
            st.CTBed.AddComponent<CTBedCtl>();

        // what each scene adds
        switch (kind)
        {
            case OperationCamMov.ScenceName.Ambulance:
                Animation rigAni = rig.AddComponent<Animation>();
                rigAni.playAutomatically = false;
                rig.AddComponent<CamAniCtl>();
                foreach (string clip in new[] { "TurnLeft", "TurnRight", "Brake", "Accelerate", "Bump" })
                {
                    rigAni.AddClip(clip, 1f);
                    rigAni.AddEvent(clip, 0.1f, clip);
                }
                rigAni.AddEvent("Bump", 0.5f, "Shake");
                mov.organ = Child(body, "Organ");
                mov.throwCon = Child(body, "ThrowCon");
                mov.road = Child(null, "Road");
                GameObject car = Child(null, "AmbulanceCar");
                CarAniEvent carEvent = car.AddComponent<CarAniEvent>();
                carEvent.buildingGo = Child(null, "Building");
                Animation carAni = car.AddComponent<Animation>();
                carAni.playAutomatically = false;
                carAni.AddClip("AmbulanceCar", 3f);
                carAni.AddEvent("AmbulanceCar", 3f, "CarAniFinish");
                mov.ambulanceCar = car;
                GameObject prop = Child(Child(null, "PropPivot"), "Prop");
                Child(prop, "PropModel");
                prop.AddComponent<ThingAniCtl>().turnLeftTime = 2f;
                Animation propAni = prop.AddComponent<Animation>();
                propAni.playAutomatically = false;
                propAni.AddClip("Shake", 0.5f);
                propAni.AddClip("TurnLeft", 4f);
                break;
            case OperationCamMov.ScenceName.BattlefiledHospital:
                GameObject bomb = Child(rig, "BombLight");
                bomb.AddComponent<GodRayCtl>();
                bomb.AddComponent<MeshRenderer>();
                break;
            case OperationCamMov.ScenceName.Elevator:
                GameObject wall = Child(null, "ElevatorWall", RigPos + Vector3.right * 3f);
                wall.layer = 16;
                wall.AddComponent<BoxCollider>().size = new Vector3(0.5f, 20f, 20f);
                break;
        }

        PlaceUI();
    }

    // A tool-box item: GenerateToolByName and the equip-variant children its tool has.
    static GameObject ToolBoxItem(GameObject tools, string name)
    {
        GameObject item = Child(tools, name);
        GenerateToolByName gen = item.AddComponent<GenerateToolByName>();
        gen.toolName = name;
        gen.renderGos = new[] { item.AddComponent<MeshRenderer>() };
        switch (name)
        {
            case "Knife": Child(item, "shoushudao_jin"); Child(item, "shoushudao_bai"); break;
            case "TweezersCutton": Child(item, "niezi_lan"); Child(item, "niezi_zhi"); break;
            case "Bandage": Child(item, "blue"); Child(item, "white"); break;
            case "Spray": Child(item, "Blue"); Child(item, "Gray"); break;
            case "Syrine": GameObject model = Child(item, "Model"); Child(model, "blue"); Child(model, "gray"); break;
        }
        return item;
    }

    // The example's UI root (camera, UIDisable) with the Playing panel (UIPlaying and the widgets of its inspector).
    static void PlaceUI()
    {
        GameObject go = Child(Scenes.PlaceUIRoot(), "Playing");
        go.AddComponent<UIPanel>();
        UIPlaying p = go.AddComponent<UIPlaying>();
        p.curPanelType = UIManager.UIPanelType.Playing;
        p.toolAdviceList = new List<ToolFunMgr.ToolType>();
        p.toolDescriptionList = new List<UIPlaying.OperateDescriptin>();

        // tool box: the scroll view, the grid with its template button, the arrow that slides it
        GameObject scroll = Child(go, "ToolScroll", new Vector3(-330f, 180f, 0f));
        scroll.AddComponent<UIPanel>();
        p.scrollView = scroll.AddComponent<UIScrollView>();
        GameObject grid = Child(scroll, "Grid");
        p.toolGrid = grid.AddComponent<UIGrid>();
        p.toolGrid.cellHeight = 90f;
        p.toolGrid.arrangement = UIGrid.Arrangement.Vertical;
        GameObject template = Widget<UISprite>(grid, "ToolBtn").gameObject;
        template.AddComponent<BoxCollider>();
        Widget<UILabel>(template, "Name");
        GameObject arrow = Child(go, "Arrow", new Vector3(-300f, 0f, 0f));
        arrow.AddComponent<BoxCollider>();
        arrow.AddComponent<ButtonBase>();
        p.arrowScript = arrow.AddComponent<UIPlayingArrow>();
        p.arrowScript.toolBackUI = Child(go, "ToolBack", new Vector3(-326f, 0f, 0f));
        p.arrowScript.toolContainerUI = scroll;
        p.arrowScript.toolIconUI = Child(go, "ToolIcon");
        p.toolSprirte = Widget<UISprite>(go, "ToolSprite");
        p.selectedTool = Widget<UISprite>(Child(go, "SelectedTool"), "Sprite");
        p.toolUsedBtn = Button(go, "ToolUsedBtn");
        p.toolCancelBtn = Button(Child(go, "ToolCancel"), "CancelBtn");

        // health, time, counters
        p.healthSlider = Widget<UISprite>(go, "HealthSlider");
        p.healthVal = Widget<UILabel>(go, "HealthVal");
        p.loseHealth = Widget<UILabel>(go, "LoseHealth");
        p.timeFromStartLabel = Widget<UILabel>(go, "Time");
        p.energyTimeLabel = Widget<UILabel>(go, "EnergyTime");
        p.energyNumLabel = Widget<UILabel>(go, "EnergyNum");
        p.cashLabel = Widget<UILabel>(go, "Cash");
        p.cashNum = p.cashLabel;

        // buttons
        p.camMovBtn = Button(go, "CamMovBtn");
        Widget<UISprite>(p.camMovBtn, "Plus");
        p.pauseBtn = Button(go, "PauseBtn");
        p.shopBtn = Button(go, "ShopBtn");
        p.energyBtn = Button(go, "EnergyBtn");
        p.moneyBtn = Button(go, "MoneyBtn");
        p.skipBtn = Button(go, "SkipBtn");
        p.caseBtn = Button(go, "CaseBtn");
        p.caseBtn.AddComponent<Animation>().playAutomatically = false;
        Tween<TweenScale>(p.caseBtn);
        p.cameraSprite = Widget<UISprite>(go, "CameraSprite").gameObject;
        p.backButton = Widget<UISprite>(go, "BackButton");
        p.observingLabel = Widget<UILabel>(go, "Observing");
        Widget<UISprite>(go, "Hook");
        Button(go, "Nurse");

        // the case: patient profile, CT picture, signature
        GameObject profile = Child(go, "Case");
        profile.AddComponent<UIPanel>();
        Tween<TweenScale>(profile);
        Tween<TweenPosition>(profile);
        p.profile = profile;
        SetPatientInfo info = profile.AddComponent<SetPatientInfo>();
        info.nameLabel = Widget<UILabel>(profile, "Name");
        info.sexLabel = Widget<UILabel>(profile, "Sex");
        info.descriptionLabel = Widget<UILabel>(profile, "Description");
        info.operationLabel = Widget<UILabel>(profile, "Operation");
        p.profileCrossBtn = Button(profile, "CrossBtn");
        p.signName = Widget<UITexture>(profile, "SignName").gameObject;
        p.signName.AddComponent<BoxCollider>().size = new Vector3(130f, 120f, 1f);
        p.ctBlack = Widget<UISprite>(profile, "CTBlack");
        p.ctBody = Widget<UISprite>(profile, "CTBody");
        PlaceCTResult(Child(p.ctBody.gameObject, "CTResult"));
        profile.SetActive(false);

        // popups and bars
        p.completePercentGo = Child(go, "CompletePercent");
        p.completePercetnSprite = Widget<UISprite>(p.completePercentGo, "Fill");
        p.completePercentLabel = Widget<UILabel>(p.completePercentGo, "Label");
        GameObject bar = Child(go, "CTBar");
        p.bedSpeedSlider = Widget<UISprite>(bar, "Slider");
        p.bedSpeedSprite = Widget<UISprite>(bar, "Back");
        p.bedSpeedSprite.width = 264;
        p.CTGameTarArea = Widget<UISprite>(bar, "TarArea").gameObject;
        GameObject advice = Child(go, "Advice", new Vector3(0f, 300f, 0f));
        p.adviceTweenPos = Tween<TweenPosition>(advice);
        p.adviceTweenPos.from = new Vector3(0f, 500f, 0f);
        p.adviceTweenPos.to = new Vector3(0f, 300f, 0f);
        p.adviceSprite = Widget<UISprite>(advice, "Sprite");
        p.adviceLabel = Widget<UILabel>(advice, "Label");
    }

    // CTResult with the organ sprites and the children it finds by name.
    static void PlaceCTResult(GameObject go)
    {
        CTResult ct = go.AddComponent<CTResult>();
        Child(Child(go, "ForeignBody"), "Chang");
        Child(go.transform.Find("ForeignBody").gameObject, "Stomach");
        Widget<UISprite>(go, "Stomach");
        ct.kidneyLeft = Widget<UISprite>(go, "KidneyLeft");
        Widget<UISprite>(ct.kidneyLeft.gameObject, "Adrenal");
        ct.kidneyRight = Widget<UISprite>(go, "KidneyRight");
        Widget<UISprite>(ct.kidneyRight.gameObject, "Adrenal");
        ct.liver = Widget<UISprite>(go, "Liver");
        Widget<UISprite>(ct.liver.gameObject, "LeftPart");
        Widget<UISprite>(ct.liver.gameObject, "RightPart");
        ct.lung = Widget<UISprite>(go, "Lung");
        foreach (string side in new[] { "LeftLung", "RightLung" })
        {
            GameObject lung = Widget<UISprite>(ct.lung.gameObject, side).gameObject;
            Widget<UISprite>(lung, "LungDown");
            Widget<UISprite>(lung, "LungMid");
        }
        ct.heart = Widget<UISprite>(go, "Heart");
        ct.brain = Widget<UISprite>(go, "Brain");
        ct.dachang = Widget<UISprite>(go, "Dachang");
        Widget<UISprite>(ct.dachang.gameObject, "Appendix");
        ct.gallbladder = Widget<UISprite>(go, "Gallbladder");
        ct.pancreas = Widget<UISprite>(go, "Pancreas");
        ct.spleen = Widget<UISprite>(go, "Spleen");
    }

    // ---- Resources ----

    static void PutResources()
    {
        for (int i = 1; i <= 12; i++)
            Host.PutResource("PatientPrefab/patient" + i, Patient("patient" + i));
        foreach (string mat in new[] { "LowEffect", "HighEffect", "KnifeTarArea", "BandageTarArea", "SurturePrompt",
                     "PatientPrefab/Materials/BadMan", "PatientPrefab/Materials/CutMan",
                     "PatientPrefab/Materials/BadWoman", "PatientPrefab/Materials/CutWoman" })
            Host.PutResource(mat, new Material((Shader)null) { name = mat });

        GameObject blood = Host.NewPrefab("WrongOptBlood");
        blood.AddComponent<ParticleSystem>();
        blood.AddComponent<MarkNum>();
        Host.PutResource("WrongOptBlood", blood);
        GameObject wound = Host.NewPrefab("Wound");
        wound.AddComponent<MeshFilter>();
        wound.AddComponent<MeshRenderer>();
        wound.AddComponent<KnifeWoundMgr>().enabled = false;
        Host.PutResource("Assistant/Wound", wound);
        GameObject bandage = Host.NewPrefab("Bandage");
        bandage.AddComponent<MeshFilter>();
        bandage.AddComponent<MeshRenderer>();
        Host.PutResource("Assistant/Bandage", bandage);
        GameObject line = Host.NewPrefab("SurtureLine");
        line.AddComponent<MeshFilter>();
        line.AddComponent<MeshRenderer>();
        Host.PutResource("SurtureLine", line);
        GameObject black = Host.NewPrefab("LazerBlack");
        GameObject stamp = new GameObject("Stamp");
        stamp.transform.parent = black.transform;
        Mesh quad = new Mesh();   // the swab's or the laser's mark: a small square
        quad.vertices = new[] { new Vector3(-0.05f, -0.05f, 0f), new Vector3(-0.05f, 0.05f, 0f), new Vector3(0.05f, -0.05f, 0f), new Vector3(0.05f, 0.05f, 0f) };
        quad.triangles = new[] { 0, 1, 2, 2, 1, 3 };
        stamp.AddComponent<MeshFilter>().sharedMesh = quad;
        stamp.AddComponent<MeshRenderer>();
        Host.PutResource("LazerBlack", black);
        GameObject lazer = Host.NewPrefab("LowEffectLazer");
        lazer.AddComponent<LineRenderer>();
        Host.PutResource("LowEffectLazer", lazer);
        Host.PutResource("HammerWoundCenter", Host.NewPrefab("HammerWoundCenter"));
        Host.PutResource("ForeignBody/ring", Host.NewPrefab("ring"));
        foreach (string organ in new[] { "Heart", "KidneyLeft", "KidneyRight", "Brain", "Liver", "Stomach" })
        {
            GameObject prefab = Host.NewPrefab(organ);
            GenerateToolByName gen = prefab.AddComponent<GenerateToolByName>();
            gen.toolName = organ == "Heart" ? "ZZHeart" : organ;
            gen.renderGos = new[] { prefab.AddComponent<MeshRenderer>() };
            Host.PutResource("Tools/Organ/" + organ, prefab);
        }
    }

    // A patient prefab: SetPatientPos with its positions (all scenes lay the patient at PatientPos), the head it
    // winks with, the shadow, the tutorial point, the amputation parts, and the skin (layer 12) the tools hit.
    static GameObject Patient(string name)
    {
        GameObject go = Host.NewPrefab(name);
        SetPatientPos pos = go.AddComponent<SetPatientPos>();
        Vector3[] at = { PatientPos, Vector3.zero };
        pos.normalOperationPos = at;
        pos.elevatorPos = at;
        pos.ambulancePos = at;
        pos.battleFieldPos = at;
        pos.ctRoomPos = at;
        pos.chuChanLocalPos = new Vector3(0f, 0.6f, 0.5f);
        pos.organRect = new[] { new Vector3(0f, 1f, 0.3f), new Vector3(0f, -1f, 0.3f), new Vector3(0.5f, 0f, 0.3f),
                                new Vector3(-0.5f, 0f, 0.3f), new Vector3(0f, 0f, 0.3f) };
        Child(go, "Head", new Vector3(0f, 0f, -3.5f)).AddComponent<MeshRenderer>();
        Child(go, "Shadow");
        pos.tutorialPosGo = Child(go, "TutorialPos", new Vector3(0f, 0.5f, 0f));
        foreach (string part in new[] { "ArmLeft", "BodyLeft", "ArmRight", "BodyRight", "LegLeft", "LegLeftUp", "LegRight", "LegRightUp" })
            Child(go, part).AddComponent<MeshRenderer>();
        foreach (string part in new[] { "ArmLeftBlood", "ArmRightBlood", "LegLeftBlood", "LegRightBlood" })
            Child(go, part);
        GameObject skin = Child(go, "Skin");
        skin.layer = 12;
        skin.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 8f);
        return go;
    }

    // ---- building blocks ----

    public static GameObject Child(GameObject parent, string name, Vector3 localPos = default(Vector3))
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        go.transform.localPosition = localPos;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    public static T Widget<T>(GameObject parent, string name) where T : UIWidget
    {
        return Child(parent, name).AddComponent<T>();
    }

    // A button as NGUI holds one: a sprite with a collider.
    public static GameObject Button(GameObject parent, string name)
    {
        GameObject go = Widget<UISprite>(parent, name).gameObject;
        go.AddComponent<BoxCollider>();
        return go;
    }

    // A tween as the inspector leaves it: disabled until the code plays it.
    public static T Tween<T>(GameObject go) where T : UITweener
    {
        T tween = go.AddComponent<T>();
        tween.enabled = false;
        return tween;
    }
}
