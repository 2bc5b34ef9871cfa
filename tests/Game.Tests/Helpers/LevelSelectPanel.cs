using UnityEngine;

// The LevelSelect panel as its prefab holds it: the clipped scroll view (SetScrollViewPos, a page of 450 px, shown
// from offset 9) with a grid of the three recycled LevelCells, each with its four SingleLevels and text sprites;
// the cross button, the total-stars label and the page-swipe finger.
public static class LevelSelectPanel
{
    public static void Put()
    {
        GameObject prefab = Host.NewPrefab("LevelSelect");
        prefab.AddComponent<UIPanel>();
        UILevelSelect select = prefab.AddComponent<UILevelSelect>();
        select.curPanelType = UIManager.UIPanelType.LevelSelect;
        select.crossBtn = Scenes.Button(prefab, "CrossBtn");
        select.totalStarNumLabel = Scenes.Child(prefab, "TotalStar").AddComponent<UILabel>();
        GameObject finger = Scenes.Child(prefab, "FirstPageFinger");
        finger.AddComponent<UISprite>();
        select.firstPageFinger = finger.AddComponent<TweenPosition>();

        GameObject view = Scenes.Panel(prefab, "ScrollView");
        select.scrollView = view.GetComponent<UIPanel>();
        select.scrollView.baseClipRegion = new Vector4(0f, 0f, 450f, 600f);
        view.transform.localPosition = new Vector3(-9f, 0f, 0f);
        select.scrollView.clipOffset = new Vector2(9f, 0f);
        view.AddComponent<UIScrollView>();
        select.setScrollPos = view.AddComponent<SetScrollViewPos>();
        select.setScrollPos.levelSelect = select;

        GameObject grid = Scenes.Child(view, "Grid");
        select.levelGrid = grid.AddComponent<UIGrid>();
        select.levelGrid.cellWidth = 450f;
        select.levelContainerList = new System.Collections.Generic.List<LevelCell>();
        for (int c = 0; c < 3; c++)
        {
            GameObject cellGo = Scenes.Child(grid, "Cell" + c);
            cellGo.transform.localPosition = new Vector3(450f * c, 0f, 0f);
            Scenes.Child(cellGo, "Tutorial").AddComponent<UILabel>();
            LevelCell cell = cellGo.AddComponent<LevelCell>();
            cell.singleLevelList = new System.Collections.Generic.List<SingleLevel>();
            cell.textSpriteList = new System.Collections.Generic.List<UISprite>();
            for (int i = 0; i < 4; i++)
            {
                cell.singleLevelList.Add(Level(cellGo, "Level" + i));
                cell.textSpriteList.Add(Scenes.Child(cellGo, "Text" + i).AddComponent<UISprite>());
            }
            select.levelContainerList.Add(cell);
        }
        Host.PutResource("UIPanel/LevelSelect", prefab);
    }

    static SingleLevel Level(GameObject cell, string name)
    {
        GameObject go = Scenes.Child(cell, name);
        SingleLevel level = go.AddComponent<SingleLevel>();
        level.levelPic = Scenes.Child(go, "Pic").AddComponent<UISprite>();
        level.subLevelPic = Scenes.Child(go, "SubPic").AddComponent<UISprite>();
        level.btnBoxCollider = Scenes.Button(go, "Btn").GetComponent<BoxCollider>();
        level.stars = new UISprite[3];
        for (int i = 0; i < 3; i++) level.stars[i] = Scenes.Child(go, "Star" + i).AddComponent<UISprite>();
        level.lockSprite = Scenes.Child(go, "Lock").AddComponent<UISprite>();
        Scenes.Child(level.lockSprite.gameObject, "StarNum").AddComponent<UILabel>();
        level.levelIndexLabel = Scenes.Child(go, "Index").AddComponent<UILabel>();
        return level;
    }

    // The cell of that level on the page the clipped scroll view shows.
    public static SingleLevel Shown(int levelIndex)
    {
        UILevelSelect select = Object.FindObjectOfType(typeof(UILevelSelect)) as UILevelSelect;
        int page = Mathf.RoundToInt((select.scrollView.clipOffset.x - 9f) / 450f);
        foreach (SingleLevel level in select.levelContainerList[page].singleLevelList)
            if (level.Index == levelIndex && level.gameObject.activeInHierarchy) return level;
        return null;
    }

    public static bool Locked(SingleLevel level) { return level.lockSprite.gameObject.activeSelf; }

    public static string StarsNeeded(SingleLevel level) { return level.lockSprite.transform.GetChild(0).GetComponent<UILabel>().text; }
}
