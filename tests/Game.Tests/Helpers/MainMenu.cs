using UnityEngine;

// MainUI as the example places it (MainUIScene), with the panels the level jobs open, and stubs of the level scenes.
public static class MainMenu
{
    // A player back on another day: past the welcome tutorial and today's bonus taken, so nothing pops up.
    public static void ReturningPlayer()
    {
        PlayerPrefs.SetInt("IsFirstBackMainTable", 0);
        PlayerPrefs.SetString("LastGetBonusDay", DataManager.TimeSec.Today.ToString());
    }

    public static UIMainTable Open()
    {
        LevelSelectPanel.Put();
        NoticePanel.Put();
        WarningPanel.Put();
        MainUIScene.PutBarePanels(UIManager.UIPanelType.Energy, UIManager.UIPanelType.Cash,
            UIManager.UIPanelType.PlayerProfile, UIManager.UIPanelType.Shop);
        return MainUIScene.Boot(true);
    }

    // Taps the patient-profile button and runs until the level select has laid out its pages.
    public static UILevelSelect OpenLevelSelect(UIMainTable table)
    {
        NGUIHost.Tap(table.patientProfileBtn);
        Host.Run(0.6f);
        return Object.FindObjectOfType(typeof(UILevelSelect)) as UILevelSelect;
    }

    // A level scene as a stub that shows it was loaded.
    public static void StubLevelScene(string name)
    {
        Host.Place(name, () => new GameObject(name + "Stub"));
    }
}
