/*
 * Builds the Shop and Purchase panel prefabs in code and registers them as Resources under
 * "UIPanel/Shop" and "UIPanel/Purchase", so Install has to run before either panel is opened. Each
 * prefab is a root with UIPanel and its panel script, and the script's inspector fields point at
 * children made under a "Back" child. The grid's ShopLabelManager gets the same scroll view and
 * gesture object as the UIShop, so both scripts work on one hierarchy.
 */
using UnityEngine;

// The Shop panel as its prefab holds it (the three tabs, the close button, the scroll view whose grid carries the
// ShopLabelManager and its eleven ShopCells: Bag shows up to 6 + 5) and the Purchase dialog a cell's Buy opens.
public static class ShopPanel
{
    public static void Install()
    {
        Host.PutResource("UIPanel/Shop", Shop());
        Host.PutResource("UIPanel/Purchase", Purchase());
    }

    static GameObject Shop()
    {
        GameObject prefab = Host.NewPrefab("Shop");
        prefab.AddComponent<UIPanel>();
        UIShop shop = prefab.AddComponent<UIShop>();
        GameObject back = Scenes.Child(prefab, "Back");
        // Only the back gets a TweenScale, and its values are left at their defaults.
        back.AddComponent<TweenScale>();
        shop.supplyBtn = LabelledButton(back, "SupplyBtn").GetComponent<UISprite>();
        shop.toolsBtn = LabelledButton(back, "ToolsBtn").GetComponent<UISprite>();
        shop.bagBtn = LabelledButton(back, "BagBtn").GetComponent<UISprite>();
        shop.crossBtn = Scenes.Button(back, "CrossBtn");
        shop.sbGesture = Scenes.Child(back, "SBGesture");
        GameObject scroll = Scenes.Panel(back, "ScrollView");
        shop.scrollViewPanel = scroll.GetComponent<UIPanel>();
        // The UIScrollView goes on the object Scenes.Panel made, whose UIPanel the shop keeps as
        // scrollViewPanel.
        shop.scrollView = scroll.AddComponent<UIScrollView>();
        shop.scrollView.movement = UIScrollView.Movement.Vertical;

        GameObject grid = Scenes.Child(scroll, "Grid");
        ShopLabelManager cells = grid.AddComponent<ShopLabelManager>();
        shop.shopManagerScript = cells;
        cells.gridScript = grid.AddComponent<UIGrid>();
        cells.gridScript.arrangement = UIGrid.Arrangement.Vertical;
        cells.scrollView = shop.scrollView;
        cells.sbGesture = shop.sbGesture;
        // The cells are named Cell0 to Cell10, and the loop runs to the array length, so changing
        // the array size alone changes how many cells are built.
        cells.shopCellList = new ShopCell[11];
        for (int i = 0; i < cells.shopCellList.Length; i++)
        {
            ShopCell cell = Scenes.Child(grid, "Cell" + i).AddComponent<ShopCell>();
            cell.buyBtn = LabelledButton(cell.gameObject, "BuyBtn");
            cell.toolSprite = Scenes.Child(cell.gameObject, "Tool").AddComponent<UISprite>();
            // The remaining-count label sits one level deeper, at Remain/Num, unlike the cell's
            // other labels.
            cell.remainNumLabel = Scenes.Child(Scenes.Child(cell.gameObject, "Remain"), "Num").AddComponent<UILabel>();
            cell.toolNameLabel = Scenes.Child(cell.gameObject, "Name").AddComponent<UILabel>();
            cell.toolDescriptionLabel = Scenes.Child(cell.gameObject, "Description").AddComponent<UILabel>();
            cells.shopCellList[i] = cell;
        }
        return prefab;
    }

    static GameObject Purchase()
    {
        GameObject prefab = Host.NewPrefab("Purchase");
        prefab.AddComponent<UIPanel>();
        UIPurchase purchase = prefab.AddComponent<UIPurchase>();
        GameObject back = Scenes.Child(prefab, "Back");
        back.AddComponent<TweenScale>();
        purchase.plusBtn = Scenes.Button(back, "PlusBtn");
        purchase.minusBtn = Scenes.Button(back, "MinusBtn");
        purchase.cancelBtn = Scenes.Button(back, "CancelBtn");
        // Only Confirm gets a "Label" child with a UILabel; plus, minus and cancel are bare
        // buttons.
        purchase.confirmBtn = LabelledButton(back, "ConfirmBtn");
        purchase.toolSprite = Scenes.Child(back, "Tool").AddComponent<UISprite>();
        purchase.numLabel = Scenes.Child(back, "Num").AddComponent<UILabel>();
        purchase.priceLabel = Scenes.Child(back, "Price").AddComponent<UILabel>();
        return prefab;
    }

    // A button whose child(0) is its label.
    public static GameObject LabelledButton(GameObject parent, string name)
    {
        GameObject button = Scenes.Button(parent, name);
        // The label is added after Scenes.Button returns, so it is child(0) only if that helper
        // adds no children of its own.
        Scenes.Child(button, "Label").AddComponent<UILabel>();
        return button;
    }
}
