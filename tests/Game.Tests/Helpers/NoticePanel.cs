using UnityEngine;

// The Notice panel as its prefab holds it: a back with its open tween, the message label and the Yes and No buttons.
public static class NoticePanel
{
    public static void Put()
    {
        GameObject prefab = Host.NewPrefab("Notice");
        prefab.AddComponent<UIPanel>();
        UINotice notice = prefab.AddComponent<UINotice>();
        notice.curPanelType = UIManager.UIPanelType.Notice;
        // The buttons and label sit under "Back", so the open tween scales them with it.
        GameObject back = Scenes.Child(prefab, "Back");
        back.AddComponent<UISprite>();
        back.AddComponent<TweenScale>();
        notice.noticeLabel = Scenes.Child(back, "Label").AddComponent<UILabel>();
        notice.yesBtn = Scenes.Button(back, "YesBtn");
        notice.noBtn = Scenes.Button(back, "NoBtn");
        // Put under "UIPanel/" plus the panel's name, like the menu panels.
        Host.PutResource("UIPanel/Notice", prefab);
    }
}
