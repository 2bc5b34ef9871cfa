using UnityEngine;

// The Warning panel as its prefab holds it: the cross, Shop and Continue buttons and a grid of five tool icons.
public static class WarningPanel
{
    public static void Put()
    {
        GameObject prefab = Host.NewPrefab("Warning");
        prefab.AddComponent<UIPanel>();
        UIWarning warning = prefab.AddComponent<UIWarning>();
        // The type is set here, so UIManager can tell which panel this is.
        warning.curPanelType = UIManager.UIPanelType.Warning;
        warning.crossBtn = Scenes.Button(prefab, "CrossBtn");
        warning.shopBtn = Scenes.Button(prefab, "ShopBtn");
        warning.continueBtn = Scenes.Button(prefab, "ContinueBtn");
        GameObject grid = Scenes.Child(prefab, "Grid");
        warning.grid = grid.AddComponent<UIGrid>();
        // There are exactly five icons, Tool0 to Tool4. A test reading index 5 would throw.
        warning.unavailableSprite = new UISprite[5];
        for (int i = 0; i < 5; i++) warning.unavailableSprite[i] = Scenes.Child(grid, "Tool" + i).AddComponent<UISprite>();
        Host.PutResource("UIPanel/Warning", prefab);
    }
}
