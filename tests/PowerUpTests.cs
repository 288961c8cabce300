/*
 * Tests the magnet, the plasma torch (the statics count) and the spaceship in the game scene, with
 * their explanation panel and the auto-hiding button bar. Play boots 3game, sets the magnet and
 * spaceship counts on StateManager, then calls processIAP before any power-up is used. Placed
 * counts the shapes whose rigidbody is frozen on all axes, which is how these tests tell that a
 * shape sits in the frame. What was spent is checked both on StateManager and in the saved
 * PlayerPrefs keys.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerUpTests
{
    /// <summary>
    /// The counts are set after the five-second wait, once the scene has a StateManager instance.
    /// processIAP runs after the change and before any power-up call.
    /// </summary>
    static PuzzleGenerate Play(int magnets, int spaceships)
    {
        Harness.Boot("3game");
        Harness.Do("wait 5");
        StateManager.Instance.availableMagnets = magnets;
        StateManager.Instance.availableSpaceship = spaceships;
        Harness.Do("call processIAP");
        return Harness.Manager<PuzzleGenerate>();
    }

    static int Placed(PuzzleGenerate gen) =>
        gen.shapes.Count(s => s.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezeAll);

    [Fact]
    public void MagnetPutsAWholeShapeInItsPlaceOnAFirstVisitsPlanet()
    {
        Harness.Boot();
        Harness.Do("wait 3");
        StateManager.Instance.availableMagnets = 2;
        Harness.Do("call pickDifficulty", "wait 3", "tap Planets/0", "wait 5");
        PuzzleGenerate gen = Harness.Manager<PuzzleGenerate>();
        // One magnet raises the placed count by one and LabelMagnets from 2 to 1. The saved
        // availableHints key then reads 1.
        int placed = Placed(gen);
        Assert.Contains("effect: magnetUsed", Harness.Do("call magnets", "show"));
        Assert.Contains("label LabelMagnets: 1", Harness.Do("wait 1.5", "show"));
        Assert.Equal(placed + 1, Placed(gen));
        // The cast to Vector2 drops z, so only x and y are compared with the frame point.
        Assert.All(gen.shapes.Where(s => s.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezeAll),
                   s => Assert.True(((Vector2)(s.transform.position - gen.getPositionInFrame())).magnitude < 0.01f));   // in the frame's plane
        Assert.Equal(1, PlayerPrefs.GetInt("availableHints"));
        Harness.NoExceptions();
    }

    [Fact]
    public void PlasmaTorchCutsOneTileIntoPlaceAndTheTileTakesGestures()
    {
        PuzzleGenerate gen = Play(0, 0);
        // The torch adds a new one-tile shape at the end of shapes. A twist while it flies in must
        // not stop it ending frozen, and the saved statics count drops by one.
        int shapes = gen.shapes.Count, statics = StateManager.Instance.availableStatics;
        Assert.Contains("effect: staticUsed", Harness.Do("call statics", "wait 0.3", "show"));
        GameObject cut = gen.shapes.Last();
        Assert.Equal(shapes + 1, gen.shapes.Count);
        Assert.Single(cut.GetComponentsInChildren<PuzzleTile>());
        Harness.Do("twist " + cut.name + " 90", "wait 1.5");   // a gesture while the tile flies in
        Assert.Equal(RigidbodyConstraints.FreezeAll, cut.GetComponent<Rigidbody>().constraints);
        Assert.Equal(statics - 1, PlayerPrefs.GetInt("availableStatics"));
        Harness.NoExceptions();
    }

    [Fact]
    public void SpaceshipPutsThreeShapesInPlace()
    {
        PuzzleGenerate gen = Play(0, 1);
        // The spaceship places min(3, loose) shapes: with 2 loose shapes it places 2.
        int placed = Placed(gen), loose = gen.shapes.Count - placed;
        Assert.Contains("effect: flyingAway", Harness.Do("call spaceship", "show"));
        Harness.Do("wait 3");
        Assert.Equal(placed + Mathf.Min(3, loose), Placed(gen));
        Assert.Equal(0, PlayerPrefs.GetInt("availableSpaceship"));
        Harness.NoExceptions();
    }

    [Fact]
    public void NoneSpentAtZeroASecondOnlyFailsAndNoFinishWhileOneRuns()
    {
        PuzzleGenerate gen = Play(0, 0);
        PuzzlePowerUps powerUps = Harness.Manager<PuzzlePowerUps>();
        // At a count of 0, calling the methods directly does nothing: isHelping stays false, no
        // fail effect plays and both counts stay 0.
        powerUps.magnets();   // their buttons are hidden at 0
        powerUps.spaceship();
        string screen = Harness.Do("show");
        Assert.False(powerUps.isHelping);
        Assert.DoesNotContain("effect: fail", screen);
        Assert.Equal(0, StateManager.Instance.availableMagnets + StateManager.Instance.availableSpaceship);

        StateManager.Instance.availableMagnets = 10;
        StateManager.Instance.availableSpaceship = 1;
        Harness.Do("call processIAP");
        int statics = StateManager.Instance.availableStatics;
        // While the magnet runs, the torch and spaceship calls only play the fail effect. Only one
        // magnet is spent (10 to 9); statics and spaceship are unchanged.
        Assert.Contains("effect: fail", Harness.Do("call magnets", "call statics", "call spaceship", "show"));
        Harness.Do("wait 1.5");
        Assert.Equal(statics, StateManager.Instance.availableStatics);
        Assert.Equal(9, StateManager.Instance.availableMagnets);
        Assert.Equal(1, StateManager.Instance.availableSpaceship);

        while (gen.shapes.Count - Placed(gen) > 1) Harness.Do("call magnets", "wait 1.5");
        // Magnets are used until one loose shape is left, and the spaceship places it. The frame
        // is full before isEndLevel turns true, and the congratulations appear two seconds later.
        Harness.Do("call spaceship", "wait 1.6");
        Assert.Equal(gen.shapes.Count, Placed(gen));   // the frame is full while the ship still flies
        Assert.False(StateManager.Instance.isEndLevel);
        Assert.Contains("LabelCongrats", Harness.Do("wait 2", "show"));
        Assert.True(StateManager.Instance.isEndLevel);
        Assert.Contains("PanelGameOver", Harness.Do("wait 10", "show"));
        Harness.NoExceptions();
    }
    [Fact]
    public void ExplanationsToggleAndMoveThePictureAndTheBarHidesAndShows()
    {
        Play(1, 1);
        UIRect.AnchorPoint left = Engine.Find("TextureExplanation").GetComponent<UITexture>().leftAnchor;
        // Calling showExplanationMagnet a second time hides the explanation. The spaceship text
        // moves the picture's left anchor past the magnet's offset, the torch text moves it below.
        Assert.Contains("LabelExplanation: Magnet", Harness.Do("call showExplanationMagnet", "show"));
        int magnetAt = left.absolute;
        Assert.DoesNotContain("LabelExplanation", Harness.Do("call showExplanationMagnet", "show"));
        Assert.Contains("LabelExplanation: Call for a rescue", Harness.Do("call showExplanationSpaceship", "show"));
        Assert.True(left.absolute > magnetAt);
        Assert.Contains("LabelExplanation: Plasma torch", Harness.Do("call showExplanationMagmaTorch", "show"));
        Assert.True(left.absolute < magnetAt);

        Transform magnet = Engine.Find("ButtonMagnet").transform;
        float shown = magnet.localPosition.y;
        // hideMe slides the magnet button down, and showMe brings it back to exactly the same y.
        Harness.Do("call hideMe", "wait 0.5");
        Assert.True(magnet.localPosition.y < shown);
        Harness.Do("call showMe", "wait 0.5");
        Assert.Equal(shown, magnet.localPosition.y);

        // a bar of four buttons, the second without a slide: the other three slide
        GameObject bar = new GameObject("Bar");
        // The bar holds copies of the magnet button, with a plain "Gap" object second. The
        // component is added after the children, and a 0.1 s wait comes before hideMe. Child 3,
        // the last copy, is the one checked.
        foreach (bool slides in new[] { true, false, true, true })
            (slides ? Object.Instantiate(magnet.gameObject) : new GameObject("Gap")).transform.parent = bar.transform;
        AutoHidePowerUps barHide = bar.AddComponent<AutoHidePowerUps>();
        Harness.Do("wait 0.1");
        barHide.hideMe();
        Harness.Do("wait 0.5");
        Assert.True(bar.transform.GetChild(3).localPosition.y < shown);
        barHide.showMe();
        Harness.Do("wait 0.5");
        Assert.Equal(shown, bar.transform.GetChild(3).localPosition.y);
        Harness.NoExceptions();
    }

    [Fact]
    public void MagnetOrTorchWithEveryShapeLockedOnlyFailsAndLeavesMusicAndPowerUpsOn()
    {
        // With every shape frozen, both the magnet and the torch play rotateFail and not fail.
        // Nothing is spent, isHelping stays false and the music keeps playing.
        PuzzleGenerate gen = Play(1, 0);
        foreach (GameObject shape in gen.shapes)
            shape.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        int statics = StateManager.Instance.availableStatics;
        string screen = Harness.Do("call magnets", "call statics", "show");
        Assert.Contains("effect: rotateFail", screen);
        Assert.DoesNotContain("effect: fail", screen);
        Assert.False(Harness.Manager<PuzzlePowerUps>().isHelping);
        Assert.True(SoundManager.instance.AudioSourceMusic.isPlaying);
        Assert.Equal(1, StateManager.Instance.availableMagnets);
        Assert.Equal(statics, StateManager.Instance.availableStatics);
        Harness.NoExceptions();
    }
}
