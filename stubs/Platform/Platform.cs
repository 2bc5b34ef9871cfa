// Stand-in for the native platform bridge (ads, Flurry analytics, in-app billing, store rating, server time): no ad is
// ever ready or shown, analytics calls write a log line, billing answers unpaid (nothing is granted), the clock is the
// machine's.
using System;
using UnityEngine;

public class Platform : MonoBehaviour
{
    static Platform instance;

    // The bridge object: the one placed in a scene, else one made on first use and kept across scene loads.
    public static Platform Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("Platform");
                instance = go.AddComponent<Platform>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }

    // The five tools of the limited-time sale, in the order UISale reads them (index 4 - curSaleIndex, bought with
    // Billing(9 + index)): the premium scalpel, narcosis needle, forceps, styptic spray and gauze (shop sprites).
    public static string[] saleToolName = { "shoushudao_01", "mazuizhen", "haimianqian_01", "penhu", "shabu_01" };
    public static string[] saleToolDes =
    {
        "Premium Scalpel: clean, quick incisions",
        "Narcosis Needle: puts the patient under at once",
        "Forceps: picks up swabs and foreign bodies",
        "Styptic Spray: stops bleeding on contact",
        "Gauze: soaks up blood in one wipe",
    };

    Action exitClosedListener;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    // Kept for when the exit ad closes; no ad ever shows here, so it is never called (the Exit panel's own
    // buttons close it).
    public void RegisterFullScreenExitClosedListener(Action listener) { exitClosedListener = listener; }

    static void Log(string what) { Debug.Log("Platform: " + what); }

    // ---- ads: none is ever ready or showing ----
    public static void ShowFeatureView() { }
    public static void HideFeatureView() { }
    public static void ShowFullScreenSmall() { }
    public static void HideFullScreenSmall() { }
    public static void ShowFullScreenExitSmall() { }
    public static bool IsFullScreenSmallReady() { return false; }
    public static bool IsFullScreenSmallShowing() { return false; }
    // Seconds left before the start-up ad may show; below 0: there is none to wait for.
    public static long GetTimeLeft() { return -1; }

    // ---- store ----
    public static void ShowMoreGames() { Log("more games: no store here"); }
    public static void Rating() { Log("rating: no store here"); }
    public static void Billing(int index) { Log("billing " + index + ": billing unavailable, nothing granted"); }

    // ---- device and clock ----
    public static bool IsNetworkAccess() { return true; }
    public static bool IsMultiTouchSupported() { return true; }
    // The machine's clock in seconds, counted as DataManager.TimeSec.LocalTime counts it.
    public static long GetServerTime() { return DateTime.Now.Ticks / 10000000; }

    // ---- analytics: a log line each ----
    public static void Flurry_LevelStart(int level) { Log("Flurry LevelStart " + level); }
    public static void Flurry_LevelFirstPlay(int level) { Log("Flurry LevelFirstPlay " + level); }
    public static void Flurry_LevelFirstWin(int level) { Log("Flurry LevelFirstWin " + level); }
    public static void Flurry_LevelComplete(int level) { Log("Flurry LevelComplete " + level); }
    public static void Flurry_LevelUncomplete(int level) { Log("Flurry LevelUncomplete " + level); }
    public static void Flurry_LevelFail(int level) { Log("Flurry LevelFail " + level); }
    public static void Flurry_LevelPause(int level) { Log("Flurry LevelPause " + level); }
    public static void Flurry_SpecialKnife(int level) { Log("Flurry SpecialKnife " + level); }
    public static void Flurry_AbandonAdvice(int level) { Log("Flurry AbandonAdvice " + level); }
    public static void Flurry_WastData(int level, int adviceIndex) { Log("Flurry WastData " + level + " " + adviceIndex); }
    public static void Flurry_TutorialStep(string step) { Log("Flurry TutorialStep " + step); }
    public static void Flurry_LTOShow(int index) { Log("Flurry LTOShow " + index); }
    public static void Flurry_LTOBuy(int index) { Log("Flurry LTOBuy " + index); }
    public static void Flurry_DailyBonus(int day) { Log("Flurry DailyBonus " + day); }
    public static void Flurry_Achievement(AchievementMgr.AchievementType type) { Log("Flurry Achievement " + type); }
    public static void Flurry_BuyScalpel(int num) { Log("Flurry BuyScalpel " + num); }
    public static void Flurry_BuyForceps(int num) { Log("Flurry BuyForceps " + num); }
    public static void Flurry_BuyGauze(int num) { Log("Flurry BuyGauze " + num); }
    public static void Flurry_BuyStyptic(int num) { Log("Flurry BuyStyptic " + num); }
    public static void Flurry_BuyNarcotic(int num) { Log("Flurry BuyNarcotic " + num); }
    public static void Flurry_BuyEpinephrine(int num) { Log("Flurry BuyEpinephrine " + num); }
    public static void Flurry_BuySaw(int num) { Log("Flurry BuySaw " + num); }
    public static void Flurry_BuyDrill(int num) { Log("Flurry BuyDrill " + num); }
}
