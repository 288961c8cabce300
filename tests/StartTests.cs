/*
 * Checks startup: the splash moves on to the intro scene with its play panel, every scene listed
 * runs thirty seconds without exceptions or a scene change, and the intro scene recounts a galaxy
 * whose planet total is zero.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashLoadsTheStartScreen()
    {
        Harness.Boot();
        Assert.Equal("0splash", Engine.CurrentScene);
        string screen = Harness.Do("wait 5", "show");
        Assert.Equal("1intro", Engine.CurrentScene);
        Assert.Contains("PanelPlay", screen);
        Assert.NotNull(Harness.Manager<PuzzleManagerStartScreen>());
        Harness.NoExceptions();
    }

    [Theory]
    [InlineData("1intro")]
    [InlineData("2levelselect")]
    [InlineData("3game")]
    [InlineData("4system")]
    [InlineData("bigship")]
    [InlineData("inventory")]
    public void EachSceneRunsThirtySeconds(string scene)
    {
        Harness.Boot(scene);
        Harness.Do("wait 30");
        Assert.Equal(scene, Engine.CurrentScene);
        Harness.NoExceptions();
    }

    [Fact]
    public void StartScreenCountsAGalaxyLeftWithoutACount()
    {
        Harness.Boot("1intro");
        Assert.True(StateManager.Instance.getTotalPlanetNumber(0) > 0);
        // Galaxy 2's total is zeroed after boot; three seconds in the intro scene must leave it
        // positive again.
        StateManager.Instance.setTotalPlanetNumber(2, 0);
        Harness.Do("wait 3");
        Assert.True(StateManager.Instance.getTotalPlanetNumber(2) > 0);
        Harness.NoExceptions();
    }
}
