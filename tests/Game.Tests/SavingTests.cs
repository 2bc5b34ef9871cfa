/*
 * Progress set on one DataManager is read back by a second DataManager after the host is reset
 * with PlayerPrefs kept. StartDataManager places the managers through a deferred call and runs
 * frames before reading Instance.
 */
using UnityEngine;
using Xunit;

public class SavingTests : GameTest
{
    // The managers' object, placed as the first scene places it.
    static DataManager StartDataManager()
    {
        // Placement runs inside the frame loop, so Frames must run before Instance is read.
        Host.Deferred(() => Scenes.PlaceManagers());
        Frames();
        return DataManager.Instance;
    }

    [Fact]
    public void J03_Saving_KeepsProgressAcrossLaunches()
    {
        DataManager first = StartDataManager();
        Assert.Equal(DataManager.MaxEnergyNum, first.EnergyNum);
        // The table sizes read by a fresh save: 48 level types, and 64 entries in each of the
        // per-level lists.
        Assert.Equal(48, first.levelTypeList.Length);
        Assert.Equal(64, first.unlockStarNumList.Count);
        Assert.Equal(64, first.levelTimeList.Count);
        Assert.Equal(64, first.levelBleedingList.Count);

        first.CashNum = 1234;
        first.EnergyNum = 7;
        first.SetLevelStar(5, 2);
        // Setting 2 stars on level 5 writes the key "Unlock-4".
        Assert.True(PlayerPrefs.HasKey("Unlock-4"));

        Host.ResetKeepPrefs();
        DataManager second = StartDataManager();

        // NotSame shows that the values below come from a new instance and not from the old
        // object.
        Assert.NotSame(first, second);
        Assert.Equal(1234, second.CashNum);
        Assert.Equal(7, second.EnergyNum);
        Assert.Equal(2, second.GetLevelStar(5));
        Assert.True(PlayerPrefs.HasKey("Unlock-4"));
    }
}
