using UnityEngine;

// The MainUI scene as the example places it (example/Scenes.cs), started the way the splash starts it, and bare panels
// (a UIPanel and the panels' base script, which closes on Escape) for the ones a test only opens.
public static class MainUIScene
{
    // Loads MainUI and runs until the main table is up and has opened its start-up popups. A returning player has
    // played before (PlayerPrefs "IsFirstPlay" present).
    public static UIMainTable Boot(bool returningPlayer = false)
    {
        Scenes.Install();
        // Only the key's presence marks a returning player, so the value 0 does not matter.
        if (returningPlayer) PlayerPrefs.SetInt("IsFirstPlay", 0);
        Host.LoadScene("MainUI");
        // Waits up to 5 s for the DataManager to exist and to be past its first entry.
        Host.RunUntil(() => DataManager.Instance != null && !DataManager.Instance.isFirstIn, 5f);
        Host.Step();   // the popups start
        return Object.FindObjectOfType(typeof(UIMainTable)) as UIMainTable;
    }

    public static void PutBarePanels(params UIManager.UIPanelType[] types)
    {
        foreach (UIManager.UIPanelType type in types)
        {
            // The prefab is named after the enum value and put under "UIPanel/" plus that same
            // name.
            GameObject prefab = Host.NewPrefab(type.ToString());
            prefab.AddComponent<UIPanel>();
            prefab.AddComponent<UIPanelFunc>();
            Host.PutResource("UIPanel/" + type, prefab);
        }
    }

    // The open panel of that name under the UI root, or null.
    public static GameObject OpenPanel(string name)
    {
        // Only the first UI root is searched, and Find without a slash looks at its direct
        // children only.
        Transform t = UIRoot.list[0].transform.Find(name);
        return t != null ? t.gameObject : null;
    }
}
