using UnityEngine;

// The SBTutorial panel (the nurse's step advice, UISBTutorial) as its prefab holds it: the children UISBTutorial.Init
// finds by name (the full-screen BackBtn, the sliding Nurse, the text box "Sprite" with its label, the RedArea frame,
// the HUD stand-ins CamBtn, CaseBtn, CancelBtn, ProfileCrossBtn, the two-finger and one-finger gestures) and its
// inspector fields (the shop button, the dark backdrop).
public static class SBTutorialPanel
{
    public static void Put()
    {
        GameObject prefab = Host.NewPrefab("SBTutorial");
        prefab.AddComponent<UIPanel>();
        UISBTutorial sb = prefab.AddComponent<UISBTutorial>();
        sb.backSprite = Scenes.Button(prefab, "BackBtn").GetComponent<UISprite>();
        Scenes.Child(prefab, "Nurse").AddComponent<UISprite>().gameObject.AddComponent<TweenPosition>();
        GameObject box = Scenes.Child(prefab, "Sprite");
        box.AddComponent<UISprite>();
        box.AddComponent<TweenPosition>();
        Scenes.Child(box, "Label").AddComponent<UILabel>();
        Scenes.Child(prefab, "RedArea").AddComponent<UISprite>().gameObject.AddComponent<TweenAlpha>();
        foreach (string name in new[] { "CamBtn", "CaseBtn", "CancelBtn", "ProfileCrossBtn" })
            Scenes.Button(prefab, name);
        GameObject finger = Scenes.Child(prefab, "Finger");
        Scenes.Child(finger, "Left").AddComponent<TweenPosition>();
        Scenes.Child(finger, "Right").AddComponent<TweenPosition>();
        Scenes.Child(prefab, "OneFinger").AddComponent<UISprite>();
        sb.shopBtn = Scenes.Button(prefab, "ShopBtn");
        foreach (UITweener tween in prefab.GetComponentsInChildren<UITweener>(true)) tween.enabled = false;
        Host.PutResource("UIPanel/SBTutorial", prefab);
    }

    public static string Text { get { return UISBTutorial.Instance.transform.Find("Sprite").GetChild(0).GetComponent<UILabel>().text; } }

    public static GameObject Find(string name) { return UISBTutorial.Instance.transform.Find(name).gameObject; }
}
