// Word puzzles from the player's start: word galaxies owned, the words toggle in
// level select, a word planet: its letters, a wrong placement (red rows, no win), the right one (win).
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class WordTests
{
    static string F(float f) => f.ToString(CultureInfo.InvariantCulture);

    /// <summary>Owns the word galaxies (as a completed purchase would), turns words on in level select
    /// and opens the first word planet.</summary>
    static PuzzleGenerate PlayWordPlanet()
    {
        Harness.Boot();
        Harness.Do("wait 3");
        StateManager.Instance.wordsgalaxies = true;
        Harness.Do("call pickDifficulty", "wait 3", "call backToUniverse", "wait 3", "call shop");
        Assert.Equal(StateManager.PuzzleMode.word, StateManager.Instance.mode);
        Harness.Do("call loadGalaxy1", "wait 3", "tap Planets/0", "wait 5");
        Assert.Equal("3game", Engine.CurrentScene);
        return Harness.Manager<PuzzleGenerate>();
    }

    static Transform[] Tiles(PuzzleGenerate gen) =>
        gen.shapes.SelectMany(s => s.transform.Cast<Transform>()).Where(t => t.tag == "tile").ToArray();

    static UILabel Letter(Transform tile) => tile.GetComponent<PuzzleTile>().guitext;

    static bool IsWord(string w) => PuzzleGenerateWordMaker.dict.Any(d => d.Equals(w, System.StringComparison.OrdinalIgnoreCase));

    /// <summary>Drags a shape so that its position lands on the world point (the finger holds it half a unit above).</summary>
    static void DragTo(GameObject shape, Vector3 p) => Harness.Do("drag /" + shape.name + " " + F(p.x) + " " + F(p.y - 0.5f));

    /// <summary>Taps every shape until it stands at that angle (word shapes are scattered turned; a tap on
    /// a shape lying over the frame snaps it instead).</summary>
    static void TurnAllTo(PuzzleGenerate gen, float angle)
    {
        foreach (GameObject shape in gen.shapes.ToList())
            for (int n = 0; n < 5 && Mathf.Abs(Mathf.DeltaAngle(shape.transform.eulerAngles.z, angle)) > 1f; n++)
                Harness.Do("tap /" + shape.name, "wait 1");
    }

    /// <summary>Drags every loose shape there until all are placed (one dropped on a loose shape is pushed off).</summary>
    static void DragAllTo(PuzzleGenerate gen, Vector3 p)
    {
        for (int pass = 0; pass < 3; pass++)
            foreach (GameObject shape in gen.shapes.Where(s => s.GetComponent<Rigidbody>().constraints != RigidbodyConstraints.FreezeAll).ToList())
                DragTo(shape, p);
        Harness.Do("wait 1");   // turned shapes settle; a won level flies its shapes off after about 1.2 s
    }

    /// <summary>The rows of placed tiles, bottom to top, each its letter labels from left to right.</summary>
    static UILabel[][] Rows(PuzzleGenerate gen) =>
        Tiles(gen).GroupBy(t => Mathf.RoundToInt(2f * t.position.y)).OrderBy(g => g.Key)
            .Select(g => g.OrderBy(t => t.position.x).Select(Letter).ToArray()).ToArray();

    [Fact]
    public void WordPlanetShowsALetterOnEveryTileThatFollowsIt()
    {
        PuzzleGenerate gen = PlayWordPlanet();
        PuzzleGenerateParameters p = gen.puzzleParams;
        for (int j = 0; j < gen.size_y; j++)   // the generator gave every row a word of the lists
            Assert.True(IsWord(new string(Enumerable.Range(0, gen.size_x).Where(i => p.grid[i, j] < PuzzleGenerate.MAX_NB_SHAPES).Select(i => p.words[i, j]).ToArray())));
        DragTo(gen.shapes[0], gen.getPositionInFrame());
        Harness.Do("wait 1");
        string screen = Harness.Do("show");
        Camera game = Camera.main, ui = gen.uiCamera;
        foreach (Transform tile in Tiles(gen))
        {
            UILabel label = Letter(tile);
            Assert.Matches("^[A-Z]$", label.text);
            if (!label.enabled) continue;   // off screen
            Assert.Contains("label " + label.text + ": " + label.text, screen);
            Vector3 a = game.WorldToScreenPoint(tile.position), b = ui.WorldToScreenPoint(label.transform.position);
            Assert.True(Mathf.Abs(a.x - b.x) < 1f && Mathf.Abs(a.y - b.y) < 1f);
        }
        Assert.All(gen.shapes[0].transform.Cast<Transform>().Where(t => t.tag == "tile"), t => Assert.True(Letter(t).enabled));
        Harness.NoExceptions();
    }

    [Fact]
    public void WrongPlacementTurnsItsRowsRedAndDoesNotWin()
    {
        PuzzleGenerate gen = PlayWordPlanet();
        // The whole solution turned half a turn: every shape tapped to 180 degrees and dropped at the
        // mirror of its place through the frame's centre, so each row reads another row backwards.
        Vector3 mirror = 2f * gen.getCenterOfFrame() - gen.getPositionInFrame();
        TurnAllTo(gen, 180f);
        DragAllTo(gen, mirror);
        Assert.All(gen.shapes, s => Assert.Equal(RigidbodyConstraints.FreezeAll, s.GetComponent<Rigidbody>().constraints));
        UILabel[][] rows = Rows(gen);
        Assert.Equal(gen.size_y, rows.Length);
        bool allWords = true;
        foreach (UILabel[] row in rows)
        {
            bool word = IsWord(string.Concat(row.Select(l => l.text)));
            allWords &= word;
            Assert.All(row, l => Assert.Equal(word ? Color.white : Color.red, l.color));
        }
        Assert.Equal(allWords, StateManager.Instance.isEndLevel);   // a row backwards is almost never a word
        Harness.NoExceptions();
    }

    [Fact]
    public void RightPlacementWins()
    {
        PuzzleGenerate gen = PlayWordPlanet();
        TurnAllTo(gen, 0f);
        DragAllTo(gen, gen.getPositionInFrame());
        Assert.All(Rows(gen), row => Assert.True(IsWord(string.Concat(row.Select(l => l.text)))));
        Harness.Do("wait 20");
        Assert.StartsWith("Next planet is", Harness.Manager<PuzzleManager>().labelGameOverTitle.text);
        Harness.NoExceptions();
    }

    [Fact]
    public void WordGridOfEvenWidthIsRetriedAtAnOddWidth()
    {
        Harness.Boot("2levelselect");
        Harness.Do("wait 3", "call shop", "wait 1");
        PuzzleGenerate gen = Harness.Manager<PuzzleGenerateDemoWords>();
        gen.makePuzzle(6, 7, true, true, false);   // a width of 6 almost never gives every row a word
        Assert.NotNull(gen.puzzleParams);
        Assert.Equal(7, gen.size_x);
        Harness.NoExceptions();
    }

    [Fact]
    public void WideLowWordGridStaysInsideItsRows()
    {
        Harness.Boot();
        for (int n = 0; n < 10; n++)
            PuzzleGenerateParameters.create(32, 5, 8, true, true);   // wider than 15: bands cut from top and bottom
        Harness.NoExceptions();
    }
}
