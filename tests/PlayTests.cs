// Playing a planet from the player's start: win by drags, loss by energy, the in-game menus, the
// tutorial, the puzzle of the day, the demo limit and ads.
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test plays from the player's scenes and reads its results from PuzzleManager labels and
/// StateManager fields. Some reboot with fresh false to check what was written to prefs.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// Formats with the invariant culture so coordinates in command text always use '.' as the
    /// decimal separator, whatever the machine's locale.
    /// </summary>
    static string F(float f) => f.ToString(CultureInfo.InvariantCulture);

    /// <summary>Covers the frame as RulesTests does: every shape at its place in the frame, frozen.</summary>
    static void PlaceAll(PuzzleGenerate gen)
    {
        foreach (GameObject shape in gen.shapes)
        {
            // Every shape goes to the same getPositionInFrame point with no rotation. FreezeAll is
            // the state that PowerUpTests.Placed counts as placed.
            shape.transform.position = gen.getPositionInFrame();
            shape.transform.rotation = Quaternion.identity;
            shape.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        }
    }

    [Fact]
    public void PlanetIsWonByDraggingItsShapesAndTheResultIsSaved()
    {
        Harness.Boot();
        Harness.Do("wait 3", "call pickDifficulty", "wait 3", "tap Planets/0", "wait 5");
        Assert.Equal("3game", Engine.CurrentScene);
        PuzzleGenerate gen = Harness.Manager<PuzzleGenerate>();
        PuzzleManager manager = Harness.Manager<PuzzleManager>();
        Vector3 home = gen.getPositionInFrame();   // the finger holds a shape half a unit above its position
        // a shape released over a loose one lying on the frame is pushed off: it is dragged again
        for (int pass = 0; pass < 3; pass++)
            foreach (GameObject shape in gen.shapes.Where(s => s.GetComponent<Rigidbody>().constraints != RigidbodyConstraints.FreezeAll).ToList())
                Harness.Do("drag /" + shape.name + " " + F(home.x) + " " + F(home.y - 0.5f));
        // The count must equal the number of shapes exactly, one counted drag per shape.
        Assert.Equal(gen.shapes.Count, (int)StateManager.Instance.movesDone);
        // Twenty seconds lets the win run on to the game-over panel and its title.
        Harness.Do("wait 20");
        Assert.StartsWith("Next planet is", manager.labelGameOverTitle.text);
        // stars[0] holds planet 0's stars. labelStar shows the total, which starts at 0 on a fresh
        // prefs file, so here it must equal this planet's stars.
        int stars = StateManager.Instance.stars[0];
        Assert.True(stars > 0);
        Assert.Equal("" + stars, manager.labelStar.text);   // the count rose from 0 by the new stars
        Harness.Do("call nextLevel", "wait 3");
        Assert.Equal("4system", Engine.CurrentScene);
        Harness.NoExceptions();

        // A reboot with the same prefs file must find planet 0 cleared, the same stars and a best
        // time above zero, all written by the win.
        Harness.Boot(fresh: false);
        Harness.Do("wait 3");
        Assert.Equal(1, StateManager.Instance.getTopLevelCleared(0));
        Assert.Equal(stars, StateManager.Instance.stars[0]);
        Assert.True(StateManager.Instance.besttimes[0] > 0);
    }

    [Fact]
    public void PlanetIsLostWhenEnergyRunsOut()
    {
        Harness.Boot("3game");
        Harness.Do("wait 5");
        PuzzleManager manager = Harness.Manager<PuzzleManager>();
        // Statics plus magnets before the loss; the consolation prize must raise this sum.
        int items = StateManager.Instance.availableStatics + StateManager.Instance.availableMagnets;
        // Waiting 1200 seconds without a move is how this test runs the energy out.
        Harness.Do("wait 1200");
        Assert.EndsWith("Out of energy!", manager.labelGameOverTitle.text);
        Assert.Equal("Consolation prize: ", manager.labelExtraReward.text);
        Assert.True(StateManager.Instance.availableStatics + StateManager.Instance.availableMagnets > items);
        Assert.False(manager.buttonNext.activeSelf);
        // A loss hides Next and leaves galaxy 0 with nothing cleared.
        Assert.Equal(0, StateManager.Instance.getTopLevelCleared(0));
        Harness.NoExceptions();
    }

    [Fact]
    public void PauseOptionsAndBuyMoreMenus()
    {
        Harness.Boot("3game");
        Harness.Do("wait 5", "call pause");
        PuzzleManager manager = Harness.Manager<PuzzleManager>();
        Assert.True(manager.panelPause.activeSelf);
        // Pausing freezes Time.time: two waited seconds leave it unchanged, and it moves again
        // only after resume.
        float t = Time.time;
        Harness.Do("wait 2");
        Assert.Equal(t, Time.time);
        Harness.Do("call options", "call switchAudio", "call switchEffect");
        Assert.False(StateManager.Instance.musicOn);
        Assert.False(StateManager.Instance.effectOn);
        Assert.True(manager.btnAudioOff.activeSelf && manager.btnEffectOff.activeSelf);
        Assert.False(SoundManager.instance.AudioSourceMusic.isPlaying);
        Harness.Do("call backOptions", "call resume", "wait 1");
        Assert.True(Time.time > t);
        Assert.Contains("is not active", Harness.Do("call buyMoreItems"));   // the demo hides its buttons
        Assert.False(manager.panelBuyMoreHints.activeSelf);
        // The command layer refuses buyMoreItems while its button is inactive, so the method is
        // called directly.
        manager.buyMoreItems();                                               // as the game-over offer calls it
        Assert.True(manager.panelBuyMoreHints.activeSelf);
        Assert.False(manager.buyButtonPause.activeSelf || manager.buyButtonInGame.activeSelf);   // demo
        Harness.Do("call resume");
        Assert.True(manager.panelInGame.activeSelf);
        Harness.NoExceptions();
    }

    [Fact]
    public void RestartAndQuitAskAreYouSure()
    {
        Harness.Boot("3game");
        Harness.Do("wait 5");
        PuzzleGenerate gen = Harness.Manager<PuzzleGenerate>();
        Vector3 home = gen.getPositionInFrame();
        // One drag sets movesDone to 1. No on the restart question keeps it; Yes restarts the
        // planet and resets it to 0.
        Harness.Do("drag /" + gen.shapes[0].name + " " + F(home.x) + " " + F(home.y - 0.5f));
        Assert.Equal(1f, StateManager.Instance.movesDone);
        PuzzleManager manager = Harness.Manager<PuzzleManager>();
        Harness.Do("call pause", "call askForRestart");
        Assert.True(manager.modalWindowAreyousure.activeSelf);
        Harness.Do("tap ButtonNo");
        Assert.False(manager.modalWindowAreyousure.activeSelf);
        Assert.Equal(1f, StateManager.Instance.movesDone);
        Harness.Do("call askForRestart", "tap ButtonYes", "wait 2");   // the pause panel stays after No
        Assert.Equal(0f, StateManager.Instance.movesDone);
        Assert.True(manager.panelInGame.activeSelf);
        // No on the quit question keeps 3game; Yes then goes to 4system.
        Harness.Do("call pause", "call askForQuitting", "tap ButtonNo", "wait 1.5");
        Assert.Equal("3game", Engine.CurrentScene);
        Harness.Do("call askForQuitting", "tap ButtonYes", "wait 1");
        Assert.Equal("4system", Engine.CurrentScene);
        Harness.NoExceptions();
    }

    [Fact]
    public void TutorialDialogAndInactivityHint()
    {
        Harness.Boot("3game");
        Harness.Do("wait 7");
        PuzzleManager manager = Harness.Manager<PuzzleManager>();
        TweenPosition robot = manager.spriteRobInstructions.GetComponent<TweenPosition>();
        // After seven seconds the robot sprite rests at its tween's "to" x with the first short
        // explanation shown. OK sends it back to the "from" x.
        Assert.Equal(robot.to.x, manager.spriteRobInstructions.transform.localPosition.x);
        Assert.Equal(PuzzleTutorial.shortExp(0), Harness.Manager<PuzzleTutorial>().labelInstructions_Info.text);
        Harness.Do("call OKinstructionsFinished", "wait 1");
        Assert.Equal(robot.from.x, manager.spriteRobInstructions.transform.localPosition.x);
        Assert.Equal("", manager.labelLevel2.text);
        Harness.Do("wait 10");
        // After ten seconds without a move, labelLevel2 must hold one of the first four short
        // explanations.
        Assert.Contains(manager.labelLevel2.text, Enumerable.Range(0, 4).Select(PuzzleTutorial.shortExp));
        Harness.NoExceptions();
    }

    [Fact]
    public void PuzzleOfTheDayPaysAfterAPlanetWonTheSameDayKeepsNoBestTimeAndEndsWhenQuit()
    {
        Harness.Boot("3game");
        Harness.Do("wait 5");
        // Planet 0 is won first so that the puzzle of the day is played after a win on the same
        // day.
        PlaceAll(Harness.Manager<PuzzleGenerate>());
        Harness.Do("wait 20", "call nextLevel", "wait 3", "call backToUniverse", "wait 3", "call puzzleOfTheDay", "wait 5");
        Assert.Equal("3game", Engine.CurrentScene);
        PuzzleManager manager = Harness.Manager<PuzzleManager>();
        Assert.Equal("Puzzle of the day", manager.labelLevel.text);
        // Cloned so the later comparison is against the values from before the daily puzzle, not
        // against the same array.
        float[] bestTimes = (float[])StateManager.Instance.besttimes.Clone();
        PlaceAll(Harness.Manager<PuzzleGenerate>());
        Harness.Do("wait 10");
        Assert.Equal("Puzzle of the day. DONE!", manager.labelGameOverTitle.text);
        Assert.Equal("Daily reward: ", manager.labelExtraReward.text);
        Assert.StartsWith("Time: ", manager.labelGameOverTime.text);
        Assert.Equal(bestTimes, StateManager.Instance.besttimes);
        Harness.Do("call nextLevel", "wait 3");
        Assert.Equal("2levelselect", Engine.CurrentScene);
        // Finishing the daily puzzle returns to 2levelselect and turns isPuzzleOfTheDay off.
        Assert.False(StateManager.Instance.isPuzzleOfTheDay);

        // The daily puzzle is quit partway, then planet 0 is tapped. The normal planet title
        // "PLANET 1 - " plus its name must appear, so the daily mode does not carry into the next
        // level.
        Harness.Do("call puzzleOfTheDay", "wait 5", "call pause", "call askForQuitting", "tap ButtonYes", "wait 3", "tap Planets/0", "wait 5");
        Assert.Equal("PLANET 1 - " + StateManager.Instance.planetNames[0], Harness.Manager<PuzzleManager>().labelLevel.text);
        Harness.NoExceptions();
    }

    [Fact]
    public void NewRankComesOnTheWinThatReachesItOnly()
    {
        Harness.Boot();
        Harness.Do("wait 3");
        StateManager.Instance.topLevelCleared[0] = StateManager.Instance.topLevelCleared[1] = 6;   // the 13th clear reaches rank 2
        // This makes 12 clears in all. Planet index 6 of galaxy 1 is not yet cleared, so winning
        // it is the 13th clear.
        Harness.Do("call pickDifficulty", "wait 3", "call loadGalaxy1", "wait 3", "tap Planets/6", "wait 5");
        PuzzleManager manager = Harness.Manager<PuzzleManager>();
        PlaceAll(Harness.Manager<PuzzleGenerate>());
        Harness.Do("wait 10");
        // The rank panel is up ten seconds after the frame is full; the reward label follows
        // within 14 more seconds.
        Assert.True(manager.panelNewRank.activeSelf);
        Harness.Do("wait 14");
        Assert.StartsWith("New rank reward", manager.labelExtraReward.text);
        Assert.Equal(2, StateManager.Instance.GetRank());
        // restart replays the same, already cleared planet, so this win must bring no new rank
        // reward.
        Harness.Do("call restart", "wait 5");   // replayed: nothing new cleared
        PlaceAll(Harness.Manager<PuzzleGenerate>());
        Harness.Do("wait 24");
        Assert.StartsWith("Next planet is", manager.labelGameOverTitle.text);
        Assert.DoesNotContain("New rank", manager.labelExtraReward.text);
        Harness.NoExceptions();
    }

    [Fact]
    public void DemoStopsAtPlanetEightAndShowsAnAdEveryEightMinutes()
    {
        // The static ad timer is set to 0 by reflection before Boot, so this test measures its
        // eight minutes from a known start.
        typeof(MonetizationManager).GetField("timeSinceAdLastShow", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
        Harness.Boot("4system");
        Harness.Do("wait 3");
        // With seven planets cleared, planet index 7 (the eighth) can be tapped. The demo then
        // shows modalDemoFinished and builds no shapes.
        StateManager.Instance.topLevelCleared[0] = 7;
        Harness.Do("tap Planets/7", "wait 3");
        Assert.Equal("3game", Engine.CurrentScene);
        PuzzleManager manager = Harness.Manager<PuzzleManager>();
        Assert.True(manager.modalDemoFinished.activeSelf);
        Assert.Empty(Harness.Manager<PuzzleGenerate>().shapes);

        Harness.Boot("3game");
        Harness.Do("wait 5");
        PlaceAll(Harness.Manager<PuzzleGenerate>());
        Harness.Do("wait 20");
        Assert.DoesNotContain("Advertisement.Show", Engine.Log);
        // The first win, within the timer, logs no ad. After 480 more seconds (eight minutes) the
        // next win logs Advertisement.Show and opens the buy-more panel.
        Harness.Do("wait 480", "call restart", "wait 5");
        PlaceAll(Harness.Manager<PuzzleGenerate>());
        Harness.Do("wait 20");
        Assert.Contains("Advertisement.Show", Engine.Log);
        Assert.True(Harness.Manager<PuzzleManager>().panelBuyMoreHints.activeSelf);
        Harness.NoExceptions();
    }

    [Fact]
    public void TimeOutAfterAPlanetWonAndLeftShowsItsEmptyStars()
    {
        Harness.Boot("3game");
        Harness.Do("wait 5");
        PlaceAll(Harness.Manager<PuzzleGenerate>());
        Harness.Do("wait 20", "call nextLevel", "wait 3", "tap Planets/1", "wait 5");
        PuzzleManager manager = Harness.Manager<PuzzleManager>();
        // Planet 0 is won, then planet 1 is opened. A movesDone of 100 spends all its energy, so
        // the loss comes two seconds later.
        StateManager.Instance.movesDone = 100;   // energy spent
        Harness.Do("wait 2");
        Assert.EndsWith("Out of energy!", manager.labelGameOverTitle.text);
        // On this loss all three star sprites stay active, and the third shows the empty_star
        // sprite.
        Assert.All(new[] { manager.spriteStar1, manager.spriteStar2, manager.spriteStar3 }, s => Assert.True(s.activeSelf));
        Assert.Equal("empty_star", manager.spriteStar3.GetComponent<UISprite>().spriteName);
        Harness.NoExceptions();
    }

    [Fact]
    public void AHeldShapeStaysATriggerAndIsSolidAgainWhenLetGo()
    {
        Harness.Boot("3game");
        Harness.Do("wait 5");
        // Picks a shape whose renderers are all visible, so the gesture goes to a shape that is on
        // screen.
        GameObject shape = Harness.Manager<PuzzleGenerate>().shapes.First(s => s.GetComponentsInChildren<Renderer>().All(r => r.isVisible));
        // While a twist is under way every tile collider of the shape is a trigger; once the twist
        // ends they are solid again.
        shape.SendMessage("OnTwist", new TwistGesture { Phase = ContinuousGesturePhase.Started });
        Harness.Do("wait 0.2");
        Assert.All(shape.transform.Cast<Transform>().Where(t => t.tag == "tile"), t => Assert.True(t.GetComponent<Collider>().isTrigger));
        shape.SendMessage("OnTwist", new TwistGesture { Phase = ContinuousGesturePhase.Ended });
        Harness.Do("wait 0.2");
        Assert.All(shape.transform.Cast<Transform>().Where(t => t.tag == "tile"), t => Assert.False(t.GetComponent<Collider>().isTrigger));
        Harness.NoExceptions();
    }
}
