/*
 * Holds the game's single shared state: menu flags, player inventory, per-level progress for the
 * spatial and word modes, and the rank shown in the status panel. Instance creates it lazily, and
 * the constructor picks planet names and materials from seeded random draws and fills one puzzle
 * seed per level slot. loadState reads everything from PlayerPrefs and saveState writes it back.
 * nextLevel and the Add methods call saveState themselves, while doSuccess and the star and time
 * setters only change memory. Per-level arrays hold 1080 slots, the first 540 for spatial mode and
 * the rest for word mode, and per-galaxy progress holds 18 slots; all of them are addressed by the
 * current mode, level and galaxy.
 */
using UnityEngine;
using System;


public class StateManager
{
    /// <summary>
    /// rotation and story share the value 0 with spatial, so they compare equal to it. Code here
    /// treats every mode other than word as spatial.
    /// </summary>
    public enum PuzzleMode {spatial=0, word, rotation=spatial, story=spatial};

    /// <summary>
    /// Galaxies per mode. Arrays keyed by galaxy hold twice this many slots, with word mode using
    /// slots 9 to 17.
    /// </summary>
    public const int maxNbGalaxys = 9;
    /// <summary>
    /// Level slots per galaxy. Each galaxy gets 60 slots in the per-level arrays, whatever its real
    /// planet count.
    /// </summary>
    public const int maxNbLevels = 60;
    public const float initEnergy = 10.0f;
    /// <summary>
    /// Evaluated once, when the instance is built. It is true on any non-mobile platform.
    /// </summary>
    public bool isDemo = !Application.isMobilePlatform;
    

    // planet names
    public string[] planetNames;
    /// <summary>
    /// Pool that initPlanetNames draws from with replacement, so a name can repeat across levels.
    /// </summary>
    string[] planetNameCollection = {
    "Ix","Aka","Mok","Jijo","Hain","Gork","Zark","Traal","Nacre","Timbl","Deemi","Garth","Athos","Hekla","Xenex","Jobis","Nyvan","Gloob","Honus","Vunov","Chthon","Lagash","Synnax","Hegira","Tanith","Komarr","Dhrawn","Osiris","Ormazd","Dosadi","Salusa","Tellus","Gethen","Pyrrus","Vulcan","Usteon","Oscade","XO-3 b","Lephus","Bozuno","Edrore","TrES-3","TrES-5","XO-4 b","Udrone","Meruta","TrES-2","XO-5 b","Yozuno","TrES-4","XO-1 b","TrES-1","XO-2 b","Bethea","Ufrade","Krikkit","Helicon","Solaria","Trantor","Calafia","Kithrup","Sergyar","Mesklin","Tenebra","Thallon","Krishna","Garissa","Norfolk","Arrakis","Caladan","Kaitain","Tleilax","Anarres","Solaris","4 Uma b","Qatania","Otrides","Gl 86 b","WTS-1 b","7 CMa b","Spounus","Iosmurn","6 Lyn b","Bluoliv","WTS-2 b","WASP-75","Grienia","Ecscion","Oyspiri","Jogantu","Askilia","Othagua","Waterloo","Terminus","Jophekka","Barrayar","Abyormen","Kukulkan","Atlantis","Far Away","Plootarg","Tatooine","HN Peg b","FU Tau b","AB Pic b","Shaoebos","DH Tau b","11 UMi b","18 Del b","FW Tau b","Chiaater","Blayunus","70 Vir b","DP Leo b","14 And b","HD 142 c","81 Cet b","14 Her b","Ayglides","RR Cae b","Slautune","mu Ara d","CoRoT-14 b","WASP-103 b","HAT-P-18 b","BetaColony","GiediPrime","Rubicon"};


    public string[] galaxyNames ={"Magellanic\nCloud", "Sagittarius\n", "Lyra\nBoreas", "Ponytail\nNebula", "Proxima\nAristaeus", "Andromeda\nII", "Leo A\n", "Draco\ndwarf", "Cassiopeia\n"};
    public string[] galaxyNamesB = { "Eagle Claw\nNebula", "Polystratus\nCloud", "Aquila\nDraconis", "Epsilon\nCalesius", "Sirius\nNebula", "Aldebaran\n", "Virgo\nNebula", "Jellyfish\nCloud", "Alpha\nAsteria" };
    /// <summary>
    /// volatile works with the lock below to support the double-checked creation in Instance.
    /// </summary>
    private static volatile StateManager _instance;
    private static object _lock = new object();

    // menus
    public bool isLeaderBoard = false;
    public bool isPreview = false;
    public bool isPlaying = false;
    public bool isHighScore = false;
    public bool isTimeOut = false;
    public bool isCredits = false;
    public bool isEndLevel = false;
    public bool isPaused = false;
    public bool isOptions = false;
    public bool isGameOver = false;
    public bool isBuyMoreHint = false;
    public bool isViral = false;
    public bool isGoingToLevelSelect = false;
    public bool isPickLevel = false;
    public bool isMoreTracks = false;
    public bool isMoreTracksSorry = false;
    public bool isMore = false;
    public bool isPickUsername = false;
    public bool isResetAllConfirm = false;
    public bool showNextLevelAnnouncement = false;
    public bool isSkin = false;
    public bool isBuyConfirmed = false;
    public bool isDialogAreYouSure = false;
    public bool isPuzzleOfTheDay = false;
    public bool isDemoFinished = false;


    public string email = string.Empty;
    public string userName = string.Empty;
    public string userId = string.Empty;
    public Texture UserTexture;
    public Texture FriendTexture;

    public int totalNbRetrys = 0;
    public float timeSpent = 0.0f;
    public int nbLaunch = 0;

    // data
    public bool musicOn = true;
    public bool effectOn = true;
    public int currentLevel =0;
    public int currentGalaxy = 0;
    public int skin = 1;
    public int HighScore = 0;
    public int Score = 0;
    public int availableMagnets = 0;
    public int availableStatics = 3;
    public int availableSpaceship = 0;
    public DateTime lastTimePlayed; 
    public PuzzleMode mode = PuzzleMode.spatial;

    // Play session
    public float timePlayed = 0.0f;
    public float movesDone = 0.0f;
    public int lastPuzzleOfTheDay = 0;

    // actual rank
    public int minLevelRetained;
    public int status = 0;

    /// <summary>
    /// One seed per level slot, 1080 in all, indexed by GetCurrentLevelIndex.
    /// </summary>
    public int[] seeds;




    // ---------------------------------------
    // indexed by galaxy; word mode galaxies start at 9.
    // only the highest level is saved.
    public int[] topLevelCleared; 
    // indexed by level. access with getStars() / setStars()
    public int[] stars; 
    public float[] besttimes; 

    public int levelSelectMenu = 0;

    /// <summary>
    /// Lets loadState run fusk only on its first call for this instance.
    /// </summary>
    private bool onlyOneTimeFusk = true;
    /// <summary>
    /// Real planet count per galaxy. It stays 0 until setTotalPlanetNumber fills it, and the rank,
    /// unlock and nextLevel logic read these counts.
    /// </summary>
    public int[] totalPlanetCount = new int[maxNbGalaxys];

    /// <summary>
    /// One material and one texture per level, picked in initPlanetMaterials.
    /// </summary>
    public Material[] planetMaterials = null;
    public Texture[] planetTextures = null;

    /// <summary>
    /// The 15 loaded Planet_NN resources that the per-level picks index into.
    /// </summary>
    public Material[] planetMatCollection = null;
    public Texture[] planetTexCollection = null;



    public bool candyblocks = false;
    public bool gemblocks = false;
    public bool robotblocks = false;
    public bool wordsgalaxies = false;
    public bool powerups = false;




    //---------------------

    StateManager()
    {
        // Field initializers have already run, so currentGalaxy is 0 and mode is spatial here. The
        // names are those of galaxy 0 until initPlanetNames is called again.
        if (planetNames == null)
        {

            initPlanetNames();


        }
        // initPlanetMaterials is called only from here, so its material picks use seed 0.
        if (planetMaterials == null)
        {
            initPlanetMaterials();
        }

        if (seeds == null)
        {
            // Identity seeds: slot i gets seed i, so spatial level 5 of galaxy 2 uses seed 125.
            seeds = new int[maxNbLevels * maxNbGalaxys * 2];
            for (int i = 0; i < maxNbLevels * maxNbGalaxys * 2; i++)
            {
                seeds[i] = i;
            }
        }
    }

    public static StateManager Instance
    {
        get 
        {
            // The unlocked test skips the lock once the instance exists. The second test inside
            // the lock stops two threads from both creating an instance.
            if (_instance == null)
            {
                lock(_lock)
                {
                    if (_instance == null)
                        _instance = new StateManager();
                }
            }

            return _instance;
        }
    }




    public void initPlanetNames()
    {
        // The global Unity random state is saved here and restored at the end, so these seeded
        // draws leave other random sequences unchanged.
        int seedBackup = UnityEngine.Random.seed;

        

        planetNames = new string[maxNbLevels];
        // Seeding with the galaxy makes the names repeat for the same galaxy. Word mode doubles
        // the seed: galaxy 3 uses seed 3 in spatial mode and 6 in word mode, while galaxy 0 gets
        // seed 0 in both.
        UnityEngine.Random.seed = currentGalaxy;
        if (mode == PuzzleMode.word)
        {
            UnityEngine.Random.seed += currentGalaxy;
            
        }
        for (int i = 0; i < maxNbLevels; i++)
        {
            int rand = UnityEngine.Random.Range(0, planetNameCollection.Length);
            planetNames[i] = planetNameCollection[rand];
        }

        UnityEngine.Random.seed = seedBackup;
    }

    void initPlanetMaterials()
    {

        int seedBackup = UnityEngine.Random.seed;

        // Loads Planet_01 to Planet_15 both as a texture and as a material, so index k in the two
        // collections refers to the same resource name.
        planetMatCollection = new Material[15];
        planetTexCollection = new Texture[15];
        for (int i = 1; i <= 15; i++)
        {
            planetTexCollection[i - 1] = Resources.Load("Planet_" + i.ToString("D2"), typeof(Texture)) as Texture;
            planetMatCollection[i - 1] = Resources.Load("Planet_" + i.ToString("D2"), typeof(Material)) as Material;
        }

        planetTextures = new Texture[maxNbLevels];
        planetMaterials = new Material[maxNbLevels];
        UnityEngine.Random.seed = currentGalaxy;



        int matBefore = -1;
        int matBeforebefore = -1;

        // Redraws until the pick differs from the previous two, so no material appears twice among
        // any three consecutive levels. With 15 choices, at most two are excluded at a time.
        for (int i = 0; i < maxNbLevels; i++)
        {

            int rand = -1;
            do
            {
                rand = UnityEngine.Random.Range(0, planetMatCollection.Length);
            }
            while (rand == matBefore || rand == matBeforebefore);
            matBeforebefore = matBefore;
            matBefore = rand;

            planetMaterials[i] = planetMatCollection[rand];
            // Texture and material share the index, which keeps each level's pair matched.
            planetTextures[i] = planetTexCollection[rand];

        }

        UnityEngine.Random.seed = seedBackup;
    }



    public bool hasPurchasedSomething()
    {
        return candyblocks || gemblocks || robotblocks || wordsgalaxies || powerups;
    }



    public bool isGalaxyUnlocked(int galaxy)
    {
        // galaxy is 1-based here. Galaxies 0 and 1 are open, and galaxy 3 opens when index 1 has a
        // top cleared level equal to its planet count, read for the current mode.
        int previousGalaxy = galaxy - 1;
        if (previousGalaxy <= 0)
            return true; // first galaxy is always unlocked
        else
        {
            return getTopLevelCleared(previousGalaxy-1) == getTotalPlanetNumber(previousGalaxy-1);
        }
    }

    public void setTotalPlanetNumber(int galaxy, int count)
    {
        // Indexes directly with no bounds check, unlike getTotalPlanetNumber.
        totalPlanetCount[galaxy] = count;
    }

    public int getTotalPlanetNumber(int galaxy)
    {
        if (galaxy < 0 || galaxy >= maxNbGalaxys)
        {

            Debug.LogError("StateManager.getTotalPlanetNumber galaxy OUT OF BOUND = " + galaxy);
            return 0;
        }
        return totalPlanetCount[galaxy];
    }

    public int getTopLevelCleared(int galaxy)
    {
        // A missing array, or one of any length other than 18, is replaced by zeros and its
        // contents are discarded.
        if (topLevelCleared == null || topLevelCleared.Length != maxNbGalaxys*2)
        {
            initArray(ref topLevelCleared, maxNbGalaxys*2);
        }

        // Word mode reads the upper half of the array, so galaxy 2 maps to slot 11.
        if (mode == PuzzleMode.word)
            galaxy += maxNbGalaxys;

        return topLevelCleared[galaxy];
    }

    /// <summary>
    /// Reuses the array when the size matches but zeroes it either way. ref lets a new array
    /// replace the caller's field.
    /// </summary>
    void initArray(ref int[] arr, int size)
    {
        if (arr == null || arr.Length != size)
        {
            arr = new int[size];
        }
        for (int i = 0; i < size; i++)
        {
            arr[i] = 0;
        }
    }

    void initArray(ref float[] arr, int size)
    {
        if (arr == null || arr.Length != size)
        {
            arr = new float[size];
        }
        for (int i = 0; i < size; i++)
        {
            arr[i] = 0.0f;
        }
    }

    public int getTopLevelCleared()
    {
        // Reads the singleton's currentGalaxy, which is this object when reached through Instance.
        return getTopLevelCleared(Instance.currentGalaxy);
    }

    public void setBestTime(float time)
    {
        // Any length other than 1080 triggers a reset of every stored time.
        if (besttimes == null || besttimes.Length != maxNbLevels*maxNbGalaxys*2)
        {
            initArray(ref besttimes, maxNbLevels*maxNbGalaxys*2);
        }

        // Overwrites the current slot without comparing it to the stored value.
        if (mode == PuzzleMode.word)
        {
            besttimes[getCurrentIndex()] = time;
        }
        else
        {
            besttimes[getCurrentIndex()] = time;
        }

    }

    public float getBestTime()
    {
        if (besttimes == null || besttimes.Length != maxNbLevels*maxNbGalaxys*2)
        {
            initArray(ref besttimes, maxNbLevels*maxNbGalaxys*2);
        }

        // Returns 0 for a level that was never timed, since the array is zero-filled.
        return besttimes[getCurrentIndex()];
    }

    public int nextLevel()
    {
        int res = 0;
        // The return value is 0 for a move within a galaxy and 1 when the last planet wraps to
        // level 0 of the next galaxy. It is 2 when that wrap happens in galaxy 8, where the galaxy
        // stays put. With 20 planets, level 19 gives 1. If the planet count is still 0, this test
        // never matches and the level simply increments.
        if (currentLevel == getTotalPlanetNumber(currentGalaxy) - 1)
        {
            res = 1;
            currentLevel = 0;
            if (currentGalaxy == maxNbGalaxys - 1)
                res = 2;
            else
                currentGalaxy++;
        }
        else
        {
            currentLevel++;
        }
        saveState();

        return res;
    }

    public void doSuccess(float timePlayed, int num_stars)
    {
        // Stored as a 1-based count, so clearing level index 4 records 5. A value of 60 or more is
        // logged and capped to 59.
        int lvl = currentLevel + 1;
        if (lvl >= maxNbLevels )
        {
            Debug.LogError("doSuccess curr is >= maxNbLevels. This should not happen. curr = "+lvl);
            lvl = maxNbLevels - 1;
        }

        int galaxySlot = currentGalaxy;
        if (mode == PuzzleMode.word)
        {
            galaxySlot = galaxySlot + maxNbGalaxys;
        }
        // Only raises the record, so replaying an earlier level leaves it unchanged.
        if (topLevelCleared[galaxySlot] <= lvl)
        {
            topLevelCleared[galaxySlot] = lvl;
        }

        // Adds to the lifetime total. The timePlayed parameter hides the session field of the same
        // name.
        timeSpent += timePlayed;


        // setStars keeps the best count for the current level slot.
        setStars(num_stars);
    }


    public int unlockedStars()
    {
        int res = 0;

        // Returns 0 when the array is absent or has the wrong length, rather than recreating it.
        if (stars == null || stars.Length != maxNbLevels * maxNbGalaxys * 2)
        {
            return 0;
        }

        // Sums all 60 slots of all 9 galaxies for the current mode only, so spatial and word stars
        // are counted separately.
        for (int i = 0; i < maxNbLevels; i++)
        {
            for (int j = 0; j < maxNbGalaxys; j++)
            {
                int index = getCurrentIndex(i, j);
                res += stars[index];
            }

        }

        return res;
    }




    private float calculateRankStepsConst(int puzzlesCleared, int totalNumberLevels)
    {
        // Linear step, the puzzles per rank when 17 ranks span all levels: 170 levels give 10.
        // puzzlesCleared is not used.
        return totalNumberLevels / 17.0f;

    }

    // decaying function 

    public float calculateRankSteps(int puzzlesCleared, int totalNumberLevels)
    {
        // x0 + f(x)
        float leveledDown = 5.5f * (totalNumberLevels / 17.0f);

        // leveled down + decaying exponential
        float kdecay = 0.005f;
        // Starts at 5.5 times the linear step and shrinks as puzzles are cleared. With 170 levels
        // it is 55 at 0 puzzles and about 42.8 at 50.
        return leveledDown * Mathf.Exp(-kdecay * puzzlesCleared);

    }

    public int calculateRank(int puzzlesCleared, int totalNumberLevels)
    {

        float rankSteps = calculateRankSteps(puzzlesCleared, totalNumberLevels);
        float constRankSteps = calculateRankStepsConst(puzzlesCleared, totalNumberLevels);

        // fn grows slower than linear early on because the decaying step is large. The result adds
        // the gap fn1 - fn to fn1.
        float fn = 1.0f + puzzlesCleared / rankSteps;
        float fn1 = 1.0f + puzzlesCleared / constRankSteps;


        // Worked example with 170 levels and 50 cleared: fn1 = 6 and fn = 1 + 50/42.83 ≈ 2.17, so
        // 6 + 3.83 rounds to 10. At 0 cleared both values are 1, giving rank 1. At 100 cleared the
        // value 18 is capped to 17.
        return Mathf.Clamp((int)Mathf.Round(fn1 + (fn1 - fn)), 1, 17);
    }


    public int calculateHowMuchLeftToNextRank(int puzzlesCleared, int totalNumberLevels, int currentRank)
    {

        // Returns -1 for rank 17 held since before the last puzzle. It returns 0 when the rank has
        // just risen, and otherwise the number of further puzzles needed for the next rank.
        if (currentRank >= 17)
        {
            // At the cap, rank 17 counts as new only when one puzzle fewer gave exactly 16.
            int rank = calculateRank(puzzlesCleared - 1, totalNumberLevels);
            if (rank == 16)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        // A rank higher than one puzzle ago means this puzzle earned it. The guard keeps the very
        // first puzzle from counting as new.
        if (puzzlesCleared > 1 && currentRank > calculateRank(puzzlesCleared - 1, totalNumberLevels))
        {
            return 0; // new rank
        }

        // Scans forward one puzzle count at a time and returns the distance to the first count
        // whose rank exceeds currentRank.
        for (int i = puzzlesCleared + 1; i < totalNumberLevels; i++)
        {
            int rank = calculateRank(i, totalNumberLevels);
            if (rank > currentRank)
            {
                return i - puzzlesCleared;
            }

        }

        // Reached when no count below totalNumberLevels raises the rank. isNewRank and
        // UpdateStatus read this 0 the same way as a new rank.
        return 0;
    }


    public bool isNewRank()
    {
        bool result = false;

        int puzzlesCleared = 0;
        int totalNumberLevels = 0;
        // Progress is summed over the nine galaxies of the current mode, because
        // getTopLevelCleared applies the word-mode offset.
        for (int i = 0; i < maxNbGalaxys; i++)
        {
            puzzlesCleared += getTopLevelCleared(i);
            totalNumberLevels += getTotalPlanetNumber(i);

        }

        int rank = calculateRank(puzzlesCleared, totalNumberLevels);
        int howMuchLeft = calculateHowMuchLeftToNextRank(puzzlesCleared, totalNumberLevels, rank);
        // Also true when calculateHowMuchLeftToNextRank finds no higher rank ahead.
        if (howMuchLeft == 0)
        {
            result = true;
        }

        return result;
    }


    /// <summary>
    /// Uses the same totals as isNewRank, so it gives the rank for the current mode's progress.
    /// </summary>
    public int GetRank()
    {

        int puzzlesCleared = 0;
        int totalNumberLevels = 0;
        for (int i = 0; i < maxNbGalaxys; i++)
        {
            puzzlesCleared += Instance.getTopLevelCleared(i);
            totalNumberLevels += getTotalPlanetNumber(i);

        }
        return Instance.calculateRank(puzzlesCleared, totalNumberLevels);

    }


    /// <summary>
    /// Seed index. Spatial level 5 of galaxy 2 gives 5 + 60 * 2 = 125, and word mode adds 540 for 665.
    /// The largest value is 59 + 60 * 8 + 540 = 1079, inside seeds.
    /// </summary>
    public static int GetCurrentLevelIndex()
    {
        int res;
        if (Instance.mode == PuzzleMode.word)
        {
            res = Instance.currentLevel + maxNbLevels * Instance.currentGalaxy + maxNbLevels * maxNbGalaxys;
        }
        else
        {
            res = Instance.currentLevel + maxNbLevels * Instance.currentGalaxy;
        }

        return res;
    }

    public int GetSeed()
    {
        // The index depends on mode, currentLevel and currentGalaxy, so set those before asking
        // for the seed.
        int index = GetCurrentLevelIndex();
        Debug.Log("Seed index is " + index + " and value is " + seeds[index]);
        return seeds[GetCurrentLevelIndex()];
    }


    public string GetPlanetName(int planet_nb)
    {
        // planet_nb is a level index from 0 to 59. The names come from the galaxy and mode current
        // at the last initPlanetNames call.
        return Instance.planetNames[planet_nb];
    }



    public void UpdateStatus(UILabel labelRank, UISprite spriteRank, UILabel labelRank2, UILabel labelUnlockedStars, UILabel labelHints, UILabel labelStatics, UILabel labelSpaceship)
    {
        int puzzlesCleared = 0;
        int totalNumberLevels = 0;
        for (int i = 0; i < maxNbGalaxys; i++)
        {
            puzzlesCleared += Instance.getTopLevelCleared(i);
            totalNumberLevels += getTotalPlanetNumber(i);
        }

        int rank = Instance.calculateRank(puzzlesCleared, totalNumberLevels);
        int howMuchLeft = Instance.calculateHowMuchLeftToNextRank(puzzlesCleared, totalNumberLevels, rank);
        labelRank.text = "Rank: " + rank + "/17";

        // Sprite names are zero-padded to two digits, so rank 7 gives rank_07.
        spriteRank.spriteName = "rank_" + rank.ToString("00");
        if (howMuchLeft == -1)
        {
            labelRank2.text = "Max rank";
        }
        else if (howMuchLeft == 0)
        {
            labelRank2.text = "New rank!";
        }
        else
        {
            labelRank2.text = "Next rank in " + howMuchLeft;
        }


        // The maximum is three stars per real planet in all galaxies, while unlockedStars counts
        // only the current mode.
        labelUnlockedStars.text = string.Empty + Instance.unlockedStars() + "/" + 3 * totalNumberLevels;

        labelHints.text = string.Empty + Instance.availableMagnets;
        labelStatics.text = string.Empty + Instance.availableStatics;
        labelSpaceship.text = string.Empty + Instance.availableSpaceship;


    }

    public bool IsPlaying()
    {
        // Any of these overlay or transition flags overrides isPlaying, so play reads as stopped
        // while any one of them is set.
        if (isGoingToLevelSelect || isGameOver || isOptions || isPaused || isEndLevel || isTimeOut || isBuyMoreHint || isViral || isDialogAreYouSure)
        {
            return false;
        }
        else
        {
            return isPlaying;
        }

    }


    // to know if a menu has to be displayed, use the public members isXXX
    public void resetAll()
    {
        // Clears menu flags and session counters only. isSkin, isBuyConfirmed and isPuzzleOfTheDay
        // keep their values, and nothing is saved.
        isTimeOut = false;
        isBuyMoreHint = false;
        isOptions = false;
        isEndLevel = false;
        isViral = false;
        isLeaderBoard = false;
        isGameOver = false;
        isPreview = false;
        isHighScore = false;

        isPaused = false;
        isGoingToLevelSelect = false;
        isPickLevel = false;
        isMoreTracks = false;
        isMoreTracksSorry = false;
        isMore = false;
        isPlaying = false;
        isResetAllConfirm = false;
        isPickUsername = false;
        showNextLevelAnnouncement = false;
        levelSelectMenu = 0;
        isCredits = false;
        isDialogAreYouSure = false;
        isDemoFinished = false;

        timePlayed = 0.0f;
        movesDone = 0.0f;
    }


    public void deleteDataToo()
    {

        // Zeroes the progress arrays at full size and resets settings and inventory in memory
        // only. saveState must run afterwards for the reset to persist.
        initArray(ref stars, maxNbLevels * maxNbGalaxys * 2);
        Debug.Log("initArray stars deleteDataToo");
        initArray(ref besttimes, maxNbLevels * maxNbGalaxys * 2);
        initArray(ref topLevelCleared, maxNbGalaxys * 2);
        email = string.Empty;
        userName = string.Empty;

        currentLevel = 0;
        currentGalaxy = 0;
        musicOn = true;
        effectOn = true;
        skin = 1;
        HighScore = 0;
        Score = 0;
        levelSelectMenu = 0;
        timePlayed = 0.0f;
        movesDone = 0.0f;
        mode = PuzzleMode.spatial;

        availableMagnets = 0;
        availableStatics = 6;
        availableSpaceship = 0;

        candyblocks = gemblocks = robotblocks = wordsgalaxies = false;

    }

    public void loadState()
    {
        // read prefs
        levelSelectMenu = PlayerPrefs.GetInt("levelSelectMenu");
        totalNbRetrys = PlayerPrefs.GetInt("totalNbRetrys");
        minLevelRetained = PlayerPrefs.GetInt("minLevelRetained");
        status = PlayerPrefs.GetInt("status");



        // Reseeds Unity's global random from the clock, with ticks truncated to int, so the status
        // draw differs between runs.
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
        if (status == 0)
        {
            // Range with int bounds excludes the upper bound, so a fresh status is 1 or 2. A
            // status of 0 means none was assigned yet.
            status = UnityEngine.Random.Range(1, 3);
        }

        timePlayed = PlayerPrefs.GetFloat("timePlayed");
        movesDone = PlayerPrefs.GetFloat("movesDone");
        timeSpent = PlayerPrefs.GetFloat("timeSpent");

        skin = PlayerPrefs.GetInt("skin", 1);
        // The magnet count is stored under the key availableHints.
        availableMagnets = PlayerPrefs.GetInt("availableHints");
        // Defaults apply only when a key is absent: 6 statics and skin 1.
        availableStatics = PlayerPrefs.GetInt("availableStatics", 6);
        availableSpaceship = PlayerPrefs.GetInt("availableSpaceship");
        // Any stored value other than 0 loads as word mode.
        if (PlayerPrefs.GetInt("mode") == 0)
        {
            mode = PuzzleMode.spatial;
        }
        else
        {
            mode = PuzzleMode.word;
        }
        lastPuzzleOfTheDay = PlayerPrefs.GetInt("lastPuzzleOfTheDay");

        // XXX marks a first run with no saved time. Otherwise the string holds the
        // DateTime.ToBinary value written by saveState.
        string strLastTime = PlayerPrefs.GetString("lastTimePlayed","XXX");
        if (strLastTime == "XXX")
        {
            lastTimePlayed = DateTime.Now;
            FacebookManager.activateFacebookApp();
        }else
        {
        long lastTimeBinary = System.Convert.ToInt64(strLastTime);
        lastTimePlayed = DateTime.FromBinary(lastTimeBinary);
            
        }
        GetBool("musicOn", ref musicOn, 1);
        GetBool("effectOn", ref effectOn, 1);

        GetBool("candyblocks", ref candyblocks, 0);
        GetBool("gemblocks", ref gemblocks, 0);
        GetBool("robotblocks", ref robotblocks, 0);
        GetBool("powerups", ref powerups, 0);
        // Stored under wordgalaxies, without the s in the field name.
        GetBool("wordgalaxies", ref wordsgalaxies, 0);



        nbLaunch = PlayerPrefs.GetInt("nbLaunch");
        HighScore = PlayerPrefs.GetInt("HighScore");

        // Only a null result is zero-filled here. Arrays of a wrong length are replaced later by
        // the lazy checks in the getters and setters.
        stars = PlayerPrefsX.GetIntArray("stars");
        topLevelCleared = PlayerPrefsX.GetIntArray("topLevelCleared");
        besttimes = PlayerPrefsX.GetFloatArray("besttimes");


        if (stars == null)
        {
            initArray(ref stars, maxNbLevels * maxNbGalaxys * 2);
            Debug.Log("initArray stars");
        }

        if (besttimes == null)
        {
            initArray(ref besttimes, maxNbLevels * maxNbGalaxys * 2);
        }

        if (topLevelCleared == null)
        {
            initArray(ref topLevelCleared, maxNbGalaxys * 2);
        }
        // fusk runs at most once per instance, on the first load.
        if (onlyOneTimeFusk)
        {
            fusk();
            onlyOneTimeFusk = false;
        }

    }

    public void fusk()
    {
    }





    // helpers
    void GetBool(string name, ref bool variable, int default_value)
    {
        // Only a stored 1 reads as true, and any other integer reads as false. default_value is
        // used when the key is absent.
        if (PlayerPrefs.GetInt(name, default_value) == 1)
        {
            variable = true;
        }
        else
        {
            variable = false;
        }
    }

    public void AddMagnets(int nb)
    {
        // Each Add method saves immediately. nb is added as given, so a negative value subtracts.
        availableMagnets += nb;
        saveState();
    }

    public void AddStatics(int nb)
    {
        availableStatics += nb;
        saveState();
    }

    public void AddSpaceship(int nb)
    {
        availableSpaceship += nb;
        saveState();
    }





    public void saveState()
    {
        PlayerPrefs.SetFloat("timePlayed", timePlayed);
        PlayerPrefs.SetFloat("movesDone", movesDone);

        PlayerPrefs.SetInt("lastPuzzleOfTheDay", lastPuzzleOfTheDay);

        // Every save stamps the current time, so the lastTimePlayed read on the next load is the
        // time of the last save.
        PlayerPrefs.SetString("lastTimePlayed", DateTime.Now.ToBinary().ToString());
        PlayerPrefs.SetInt("levelSelectMenu", levelSelectMenu);
        PlayerPrefs.SetInt("totalNbRetrys", totalNbRetrys);
        PlayerPrefs.SetInt("status", status);
        PlayerPrefs.SetInt("minLevelRetained", minLevelRetained);
        PlayerPrefs.SetFloat("timeSpent", timeSpent);

        PlayerPrefs.SetInt("musicOn", musicOn ? 1 : 0);
        PlayerPrefs.SetInt("effectOn", effectOn ? 1 : 0);


        PlayerPrefs.SetInt("candyblocks", candyblocks ? 1 : 0);
        PlayerPrefs.SetInt("gemblocks", gemblocks ? 1 : 0);
        PlayerPrefs.SetInt("robotblocks", robotblocks ? 1 : 0);
        PlayerPrefs.SetInt("powerups", powerups ? 1 : 0);
        PlayerPrefs.SetInt("wordgalaxies", wordsgalaxies ? 1 : 0);



        PlayerPrefs.SetInt("nbLaunch", nbLaunch);
        PlayerPrefs.SetInt("HighScore", HighScore);
        PlayerPrefs.SetInt("skin", skin);
        PlayerPrefs.SetInt("availableHints", availableMagnets);
        PlayerPrefs.SetInt("availableStatics", availableStatics);
        PlayerPrefs.SetInt("availableSpaceship", availableSpaceship);
        // The aliases of spatial also write 0.
        if (mode == PuzzleMode.spatial)
        {
            PlayerPrefs.SetInt("mode", 0);
        }
        else
        {
            PlayerPrefs.SetInt("mode", 1);
        }

        // Null arrays are zero-filled first, so all three keys are written.
        if (stars == null)
        {
            initArray(ref stars, maxNbLevels * maxNbGalaxys * 2);
            Debug.Log("initArray stars");
        }
        if (besttimes == null)
        {
            initArray(ref besttimes, maxNbLevels * maxNbGalaxys * 2);
        }
        if (topLevelCleared == null)
        {
            initArray(ref topLevelCleared, maxNbGalaxys * 2);
        }

        PlayerPrefsX.SetIntArray("stars", stars);
        PlayerPrefsX.SetFloatArray("besttimes", besttimes);
        PlayerPrefsX.SetIntArray("topLevelCleared", topLevelCleared);

        // Flushes PlayerPrefs to storage now instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    private int getCurrentIndex()
    {
        if (mode == PuzzleMode.spatial)
        {
            // Same formula as GetCurrentLevelIndex: level + 60 × galaxy, plus 540 in word mode.
            // Word level 0 of galaxy 1 is 600.
            return currentLevel + maxNbLevels * currentGalaxy;
        }
        else
        {
            return maxNbLevels * maxNbGalaxys + currentLevel + maxNbLevels * currentGalaxy;
        }
    }


    /// <summary>
    /// The parameters shadow the fields of the same name, so callers choose the level and galaxy
    /// while the mode still comes from the field.
    /// </summary>
    private int getCurrentIndex(int currentLevel, int currentGalaxy)
    {
        if (mode == PuzzleMode.spatial)
        {
            return currentLevel + maxNbLevels * currentGalaxy;
        }
        else
        {
            return maxNbLevels * maxNbGalaxys + currentLevel + maxNbLevels * currentGalaxy;
        }
    }

    public void setStars(int num_star)
    {
        if (stars == null || stars.Length != maxNbLevels * 2 * maxNbGalaxys)
        {
            initArray(ref stars, maxNbLevels * 2 * maxNbGalaxys);
            Debug.Log("initArray stars");
        }
        int lvlIdx = getCurrentIndex();
        // Keeps the best result, so a replay with fewer stars leaves the stored count unchanged.
        if (num_star > stars[lvlIdx])
        {
             stars[lvlIdx] = num_star;
        }
    }
    public int getStars(int currLevel)
    {
        // A level outside the whole array's range returns 0 without touching the array. The galaxy
        // used is always currentGalaxy.
        if (currLevel < 0 || currLevel >= maxNbLevels*maxNbGalaxys*2)
        {
            
            return 0;
        }
        if (stars == null || stars.Length != maxNbLevels * 2 * maxNbGalaxys)
        {
            initArray(ref stars, maxNbLevels * 2 * maxNbGalaxys);
            Debug.Log("array stars initialized");
        }

        int lvlIdx = getCurrentIndex(currLevel, currentGalaxy);
        return stars[lvlIdx];
    }

    public int getStars()
    {
        if (stars == null || stars.Length != maxNbLevels * 2 * maxNbGalaxys)
        {
            initArray(ref stars, maxNbLevels * 2 * maxNbGalaxys);
            Debug.Log("initArray stars");
        }
        int lvlIdx = getCurrentIndex();
        return stars[lvlIdx];
    }
}
