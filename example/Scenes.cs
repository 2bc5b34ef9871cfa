using UnityEngine;

// The build's scenes as the Unity player would hold them: the scene list and what the first scene, MainUI and Loading
// place (objects with the game's scripts, named children, inspector fields), and the prefabs the start-up opens.
// The tests reuse the builders.
public static class Scenes
{
    public const string First = "FirstScene";

    public static readonly string[] BuildList =
    {
        First, "MainUI", "Loading", "OperationScence", "CTRoom", "ElevatorScence", "Ambulance", "BattleFieldHospital",
    };

    public static void Install()
    {
        Host.SetScenes(BuildList);
        Host.Place(First, PlaceFirstScene);
        Host.Place("MainUI", PlaceMainUI);
        Host.Place("Loading", PlaceLoading);
        Host.PutResource("UIPanel/Tutorial", TutorialPrefab());
        Host.PutResource("UIPanel/DailyBonus", DailyBonusPrefab());
    }

    // The splash: FirstFakeLoading fills its slider and then loads MainUI.
    public static void PlaceFirstScene()
    {
        GameObject root = PlaceUIRoot();
        FirstFakeLoading loading = Child(root, "FirstFakeLoading").AddComponent<FirstFakeLoading>();
        loading.slider = Child(loading.gameObject, "Slider").AddComponent<UISlider>();
    }

    public static void PlaceMainUI()
    {
        PlaceManagers();
        PlaceMainTable(PlaceUIRoot());
    }

    // The loading screen: the Loading script on its fill bar, with the panel it scales and the beating heart.
    public static void PlaceLoading()
    {
        GameObject panel = Panel(PlaceUIRoot(), "LoadingPanel");
        GameObject bar = Child(panel, "Bar");
        bar.AddComponent<UISprite>();
        Loading loading = bar.AddComponent<Loading>();
        loading.panel = panel;
        loading.heartTween = Child(panel, "Heart").AddComponent<TweenScale>();
    }

    // The object of the game's managers, kept across scene loads by UIManager; the Sound and Music prefabs it loads.
    public static GameObject PlaceManagers()
    {
        GameObject go = new GameObject("Managers");
        go.AddComponent<DataManager>();
        go.AddComponent<AudioManager>();
        go.AddComponent<AchievementMgr>();
        go.AddComponent<DiseaseMgr>();
        go.AddComponent<UIManager>().scenceNames = BuildList;
        Host.PutResource("Sound", AudioPrefab<SoundPlay>("Sound", false));
        Host.PutResource("Music", AudioPrefab<MusicPlay>("Music", true));
        return go;
    }

    // A prefab whose AudioSource fields (S_..., M_...) each get a source with a clip of its own on a child named after it.
    static GameObject AudioPrefab<T>(string name, bool loop) where T : MonoBehaviour
    {
        GameObject prefab = Host.NewPrefab(name);
        T player = prefab.AddComponent<T>();
        foreach (System.Reflection.FieldInfo field in typeof(T).GetFields())
        {
            if (field.FieldType != typeof(AudioSource)) continue;
            AudioSource source = Child(prefab, field.Name).AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = loop;
            source.clip = AudioClip.Create(field.Name, 44100 * (loop ? 60 : 1), 1, 44100, false, false);
            field.SetValue(player, source);
        }
        return prefab;
    }

    // NGUI's root with its UI camera (orthographic, size 1) and the UIDisable backdrop UIManager sets under the top panel.
    public static GameObject PlaceUIRoot()
    {
        GameObject root = new GameObject("UIRoot");
        root.AddComponent<UIRoot>();
        root.layer = 8;
        GameObject camGo = Child(root, "Camera");
        Camera cam = camGo.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 1f;
        cam.nearClipPlane = -10f;
        camGo.AddComponent<UICamera>();
        Panel(root, "UIDisable").AddComponent<UIDisable>().curPanelType = UIManager.UIPanelType.Null;
        return root;
    }

    // The hub panel with every field UIMainTable uses and its "FakeLoading" overlay.
    public static UIMainTable PlaceMainTable(GameObject uiRoot)
    {
        GameObject panel = Panel(uiRoot, "MainTable");
        UIMainTable table = panel.AddComponent<UIMainTable>();
        table.curPanelType = UIManager.UIPanelType.MainTable;
        table.shopBtn = Button(panel, "ShopBtn");
        table.energeyBtn = Button(panel, "EnergyBtn");
        table.cashBtn = Button(panel, "CashBtn");
        table.playerProfileBtn = Button(panel, "PlayerProfileBtn");
        table.patientProfileBtn = Button(panel, "PatientProfileBtn");
        Child(table.patientProfileBtn, "Lock");
        table.moreGameBtn = Button(panel, "MoreGameBtn");
        table.moreGameSprite = table.moreGameBtn.GetComponent<UISprite>();
        table.settingBtn = Button(panel, "SettingBtn");
        table.dailyBonusBtn = Button(panel, "DailyBonusBtn");
        table.saleBtn = Button(panel, "SaleBtn");
        table.saleTimeLabel = Child(table.saleBtn, "SaleTime").AddComponent<UILabel>();
        table.saleBackSprite = table.saleBtn.GetComponent<UISprite>();
        table.saleFontSprite = Child(table.saleBtn, "SaleFont").AddComponent<UISprite>();
        table.ganTanHao = Child(table.playerProfileBtn, "GanTanHao");
        table.ganTanHao.AddComponent<UISprite>();
        table.ganTanHao.AddComponent<Animation>().AddClip(new AnimationClip { name = "GanTanAni" }, "GanTanAni");
        table.energyNumLabel = Child(table.energeyBtn, "EnergyNum").AddComponent<UILabel>();
        table.energyTimeLabel = Child(table.energeyBtn, "EnergyTime").AddComponent<UILabel>();
        table.cashNum = Child(table.cashBtn, "CashNum").AddComponent<UILabel>();
        table.medalSprite = Child(panel, "Medal").AddComponent<UISprite>();
        Panel(panel, "FakeLoading");
        return table;
    }

    // The welcome tutorial's panel: the nurse, her text, the back button and the gestures UITutorial drives.
    public static GameObject TutorialPrefab()
    {
        GameObject prefab = Host.NewPrefab("Tutorial");
        prefab.AddComponent<UIPanel>();
        UITutorial tutorial = prefab.AddComponent<UITutorial>();
        tutorial.backBtn = Button(prefab, "BackBtn");
        tutorial.nurseTweenPos = Child(prefab, "Nurse").AddComponent<TweenPosition>();
        tutorial.textBack = Child(prefab, "TextBack").AddComponent<UISprite>();
        tutorial.textBack.gameObject.AddComponent<TweenPosition>();
        tutorial.tutorialText = Child(tutorial.textBack.gameObject, "Text").AddComponent<UILabel>();
        GameObject click = Child(Child(prefab, "ClickGesture"), "Hand");
        click.AddComponent<UISprite>();
        tutorial.clickGesture = click.AddComponent<TweenScale>();
        tutorial.rightDragGesture = Child(prefab, "RightDragGesture").AddComponent<TweenPosition>();
        tutorial.rightAndLeftGesture = Child(prefab, "RightAndLeftGesture").AddComponent<TweenPosition>();
        tutorial.movStraightGesture = Child(prefab, "MovStraightGesture").AddComponent<TweenPosition>();
        tutorial.leftDragGesture = Child(prefab, "LeftDragGesture").AddComponent<TweenPosition>();
        tutorial.movAroundGesture = Child(Child(prefab, "MovAround"), "MovAroundGesture");
        tutorial.movAroundGesture.AddComponent<UISprite>();
        tutorial.movAroundGesture.AddComponent<Animation>().AddClip(new AnimationClip { name = "MovAroundGesture" }, "MovAroundGesture");
        return prefab;
    }

    // The daily bonus: seven day buttons with their colliders and claimed-marks, the no-network note, the close button.
    public static GameObject DailyBonusPrefab()
    {
        GameObject prefab = Host.NewPrefab("DailyBonus");
        prefab.AddComponent<UIPanel>();
        UIDailyBonus bonus = prefab.AddComponent<UIDailyBonus>();
        GameObject back = Child(prefab, "Back");
        back.AddComponent<TweenScale>();
        bonus.dailyBtnList = new UISprite[7];
        bonus.boxColliderList = new BoxCollider[7];
        bonus.tweenScaleList = new TweenScale[7];
        for (int i = 0; i < 7; i++)
        {
            GameObject day = Button(back, "Day" + (i + 1));
            bonus.dailyBtnList[i] = day.GetComponent<UISprite>();
            bonus.boxColliderList[i] = day.GetComponent<BoxCollider>();
            bonus.tweenScaleList[i] = Child(day, "Got").AddComponent<TweenScale>();
        }
        bonus.noNetWork = Child(back, "NoNetwork").AddComponent<TweenColor>();
        bonus.crossBtn = Button(back, "CrossBtn");
        bonus.onTableAtlas = Child(prefab, "OnTableAtlas").AddComponent<UIAtlas>();
        bonus.mainTableAtlas = Child(prefab, "MainTableAtlas").AddComponent<UIAtlas>();
        return prefab;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.layer = parent.layer;
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }

    public static GameObject Panel(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<UIPanel>();
        return go;
    }

    // A button as NGUI holds one: a sprite with a box collider (ButtonBase is added by the panel's code).
    public static GameObject Button(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<UISprite>();
        go.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        return go;
    }
}
