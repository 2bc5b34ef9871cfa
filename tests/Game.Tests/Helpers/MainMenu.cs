using UnityEngine;

// MainUI for a returning player with every menu panel (MenuPanels) and the panels of the level jobs; level scenes as stubs.
public static class MainMenu
{
    public static UIMainTable Open()
    {
        // These prefabs have to be in Resources before Boot loads MainUI.
        LevelSelectPanel.Put();
        NoticePanel.Put();
        WarningPanel.Put();
        return MenuPanels.Boot();
    }

    // Taps the patient-profile button and runs until the level select has laid out its pages.
    public static UILevelSelect OpenLevelSelect(UIMainTable table)
    {
        NGUIHost.Tap(table.patientProfileBtn);
        // 0.6 s of frames. If the panel is not open by then, the find returns null.
        Host.Run(0.6f);
        return Object.FindObjectOfType(typeof(UILevelSelect)) as UILevelSelect;
    }

    // A level scene as a stub that shows it was loaded.
    public static void StubLevelScene(string name)
    {
        Host.Place(name, () => new GameObject(name + "Stub"));
    }
}
