using System;
using UnityEngine;

// The start: does the Unity player's part for the first scenes: installs the build's scenes, loads the first one and
// runs frames until the main table is up with its start-up popups, then shows what the player sees.
public static class Program
{
    public static int Main()
    {
        Scenes.Install();
        Host.LoadScene(Scenes.First);
        // up is false when the table did not come up within the limit; the panels and labels are
        // still printed, but the exit code is then 1.
        bool up = Host.RunUntil(() => MainTableUp(), 30f);
        // Half a second more of frames before the UI is read.
        Host.Run(0.5f);

        UIMainTable table = UnityEngine.Object.FindObjectOfType(typeof(UIMainTable)) as UIMainTable;
        Console.WriteLine("Scene: " + Application.loadedLevelName);
        if (table == null) return 1;
        Console.Write("Open panels:");
        // Only direct children of the first UIRoot are listed; a child counts as open when it has
        // a UIPanelFunc and no UIDisable.
        foreach (Transform child in UIRoot.list[0].transform)
        {
            if (child.GetComponent<UIPanelFunc>() != null && child.GetComponent<UIDisable>() == null) Console.Write(" " + child.name);
        }
        Console.WriteLine();
        Console.WriteLine("Cash: " + table.cashNum.text);
        Console.WriteLine("Energy: " + table.energyNumLabel.text);
        return up ? 0 : 1;
    }

    // The main table has left its fake-loading overlay and opened what opens at start-up.
    static bool MainTableUp()
    {
        UIMainTable table = UnityEngine.Object.FindObjectOfType(typeof(UIMainTable)) as UIMainTable;
        return table != null && !table.transform.Find("FakeLoading").gameObject.activeSelf
            && DataManager.Instance != null && !DataManager.Instance.isFirstIn;
    }
}
