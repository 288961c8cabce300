/*
 * Checks game rules: a level counts as won only once every shape is placed, stars follow the
 * energy left after time and moves, rank climbs with cleared puzzles to a cap of 17, seeds differ
 * for every mode, galaxy and level, colour indices stay within the materials, and one colour per
 * shape reaches every tile. Some tests boot a scene and drive the generator; others call the
 * progression and rank calculations directly on the shared state. Reflection reaches two
 * non-public generator methods so shapes can be built one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void PuzzleIsWonOnlyWhenEveryFrameCellIsCovered()
    {
        Harness.Boot("3game");
        Harness.Do("wait 5");
        PuzzleGenerate gen = Harness.Manager<PuzzleGenerate>();
        Assert.True(gen.frame);
        Assert.NotEmpty(gen.shapes);
        Assert.True(StateManager.Instance.isPlaying);
        Assert.False(gen.isSuccess());

        // Each shape is moved into the frame unrotated and frozen in turn; isSuccess has to stay
        // false until the last one is placed.
        for (int i = 0; i < gen.shapes.Count; i++)
        {
            GameObject shape = gen.shapes[i];
            shape.transform.position = gen.getPositionInFrame();
            shape.transform.rotation = Quaternion.identity;
            shape.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            Assert.Equal(i == gen.shapes.Count - 1, gen.isSuccess());
        }
    }

    [Fact]
    public void StarsFollowEnergyFromTimeAndMoves()
    {
        StateManager s = StateManager.Instance;
        s.timePlayed = 120; s.movesDone = 20;           // 10 - 1 - 2
        Assert.Equal(7f, PuzzleProgression.calculateEnergy());
        // Energy 7 gives 2 stars, 8.9 gives 2, 9.5 gives 3 and 0 gives 0, so the three-star
        // threshold lies above 8.9 and at or below 9.5.
        Assert.Equal(2, PuzzleProgression.calculateStars());
        s.timePlayed = 20; s.movesDone = 11;            // under half a minute costs nothing: 8.9
        Assert.Equal(2, PuzzleProgression.calculateStars());
        s.movesDone = 5;                                // 9.5
        Assert.Equal(3, PuzzleProgression.calculateStars());
        s.timePlayed = 1200; s.movesDone = 0;           // 0
        Assert.Equal(0, PuzzleProgression.calculateStars());
    }

    [Fact]
    public void RankRisesWithClearedPuzzlesUpTo17()
    {
        StateManager s = StateManager.Instance;
        // 39 of 340 cleared gives rank 4 and 40 gives rank 5, so 40 is the rank 5 threshold; none
        // cleared is rank 1 and all 340 is rank 17.
        Assert.Equal(5, s.calculateRank(40, 340));
        Assert.Equal(1, s.calculateRank(0, 340));
        Assert.Equal(17, s.calculateRank(340, 340));
        Assert.Equal(4, s.calculateRank(39, 340));
        Assert.Equal(0, s.calculateHowMuchLeftToNextRank(40, 340, 5));   // 40 cleared reached rank 5
        // The result is the number still to clear: at 42 + left - 1 the rank is still 5, and at 42
        // + left it becomes 6. At rank 17 the result is -1.
        int left = s.calculateHowMuchLeftToNextRank(42, 340, 5);
        Assert.True(left > 0);
        Assert.Equal(5, s.calculateRank(42 + left - 1, 340));
        Assert.Equal(6, s.calculateRank(42 + left, 340));
        Assert.Equal(-1, s.calculateHowMuchLeftToNextRank(339, 340, 17));
    }

    [Fact]
    public void EachLevelOfEachModeHasItsOwnSeed()
    {
        Harness.Boot();
        StateManager s = StateManager.Instance;
        var seeds = new HashSet<int>();
        foreach (StateManager.PuzzleMode mode in new[] { StateManager.PuzzleMode.word, StateManager.PuzzleMode.spatial })
            for (int galaxy = 0; galaxy < StateManager.maxNbGalaxys; galaxy++)
                for (int level = 0; level < StateManager.maxNbLevels; level++)
                {
                    s.mode = mode; s.currentGalaxy = galaxy; s.currentLevel = level;
                    // HashSet.Add returns false for a value already present, so any two mode,
                    // galaxy and level combinations sharing a seed fail here.
                    Assert.True(seeds.Add(s.GetSeed()));
                }
    }

    [Fact]
    public void RotationalColoursStayWithinTheMaterials()
    {
        Harness.Boot();   // no level cleared: colours are rotational outside the demo
        for (int n = 0; n < 10; n++)
            Assert.All(PuzzleGenerateParameters.create(7, 5, 8, false, false).colors.Cast<int>(), c => Assert.InRange(c, 0, 7));
    }

    [Fact]
    public void OneColourPerShapeGivesEveryTileOfAShapeItsMaterial()
    {
        Harness.Boot("3game");
        Harness.Do("wait 5");
        PuzzleGenerate gen = Harness.Manager<PuzzleGenerate>();
        gen.makePuzzle(7, 6, true, false, false);
        gen.puzzleParams.useOneColorPerShape = true;
        BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        MethodInfo searchOrigin = typeof(PuzzleGenerate).GetMethod("searchOrigin", hidden);
        MethodInfo createShape = typeof(PuzzleGenerate).GetMethod("createShape", hidden);
        // Loops until searchOrigin returns something that is not an int array, such as null; each
        // origin found builds shape n, with shapes numbered from 1.
        for (int n = 1; searchOrigin.Invoke(gen, null) is int[] origin; n++)
        {
            GameObject shape = (GameObject)createShape.Invoke(gen, new object[] { n, origin, null, true, false });
            Material[] mats = shape.GetComponentsInChildren<Renderer>().Select(r => r.sharedMaterial).ToArray();
            Assert.NotNull(mats[0]);
            // Assert.Same compares references, so every renderer of a shape must share the first
            // renderer's exact material.
            Assert.All(mats, m => Assert.Same(mats[0], m));
        }
    }
}
