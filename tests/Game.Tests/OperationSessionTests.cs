using UnityEngine;
using Xunit;

public class OperationSessionTests : GameTest
{
    [Fact]
    public void J26_Session_HealthDrainsAndTimerRuns()
    {
        OperationScene.Enter("OperationScence", 5);
        UIPlaying p = UIPlaying.Instance;
        Assert.Equal("OperationScence", Application.loadedLevelName);
        p.OnProfileCrossBtnClick();
        p.LoseHealthVal = 100;
        Host.Run(1f);
        Assert.InRange(p.CurHalth, 3850f, 3950f);
    }
}
