/*
 * Builds tile puzzles on an integer grid, where 0 marks a free cell, values from 1 up to below
 * MAX_NB_SHAPES are shape ids, and higher values are cells outside any shape. Random walks from
 * free cells claim cells as numbered shapes; each shape is a GameObject whose child cubes sit at
 * local positions derived from the grid. Small shapes are then merged into neighbours. In galaxy
 * "big ship" mode, neighbouring shapes are grouped into puzzles, small puzzles are merged, and the
 * list is sorted by size so a level index selects one. The grid in puzzleParams, size_x, size_y
 * and half are shared by almost every method, and all conversions use x = i - 0.5 and y = j -
 * half. replay runs a full level: generation, walls and camera, then a coroutine that adds
 * physics, effects and letters to one shape per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// MonoBehaviour owning the generated shapes, statics and frame; it reads mode, level, galaxy and
/// skin from the StateManager singleton and fetches a PuzzleManager from its own GameObject.
/// </summary>
public class PuzzleGenerate : MonoBehaviour
{
    /// <summary>
    /// Cells holding this value or more belong to no shape: neighbour search, merging and the word
    /// check skip them. The value 1000000 is also in this range but still gets a frame cube and a
    /// static tile. A shape whose name is this number as text is never merged.
    /// </summary>
    public const int MAX_NB_SHAPES = 999999;
    /// <summary>
    /// Scale applied to a shape's renderer bounds in x and y when sizing its trigger BoxCollider; a
    /// shape 2 by 3 units across gets a box of 2.66 by 3.99.
    /// </summary>
    private const float bigFingerFactor = 1.33f;
    private int[] maxLevelCount = { 15, 18, 21, 24, 27, 30, 33, 36, 39, 42 };
    /// <summary>
    /// One seed per galaxy index, read by makePuzzlesFromBigShip; Awake loops up to
    /// StateManager.maxNbGalaxys, so the array needs an entry for each of those indices or indexing
    /// throws.
    /// </summary>
    public int[] listGoodSeeds = {
            552356,
            443424,
            295252,
            577182,
            464105,
            779976,
            321426,
            432991,
            68923,
            1,
        };
    /// <summary>
    /// Grid width and height in cells; most generation methods overwrite them, and every grid loop
    /// uses them as bounds, so they must match the dimensions of puzzleParams.grid.
    /// </summary>
    public int size_x = 4;
    public int size_y = 4;
    public GameObject framecubePrefab;
    public GameObject shapecubePrefab;
    public Material invisibleMaterial;
    public GameObject glowPrefab;
    public GameObject hitWhitePrefab;
    public Material[] materials1;
    public Material[] materials3;
    public Material[] materials4;
    public Material[] materials5;
    /// <summary>
    /// Physic material given to every tile collider made by createTile.
    /// </summary>
    public PhysicMaterial bouncymaterial;
    /// <summary>
    /// Target orthographic size; Update copies it into the main camera whenever the two differ, and
    /// the iTween callbacks change it through TweenedOrtho.
    /// </summary>
    public float orthoGraphicSize = 5f;

    /// <summary>
    /// Walls fitted to the camera view by placeWallsColliders; if wallLeft is unset, none of them
    /// is moved.
    /// </summary>
    public GameObject wallLeft;
    public GameObject wallRight;
    public GameObject wallTop;
    public GameObject wallBottom;

    /// <summary>
    /// Appended after each tile's own material in AddToTilesProgressively, giving every play tile a
    /// five-entry material array.
    /// </summary>
    public Material tileLeftMaterial;
    public Material tileTopMaterial;
    public Material tileRightMaterial;
    public Material tileBottomMaterial;

    /// <summary>
    /// Skin materials chosen by setSkin; setting this to null makes resetMaterials run setSkin
    /// again.
    /// </summary>
    private Material[] materials;
    public GameObject frame;
    /// <summary>
    /// Every live shape of the current puzzle, each named with its grid id as text; statics holds
    /// the single-tile holders made by makePuzzle.
    /// </summary>
    public List<GameObject> shapes;
    public List<GameObject> statics;
    public PuzzleGenerateParameters puzzleParams;

    /// <summary>
    /// Working lists filled by resetMaterials; pickMaterial indexes both by colour number, and
    /// pickMaterialAndRemoveit removes from both together.
    /// </summary>
    private List<Material> listMaterial;
    private List<Material> listMaterialDemo;
    /// <summary>
    /// Vertical offset for every grid-to-local conversion (y = j - half); it is set from the width,
    /// size_x / 2, not the height, and calculateSizeGridFromPuzzle replaces it after cropping.
    /// </summary>
    private float half = 0f;
    private int totalsize;
    private PuzzleManager puzzManager;
    public Camera mainCamera;
    public Camera uiCamera;
    public UIPanel lettersPanel;
    public GameObject letterPrefab;
    private bool donotchangeCamera;
    /// <summary>
    /// -1 lets AddToTilesProgressively rotate each shape by a random quarter turn; 0, set only for
    /// galaxy 0 level 0, leaves shapes unrotated.
    /// </summary>
    private int nbrotate;

    /// <summary>
    /// Grid bounds of the puzzle last cropped by calculateSizeGridFromPuzzle.
    /// </summary>
    private int min_x, max_x;
    private int min_y, max_y;

    /// <summary>
    /// For each galaxy whose stored planet count is zero, runs the generator in counting mode. That
    /// mode stores the number of puzzles in StateManager and creates empty child transforms instead
    /// of tiles.
    /// </summary>
    private void Awake()
    {
        puzzManager = GetComponent<PuzzleManager>();
        for (int i = 0; i < StateManager.maxNbGalaxys; i++)
        {
            if (StateManager.Instance.getTotalPlanetNumber(i) == 0)
            {
                makePuzzlesFromBigShip(i, true, true, false);
            }
        }
        // Removes the temporary shapes left by the counting runs, along with any frame.
        reset();
    }

    /// <summary>
    /// Refreshes the camera reference and picks the skin's material set.
    /// </summary>
    void Start()
    {
        mainCamera = Camera.main;
        puzzManager = GetComponent<PuzzleManager>();
        setSkin();
    }

    /// <summary>
    /// Common origin of all shapes. A tile at column i ends at world x = i - size_x / 2, the same x
    /// as frame cube i; for size_x 6 this returns (-2.5, 0, -1). The z of -1 keeps shapes nearer
    /// the camera than the frame cubes at z 0.5.
    /// </summary>
    public Vector3 getPositionInFrame()
    {
        return new Vector3(-0.5f * size_x + 0.5f, 0f, -1f);
    }

    public int countTotalShapes()
    {
        return shapes.Count;
    }

    /// <summary>
    /// Returns how many shapes precede the first inactive one, and switches that inactive shape on
    /// before stopping; when all are active it returns shapes.Count.
    /// </summary>
    public int countActiveShapes()
    {
        int toreturn = 0;
        foreach (GameObject go in shapes)
        {
            if (!go.activeSelf)
            {
                go.SetActive(true);
                break;
            }
            toreturn++;
        }
        return toreturn;
    }

    /// <summary>
    /// Deactivates rather than destroys, so the objects can be shown again; the Unity truth test
    /// skips entries that were already destroyed.
    /// </summary>
    public void hideAll()
    {
        if (lettersPanel != null)
        {
            foreach (Transform child in lettersPanel.transform)
            {
                child.gameObject.SetActive(false);
            }
        }
        if (shapes != null)
        {
            for (int i = shapes.Count - 1; i >= 0; i--)
            {
                if (shapes[i])
                {
                    shapes[i].SetActive(false);
                }
            }
        }
        if (statics != null)
        {
            for (int i = statics.Count - 1; i >= 0; i--)
            {
                if (statics[i])
                {
                    statics[i].SetActive(false);
                }
            }
        }
        if (frame)
        {
            frame.SetActive(false);
        }
    }

    /// <summary>
    /// Seeds Unity's Random and draws width and height from 5 to 8 (the int upper bound is
    /// exclusive). One seed therefore gives the same sizes, and the generation that follows
    /// continues the same random sequence.
    /// </summary>
    public void createPuzzle(int seed)
    {
        mainCamera = Camera.main;
        reset();
        nbrotate = -1;

        UnityEngine.Random.seed = seed;
        size_x = UnityEngine.Random.Range(5, 9);
        size_y = UnityEngine.Random.Range(5, 9);
    }

    /// <summary>
    /// Both switch branches take sizes from PuzzleProgression; only galaxy 0 level 0 also turns off
    /// random rotation.
    /// </summary>
    public void createPuzzle(int galaxy, int level)
    {
        mainCamera = Camera.main;
        reset();

        nbrotate = -1;
        PuzzleFeatures pf = null;
        switch (galaxy)
        {
            case 0:
                pf = PuzzleProgression.galaxyProgression(galaxy, level);
                if (level == 0)
                {
                    nbrotate = 0;
                }
                break;
            default:
                pf = PuzzleProgression.galaxyProgression(galaxy, level);
                break;
        }
        size_x = pf.size_x;
        size_y = pf.size_y;
    }

    /// <summary>
    /// Crops the full grid to the bounding box of one puzzle's tiles. A first pass finds the
    /// columns (i = x + 0.5) and a second the rows (j = y + half). A third pass fills a new grid,
    /// preset to MAX_NB_SHAPES so cells outside the puzzle count as non-shape cells, copies the
    /// shape ids and moves each child into cropped coordinates. Example: a tile at cell (7, 3) with
    /// min_x 5 and min_y 2 moves to cropped cell (2, 1).
    /// </summary>
    private int[,] calculateSizeGridFromPuzzle(List<GameObject> puzzle)
    {
        min_x = int.MaxValue;
        max_x = int.MinValue;

        foreach (GameObject shape in puzzle)
        {
            foreach (Transform child in shape.transform)
            {
                int i = (int)(child.localPosition.x + 0.5f);
                if (i < min_x)
                    min_x = i;
                if (i > max_x)
                    max_x = i;
            }
        }
        int width = max_x - min_x + 1;
        // Derived from the cropped width, as makePuzzle derives half from size_x.
        float newhalf = width / 2f;

        min_y = int.MaxValue;
        max_y = int.MinValue;

        foreach (GameObject shape in puzzle)
        {
            foreach (Transform child in shape.transform)
            {
                int j = (int)(child.localPosition.y + half);
                if (j < min_y)
                    min_y = j;
                if (j > max_y)
                    max_y = j;
            }
        }

        int height = max_y - min_y + 1;

        // Cells not covered by a tile of this puzzle keep MAX_NB_SHAPES, so getNeighbors and the
        // frame builder ignore them.
        int[,] toreturnGrid = new int[width, height];
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                toreturnGrid[x, y] = MAX_NB_SHAPES;

        int[,] grid = puzzleParams.grid;

        foreach (GameObject shape in puzzle)
        {
            foreach (Transform child in shape.transform)
            {
                int i = (int)(child.localPosition.x + 0.5f);
                // Still uses the old half; the field is replaced only after every child has been
                // converted, so updating it earlier would misread the rows.
                int j = (int)(child.localPosition.y + half);
                int i2 = i - min_x;
                int j2 = j - min_y;
                if ((i2 >= 0) && (i2 < width) && (j2 >= 0) && (j2 < height))
                {
                    toreturnGrid[i2, j2] = grid[i, j];
                }
                else
                {
                    Debug.LogError("i2,j2 out of bounds (i,j)=(" + i + "," + j + ") => i2,j2 = (" + i2 + "," + j2 + ")");
                }
                // Example: cropped cell (2, 1) with width 3 gives newhalf 1.5 and local position
                // (1.5, -0.5), which convertLocalToGrid maps back to (2, 1) once half is updated.
                child.localPosition = new Vector3(
                    i2 - 0.5f,
                    j2 - newhalf,
                    child.localPosition.z);
            }
        }

        // Updating half and the sizes last keeps the loops above in the old coordinate system.
        half = newhalf;
        size_x = width;
        size_y = height;

        return toreturnGrid;
    }

    /// <summary>
    /// Midpoint of the frame cubes' local extents plus the frame position; with no frame it returns
    /// a fixed point.
    /// </summary>
    public Vector3 getCenterOfFrame()
    {
        if (frame == null)
        {
            return new Vector3(-0.5f, 0f, 0f);
        }

        float minx = float.MaxValue;
        float maxx = float.MinValue;
        float miny = float.MaxValue;
        float maxy = float.MinValue;

        // With an empty frame the extremes stay at float.MaxValue and float.MinValue, which sum to
        // zero, so the frame position itself is returned.
        foreach (Transform child in frame.transform)
        {
            if (child.localPosition.y < miny)
                miny = child.localPosition.y;
            if (child.localPosition.y > maxy)
                maxy = child.localPosition.y;

            if (child.localPosition.x < minx)
                minx = child.localPosition.x;
            if (child.localPosition.x > maxx)
                maxx = child.localPosition.x;
        }

        return 0.5f * new Vector3(
        minx + maxx,
        miny + maxy,
            0f) + frame.transform.position;
    }


    /// <summary>
    /// Rebuilds the frame for a single puzzle. It crops the grid, reuses or creates the "frame"
    /// object, empties it, and adds a thin cube for each cell holding a shape id or 1000000. The
    /// cropped grid and sizes are written back to puzzleParams, so later lookups use cropped
    /// coordinates.
    /// </summary>
    public void makeGridFromPuzzle(List<GameObject> puzzle)
    {
        List<int[]> listOrigins = new List<int[]>();
        int[,] grid = calculateSizeGridFromPuzzle(puzzle);

        if (frame == null)
        {
            frame = new GameObject("Frame");
            frame.tag = "frame";
        }
        else
        {
            for (int i = frame.transform.childCount - 1; i >= 0; i--)
            {
                // DestroyImmediate removes each child at once, and the backward loop keeps indices
                // valid as children disappear.
                DestroyImmediate(frame.transform.GetChild(i).gameObject);
            }
        }
        // Uses the half just set by the crop: frame cube i then sits at x = i - half, the same x
        // as tile column i of a shape at getPositionInFrame.
        frame.transform.position = new Vector3(-half + 0.5f, 0f, 0f);

        for (int i = 0; i < size_x; i++)
        {
            for (int j = 0; j < size_y; j++)
            {
                // isSuccess later counts the cubes made here, so shape cells and cells holding
                // 1000000 are exactly the cells that must be covered.
                if ((grid[i, j] < MAX_NB_SHAPES) || (grid[i, j] == 1000000))
                {
                    float x = i - 0.5f;
                    float y = j - half;

                    GameObject framecube = (GameObject)Instantiate(framecubePrefab);
                    framecube.tag = "frame";
                    framecube.layer = 9; // frame

                    framecube.AddComponent<BoxCollider>();
                    framecube.GetComponent<Collider>().isTrigger = false;
                    framecube.transform.parent = frame.transform;
                    // Local z 0.5 with depth 0.1 keeps the frame behind the shapes at z -1.
                    framecube.transform.localPosition = new Vector3(x, y, 0.5f);
                    framecube.transform.localScale = new Vector3(1f, 1f, 0.1f);
                }
            }
        }

        // Keeps puzzleParams consistent with size_x, size_y and half after the crop.
        puzzleParams.grid = grid;
        puzzleParams.size_x = size_x;
        puzzleParams.size_y = size_y;
    }

    /// <summary>
    /// Requests a parameter set for the size, retrying up to 200 times. After each null result it
    /// reseeds Random from the clock and moves each dimension one step toward 6..9. Example: a
    /// failed 5 by 11 retries at 6 by 10, then 6 by 9. With isForShowing it also builds the frame,
    /// the static tiles and the fading frame cubes.
    /// </summary>
    public void makePuzzle(int newSize_x, int newSize_y, bool isDemo, bool isWords, bool isForShowing)
    {
        size_x = newSize_x;
        size_y = newSize_y;
        half = size_x / 2f;

        int tryAgain = 0;

        do
        {
            puzzleParams = PuzzleGenerateParameters.create(size_x, size_y, listMaterial.Count, isDemo, isWords);
            if (puzzleParams == null)
            {
                // Reseeding from real time means the rest of the generation no longer follows the
                // seed set by the caller.
                UnityEngine.Random.seed = (int)(Time.realtimeSinceStartup * 100000f);

                Debug.LogError("isWords="+isWords+" size="+size_x+","+size_y);
                // Sizes 6 to 9 stay unchanged, so a failure within that range retries the same
                // size with a new seed.
                if (size_x <= 5)
                    size_x = size_x + 1;
                if (size_x >= 10)
                    size_x = size_x - 1;

                if (size_y <= 5)
                    size_y = size_y + 1;
                if (size_y >= 10)
                    size_y = size_y - 1;
                // A word grid of even width seldom gives every row a word, so it steps to the next odd width.
                if (isWords && size_x % 2 == 0)
                    size_x = size_x + 1;

                // half must follow size_x because the width may have just changed.
                half = size_x / 2f;

            }
            tryAgain++;
            // Leaves only when both the object and its grid exist; a non-null object with a null
            // grid retries without changing size.
            if (puzzleParams!=null && puzzleParams.grid!=null)
                break;
        } while (tryAgain < 200);

        // Only logs; generation continues with whatever the last attempt produced.
        if (tryAgain > 100)
        {
            Debug.LogError("Too many iterations to get a decent puzzle in PuzzleGenerateParameters.create size=" + size_x + "," + size_y);
        }

        // Every caller here runs reset beforehand, so no earlier frame is left when a new one is
        // created here.
        if (isForShowing)
        {
            int[,] grid = puzzleParams.grid;
            frame = new GameObject("Frame");
            frame.tag = "frame";
            frame.transform.position = new Vector3(-half + 0.5f, 0f, 0f);
            for (int i = 0; i < size_x; i++)
            {
                for (int j = 0; j < size_y; j++)
                {
                    // Cells at or above MAX_NB_SHAPES belong to no shape; of these, only cells
                    // holding 1000000 get a visible static tile, coloured through pickMaterial
                    // from the colour grid.
                    if (grid[i, j] >= MAX_NB_SHAPES)
                    {
                        Material tilemat = invisibleMaterial;
                        if (grid[i, j] == 1000000)
                        {
                            tilemat = pickMaterial(i, j, isDemo);

                            // The holder is named after the grid value and stored in statics;
                            // createTile moves it to the shape origin so its tile lines up with
                            // the frame.
                            GameObject mygameobject = new GameObject("" + grid[i, j]);
                            mygameobject.layer = 9;
                            GameObject thetile = createTile(i, j, mygameobject.transform, tilemat, isDemo);
                            thetile.name = "Static";
                            if (grid[i, j] == MAX_NB_SHAPES)
                            {
                                thetile.transform.localScale = new Vector3(1f, 1f, 0.1f);
                                thetile.GetComponent<BoxCollider>().isTrigger = false;
                                Material[] mats = thetile.GetComponent<Renderer>().materials;
                                thetile.GetComponent<Renderer>().materials = new Material[] { mats[0] };
                            }
                            statics.Add(mygameobject);
                        }
                    }
                    if ((grid[i, j] < MAX_NB_SHAPES) || (grid[i, j] == 1000000))
                    {
                        float x = i - 0.5f;
                        float y = j - half;

                        GameObject framecube = (GameObject)Instantiate(framecubePrefab);
                        framecube.tag = "frame";
                        framecube.layer = 9; // frame

                        framecube.AddComponent<BoxCollider>();
                        framecube.GetComponent<Collider>().isTrigger = false;
                        framecube.transform.parent = frame.transform;
                        framecube.transform.localPosition = new Vector3(x, y, 0.5f);
                        framecube.transform.localScale = new Vector3(1f, 1f, 0.1f);

                        // Frame cubes fade in from transparent over a third of a second.
                        iTween.FadeFrom(framecube, iTween.Hash(
                        "alpha", 0f,
                        "time", 0.33f
                        ));

                    }
                }
            }
        }

    }

    /// <summary>
    /// Debug dump printed row by row; it loops over size_x and size_y, so the array must be at
    /// least that large.
    /// </summary>
    string convertToString(int[,] arr)
    {
        string mess = string.Empty;

        for (int j = 0; j < size_y; j++)
        {
            for (int i = 0; i < size_x; i++)
            {
                mess += arr[i, j] + " - ";
            }
            mess += "\n";
        }
        return mess;
    }


    string convertToString(char[,] arr)
    {
        string mess = string.Empty;

        for (int j = 0; j < size_y; j++)
        {
            for (int i = 0; i < size_x; i++)
            {
                mess += arr[i, j] + " - ";
            }
            mess += "\n";
        }
        return mess;
    }

    /// <summary>
    /// Chooses an orthographic size from the larger grid dimension: up to 4 cells gives 5.5, 5
    /// gives 6, and anything larger grows linearly with a floor of 6. Example: 8 cells gives 0.7 *
    /// 8 + 1.9 = 7.5.
    /// </summary>
    public float nextCameraOrtho(){
        int max = Mathf.Max(size_x,size_y);
        float toreturn = 5.5f;
        if (max <= 4){
            toreturn = 5.5f;
        } else if (max <=5){
            toreturn = 6;
        } else {
            toreturn = 0.7f * max + 1.9f;
            if (toreturn < 6)
                toreturn = 6;
        }
        return toreturn;

    }

    /// <summary>
    /// While iTween drives TweenedOrtho this runs every frame, pushing the new size to the camera
    /// and re-fitting the walls, except once the level has ended.
    /// </summary>
    void Update()
    {
        if (!donotchangeCamera && (mainCamera != null) && mainCamera.orthographic)
        {
            if (mainCamera.orthographicSize != orthoGraphicSize)
            {
                mainCamera.orthographicSize = orthoGraphicSize;
                if (!StateManager.Instance.isEndLevel)
                {
                    placeWallsColliders();
                }
            }
        }
    }

    /// <summary>
    /// Fits the four walls to the view. World corners come from the viewport, with a strip 100
    /// screen pixels wide left out on the right. Each wall is first set far out at distance 50,
    /// then tweened over 10 seconds to sit half its thickness outside the view edge. Top and bottom
    /// walls span twice the view width.
    /// </summary>
    private void placeWallsColliders()
    {
        if (wallLeft == null)
            return;

        float adjusterPixel = 100f;
        // Converts 100 pixels into a viewport fraction, so the excluded strip stays 100 pixels
        // wide at any resolution.
        float remainPart = mainCamera.ScreenToViewportPoint(new Vector3(adjusterPixel,0,0)).x;

        Vector3 topLeft = mainCamera.ViewportToWorldPoint(new Vector3(
        0f, 1f, mainCamera.nearClipPlane));
        Vector3 bottomLeft = mainCamera.ViewportToWorldPoint(new Vector3(
            0f, 0f, mainCamera.nearClipPlane));
        Vector3 topRight = mainCamera.ViewportToWorldPoint(new Vector3(
            1f - remainPart, 1f, mainCamera.nearClipPlane));
        Vector3 bottomRight = mainCamera.ViewportToWorldPoint(new Vector3(
            1f - remainPart, 0f, mainCamera.nearClipPlane));

        float wallthickness = 10f;

        // Each call restarts from these far positions, so the walls move in again whenever the
        // camera size changes.
        wallLeft.transform.position = new Vector3(-50f,
            0f,
        0f);

        wallLeft.transform.localScale = new Vector3(
        wallthickness,
        (bottomLeft.y - topLeft.y),
        wallthickness);

        wallRight.transform.position = new Vector3(50f,
        0f,
        0f);

        wallRight.transform.localScale = new Vector3(
        wallthickness,
        (bottomRight.y - topRight.y),
        wallthickness);

        wallTop.transform.position = new Vector3(0f, 50f, 0f);

        wallTop.transform.localScale = new Vector3(2.0f * (bottomRight.x - topLeft.x),
        wallthickness,
        wallthickness);


        wallBottom.transform.position = new Vector3(0f, -50f, 0f);

        wallBottom.transform.localScale = new Vector3(2.0f * (bottomRight.x - topLeft.x),
        wallthickness,
        wallthickness);

        // The top and bottom targets are both lowered by 0.45.
        iTween.MoveTo(
        wallLeft,
        iTween.Hash("position", new Vector3(
            topLeft.x - wallthickness / 2f,
            0f,
            0f),
        "time", 10f)
        );
        iTween.MoveTo(
        wallRight,
        iTween.Hash("position", new Vector3(
            topRight.x + wallthickness / 2f,
            0f,
            0f),
        "time", 10f)
        );
        iTween.MoveTo(
        wallTop,
        iTween.Hash("position", new Vector3(
            0f,
            topRight.y + wallthickness / 2f - 0.45f,
            0f),
        "time", 10f)
        );
        iTween.MoveTo(
        wallBottom,
        iTween.Hash("position", new Vector3(
            0f,
            bottomRight.y - wallthickness / 2f - 0.45f,
            0f),
        "time", 10f)
        );

    }
    /// <summary>
    /// Callback named in the "onupdate" of the ValueTo tweens; iTween finds it by name, so renaming
    /// it stops the camera size from changing.
    /// </summary>
    public void TweenedOrtho(float val)
    {
        orthoGraphicSize = val;
    }

    /// <summary>
    /// Takes the first skin material and removes the first entry of both lists, keeping their
    /// indices aligned; empty lists are refilled first.
    /// </summary>
    Material pickMaterialAndRemoveit()
    {
        if (listMaterial == null || listMaterial.Count <= 0)
        {
            resetMaterials();
        }
        Material toreturn = listMaterial[0];
        listMaterial.RemoveAt(0);
        listMaterialDemo.RemoveAt(0);

        return toreturn;
    }

    /// <summary>
    /// Maps the colour number of cell (x, y) to a material from the demo or the skin list; numbers
    /// outside 0..listMaterial.Count-1 fall back to entry 0. The bound comes from listMaterial even
    /// for the demo list, so materials3 needs at least as many entries as the active skin.
    /// </summary>
    Material pickMaterial(int x, int y, bool isDemo)
    {
        if (listMaterial == null || listMaterial.Count <= 0)
        {
            resetMaterials();
        }

        int[,] colors = puzzleParams.colors;

        Material toreturn;
        int color = colors[x, y];
        if (color >= 0 && color < listMaterial.Count)
        {
            if (isDemo)
            {
                toreturn = listMaterialDemo[color];
            }
            else
            {
                toreturn = listMaterial[color];
            }
        }
        else
        {
            if (isDemo)
            {
                toreturn = listMaterialDemo[0];
            }
            else
            {
                toreturn = listMaterial[0];
            }
        }
        return toreturn;
    }


    /// <summary>
    /// Rebuilds both lists from scratch; the demo list always comes from materials3, whatever the
    /// skin.
    /// </summary>
    void resetMaterials()
    {
        if (materials == null)
        {
            setSkin();
        }
        listMaterial = new List<Material>();

        foreach (Material mat in materials)
        {
            listMaterial.Add(mat);
        }
        listMaterialDemo = new List<Material>();

        foreach (Material mat in materials3)
        {
            listMaterialDemo.Add(mat);
        }
    }

    /// <summary>
    /// Clearing materials makes resetMaterials call setSkin, so a skin change in StateManager takes
    /// effect.
    /// </summary>
    public void changeSkin()
    {
        materials = null;
        resetMaterials();
    }

    protected void fixTextureUV(Material m)
    {
        m.mainTextureOffset = Vector2.zero;
        m.mainTextureScale = Vector2.one;
    }

    /// <summary>
    /// Clone copies only the array; the Material objects are shared with the serialized arrays.
    /// </summary>
    public void setSkin()
    {
        switch (StateManager.Instance.skin)
        {
            case 2:
                materials = (Material[])materials3.Clone();
                break;
            case 3:
                materials = (Material[])materials4.Clone();
                break;
            case 4:
                materials = (Material[])materials5.Clone();
                break;
            default:
                materials = (Material[])materials1.Clone();
                break;
        }
    }

    /// <summary>
    /// Destroys letters, shapes and statics at once; reset assigns fresh lists right after, so
    /// destroyed entries are never used again.
    /// </summary>
    void cleanAll()
    {
        if (lettersPanel != null)
        {
            ClearChildren(lettersPanel.gameObject);
        }

        for (int i = shapes.Count - 1; i >= 0; i--)
        {
            DestroyImmediate(shapes[i]);
        }

        for (int i = statics.Count - 1; i >= 0; i--)
        {
            DestroyImmediate(statics[i]);
        }

        shapes.Clear();
    }
    /// <summary>
    /// Children are collected first because destroying them while enumerating the Transform would
    /// change the set being enumerated.
    /// </summary>
    public void ClearChildren(GameObject parent)
    {
        List<Transform> allChildren = new List<Transform>();

        foreach (Transform childTransform in parent.transform)
        {
            allChildren.Add(childTransform);
        }

        for (int i = allChildren.Count - 1; i >= 0; i--)
        {
            DestroyImmediate(allChildren[i].gameObject);
        }
    }

    //can reset for that instance.
    public void reset()
    {
        // Materials are rebuilt before cleanup, so a skin change also reaches the next puzzle.
        resetMaterials();
        cleanAll();
        shapes = new List<GameObject>();
        statics = new List<GameObject>();
        if (frame != null && frame.transform.childCount>0)
        {
            ClearChildren(frame);
        }
        // The field keeps a destroyed reference that Unity compares equal to null, so
        // makeGridFromPuzzle creates a new frame.
        if (frame)
        {
            DestroyImmediate(frame);
        }
    }

    /// <summary>
    /// Mean world position of all tiles in a puzzle; a puzzle with no tiles leaves n at 0 and gives
    /// NaN components.
    /// </summary>
    private Vector3 findCentroidPuzzle(List<GameObject> puzzle)
    {
        Vector3 sum = Vector3.zero;
        float n = 0f;

        foreach (var shape in puzzle)
        {
            foreach (Transform t in shape.transform)
            {
                sum += t.position;
                n += 1;
            }
        }
        // Averaging world positions means the result depends on where the shapes currently are,
        // not on grid cells.
        sum /= n;
        return sum;
    }

    /// <summary>
    /// Generates a galaxy's puzzles from its fixed seed. The grid size is the ship size from
    /// PuzzleProgression times a random factor of 5 to 20. Puzzles are then cut from the first free
    /// cell until none is left or 1000 attempts pass. Small shapes and puzzles are merged, empty
    /// ones dropped, and the list is sorted by shape count. Counting mode stores the count and
    /// returns null.
    /// </summary>
    public List<List<GameObject>> makePuzzlesFromBigShip(int galaxy, bool isDemo, bool isForCounting, bool isForShowing)    {
        mainCamera = Camera.main;
        List<List<GameObject>> toreturn = null;
        reset();

        int numberOfTryUntilDone = 0;
        numberOfTryUntilDone += 1;

        // With the seed fixed here, the same galaxy yields the same layout whenever the same
        // random calls follow.
        UnityEngine.Random.seed = listGoodSeeds[galaxy];
        PuzzleFeatures pf = PuzzleProgression.galaxyProgressionFromShip(galaxy);

        // Example: a 2 by 3 ship with factor 5 gives a 10 by 15 grid.
        int factorMultiplierSize = UnityEngine.Random.Range(5, 21);
        size_x = factorMultiplierSize * pf.size_x;
        size_y = factorMultiplierSize * pf.size_y;

        // The counting path builds parameters directly, so no frame or static tiles are created.
        if (!isForCounting)
        {
            makePuzzle(size_x, size_y, true, false, isForShowing);
        }
        else
        {
            // Must be set here because makePuzzle, which normally sets half, is skipped.
            half = size_x / 2f;

            int tryAgain = 0;

            do
            {
                puzzleParams = PuzzleGenerateParameters.create(size_x, size_y, listMaterial.Count, true, false);
                tryAgain++;

            } while (puzzleParams == null && tryAgain < 100);

            if (tryAgain >= 100)
            {
                Debug.LogError("Too many iterations to get a decent puzzle in PuzzleGenerateParameters.create size=" + size_x + "," + size_y);
            }
        }

        float timeStart = Time.realtimeSinceStartup;

        List<List<GameObject>> puzzles = new List<List<GameObject>>();

        int[] origin;
        List<GameObject> puzzle;
        int indexPuzzle = 1;

        int maxTry = 1000;

        float timePuzzleGen = Time.realtimeSinceStartup;

        do
        {
            // searchOrigin returns the first free cell, so each new puzzle starts in a gap left by
            // the earlier ones.
            origin = searchOrigin();
            if (origin != null)
            {
                // indexPuzzle is the puzzle index here, which only sets how many shapes the puzzle
                // gets.
                puzzle = createPuzzleFromShip(indexPuzzle, origin, gameObject, isDemo, isForCounting);
                foreach (GameObject go in puzzle)
                {
                    if (go != null)
                    {
                        // Shapes are added only after the whole puzzle is built;
                        // createPuzzleFromShip numbers from shapes.Count + 1, so ids stay unique
                        // across puzzles.
                        shapes.Add(go);
                    }
                }
                puzzles.Add(puzzle);
                indexPuzzle += 1;
            }
            maxTry--;
        } while ((origin != null) && (maxTry > 0));

        // Merging destroys shapes still listed in puzzles; the filters below drop those entries.
        mergeSmallShapes();

        // Iterates a copy so empty puzzles can be removed. The null filter must run first, because
        // reading transform on a destroyed shape throws.
        foreach (var puzz in puzzles.ToArray()){
            puzz.RemoveAll(shape => shape == null);

            puzz.RemoveAll(shape => shape.transform.childCount == 0);
            if (puzz.Count == 0)
            {
                puzzles.Remove(puzz);
            }
        }

        // Puzzles with fewer than three shapes hand their shapes to neighbouring puzzles.
        mergeSmallPuzzles(puzzles);

        foreach (var puzz in puzzles.ToArray())
        {
            puzz.RemoveAll(shape => shape == null);

            puzz.RemoveAll(shape => shape.transform.childCount == 0);
            if (puzz.Count == 0)
            {
                puzzles.Remove(puzz);
            }
        }

        // Counting mode only records how many puzzles survived; the shapes it built remain until a
        // reset.
        if (isForCounting)
        {
            StateManager.Instance.setTotalPlanetNumber(galaxy, puzzles.Count);
            return null;
        }
        else
        {
            // OrderBy is stable, so puzzles with equal shape counts keep their generation order;
            // replay and the animations use this index as the level.
            toreturn = puzzles.OrderBy(p => p.Count).ToList();
        }

        return toreturn;
    }

    /// <summary>
    /// Shows the galaxy's puzzles for a given level. Puzzles before the level sit assembled at the
    /// frame origin. The one at index level flies in from 33 units along its centroid direction
    /// with a random tilt of up to 45 degrees, and later ones are hidden. Example: level 2 leaves
    /// puzzles 0 and 1 in place, animates 2 and hides the rest. Returns the animated shapes, which
    /// also get a glow.
    /// </summary>
    public List<GameObject> makeMoveOnePieceAnimation(int galaxy, int level, float time)
    {
        List<GameObject> toreturn = new List<GameObject>();

        List<List<GameObject>> puzzles = makePuzzlesFromBigShip(galaxy, true, false, true);

        int i = 0;
        Vector3 vectorPosition = getPositionInFrame();

        foreach (var puzzle in puzzles)
        {
            Vector3 centroidPuzz = findCentroidPuzzle(puzzle);
            // Direction from (0.5, 0, 0) to the centroid, normalised, with its vertical part then
            // halved.
            Vector3 normalizedMove = centroidPuzz - new Vector3(0.5f, 0f, 0f);
            normalizedMove.Normalize();
            normalizedMove = new Vector3(
            1f * normalizedMove.x,
            0.5f * normalizedMove.y,
            0f);

            // i below level is the else-if branch, and i equal to level falls through to the
            // animated branch.
            if (i > level)
            {
                foreach (GameObject shape in puzzle)
                {
                    shape.SetActive(false);
                }
            }
            else if (i <= level - 1)
            {
                foreach (GameObject shape in puzzle)
                {
                    if (shape != null)
                    {
                        shape.transform.position = vectorPosition;
                        shape.transform.rotation = Quaternion.identity;
                    }
                }
            }
            else
            {
                float startTilt = UnityEngine.Random.Range(-45f, 45f);
                foreach (GameObject shape in puzzle)
                {
                    if (shape != null)
                    {
                        shape.transform.position = vectorPosition;
                        shape.transform.rotation = Quaternion.identity;
                        iTween.MoveFrom(
                        shape,
                        iTween.Hash(
                        "position", shape.transform.position + 33f * normalizedMove,
                        "time", time,
                        "easetype", iTween.EaseType.easeOutQuad
                        )
                        );
                        iTween.RotateFrom(
                        shape,
                        iTween.Hash(
                        "rotation", new Vector3(0f, 0f, startTilt),
                        "time", time,
                        "easetype", iTween.EaseType.easeOutQuad
                        )
                        );
                        toreturn.Add(shape);
                    }
                }
            }
            ++i;
        }
        ManagerEffects.AddGlow(puzzManager, toreturn);
        fixCamera();
        return toreturn;
    }

    /// <summary>
    /// Hides the frame and slides every shape linearly from a begX to an endX offset of the frame
    /// origin, all starting together.
    /// </summary>
    public void makeBigShipFlyingAnimation(float time, List<List<GameObject>> puzzles, float begX, float endX)
    {
        frame.SetActive(false);
        Vector3 vectorPosition = getPositionInFrame();
        foreach (var puzzle in puzzles)
        {

            foreach (GameObject shape in puzzle)
            {
                if (shape != null)
                {
                    // Resets rotation as well, so shapes left tilted by an earlier animation fly
                    // straight.
                    shape.transform.position = vectorPosition + new Vector3(begX, 0f, 0f);
                    shape.transform.rotation = Quaternion.identity;
                    iTween.MoveTo(
                        shape,
                        iTween.Hash(
                        "position", vectorPosition + new Vector3(endX, 0f, 0f),
                        "time", time,
                        "delay", 0f,
                        "easetype", iTween.EaseType.linear
                        )
                    );
                }
            }
        }

    }

    /// <summary>
    /// Sends puzzle i to planetPositions[i], so the array needs one entry per puzzle. Later puzzles
    /// leave later: delay = sqrt(i / count) / (2 * time), and the move lasts time - delay, at least
    /// 0.1. Each shape then shrinks to near zero over the final 3 seconds of its move, never
    /// starting before initDelay. Example: 4 puzzles, time 2, i = 1 gives delay 0.125 and duration
    /// 1.875; 0.125 + 1.875 - 3 is negative, so shrinking starts at initDelay.
    /// </summary>
    public void makeBigShipExplodingAnimation(float initDelay, float time, Vector3[] planetPositions, List<List<GameObject>> puzzles)
    {
        int i = 0;
        foreach (var puzzle in puzzles)
        {
            Vector3 centroidPuzz = findCentroidPuzzle(puzzle);
            Vector3 normalizedMove = centroidPuzz - new Vector3(0.5f, 0f, 0f);
            normalizedMove.Normalize();
            normalizedMove = new Vector3(
                1f * normalizedMove.x,
                0.5f * normalizedMove.y,
                0f);

            foreach (GameObject shape in puzzle)
            {
                if (shape != null)
                {
                    // Computed inside the shape loop but depends only on the puzzle index, so all
                    // shapes of a puzzle leave together.
                    float delayForEach = Mathf.Sqrt((float)i / (float)puzzles.Count) / (2 * time);
                    float timeForEach = time - delayForEach;
                    if (timeForEach <= 0.1f)
                        timeForEach = 0.1f;
                    Vector3 final = planetPositions[i];
                    // A camera shake is started once per shape, with a random amount.
                    iTween.ShakePosition(mainCamera.gameObject,
                          iTween.Hash("amount", UnityEngine.Random.insideUnitSphere));

                    iTween.MoveTo(
                        shape,
                        iTween.Hash(
                        "position", final,
                        "time", timeForEach,
                        "delay", initDelay + delayForEach,
                        "easetype", iTween.EaseType.easeOutQuad
                        )
                    );

                    // Aligns the 3-second shrink with the end of the move; 0 is the earliest
                    // start.
                    float mydelay = delayForEach + timeForEach - 3f;
                    if (mydelay < 0f)
                        mydelay = 0f;
                    iTween.ScaleTo(
                        shape,
                        iTween.Hash(
                        "scale", new Vector3(0.001f, 0.001f, 0.001f),
                        "time", 3f,
                        "delay",initDelay+ mydelay,
                        "easetype", iTween.EaseType.easeInQuad
                        )
                    );
                }
            }
            ++i;
        }

    }


    /// <summary>
    /// Builds the display puzzles and flies each in over 6 seconds from 26 units out along its
    /// centroid direction, then moves the camera to the frame.
    /// </summary>
    public void makeBigShipAnimation(int galaxy)
    {
        List<List<GameObject>> puzzles = makePuzzlesFromBigShip(galaxy, true, false, true);

        int i = 0;
        Vector3 vectorPosition = getPositionInFrame();

        foreach (var puzzle in puzzles)
        {
            Vector3 centroidPuzz = findCentroidPuzzle(puzzle);
            Vector3 normalizedMove = centroidPuzz - new Vector3(0.5f, 0f, 0f);
            normalizedMove.Normalize();
            normalizedMove = new Vector3(
                1f * normalizedMove.x,
                0.5f * normalizedMove.y,
                0f);
            {
                foreach (GameObject shape in puzzle)
                {
                    if (shape != null)
                    {
                        shape.transform.position = vectorPosition;
                        shape.transform.rotation = Quaternion.identity;
                        iTween.MoveFrom(
                        shape,
                        iTween.Hash(
                        "position", shape.transform.position + 26f * normalizedMove,
                        "time", 6f,
                        "easetype", iTween.EaseType.easeInCubic
                        )
                        );
                    }
                }

            }
            ++i;
        }
        fixCamera();
    }

    /// <summary>
    /// Shows all puzzles assembled at the frame origin with no animation, then frames the camera.
    /// </summary>
    public void makeBigShip(int galaxy)
    {
        List<List<GameObject>> puzzles = makePuzzlesFromBigShip(galaxy, true, false, true);

        Vector3 vectorPosition = getPositionInFrame();

        foreach (var puzzle in puzzles)
        {
            foreach (GameObject shape in puzzle)
            {
                if (shape != null)
                {
                    shape.transform.position = vectorPosition;
                    shape.transform.rotation = Quaternion.identity;
                }
            }
        }
        fixCamera();
    }

    /// <summary>
    /// x stays at -0.5 and z at -25; y is the midpoint of the frame cubes' local heights, or 0.5
    /// when there is no frame.
    /// </summary>
    public Vector3 getCameraPositionForFrame()
    {
        float miny = 0f;
        float maxy = 1f;
        if (frame)
        {
            miny = float.MaxValue;
            maxy = float.MinValue;

            foreach (Transform child in frame.transform)
            {
                if (child.localPosition.y < miny)
                    miny = child.localPosition.y;
                if (child.localPosition.y > maxy)
                    maxy = child.localPosition.y;
            }
        }
        
        // Uses local heights only, so the frame is taken to sit at y 0, as every frame builder
        // here places it.
        float y = 0.5f * (miny + maxy);

        return new Vector3(-0.5f,
            y,
        -25f);
    }

    /// <summary>
    /// Same target as fixCamera, applied at once rather than tweened.
    /// </summary>
    public void fixCameraNow()
    {
        mainCamera = Camera.main;
        mainCamera.gameObject.transform.position = getCameraPositionForFrame();
        orthoGraphicSize = nextCameraOrtho();
        mainCamera.orthographicSize = orthoGraphicSize;
    }

    /// <summary>
    /// Moves the camera to the frame over 3 seconds and tweens the size over 1 second; the size
    /// passes through TweenedOrtho and Update copies it to the camera.
    /// </summary>
    public void fixCamera()
    {
        if (puzzManager == null)
        {
            puzzManager = gameObject.GetComponent<PuzzleManager>();
        }

        mainCamera = Camera.main;
        iTween.MoveTo(
            mainCamera.gameObject,
            iTween.Hash(
                "position", getCameraPositionForFrame(),
                "time", 3f,
                "easetype", iTween.EaseType.easeOutCubic
            )
        );
        // Starts from the current orthoGraphicSize, so a tween still running elsewhere is picked
        // up from its present value.
        iTween.ValueTo(
            this.gameObject,
            iTween.Hash(
                "from", orthoGraphicSize,
                "to", nextCameraOrtho(),
                "time", 1f,
                "onupdate", "TweenedOrtho"
            )
        );
    }

    /// <summary>
    /// Uses the same TweenedOrtho path as fixCamera, with an easeInQuint curve.
    /// </summary>
    public void zoomIn(float endSize, float time)
    {
        iTween.ValueTo(this.gameObject, iTween.Hash("from", orthoGraphicSize,
         "to", endSize,
         "time", time,
         "onupdate", "TweenedOrtho", "easetype", iTween.EaseType.easeInQuint));
    }

    /// <summary>
    /// Starts the current level. Puzzle-of-the-day mode seeds by date, story mode takes one puzzle
    /// from the galaxy ship, and any other mode uses the progression table. It then fits walls and
    /// camera and finishes the shapes over several frames.
    /// </summary>
    public void replay()
    {
        if (StateManager.Instance.isPuzzleOfTheDay)
        {
            mainCamera = Camera.main;
            reset();

            // The date, formatted as yyyyMMdd and parsed, is the seed, so every run on the same
            // date starts generation from the same random state.
            int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));

            this.createPuzzle(today);
            // Word mode is passed on so the parameters include letters.
            this.makePuzzle(size_x, size_y, false, (StateManager.Instance.mode == StateManager.PuzzleMode.word), true);

            int[] origin;
            int nbshape = 1;
            GameObject go;
            // Cuts shapes from the first free cell until none is left; ids start at 1 because 0
            // marks free cells.
            do
            {
                origin = searchOrigin();
                if (origin != null)
                {
                    go = createShape(nbshape, origin, this.gameObject, false, false);
                    if (go != null)
                    {
                        shapes.Add(go);
                        nbshape += 1;
                    }
                }

            } while (origin != null);

            mergeSmallShapes();
        }
        else if (StateManager.Instance.mode == StateManager.PuzzleMode.story)
        {
            // Generates the whole galaxy with real tiles, keeps the puzzle at index currentLevel
            // of the size-sorted list and destroys the others. The grid and frame are then cropped
            // to the kept puzzle.
            List<List<GameObject>> puzzles = makePuzzlesFromBigShip(StateManager.Instance.currentGalaxy, false, false, false);
            int curLev = StateManager.Instance.currentLevel;
            int i = 0;
            List<GameObject> currentPuzzle = null;
            foreach (List<GameObject> puzzle in puzzles)
            {
                // Shapes are removed from the shapes list before destruction, so no dead entries
                // remain there.
                if (i != curLev)
                {
                    foreach (GameObject shape in puzzle.ToArray())
                    {
                        shapes.Remove(shape);
                        DestroyImmediate(shape);
                    }
                }
                else
                {
                    currentPuzzle = puzzle;
                }
                i++;
            }

            if (currentPuzzle!=null)
            {
                // The crop also rewrites half and the sizes, which AddToTilesProgressively and
                // isSuccess use afterwards.
                makeGridFromPuzzle(currentPuzzle);
            }
            else
            {
                Debug.LogError("PuzzleGenerate currentPuzzle is null for level=" + StateManager.Instance.currentLevel + " and galax=" + StateManager.Instance.currentGalaxy);
            } 
        }
        else
        {
            mainCamera = Camera.main;
            reset();

            // The progression table sets the sizes, but makePuzzle may still change them if
            // parameter creation fails.
            this.createPuzzle(StateManager.Instance.currentGalaxy, StateManager.Instance.currentLevel);
            this.makePuzzle(size_x, size_y, false, (StateManager.Instance.mode == StateManager.PuzzleMode.word), true);

            int[] origin;
            int nbshape = 1;
            GameObject go;
            do
            {
                origin = searchOrigin();
                if (origin != null)
                {
                    go = createShape(nbshape, origin, this.gameObject, false, false);
                    if (go != null)
                    {
                        shapes.Add(go);
                        nbshape += 1;
                    }
                }

            } while (origin != null);

            mergeSmallShapes();
        }

        // Fits the walls to the camera as it is now, before fixCamera's tween; Update re-fits them
        // as the size changes.
        placeWallsColliders();
        fixCamera();

        // false means colliders, rigidbodies, movement and effect components are added to every
        // shape.
        StartCoroutine(AddToTilesProgressively(false));
    }

    /// <summary>
    /// Debug check that shapes and statics together hold one child per grid cell; it only logs a
    /// warning.
    /// </summary>
    void checkIfEnoughchildren(string mess)
    {
        int sum = 0;
        foreach (GameObject go in shapes.ToArray())
        {
            for (int i = 0; i < go.transform.childCount; i++)
            {
                sum++;
            }
        }

        foreach (GameObject go in statics.ToArray())
        {
            for (int i = 0; i < go.transform.childCount; i++)
            {
                sum++;
            }
        }

        int shouldhave = size_x * size_y;
        if (sum != shouldhave)
        {
            Debug.LogWarning("PUZZLE NOT OK number " + sum + " != " + shouldhave);
        }

    }

    /// <summary>
    /// Repeatedly merges the first puzzle with fewer than three shapes into neighbours, restarting
    /// after each successful merge, for at most 101 passes. A pass without a successful merge ends
    /// the loop, so puzzles that cannot be dissolved stay small.
    /// </summary>
    private void mergeSmallPuzzles(List<List<GameObject>> puzzles)
    {
        bool retry;
        int numberOfTryUntilDone = 100;
        do
        {
            retry = false;
            foreach (var puzz in puzzles.ToArray())
            {
                if (puzz.Count == 0)
                {
                    puzzles.Remove(puzz);
                }
                else if (puzz.Count < 3)
                {
                    if (mergePuzzle(puzz, puzzles))
                    {
                        retry = true;
                        break;
                    }
                }
            }
            numberOfTryUntilDone--;
        } while (retry && numberOfTryUntilDone >= 0);
    }

    /// <summary>
    /// Dissolves tiny shapes when there are more than 4. Stage one repeats passes over one-cell
    /// shapes until none merges, for at most 101 passes. Stage two runs one pass over two-cell
    /// shapes and stops at its first merge. Stage three, only for grids at least 6 wide, repeats
    /// two-cell passes like stage one.
    /// </summary>
    protected void mergeSmallShapes()
    {
        // Shapes with this name are left out of every merge stage.
        string NAME_SPECIAL_STATIC = MAX_NB_SHAPES+string.Empty;

        if (shapes.Count <= 4)
            return;


        bool retry;
        int numberOfTryUntilDone;
        int i;
        numberOfTryUntilDone = 100;
        do
        {
            retry = false;
            foreach (GameObject shape in shapes.ToArray())
            {
                if (shape.name != NAME_SPECIAL_STATIC && shape.transform.childCount == 1)
                {
                    mergeShape(shape);
                    // DestroyImmediate inside mergeShape makes this reference compare equal to
                    // null; that is how a merge is detected, and the next pass starts on a fresh
                    // copy of shapes.
                    if (shape == null)
                    {
                        retry = true;
                        break;
                    }
                }
            }
            numberOfTryUntilDone--;
        } while (retry && numberOfTryUntilDone >= 0);

        if (numberOfTryUntilDone < 0)
        {
            Debug.Log("mergeSmallShapes infinite loop exiting");
        }


        {

            // Checked again because stage one may have brought the count down to 4.
            if (shapes.Count <= 4)
                return;


            i = 1;
            foreach (GameObject shape in shapes.ToArray())
            {
                if (shape.name != NAME_SPECIAL_STATIC && shape.transform.childCount == 2)
                {
                    mergeShape(shape);
                    if (shape == null)
                    {
                        break;
                    }
                }
                ++i;
            }
            // Narrower grids skip the repeated two-cell merging.
            if (size_x >= 6)
            {
                numberOfTryUntilDone = 100;
                do
                {
                    retry = false;
                    foreach (GameObject shape in shapes.ToArray())
                    {
                        if (shape.name != NAME_SPECIAL_STATIC && shape.transform.childCount == 2)
                        {
                            mergeShape(shape);
                            if (shape == null)
                            {
                                retry = true;
                                break;
                            }
                        }
                        i++;
                    }
                    numberOfTryUntilDone--;
                } while (retry && numberOfTryUntilDone >= 0);
                if (numberOfTryUntilDone < 0)
                {
                    Debug.Log("mergeSmallShapes 2 infinite loop exiting");
                }
            }
        }
    }


    /// <summary>
    /// Scans columns, then rows, and returns the first cell holding the id, or null when there is
    /// none.
    /// </summary>
    int[] getCoordGrid(int nbshape)
    {
        int[,] grid = puzzleParams.grid;
        for (int i = 0; i < size_x; i++)
        {
            for (int j = 0; j < size_y; j++)
            {
                if (grid[i, j] == nbshape)
                {
                    return new int[] {i, j};
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Collects ids from adjacent cells that belong to another shape, with values from 0 up to
    /// below MAX_NB_SHAPES, repeating an id once per shared edge. Example: id 4 at (1,1) and (2,1),
    /// with 5 above both and 3 at (0,1), gives [5, 3, 5]. Returns null when there are none.
    /// </summary>
    List<int> getNeighbors(int nbshape)
    {
        int[,] grid = puzzleParams.grid;
        List<int> toreturn = new List<int>();
        int n = 0;
        for (int i = 0; i < size_x; i++)
        {
            for (int j = 0; j < size_y; j++)
            {
                if (grid[i, j] == nbshape)
                {
                    n++;
                    if (i + 1 < size_x && grid[i + 1, j] != nbshape && grid[i + 1, j] >= 0 && grid[i + 1, j] < MAX_NB_SHAPES)
                    {
                        toreturn.Add(grid[i + 1, j]);
                    }
                    if (j + 1 < size_y && grid[i, j + 1] != nbshape && grid[i, j + 1] >= 0 && grid[i, j + 1] < MAX_NB_SHAPES)
                    {
                        toreturn.Add(grid[i, j + 1]);
                    }
                    if (i - 1 >= 0 && grid[i - 1, j] != nbshape && grid[i - 1, j] >= 0 && grid[i - 1, j] < MAX_NB_SHAPES)
                    {
                        toreturn.Add(grid[i - 1, j]);
                    }
                    if (j - 1 >= 0 && grid[i, j - 1] != nbshape && grid[i, j - 1] >= 0 && grid[i, j - 1] < MAX_NB_SHAPES)
                    {
                        toreturn.Add(grid[i, j - 1]);
                    }
                    // From the fourth cell of the shape on, it returns as soon as any neighbour is
                    // known, so larger shapes may report only some neighbours.
                    if (n > 3)
                    {
                        if (toreturn.Count > 0)
                            return toreturn;
                    }
                }
            }
        }
        if (toreturn.Count == 0)
            return null;
        return toreturn;
    }

    /// <summary>
    /// Inverse of convertLocalToGrid; cell (2, 2) with half 4 gives local (1.5, -2, 0).
    /// </summary>
    Vector3 convertGridToLocal(int[] coordGrid)
    {
        float x = coordGrid[0] - 0.5f;
        float y = coordGrid[1] - half;
        return new Vector3(x, y, 0f);
    }

    /// <summary>
    /// The int cast truncates toward zero, so only local positions with x at least -0.5 and y at
    /// least -half map back exactly; local (1.5, -2) with half 4 gives cell (2, 2).
    /// </summary>
    int[] convertLocalToGrid(Vector3 localpos)
    {
        int[] toreturn = new int[2];
        toreturn[0] = (int)(localpos.x + 0.5f);
        toreturn[1] = (int)(localpos.y + half);
        return toreturn;
    }

    /// <summary>
    /// Parses every shape name as an int, so all names in shapes must be numeric or int.Parse
    /// throws.
    /// </summary>
    GameObject findShape(int nbshape)
    {
        foreach (GameObject shape in shapes)
        {
            int n = int.Parse(shape.name);
            if (nbshape == n)
            {
                return shape;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first puzzle holding a shape whose name equals one of this shape's neighbour
    /// ids, trying neighbours in the order getNeighbors gives them. It returns null when the shape
    /// is destroyed, has no neighbours, or no puzzle holds any of them.
    /// </summary>
    private List<GameObject> findNeighborPuzzle(GameObject shape, List<List<GameObject>> puzzles)
    {
        if (!shape)
        {
            Debug.LogError("findNeighborPuzzle sending null because shape is null");
            return null;
        }
        int nbshape = int.Parse(shape.name);
        List<int> neighbors = getNeighbors(nbshape);
        if (neighbors == null)
        {
            Debug.LogError("findNeighborPuzzle sending null  because not found for shape " + nbshape);
            return null;
        }
        else
        {
            // These messages are printed only when no puzzle matches.
            List<string> debugMessage = new List<string>();

            for (int i = 0; i < neighbors.Count; i++)
            {
                foreach (var zepuzzle in puzzles.ToArray())
                {
                    string nbshapeNeigh = neighbors[i] + string.Empty;
                    debugMessage.Add("searching for the neighbour puzzle  " + nbshapeNeigh);
                    foreach (GameObject nshape in zepuzzle)
                    {
                        if (nshape && nshape.name == nbshapeNeigh)
                        {
                            return zepuzzle;
                        }
                    }
                }
            }

            foreach (var mess in debugMessage)
            {
                Debug.LogError(mess);
            }
            Debug.LogError("findNeighborPuzzle sending null  because not found neighbouring puzzle");

            return null;
        }
    }
    /// <summary>
    /// Moves each live shape of the puzzle to the puzzle of one of its neighbours. It returns true
    /// only when the puzzle ended with no live shape and was removed. A false result makes
    /// mergeSmallPuzzles go on to the next small puzzle.
    /// </summary>
    private bool mergePuzzle(List<GameObject> puzzle, List<List<GameObject>> puzzles)
    {

        // Iterates a copy because shapes are removed from the puzzle inside the loop.
        foreach (GameObject shape in puzzle.ToArray())
        {
            if (!shape)
            {
                Debug.Log("shape is null. continue.");
                continue;
            }
            List<GameObject> neighborPuzzle = findNeighborPuzzle(shape, puzzles);
            if (neighborPuzzle != null)
            {

                neighborPuzzle.Add(shape);
                puzzle.Remove(shape);
            }
            else
            {
                Debug.LogError("size before mergepuzzle=" + puzzle.Count);
                Debug.LogError("findNeighborPuzzle neighbor is null");
                Debug.LogError("shape has ZERO neighbours: " + shape.name);
            }
        }
        // The puzzle is removed from the list here, while the caller iterates its own copy.
        if (puzzle.Count == 0)
        {
            puzzles.Remove(puzzle);
            return true;
        }
        int remaining = 0;
        foreach (GameObject shape in puzzle)
        {
            if (shape)
                remaining++;
            else
                Debug.LogError("AFTER mergepuzzle shape left = null");
        }
        if (remaining == 0)
        {
            puzzles.Remove(puzzle);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Merges a shape into its neighbour with the fewest children. Children move across with their
    /// local positions restored, grid cells are relabelled to the neighbour's id, and the shape is
    /// removed and destroyed. A shape without neighbours is left unchanged.
    /// </summary>
    private void mergeShape(GameObject shape)
    {
        int nbshape = int.Parse(shape.name);
        List<int> neighbors = getNeighbors(nbshape);
        if (neighbors == null)
        {
            return;
        }

        int selectedNeigh = 0;
        int min = int.MaxValue;
        GameObject selectedNeighShape = null;

        for (int i = 0; i < neighbors.Count; i++)
        {
            int nbshapeNeigh = neighbors[i];
            GameObject nshape = findShape(nbshapeNeigh);

            // The strict comparison keeps the first of several equally small neighbours.
            if (nshape != null && nshape != shape && min > nshape.transform.childCount)
            {
                selectedNeigh = nbshapeNeigh;
                selectedNeighShape = nshape;
                min = nshape.transform.childCount;
            }
        }
        if (selectedNeighShape != null)
        {
            GameObject[] children = new GameObject[shape.transform.childCount];
            for (int i = 0; i < shape.transform.childCount; i++)
            {
                children[i] = shape.transform.GetChild(i).gameObject;
            }

            for (int i = 0; i < children.Length; i++)
            {
                GameObject child = children[i];
                Vector3 beforeChangingParent = child.transform.localPosition;
                // Setting parent keeps the world position; restoring localPosition keeps the grid
                // mapping, which also matches the world position because createTile moves every
                // shape to the same origin.
                child.transform.parent = selectedNeighShape.transform;
                child.transform.localPosition = beforeChangingParent;
            }
            // Relabelling keeps grid values and shape names in step, which findShape and
            // getNeighbors depend on.
            updateGrid(nbshape, selectedNeigh);
            shapes.Remove(shape);
            DestroyImmediate(shape);
        }
    }

    /// <summary>
    /// Debug dump of every cell value.
    /// </summary>
    void printGrid()
    {
        int i = 0;
        int j = 0;
        int[,] grid = puzzleParams.grid;
        for (i = 0; i < size_x; i++)
        {
            for (j = 0; j < size_y; j++)
            {
                Debug.Log(i + "," + j + " = " + grid[i, j]);
            }
        }
    }

    /// <summary>
    /// Replaces every cell holding oldv with newV.
    /// </summary>
    void updateGrid(int oldv, int newV)
    {
        int i = 0;
        int j = 0;
        int[,] grid = puzzleParams.grid;
        for (i = 0; i < size_x; i++)
        {
            for (j = 0; j < size_y; j++)
            {
                if (grid[i, j] == oldv)
                {
                    grid[i, j] = newV;
                }
            }
        }
    }
    /// <summary>
    /// Makes the shape's BoxCollider a trigger around all child renderers, enlarged by
    /// bigFingerFactor in x and y and 0.05 deep.
    /// </summary>
    private void addBigColliders(GameObject shape)
    {
        Bounds finalBounds = new Bounds(Vector3.zero, Vector3.zero);
        bool afterFirst = false;
        for (int i = 0; i < shape.transform.childCount; i++)
        {
            Renderer render = shape.transform.GetChild(i).GetComponent<Renderer>();
            if (render != null)
            {
                if (afterFirst)
                {
                    finalBounds.Encapsulate(render.bounds);
                }
                else
                {
                    // The first renderer's bounds seed the union; encapsulating into the
                    // zero-sized starting Bounds would also pull in the world origin.
                    finalBounds = render.bounds;
                    afterFirst = true;
                }
            }
        }


        BoxCollider bigBox = shape.GetComponent<BoxCollider>();
        if (bigBox != null)
        {
            bigBox.isTrigger = true;
            // The center is a world offset from the shape position, which fits the collider's
            // local space only while the shape is unrotated and unscaled; here the rotation is
            // applied after this call.
            bigBox.center = finalBounds.center - shape.transform.position;
            bigBox.size = new Vector3(
            finalBounds.size.x * bigFingerFactor,
            finalBounds.size.y * bigFingerFactor,
            0.05f);
        }
    }

    private void addBigColliders()
    {
        foreach (GameObject shape in shapes)
        {
            addBigColliders(shape);
        }
    }

    /// <summary>
    /// Scans columns, then rows, and returns the first free cell (value 0) as {i, j}, or null when
    /// the grid is full, so shapes start from the lowest free column.
    /// </summary>
    protected int[] searchOrigin()
    {
        int[,] grid = puzzleParams.grid;
        int i = 0;
        int j = 0;
        for (i = 0; i < size_x; i++)
        {
            for (j = 0; j < size_y; j++)
            {
                if (grid[i, j] == 0)
                {
                    int[] origin = new int[2];
                    origin[0] = i;
                    origin[1] = j;
                    return origin;
                }
            }
            j = 0;
        }
        return null;
    }

    /// <summary>
    /// Places a shape on an ellipse around the frame, at an angle from its id over the shape count
    /// plus offset. offset is both an angle in radians and a radius factor: with offset 1 and
    /// camera size 6, the radii are 6.6 across and 5.4 up, centred at x -0.5. A second point one
    /// degree further along sets the drift direction.
    /// </summary>
    private void findPosition(GameObject shape, float offset, float retry)
    {
        float numberShapes = shapes.Count;
        float indx = int.Parse(shape.name);
        float angle = indx * 360f / (numberShapes) * Mathf.PI / 180f + offset;
        float mx = nextCameraOrtho() * offset * 1.1f * Mathf.Cos(angle) - 0.5f;
        float my = nextCameraOrtho() * offset * 0.9f * Mathf.Sin(angle);

        float dx = nextCameraOrtho() * offset * 1.1f * Mathf.Cos(angle+Mathf.PI/180f) - 0.5f;
        float dy = nextCameraOrtho() * offset * 0.9f * Mathf.Sin(angle + Mathf.PI / 180f);
    
        Collider zecollider = shape.GetComponent<Collider>();
        
        // The horizontal gap grows by one collider width per retry, and its sign follows the side
        // of the ellipse, so shapes move outward.
        float gapify = 0.5f + retry*zecollider.bounds.size.x;

        if (mx < -0.5f)
        {
            gapify = -gapify;
        }
        mx = mx +gapify;
        dx = dx + gapify;
        shape.transform.position = new Vector3(mx, my, 0f);
        // The rigidbody becomes dynamic, and its velocity is the step to the point one degree
        // further along, giving a slow drift along the ellipse.
        Rigidbody body = shape.GetComponent<Rigidbody>();
        if (body != null)
        {
            body.isKinematic = false;
            body.velocity = new Vector3(dx, dy, 0f) - new Vector3(mx, my, 0f);
        }
    }

    /// <summary>
    /// Tries gaps of 0 to 3 collider widths until checkForCollisions reports no overlap; the fourth
    /// try is kept regardless. The final position is stored in PuzzleShapeMove, which must already
    /// be attached.
    /// </summary>
    private void placeShape(GameObject shape, float offset)
    {
        findPosition(shape, offset, 0f);

        if (checkForCollisions(shape))
        {
            findPosition(shape, offset, 1f);
            if (checkForCollisions(shape))
            {
                findPosition(shape, offset, 2f);
                if (checkForCollisions(shape))
                {
                    findPosition(shape, offset, 3f);
                }
            }
        }
       
        // setInitPos reads the position only after all retries, so it records where the shape
        // finally landed.
        PuzzleShapeMove move = shape.GetComponent<PuzzleShapeMove>();
        move.setInitPos(shape.transform.position);
    }

    /// <summary>
    /// For each child, casts a ray along +z from z -5 through the renderer's centre, 20 units long;
    /// the first hit tagged "tile" counts as a collision. Every child needs a Renderer.
    /// </summary>
    private bool checkForCollisions(GameObject shape)
    {
        foreach (Transform child in shape.transform)
        {
            RaycastHit hit;

            Bounds bounds = child.GetComponent<Renderer>().bounds;
            Vector3 center = bounds.center;
            // z -5 is in front of both the shapes at z -1 and the frame, so the ray meets whatever
            // lies at that point.
            center.z = -5f;

            if (Physics.Raycast(center, new Vector3(0f, 0f, 1f), out hit, 20f))
            {
                if (hit.collider.gameObject.tag == "tile")
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Coroutine that finishes one shape per frame. In play mode it first parks every shape far
    /// away, then adds collider, movement, effects and a kinematic rigidbody to each and places it
    /// around the frame. Each tile gets five materials, a hidden hit effect, a hidden glow and,
    /// when words exist, a letter label. The trigger collider is sized last, and a random quarter
    /// turn may follow.
    /// </summary>
    protected IEnumerator AddToTilesProgressively(bool isDemo)
    {
        if (!isDemo)
        {
            foreach (GameObject shape in shapes)
            {
                // At 10000 units shapes are out of view and beyond the rays of checkForCollisions
                // until their turn comes.
                shape.transform.position = 10000f * Vector3.one;
            }
        }

        yield return new WaitForSeconds(0.33f);

        // One random angle between 45 and 135 degrees, in radians, shared by all shapes; it
        // rotates the ring and scales its radius in findPosition.
        float offset = UnityEngine.Random.Range(45f * Mathf.PI / 180f, 135f * Mathf.PI / 180f);
        Vector3 moveInFront = new Vector3(0f, 0f, -0.1f);
        Color endColor = new Color(0.5f, 0.5f, 0.5f, 0f);


        foreach (GameObject shape in shapes)
        {
            if (!isDemo)
            {

                shape.AddComponent<BoxCollider>();
                // Both components get their manager and frame references before init runs.
                PuzzleShapeMove move = shape.AddComponent<PuzzleShapeMove>();
                PuzzleShapeEffects shapeEffect = shape.AddComponent<PuzzleShapeEffects>();
                shapeEffect.PuzManager = gameObject;
                move.PuzManager = gameObject;
                move.frame = frame.transform;
                shapeEffect.init();
                move.init();
                // Starts kinematic, without gravity and with rotation frozen; findPosition then
                // makes it dynamic.
                Rigidbody rb = shape.AddComponent<Rigidbody>();
                rb.isKinematic = true;
                rb.useGravity = false;
                rb.constraints = RigidbodyConstraints.FreezeRotation;
                rb.angularDrag = 0.2f;
                rb.drag = 0.3f;
                placeShape(shape, offset);
            }


            foreach (Transform child in shape.transform)
            {
                GameObject cube = child.gameObject;

                // Only children tagged "tile" get materials, effects and letters.
                if (cube.tag != "tile")
                    continue;
                if (!isDemo)
                {
                    PuzzleTile tile = cube.AddComponent<PuzzleTile>();


                    // Index 0 keeps the tile's own colour, and 1 to 4 add the edge materials in
                    // left, top, right, bottom order.
                    Material[] materials = new Material[5];
                    Renderer renderer = cube.GetComponent<Renderer>();
                    materials[0] = renderer.material;
                    materials[1] = tileLeftMaterial;
                    materials[2] = tileTopMaterial;
                    materials[3] = tileRightMaterial;
                    materials[4] = tileBottomMaterial;
                    renderer.materials = materials;

                    // The hit effect is a hidden child named "hit", scaled 3 times the tile.
                    GameObject hitWhite = Instantiate(hitWhitePrefab) as GameObject;
                    hitWhite.transform.parent = cube.transform;
                    hitWhite.transform.localPosition = Vector3.zero;
                    hitWhite.transform.localScale = 3f * Vector3.one;
                    hitWhite.SetActive(false);
                    hitWhite.name = "hit";
                }
                // The glow is a hidden child named "glow", placed 0.1 in front of the tile, scaled
                // 1.1, and coloured grey with zero alpha.
                GameObject copy = (GameObject)Instantiate(
                glowPrefab,
                    child.position + moveInFront,
                child.rotation
                );
                copy.transform.parent = child;
                copy.GetComponent<Renderer>().material.color = endColor;
                copy.transform.localScale = 1.1f * Vector3.one;
                copy.SetActive(false);
                copy.name = "glow";

                //if lettersPanel is null, do not make letters.
                if (lettersPanel != null && puzzleParams.words != null)
                {
                    char[,] words = puzzleParams.words;
                    Vector3 ch = child.localPosition;

                    // The grid cell comes from the local position, the same way as in
                    // convertLocalToGrid, so it depends on half matching the current grid.
                    int i = (int)(ch.x + 0.5f);
                    int j = (int)(ch.y + half);
                    string letter = words[i, j].ToString().ToUpper();

                    GameObject go = Instantiate(letterPrefab) as GameObject;
                    go.transform.parent = lettersPanel.transform;
                    go.transform.position = Vector3.zero;
                    go.transform.localScale = Vector3.one;


                    UILabel text = go.GetComponent<UILabel>();
                    text.text = letter;
                    go.name = letter;



                    // The label tracks the tile on screen by mapping through the game and UI
                    // cameras.
                    UIFollowTarget follow = go.GetComponent<UIFollowTarget>();
                    follow.target = cube.transform;
                    follow.gameCamera = mainCamera;
                    follow.uiCamera = uiCamera;

                    if (!isDemo)
                    {
                        // The tile keeps its label so isSuccess can read the letter and recolour
                        // it.
                        PuzzleTile tile = cube.GetComponent<PuzzleTile>();
                        tile.guitext = text;
                    }
                }
            }

            if (!isDemo)
            {
                // Sized after placement, so findPosition's gap used the collider as AddComponent
                // made it.
                addBigColliders(shape);
            }

            if (nbrotate == -1)
            {
                // Random.Range(0, 4) gives 0 to 3, so the turn is 0, 90, 180 or 270 degrees about
                // the collider centre.
                float angle = UnityEngine.Random.Range(0, 4) * 90f;
                shape.transform.RotateAround(
                shape.GetComponent<Collider>().bounds.center,
                shape.transform.forward,
                angle);
            }
            // Yields once per shape, so shapes appear one frame apart.
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Creates a tile cube at grid cell (i, j) under parent, tagged "tile" on layer 12, with the
    /// bouncy material and the given colour. It also moves parent to getPositionInFrame, so every
    /// shape built this way shares that origin. In demo mode the shadow script and collider are
    /// removed.
    /// </summary>
    private GameObject createTile(int i, int j, Transform parent, Material material, bool isDemo)
    {
        float x = i - 0.5f;
        float y = j - half;
        int[,] grid = puzzleParams.grid;

        GameObject cube = (GameObject)Instantiate(shapecubePrefab);

        if (isDemo)
        {
            // DestroyImmediate is needed here: with Destroy, the collider would stay until the end
            // of the frame, and GetComponent below would still find it.
            DestroyImmediate(cube.GetComponent<TileShadowSim>());
            DestroyImmediate(cube.GetComponent<BoxCollider>());
        }
        cube.tag = "tile";
        cube.layer = 12;

        Collider collider = cube.GetComponent<Collider>();
        if (collider)
            collider.material = bouncymaterial;
        Renderer renderer = cube.GetComponent<Renderer>();
        if (renderer)
            renderer.material = material;

        cube.transform.parent = parent;
        cube.transform.localPosition = new Vector3(x, y, 0f);
        cube.transform.localScale = new Vector3(1f, 1f, 0.2f);

        // Repeated for each tile, but the position is the same every time.
        parent.position = getPositionInFrame();

        return cube;
    }

    /// <summary>
    /// Removes the movement component from each shape and leaves the physics components in place.
    /// </summary>
    public void makeAllShapesStatic()
    {
        foreach (GameObject shape in shapes)
        {
            PuzzleShapeMove move = shape.GetComponent<PuzzleShapeMove>();
            DestroyImmediate(move);
        }
    }
    /// <summary>
    /// Grows one shape by a random walk from origin, writing nbshape into each visited cell. The
    /// length is floor(2 + e^(u / 0.45)) for u uniform in 0..1, so 3 to 11 cells; u = 0.5 gives
    /// floor(5.04) = 5. Each step picks among the free 4-neighbours of the last cell only, so the
    /// walk ends early when boxed in. Counting mode adds empty children instead of tiles.
    /// </summary>
    protected GameObject createShape(int nbshape, int[] origin, GameObject gameobject, bool isDemo, bool isForCounting)
    {
        int[,] grid = puzzleParams.grid;
        float extraCubes = UnityEngine.Mathf.Exp(UnityEngine.Random.Range(0f, 1f) / 0.45f);

        int nbCubes = Mathf.FloorToInt(2 + extraCubes);

        GameObject shape = null;
        shape = new GameObject("" + nbshape);
        shape.layer = 14;
        shape.tag = "shape";

        int i = origin[0];
        int j = origin[1];
        Material material = null;
        for (int k = 0; k < nbCubes; k++)
        {
            // Logs when the cell already holds another shape's id; the id is overwritten anyway.
            if (grid[i, j] != 0 && grid[i, j] < MAX_NB_SHAPES)
            {
                Debug.LogError("grid is not 0 at i,j=" + i + "," + j + " is " + grid[i, j]);
            }

            grid[i, j] = nbshape;

            if (!isForCounting)
            {
                // With useOneColorPerShape, the first cell's material is kept for the whole shape.
                if (!puzzleParams.useOneColorPerShape || material == null)
                {

                    material = pickMaterial(i, j, isDemo);
                }
                createTile(i, j, shape.transform, material, isDemo);
            }
            else
            {
                GameObject fakechild = new GameObject();
                float x = i - 0.5f;
                float y = j - half;

                fakechild.transform.parent = shape.transform;
                fakechild.transform.localPosition = new Vector3(x, y, 0f);
                shape.transform.position = getPositionInFrame();
            }

            // The current cell is already marked, so the walk can never step back onto it.
            List<Vector2> possibles = new List<Vector2>();
            if (i + 1 < size_x && grid[i + 1, j] == 0)
            {
                possibles.Add(new Vector2(i + 1, j));
            }
            if (j + 1 < size_y && grid[i, j + 1] == 0)
            {
                possibles.Add(new Vector2(i, j + 1));
            }
            if (i - 1 >= 0 && grid[i - 1, j] == 0)
            {
                possibles.Add(new Vector2(i - 1, j));
            }
            if (j - 1 >= 0 && grid[i, j - 1] == 0)
            {
                possibles.Add(new Vector2(i, j - 1));
            }

            // Boxed in: the shape keeps the cells walked so far.
            if (possibles.Count == 0)
            {
                return shape;
            }

            Vector2 newCoord = possibles[UnityEngine.Random.Range(0, possibles.Count)];
            i = (int)newCoord.x;
            j = (int)newCoord.y;

        }
        return shape;
    }

    /// <summary>
    /// Collects free cells next to cells whose value differs from oldGrid, meaning cells claimed
    /// since the current puzzle began, and returns one at random, or null. Only interior cells are
    /// examined, so neighbour indexing stays in range, and changed cells on the border are skipped.
    /// </summary>
    protected int[] searchOriginFromShip(int[,] oldGrid)
    {
        int[,] grid = puzzleParams.grid;
        List<int[]> candidates = new List<int[]>();
        for (int i = 1; i < size_x - 1; i++)
        {
            for (int j = 1; j < size_y - 1; j++)
            {
                // A free cell next to several claimed cells is added once per such cell, which
                // makes it more likely to be picked.
                if (grid[i, j] != oldGrid[i, j])
                {
                    if (grid[i + 1, j] == 0)
                    {
                        int[] origin = new int[2];
                        origin[0] = i + 1;
                        origin[1] = j;
                        candidates.Add(origin);
                    }
                    if (grid[i - 1, j] == 0)
                    {
                        int[] origin = new int[2];
                        origin[0] = i - 1;
                        origin[1] = j;
                        candidates.Add(origin);
                    }
                    if (grid[i, j - 1] == 0)
                    {
                        int[] origin = new int[2];
                        origin[0] = i;
                        origin[1] = j - 1;
                        candidates.Add(origin);
                    }
                    if (grid[i, j + 1] == 0)
                    {
                        int[] origin = new int[2];
                        origin[0] = i;
                        origin[1] = j + 1;
                        candidates.Add(origin);
                    }
                }
            }
        }
        if (candidates.Count > 0)
        {
            // The int overload of Random.Range excludes its upper bound, so every candidate index
            // is valid.
            return candidates[UnityEngine.Random.Range(0, candidates.Count)];
        }
        return null;
    }

    /// <summary>
    /// Builds one puzzle. The first shape grows from the given origin and later shapes from free
    /// cells next to this puzzle's cells, so each puzzle stays connected. Fewer shapes result when
    /// no adjacent free cell remains. New ids continue from shapes.Count + 1.
    /// </summary>
    protected List<GameObject> createPuzzleFromShip(int indexPuzzle, int[] origin, GameObject gameobject, bool isDemo, bool isForCounting)
    {
        List<GameObject> puzzle = new List<GameObject>();
        int nbshapesInsideOnePuzzle;
        // Puzzle 1 aims for 3 shapes and puzzle 4 for 6; later puzzles draw 5 to 8.
        if (indexPuzzle < 5)
        {
            nbshapesInsideOnePuzzle = indexPuzzle + 2;
        }
        else
        {
            nbshapesInsideOnePuzzle = UnityEngine.Random.Range(5, 9);
        }
        int nbshape = shapes.Count + 1;
        GameObject go = null;
        // Snapshot taken before any shape of this puzzle exists; any cell that differs from it
        // later belongs to this puzzle.
        int[,] oldGrid = (int[,])puzzleParams.grid.Clone();
        do
        {
            if (origin != null)
            {

                go = createShape(nbshape, origin, this.gameObject, isDemo, isForCounting);

                if (go != null)
                {
                    nbshape += 1;
                    puzzle.Add(go);
                }
            }
            origin = searchOriginFromShip(oldGrid);
            nbshapesInsideOnePuzzle -= 1;
        }
        while (origin != null && nbshapesInsideOnePuzzle > 0);
        return puzzle;
    }

    /// <summary>
    /// Freezes play by disabling movement, making rigidbodies kinematic and colliders triggers;
    /// every shape must carry all three components.
    /// </summary>
    public void success()
    {
        for (int i = shapes.Count - 1; i >= 0; i--)
        {
            GameObject shape = shapes[i];
            PuzzleShapeMove move = shape.GetComponent<PuzzleShapeMove>();
            move.enabled = false;
            Rigidbody rb = shape.GetComponent<Rigidbody>();
            rb.isKinematic = true;
            BoxCollider bc = shape.GetComponent<BoxCollider>();
            bc.isTrigger = true;
        }


    }

    /// <summary>
    /// Reports whether the level is solved. When not playing it is false, at level end or with no
    /// frame it is true. Spatial mode needs every frame cube covered by a locked tile, and word
    /// mode needs every row of shape cells to spell a dictionary word.
    /// </summary>
    public bool isSuccess()
    {
        bool debug = false;
        // The order of these checks matters: not playing wins over level end.
        if (!StateManager.Instance.isPlaying)
            return false;
        if (debug)
            Debug.Log("StateManager.Instance.isPlaying");
        if (StateManager.Instance.isEndLevel)
            return true;
        if (debug)
            Debug.Log("!StateManager.Instance.isEndLevel");

        if (!frame)
            return true;

        // Counts MeshRenderers under the frame; spatial success needs this many covered cells.
        totalsize = frame.GetComponentsInChildren<MeshRenderer>().Length;

        int layerMask = 1 << 23;
        layerMask = ~layerMask; //ignore layer 23 only

        switch (StateManager.Instance.mode)
        {
            case StateManager.PuzzleMode.spatial:
                {
                    int found = 0;
                    if (frame != null)
                    {
                        if (debug)
                            Debug.Log("frame != null");
                        // A ray along +z from z -50 through each frame cube counts when its first
                        // hit is a tile that has no parent, is named "Static", or belongs to a
                        // shape whose rigidbody has every constraint frozen.
                        foreach (Transform child in frame.transform)
                        {
                            Bounds bounds = child.GetComponent<Renderer>().bounds;
                            Vector3 center = bounds.center;
                            center.z = -50f;

                            RaycastHit hit;
                            if (Physics.Raycast(center, new Vector3(0f, 0f, 1f), out hit, Mathf.Infinity, layerMask))
                            {
                                GameObject myobj = hit.collider.gameObject;
                                if (myobj.tag == "tile")
                                {
                                    if (debug)
                                        Debug.Log(myobj.name + " - " + hit.point + " - " + hit.normal + " - " + hit.distance + " - " + myobj.tag);
                                    Transform parent = myobj.transform.parent;
                                    // Static tiles count as placed without any rigidbody check.
                                    if (parent == null || myobj.name == "Static")
                                    {
                                        found++;
                                    }
                                    else if (parent.GetComponent<Rigidbody>() != null && parent.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezeAll)
                                    {
                                        found++;
                                    }
                                }
                                else
                                {
                                    if (debug)
                                        Debug.Log(myobj.name + " - " + center);
                                }
                            }

                        }
                    }
                    if (debug)
                        Debug.Log(""+found+" == "+totalsize);
                    if (found == totalsize)
                    {
                        return true;
                    }
                    break;
                }
            case StateManager.PuzzleMode.word:
                {
                    // Letters by grid cell, taken from tiles of frozen shapes; '\0' marks a cell
                    // with no such tile.
                    char[,] tileWords = new char[size_x, size_y];
                    UILabel[,] tileWordsLabel = new UILabel[size_x, size_y];
                    if (frame != null)
                    {
                        if (debug)
                            Debug.Log("frame != null");
                        foreach (Transform child in frame.transform)
                        {
                            Bounds bounds = child.GetComponent<Renderer>().bounds;
                            Vector3 center = bounds.center;
                            center.z = -50f;

                            Vector3 ch = child.transform.localPosition;

                            int i = (int)(ch.x + 0.5f);
                            int j = (int)(ch.y + half);

                            RaycastHit hit;
                            if (Physics.Raycast(center, new Vector3(0f, 0f, 1f), out hit, Mathf.Infinity, layerMask))
                            {
                                GameObject myobj = hit.collider.gameObject;
                                if (myobj.tag == "tile")
                                {
                                    Transform parent = myobj.transform.parent;
                                    UILabel mylabel = myobj.GetComponent<PuzzleTile>().guitext;

                                    // Every label hit is reset to white first, so a row marked red
                                    // by an earlier check clears once it is correct.
                                    mylabel.color = Color.white;
                                    if (parent != null && parent.GetComponent<Rigidbody>() != null && parent.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.FreezeAll)
                                    {
                                        string mytext = mylabel.text;

                                        tileWords[i, j] = mytext[0];
                                        tileWordsLabel[i, j] = mylabel;
                                    }
                                }
                            }

                        }
                    }

                    //check statics
                    foreach (GameObject zegameobj in statics)
                    {
                        // Letters of single-tile static holders are added without a ray, since
                        // those tiles cannot move.
                        if (zegameobj.transform.childCount != 1)
                            continue;

                        GameObject zeChildShape = zegameobj.transform.GetChild(0).gameObject;

                        Vector3 ch = zeChildShape.transform.localPosition;

                        int i = (int)(ch.x + 0.5f);
                        int j = (int)(ch.y + half);


                        if (zeChildShape.tag == "tile")
                        {
                            UILabel mylabel = zeChildShape.GetComponent<PuzzleTile>().guitext;
                            mylabel.color = Color.white;
                            string mytext = mylabel.text;
                            tileWords[i, j] = mytext[0];
                            tileWordsLabel[i, j] = mylabel;

                            if (debug)
                                Debug.Log(zeChildShape.name + " - " + mytext);
                        }
                    }

                    int[,] grid = puzzleParams.grid;


                    //horizontal
                    bool allWordsCorrect = true;
                    // A row is checked only when every shape cell in it has a letter; cells at or
                    // above MAX_NB_SHAPES are skipped both in that test and in the word. Example:
                    // values 3, 3, 999999, 5 with letters C, A and T in the shape cells spell
                    // "CAT".
                    for (int j = 0; j < size_y; j++)
                    {
                        bool isFullline = true;
                        for (int i = 0; i < size_x; i++)
                        {
                            if (grid[i, j] < MAX_NB_SHAPES)
                            {
                                char v = tileWords[i, j];

                                if (v == 0)
                                {
                                    isFullline = false;
                                    break;
                                }
                            }

                        }

                        // Only complete rows are spelled, compared and possibly coloured.
                        if (isFullline)
                        {
                            bool isCorrectLine = true;
                            string word = string.Empty;
                            for (int i = 0; i < size_x; i++)
                            {
                                if (grid[i, j] < MAX_NB_SHAPES)
                                {
                                    char v = tileWords[i, j];

                                    word += v.ToString();
                                }
                            }


                            // Linear, case-insensitive search of the whole dictionary; a word that
                            // is not found turns its row's labels red.
                            if (!PuzzleGenerateWordMaker.dict
                            .Any(s => s.Equals(word, StringComparison.OrdinalIgnoreCase)))
                            {
                                isCorrectLine = false;
                            }

                            if (!isCorrectLine)
                            {
                                for (int i = 0; i < size_x; i++)
                                {
                                    if (grid[i, j] < MAX_NB_SHAPES)
                                    {
                                        UILabel label = tileWordsLabel[i, j];
                                        if (label)
                                        {
                                            label.color = Color.red;
                                        }
                                    }

                                }

                                allWordsCorrect = false;
                            }
                        }
                        else
                        {
                            // An incomplete row fails too, but its labels are not recoloured.
                            allWordsCorrect = false;
                        }
                    }

                    if (debug)
                        Debug.LogError("allWordsCorrect=" + allWordsCorrect);

                    if (allWordsCorrect)
                    {
                        return true;
                    }
                    break;
                }
        }
        // Reached by every mode and outcome that did not return true above.
        return false;
    }
}
