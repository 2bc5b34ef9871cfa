using UnityEngine;
using static OperationScene;

// The panels an operation opens over the Playing panel, as their prefabs under Resources "UIPanel/<Type>" hold them:
// Pause, GiveUpComfirm, GameWin and GameFail (UIFinish), SBAdvice, SBConfirm (UISBWarning) and the nurse's SBTutorial.
public static class PlayingPanels
{
    /// <summary>
    /// Back(type) loads what Prefab(type) registered, so in each statement below Prefab must come
    /// first. C# evaluates arguments left to right, which keeps that order.
    /// </summary>
    public static void Install()
    {
        // The field names go in as one space-separated string. Each must match the script's field
        // name exactly.
        Fields(Prefab<UIPause>("Pause"), Back("Pause"), "resumeBtn settingBtn giveUpBtn");
        Fields(Prefab<UIGiveUpConfirm>("GiveUpComfirm"), Back("GiveUpComfirm"), "yesBtn noBtn");
        foreach (string type in new[] { "GameWin", "GameFail" })
        {
            UIFinish finish = Prefab<UIFinish>(type);
            finish.paper = Back(type);
            finish.paper.name = "Paper";
            Fields(finish, finish.paper, "okBtn tryAgainBtn homeBtn lifeRemainLabel errorLabel timeCostLabel rewardValLabel");
            // There are exactly three stars, Star0 to Star2, on the paper.
            finish.starList = new UISprite[3];
            for (int i = 0; i < 3; i++)
            {
                finish.starList[i] = Widget<UISprite>(finish.paper, "Star" + i);
                Animation star = finish.starList[i].gameObject.AddComponent<Animation>();
                // Each star plays its clip only when asked, not when the panel wakes.
                star.playAutomatically = false;
                star.AddClip("Star", 0.3f);
            }
        }
        foreach (string type in new[] { "SBAdvice", "SBConfirm" })
        {
            // SBConfirm carries UISBWarning, not a script of its own name. Both panels get YesBtn
            // and NoBtn under their back.
            if (type == "SBAdvice") Prefab<UISBAdvice>(type); else Prefab<UISBWarning>(type);
            Scenes.Button(Back(type), "YesBtn");
            Scenes.Button(Back(type), "NoBtn");
        }

        // the nurse's advice, with the children UISBTutorial.Init finds by name
        UISBTutorial sb = Prefab<UISBTutorial>("SBTutorial");
        GameObject go = sb.gameObject;
        sb.backSprite = Back("SBTutorial").AddComponent<UISprite>();
        foreach (string btn in new[] { "BackBtn", "CamBtn", "CaseBtn", "CancelBtn", "ProfileCrossBtn", "ShopBtn" })
            Scenes.Button(go, btn);
        // ShopBtn must exist first, which is why this Find comes after the button loop.
        sb.shopBtn = go.transform.Find("ShopBtn").gameObject;
        Tween<TweenPosition>(Widget<UISprite>(go, "Nurse").gameObject);
        GameObject text = Widget<UISprite>(go, "Sprite").gameObject;
        Tween<TweenPosition>(text);
        Widget<UILabel>(text, "Label");
        Tween<TweenAlpha>(Widget<UISprite>(go, "RedArea").gameObject);
        GameObject finger = Child(go, "Finger");
        Tween<TweenPosition>(Child(finger, "Left"));
        Tween<TweenPosition>(Child(finger, "Right"));
        Child(go, "OneFinger");
    }

    // A panel prefab: UIPanel and its script; its first child, the back, pops in with a TweenScale.
    static T Prefab<T>(string type) where T : UIPanelFunc
    {
        GameObject prefab = Host.NewPrefab(type);
        prefab.AddComponent<UIPanel>();
        Tween<TweenScale>(Child(prefab, "Back"));
        Host.PutResource("UIPanel/" + type, prefab);
        return prefab.AddComponent<T>();
    }

    /// <summary>
    /// This is child 0 of the registered prefab, the "Back" that Prefab created first. With nothing
    /// under "UIPanel/&lt;type&gt;", Resources.Load gives null and this throws.
    /// </summary>
    static GameObject Back(string type) { return ((GameObject)Resources.Load("UIPanel/" + type)).transform.GetChild(0).gameObject; }
}
