/*
 * Runs end-of-level and success effects. showTimeOut and showGameOver replay the result labels'
 * position tweens and start one coroutine per star at staggered delays, choosing an empty,
 * already-earned or newly-earned animation from the star totals. The static isExited flag is
 * shared by every star coroutine: the show methods clear it, and exitLevel sets it while flying
 * the ship off, so waiting star animations stop at their next check. lightItUp flashes the shapes,
 * fades in a light and glows, then flings the shapes away inside a temporary container that is
 * destroyed. Start must run first to cache the managers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManagerEffects : MonoBehaviour
{
    /// <summary>
    /// Both are looked up on this GameObject in Start; either may be null, and showWhiteFrame
    /// prefers the start-screen one.
    /// </summary>
    private PuzzleManager puzzleManager;
    private PuzzleManagerStartScreen puzzleManagerStartScreen;

    GameObject ship;

    /// <summary>
    /// Static, so one value is shared by every instance and every running star coroutine.
    /// </summary>
    static bool isExited = false;

    // Use this for initialization
    void Start()
    {
        puzzleManagerStartScreen = this.GetComponent<PuzzleManagerStartScreen>();
        puzzleManager = this.GetComponent<PuzzleManager>();
    }

    public void showTimeOut(UILabel labelGameOverTime, UILabel labelExtraReward, UILabel labelGameOverTitle, GameObject spriteStar1, GameObject spriteStar2, GameObject spriteStar3, string star_Texture, string empty_Texture)
    {
        // All three stars get the empty animation, 0.6 s apart, with no star counted.
        isExited = false;
        puzzleManager.Activate(spriteStar1, false);
        puzzleManager.Activate(spriteStar2, false);
        puzzleManager.Activate(spriteStar3, false);

        TweenPosition twFocusIn = labelGameOverTime.GetComponent<TweenPosition>();
        TweenPosition twFocusIn2 = labelExtraReward.GetComponent<TweenPosition>();
        TweenPosition twFocusIn3 = labelGameOverTitle.GetComponent<TweenPosition>();

        // Each label tween is rewound before playing so a repeated call starts from the beginning
        // position.
        twFocusIn.ResetToBeginning();
        twFocusIn2.ResetToBeginning();
        twFocusIn3.ResetToBeginning();

        twFocusIn.Play(true);
        twFocusIn2.Play(true);
        twFocusIn3.Play(true);

        StartCoroutine(ShowStarDisabled(0, spriteStar1, empty_Texture));
        StartCoroutine(ShowStarDisabled(0.6f, spriteStar2, empty_Texture));
        StartCoroutine(ShowStarDisabled(1.2f, spriteStar3, empty_Texture));
    }

    public void showGameOver(UILabel labelStar, UILabel labelGameOverTime, UILabel labelExtraReward, UILabel labelGameOverTitle, UILabel labelStarTitle, GameObject spriteStar1, GameObject spriteStar2, GameObject spriteStar3, int num_star, int new_stars, string star_Texture, string empty_Texture)
    {
        isExited = false;
        puzzleManager.Activate(spriteStar1, false);
        puzzleManager.Activate(spriteStar2, false);
        puzzleManager.Activate(spriteStar3, false);

        TweenPosition twFocusIn = labelGameOverTime.GetComponent<TweenPosition>();
        TweenPosition twFocusIn2 = labelExtraReward.GetComponent<TweenPosition>();
        TweenPosition twFocusIn3 = labelGameOverTitle.GetComponent<TweenPosition>();
        TweenPosition twFocusIn4 = labelStarTitle.gameObject.GetComponent<TweenPosition>();
        TweenPosition twFocusIn5 = labelStar.gameObject.GetComponent<TweenPosition>();

        twFocusIn.ResetToBeginning();
        twFocusIn2.ResetToBeginning();
        twFocusIn3.ResetToBeginning();
        twFocusIn4.ResetToBeginning();
        twFocusIn5.ResetToBeginning();

        twFocusIn.PlayForward();
        twFocusIn2.PlayForward();
        twFocusIn3.PlayForward();
        twFocusIn4.PlayForward();
        twFocusIn5.PlayForward();

        // A negative new count is clamped to 0, so it falls into the all-old case below.
        if(new_stars < 0)
            new_stars = 0;

        SoundManager.PlaySoundFX(puzzleManager.applause, 1);

        // delays
        float t0 = 0f;
        float t1 = 0.65f;
        float t2 = 1.1f;

        // num_star is the total shown; the last new_stars of those slots get ShowStar and the
        // earlier ones ShowStarOldOne. With num_star 3 and new_stars 2, star 1 is old and stars 2
        // and 3 are new, star 3 being the finale. Pairs not listed, such as new_stars above
        // num_star, start no coroutine and leave the stars deactivated from above.
        switch (num_star)
        {
            case 1:
                switch (new_stars)
                {
                    case 0:
                        StartCoroutine(ShowStarOldOne(t0, spriteStar1, star_Texture));
                        StartCoroutine(ShowStarDisabled(t1, spriteStar2, empty_Texture));
                        StartCoroutine(ShowStarDisabled(t2, spriteStar3, empty_Texture));
                        break;

                    case 1:
                        StartCoroutine(ShowStar(t0, spriteStar1, labelStar, star_Texture, true));
                        StartCoroutine(ShowStarDisabled(t1, spriteStar2, empty_Texture));
                        StartCoroutine(ShowStarDisabled(t2, spriteStar3, empty_Texture));
                        break;
                }
                break;

            case 2:
                switch (new_stars)
                {
                    case 0:
                        StartCoroutine(ShowStarOldOne(t0, spriteStar1, star_Texture));
                        StartCoroutine(ShowStarOldOne(t1, spriteStar2, star_Texture));
                        StartCoroutine(ShowStarDisabled(t2, spriteStar3, empty_Texture));
                        break;

                    case 1:
                        StartCoroutine(ShowStarOldOne(t0, spriteStar1, star_Texture));
                        StartCoroutine(ShowStar(t1, spriteStar2, labelStar, star_Texture, true));
                        StartCoroutine(ShowStarDisabled(t2, spriteStar3, empty_Texture));
                        break;

                    case 2:
                        // Only the last new star passes isFinale true, so it alone stays visible
                        // after its reward.
                        StartCoroutine(ShowStar(t0, spriteStar1, labelStar, star_Texture, false));
                        StartCoroutine(ShowStar(t1, spriteStar2, labelStar, star_Texture, true));
                        StartCoroutine(ShowStarDisabled(t2, spriteStar3, empty_Texture));
                        break;
                }
                break;

            case 3:
                switch (new_stars)
                {
                    case 0:
                        StartCoroutine(ShowStarOldOne(t0, spriteStar1, star_Texture));
                        StartCoroutine(ShowStarOldOne(t1, spriteStar2, star_Texture));
                        StartCoroutine(ShowStarOldOne(t2, spriteStar3, star_Texture));
                        break;

                    case 1:
                        StartCoroutine(ShowStarOldOne(t0, spriteStar1, star_Texture));
                        StartCoroutine(ShowStarOldOne(t1, spriteStar2, star_Texture));
                        StartCoroutine(ShowStar(t2, spriteStar3, labelStar, star_Texture, true));
                        break;

                    case 2:
                        StartCoroutine(ShowStarOldOne(t0, spriteStar1, star_Texture));
                        StartCoroutine(ShowStar(t1, spriteStar2, labelStar, star_Texture, false));
                        StartCoroutine(ShowStar(t2, spriteStar3, labelStar, star_Texture, true));
                        break;

                    case 3:
                        StartCoroutine(ShowStar(t0, spriteStar1, labelStar, star_Texture, false));
                        StartCoroutine(ShowStar(t1, spriteStar2, labelStar, star_Texture, false));
                        StartCoroutine(ShowStar(t2, spriteStar3, labelStar, star_Texture, true));
                        break;
                }
                break;

            // A num_star outside 1 to 3 shows three empty stars.
            default:
                StartCoroutine(ShowStarDisabled(t0, spriteStar1, empty_Texture));
                StartCoroutine(ShowStarDisabled(t1, spriteStar2, empty_Texture));
                StartCoroutine(ShowStarDisabled(t2, spriteStar3, empty_Texture));
                break;
        }
    }

    /// <summary>
    /// Places the ship at (-30, 1, -5) and attaches the smoke as a child trailing 0.4 units on z.
    /// Both go on layer 10. The ship then flies to (0, 0.5, -4) over 1.5 s regardless of
    /// Time.timeScale, and an endless camera shake starts.
    /// </summary>
    public static void addSpaceship(GameObject ship, GameObject smoke, GameObject camera)
    {
        ship.transform.position = new Vector3(-30, 1, -5);
        ship.transform.localEulerAngles = new Vector3(0, -45, 0);
        ship.transform.localScale = new Vector3(4, 4, 4);
        ship.layer = 10;
        ship.AddComponent<DemoMotionSpaceship>();
        smoke.transform.parent = ship.transform;
        smoke.transform.localPosition = new Vector3(0, 0, 0.4f);
        smoke.transform.localEulerAngles = new Vector3(0, 0, 0);
        smoke.layer = 10;
        ship.SetActive(true);
        smoke.SetActive(true);
        iTween.MoveTo(ship, iTween.Hash("position", new Vector3(0, .5f, -4), "easetype", iTween.EaseType.easeOutQuint, "time", 1.5f, "ignoretimescale", true));
        // The shake is named so exitLevel can stop it by name.
        iTween.ShakePosition(camera, iTween.Hash("name", "spaceshipshake", "amount", new Vector3(0.03f, 0.03f, 0.03f), "looptype", iTween.LoopType.loop));
    }

    public void exitLevel()
    {
        GameObject ship = puzzleManager.ship;
        // With no ship on the manager nothing happens and isExited stays false.
        if (ship != null)
        {
            // A failure while stopping the shake is only logged, so the fly-away still runs.
            try
            {
                iTween.StopByName("spaceshipshake");
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.ToString());
            }

            // After 1 s the tween calls destroyShip on this component with the ship, removing it
            // once it has flown off toward z 75.
            iTween.MoveTo(ship, iTween.Hash("position", new Vector3(14.5f, 5.6f, 75), "time", 1, "ignoretimescale", true, "easetype", iTween.EaseType.easeInCubic, "oncomplete", "destroyShip", "oncompletetarget", gameObject, "oncompleteparams", ship));
            iTween.RotateTo(ship,iTween.Hash("rotation",new Vector3(16,-136,35),"easetype",iTween.EaseType.easeInQuad,"time",0.95f,"ignoretimescale",true));
            
            SoundManager.PlaySoundFX(puzzleManager.flyingAway, 1);
            // Set last, this makes star coroutines that are still waiting stop at their next
            // check.
            isExited = true;
        }
    }

    /// <summary>
    /// Also serves as the completion callback that destroys showWhiteFrame's container.
    /// </summary>
    private void destroyShip(GameObject ship)
    {
        Destroy(ship);
    }

    /// <summary>
    /// Shows an empty star. The sprite is swapped and its two position tweens are rewound; the
    /// object needs at least two. A shrink from 1 to 0.01 lasting waitTime + 4 s starts at once.
    /// The star is activated after waitTime and hidden 4 s later, so the shrink ends as it
    /// disappears: with waitTime 0.6 the duration is 4.6 and the star is active from 0.6 s to 4.6
    /// s.
    /// </summary>
    private IEnumerator ShowStarDisabled(float waitTime, GameObject spriteStar, string spriteName)
    {
        UISprite star = spriteStar.GetComponent<UISprite>();
        star.spriteName = spriteName;
        TweenPosition[] tps = spriteStar.GetComponents<TweenPosition>();
        tps[1].PlayForward();
        tps[1].ResetToBeginning();
        tps[0].PlayForward();
        tps[0].ResetToBeginning();
        TweenScale scaleStar = spriteStar.GetComponent<TweenScale>();
        scaleStar.from = Vector3.one;
        scaleStar.to = 0.01f * Vector3.one;
        scaleStar.style = UITweener.Style.Once;
        scaleStar.method = UITweener.Method.EaseIn;
        scaleStar.duration = waitTime + 4;
        scaleStar.ResetToBeginning();
        scaleStar.PlayForward();

        yield return new WaitForSeconds(waitTime);

        // An exit before activation leaves the star hidden.
        if (isExited)
            yield break;

        puzzleManager.Activate(spriteStar, true);
        // Disabling both position tweens stops them moving the star while it is shown.
        tps[0].enabled = false;
        tps[1].enabled = false;

        yield return new WaitForSeconds(4.0f);

        puzzleManager.Activate(spriteStar, false);
    }

    /// <summary>
    /// Shows a star earned before, using the same rewind and shrink timing as ShowStarDisabled. On
    /// activation it also plays any child particle system and two sounds, the second one frame
    /// later.
    /// </summary>
    private IEnumerator ShowStarOldOne(float waitTime, GameObject spriteStar, string spriteName)
    {
        UISprite star = spriteStar.GetComponent<UISprite>();
        star.spriteName = spriteName;
        TweenPosition[] tps = spriteStar.GetComponents<TweenPosition>();
        tps[1].PlayForward();
        tps[1].ResetToBeginning();
        tps[0].PlayForward();
        tps[0].ResetToBeginning();
        TweenScale scaleStar = spriteStar.GetComponent<TweenScale>();
        scaleStar.from = Vector3.one;
        scaleStar.to = 0.01f * Vector3.one;
        scaleStar.style = UITweener.Style.Once;
        scaleStar.method = UITweener.Method.EaseIn;
        scaleStar.duration = waitTime + 4;
        scaleStar.ResetToBeginning();
        scaleStar.PlayForward();
        yield return new WaitForSeconds(waitTime);
        puzzleManager.Activate(spriteStar, true);
        tps[0].enabled = false;
        tps[1].enabled = false;
        ParticleSystem particles = spriteStar.GetComponentInChildren<ParticleSystem>();
        if (particles != null)
        {
            particles.Play();
        }
        SoundManager.PlaySoundFX(puzzleManager.spark, 1);
        yield return new WaitForEndOfFrame();
        SoundManager.PlaySoundFX(puzzleManager.jumpThreeNoteUp, 1);

        // Unlike ShowStarDisabled, the exit check comes after activation, so on exit the star
        // stays visible instead of being hidden 4 s later.
        if (isExited)
            yield break;
        
        yield return new WaitForSeconds(4.0f);
        
        puzzleManager.Activate(spriteStar, false);
    }

    /// <summary>
    /// Animates a newly earned star. A shrink from 1 to 0.4 over 5 s starts at once, and the star
    /// appears after waitTime with particles and sounds. After a 2 s pause its position tweens
    /// replay. Two seconds later the count label goes up by one, a soft-star copy is placed on it
    /// and the reward sound plays. For waitTime 0.65: visible at 0.65 s, moving at about 2.65 s,
    /// counted at about 4.65 s, and hidden at about 5.25 s unless it is the finale.
    /// </summary>
    private IEnumerator ShowStar(float waitTime, GameObject spriteStar, UILabel labelStar, string spriteName, bool isFinale)
    {
        UISprite star = spriteStar.GetComponent<UISprite>();
        star.spriteName = spriteName;
        TweenPosition[] tps = spriteStar.GetComponents<TweenPosition>();
        tps[1].PlayForward();
        tps[1].ResetToBeginning();
        tps[0].PlayForward();
        tps[0].ResetToBeginning();
        TweenScale scaleStar = spriteStar.GetComponent<TweenScale>();
        scaleStar.from = Vector3.one;
        scaleStar.to = 0.4f * Vector3.one;
        scaleStar.style = UITweener.Style.Once;
        scaleStar.method = UITweener.Method.EaseInOut;
        scaleStar.duration = 5.0f;
        scaleStar.ResetToBeginning();
        scaleStar.PlayForward();
        yield return new WaitForSeconds(waitTime);
        puzzleManager.Activate(spriteStar, true);
        tps[0].enabled = false;
        tps[1].enabled = false;
        ParticleSystem particles = spriteStar.GetComponentInChildren<ParticleSystem>();
        if (particles != null)
        {
            particles.Play();
        }
        SoundManager.PlaySoundFX(puzzleManager.spark, 1);
        yield return new WaitForEndOfFrame();
        SoundManager.PlaySoundFX(puzzleManager.jumpThreeNoteUp, 1);

        // An empty count label sets the shared flag, stopping this and every other star coroutine
        // at its next check.
        if (labelStar.text.Length == 0)
            isExited = true;

        if (isExited)
            yield break;

        yield return new WaitForSeconds(2.0f); // breath

        tps[0].enabled = true;
        tps[1].enabled = true;

        foreach (TweenPosition tw in tps)
            tw.PlayForward();

        if (isExited)
            yield break;

        yield return new WaitForSeconds(2.0f);
        // The label must hold an integer; "2" becomes "3".
        labelStar.text = string.Empty + (int.Parse(labelStar.text) + 1);
        // Stopping the scale tween keeps the star at its current size under the soft-star copy.
        scaleStar.enabled = false;
        GameObject softStar = (GameObject)Instantiate(puzzleManager.softStarPrefab);
        softStar.transform.parent = spriteStar.transform;
        softStar.transform.localPosition = Vector3.zero;
        softStar.transform.localScale = 0.4f * Vector3.one;

        SoundManager.PlaySoundFX(puzzleManager.reward, 1);

        yield return new WaitForSeconds(0.6f);

        // Non-finale stars are hidden 0.6 s after the reward, while the finale star stays.
        if (!isFinale)
        {
            puzzleManager.Activate(spriteStar, false);
        }
    }

    /// <summary>
    /// Does nothing for a null frame; otherwise it starts showWhiteFrame and logs any exception
    /// thrown while starting it.
    /// </summary>
    public void lightItUp(GameObject frame, List<GameObject> shapes, List<GameObject> statics)
    {
        if (frame == null)
            return;

        try
        {
            StartCoroutine(showWhiteFrame(frame, shapes, statics));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }

    /// <summary>
    /// For each child of each non-null shape, an existing direct child named glow is turned back on
    /// in white. Otherwise the generator's glow prefab is instantiated at -0.1 on z and 1.1 scale,
    /// then named glow so later calls and RemoveGlow find it.
    /// </summary>
    public static void AddGlow(PuzzleManager puzzleManager, List<GameObject> shapes)
    {
        PuzzleGenerate puzzGenerator = puzzleManager.puzzGenerator;
        Vector3 position = new Vector3(0, 0, -0.1f);
        Color white = new Color(1, 1, 1, 1);
        Color invisible = new Color(0.5f, 0.5f, 0.5f, 0);

        foreach (GameObject shape in shapes)
        {
            if (shape != null)
                foreach (Transform t_static in shape.transform)
                {
                    Transform tglow = t_static.transform.Find("glow");
                    if (tglow != null)
                    {
                        tglow.gameObject.SetActive(true);
                        tglow.GetComponent<Renderer>().material.color = white;
                    }
                    else
                    {
                        GameObject glow = (GameObject)Instantiate(puzzGenerator.glowPrefab, t_static.position + position, t_static.rotation);
                        glow.transform.parent = t_static;
                        glow.transform.localScale = 1.1f * Vector3.one;
                        glow.GetComponent<Renderer>().material.color = white;
                        glow.SetActive(true);
                        glow.name = "glow";
                    }
                }
        }
    }

    /// <summary>
    /// Only deactivates the glow children, leaving them for AddGlow to reuse.
    /// </summary>
    public static void RemoveGlow(List<GameObject> shapes)
    {
        foreach (GameObject shape in shapes)
        {
            if (shape != null)
                foreach (Transform t_static in shape.transform)
                {
                    Transform tglow = t_static.transform.Find("glow");
                    if (tglow != null)
                    {
                        tglow.gameObject.SetActive(false);
                    }
                }
        }
    }

    /// <summary>
    /// Collects the shapes' hit and glow children and turns the hits on one per frame. After
    /// waiting until at least 0.3 s have passed, it hides the frame and fades in a point light and
    /// the glows. After 0.8 s it reparents shapes and statics to one container that flies off and
    /// is destroyed.
    /// </summary>
    private IEnumerator showWhiteFrame(GameObject frame, List<GameObject> shapes, List<GameObject> statics)
    {
        GameObject glowPrefab = null;
        GameObject hitWhitePrefab = null;
        PuzzleGenerate puzzGenerator = null;
        
        // The start-screen manager wins when both exist. Its branch leaves hitWhitePrefab null, so
        // no hits are collected there and the crackSparks loop, which reads puzzleManager, never
        // runs.
        if (puzzleManagerStartScreen != null)
        {
            puzzGenerator = puzzleManagerStartScreen.puzzGenerator;
            glowPrefab = puzzleManagerStartScreen.puzzGenerator.glowPrefab;
        }
        else if (puzzleManager != null)
        {
            puzzGenerator = puzzleManager.puzzGenerator;
            glowPrefab = puzzleManager.puzzGenerator.glowPrefab;
            hitWhitePrefab = puzzleManager.puzzGenerator.hitWhitePrefab;
        }

        List<GameObject> hits = new List<GameObject>();
        List<GameObject> glows = new List<GameObject>();
        Color startColor = new Color(1, 1, 1, 1);

        foreach (GameObject shape in shapes)
        {
            foreach (Transform t in shape.transform)
            {
                if (hitWhitePrefab != null)
                {
                    Transform hitWhite = t.Find("hit");
                    if (hitWhite != null)
                    {
                        hits.Add(hitWhite.gameObject);
                    }
                }

                Transform glow = t.Find("glow");
                if (glow != null)
                {
                    glows.Add(glow.gameObject);
                }
            }
        }

        // The magnet source's pitch rises by fixedDeltaTime*15 per hit and is restored afterwards.
        // With the default 0.02 step that is 0.3 per hit, so 3 hits add 0.9.
        float pitch = SoundManager.instance.AudioSourceMagnet.pitch;
        float delay = Time.realtimeSinceStartup;
        foreach (GameObject hitWhite in hits)
        {
            SoundManager.PlayMagnet(puzzleManager.crackSparks, 1);
            SoundManager.instance.AudioSourceMagnet.pitch += Time.fixedDeltaTime * 15f;
            hitWhite.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        SoundManager.instance.AudioSourceMagnet.pitch = pitch;
        // delay becomes the real time the hit loop took; at 0.1 s, another 0.2 s is waited.
        delay = Time.realtimeSinceStartup - delay;
        if (delay < 0.3f)
        {
            yield return new WaitForSeconds(0.3f - delay);
        }
        // If the frame was destroyed in the meantime, the rest of the effect is skipped.
        if (frame)
        {
            frame.SetActive(false);
        }
        else
        {
            yield break;
        }
        
        // The container holds the light, shapes and statics, so one move, one rotation and one
        // destroy cover them all.
        GameObject empty = new GameObject("empty");
        Vector3 position = new Vector3(-0.5f, -0.5f, -5f);
        GameObject lightGameObject = new GameObject("SuccessLight");
        lightGameObject.transform.parent = empty.transform;
        lightGameObject.AddComponent<Light>();
        lightGameObject.GetComponent<Light>().type = LightType.Point;
        // The light starts black and tweens to (0.92, 1, 0.6) over 1 s.
        lightGameObject.GetComponent<Light>().color = Color.black;
        lightGameObject.GetComponent<Light>().range = 13;
        lightGameObject.GetComponent<Light>().intensity = 1.9f;
        lightGameObject.transform.position = position;
        iTween.ColorTo(lightGameObject, iTween.Hash("name", "success", "color", new Color(0.92f, 1, 0.6f, 1), "time", 1.0f, "easetype", iTween.EaseType.easeOutCubic));
        
        foreach (GameObject copy in glows)
        {
            copy.SetActive(true);
            iTween.ColorTo(copy, iTween.Hash("name", "success", "color", startColor, "time", 1.0f, "easetype", iTween.EaseType.easeOutCubic));
        }

        yield return new WaitForSeconds(0.8f);

        if (shapes == null || shapes.Count == 0)
        {
            Destroy(empty);
            yield return 0;
        }

        // Start the explosion
        float xmax = 60;
        // A random point on a circle of radius 60 in the XY plane becomes the fly-off target; an
        // angle of 0 gives (60, 0, 0).
        float angle = Random.Range(0, 2 * Mathf.PI);
        float x = xmax * Mathf.Cos(angle);
        float y = xmax * Mathf.Sin(angle);

        if (empty != null)
        {
            foreach (GameObject shape in shapes)
            {
                if (shape != null)
                {
                    shape.transform.parent = empty.transform;
                }
            }

            foreach (GameObject shape in statics)
            {
                if (shape != null && empty != null)
                { 
                    shape.transform.parent = empty.transform;
                }
            }

            iTween.MoveTo(empty, iTween.Hash("name", "success", "position", new Vector3(x, y, 0), "time", 1.5f, "easetype", iTween.EaseType.easeInQuad));
            // The rotation runs 2 s, longer than the 1.5 s move. Its completion calls destroyShip
            // with the container, destroying it along with every child.
            iTween.RotateTo(empty, iTween.Hash("name", "success", "rotation", new Vector3(5, 5, Random.Range(-270f, 270f)), "time", 2.0f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "destroyShip", "oncompletetarget", gameObject, "oncompleteparams", empty));
        }
    }

    public void destroyLight(GameObject lightGameObject)
    {
        Destroy(lightGameObject);
    }
}
