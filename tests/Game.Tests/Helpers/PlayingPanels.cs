using UnityEngine;

// The panels an operation opens over the Playing panel, as their prefabs under Resources "UIPanel/<Type>" hold them:
// Pause, GiveUpComfirm, GameWin and GameFail (UIFinish), SBAdvice, SBConfirm (UISBWarning) and the nurse's SBTutorial.
public static class PlayingPanels
{
    public static void Install()
    {
        GameObject back;
        UIPause pause = Prefab<UIPause>("Pause", out back);
        pause.resumeBtn = Scenes.Button(back, "ResumeBtn");
        pause.settingBtn = Scenes.Button(back, "SettingBtn");
        pause.giveUpBtn = Scenes.Button(back, "GiveUpBtn");

        UIGiveUpConfirm giveUp = Prefab<UIGiveUpConfirm>("GiveUpComfirm", out back);
        giveUp.yesBtn = Scenes.Button(back, "YesBtn");
        giveUp.noBtn = Scenes.Button(back, "NoBtn");

        Finish("GameWin");
        Finish("GameFail");

        Prefab<UISBAdvice>("SBAdvice", out back);
        Scenes.Button(back, "YesBtn");
        Scenes.Button(back, "NoBtn");
        Prefab<UISBWarning>("SBConfirm", out back);
        Scenes.Button(back, "YesBtn");
        Scenes.Button(back, "NoBtn");

        SBTutorial();
    }

    // A panel prefab: UIPanel and its script, its first child the back that pops in with a TweenScale.
    static T Prefab<T>(string type, out GameObject back) where T : UIPanelFunc
    {
        GameObject prefab = Host.NewPrefab(type);
        prefab.AddComponent<UIPanel>();
        T panel = prefab.AddComponent<T>();
        back = Scenes.Child(prefab, "Back");
        back.AddComponent<TweenScale>().enabled = false;
        Host.PutResource("UIPanel/" + type, prefab);
        return panel;
    }

    // UIFinish serves GameWin and GameFail: the paper, the three buttons, the four result labels, three stars.
    static void Finish(string type)
    {
        GameObject back;
        UIFinish finish = Prefab<UIFinish>(type, out back);
        back.name = "Paper";
        finish.paper = back;
        finish.okBtn = Scenes.Button(back, "OkBtn");
        finish.tryAgainBtn = Scenes.Button(back, "TryAgainBtn");
        finish.homeBtn = Scenes.Button(back, "HomeBtn");
        finish.lifeRemainLabel = Scenes.Child(back, "LifeRemain").AddComponent<UILabel>();
        finish.errorLabel = Scenes.Child(back, "Error").AddComponent<UILabel>();
        finish.timeCostLabel = Scenes.Child(back, "TimeCost").AddComponent<UILabel>();
        finish.rewardValLabel = Scenes.Child(back, "Reward").AddComponent<UILabel>();
        finish.starList = new UISprite[3];
        for (int i = 0; i < 3; i++)
        {
            finish.starList[i] = Scenes.Child(back, "Star" + i).AddComponent<UISprite>();
            Animation star = finish.starList[i].gameObject.AddComponent<Animation>();
            star.playAutomatically = false;
            star.AddClip("Star", 0.3f);
        }
    }

    // The nurse's advice panel with the children UISBTutorial.Init finds by name.
    static void SBTutorial()
    {
        GameObject prefab = Host.NewPrefab("SBTutorial");
        prefab.AddComponent<UIPanel>();
        UISBTutorial sb = prefab.AddComponent<UISBTutorial>();
        sb.backSprite = Scenes.Child(prefab, "Back").AddComponent<UISprite>();
        Scenes.Button(prefab, "BackBtn");
        Scenes.Child(prefab, "Nurse").AddComponent<UISprite>().gameObject.AddComponent<TweenPosition>().enabled = false;
        GameObject text = Scenes.Child(prefab, "Sprite");
        text.AddComponent<UISprite>();
        text.AddComponent<TweenPosition>().enabled = false;
        Scenes.Child(text, "Label").AddComponent<UILabel>();
        Scenes.Child(prefab, "RedArea").AddComponent<UISprite>().gameObject.AddComponent<TweenAlpha>().enabled = false;
        foreach (string btn in new[] { "CamBtn", "CaseBtn", "CancelBtn", "ProfileCrossBtn" })
            Scenes.Button(prefab, btn);
        sb.shopBtn = Scenes.Button(prefab, "ShopBtn");
        GameObject finger = Scenes.Child(prefab, "Finger");
        Scenes.Child(finger, "Left").AddComponent<TweenPosition>().enabled = false;
        Scenes.Child(finger, "Right").AddComponent<TweenPosition>().enabled = false;
        Scenes.Child(prefab, "OneFinger");
        Host.PutResource("UIPanel/SBTutorial", prefab);
    }
}
