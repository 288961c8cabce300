/*
 * Drives the start screen background. manageDemo first calls makePuzzlesFromBigShip for each
 * galaxy whose getTotalPlanetNumber is 0, one galaxy per frame. After that it loops the animated
 * puzzle demo. The demo builds a puzzle when no frame exists, flashes it once every shape is
 * active, then clears it. Whenever StateManager reports credits, skin, options or the move to
 * level select, each pass tears the puzzle down instead. introDestroyAll also resets the success
 * effects and tells demomotion that a new puzzle is coming. isPlayingDemo is toggled from outside
 * through playDemo and stopDemo.
 */
using UnityEngine;
using System.Collections;

public class PuzzleGenerateIntro : PuzzleGenerate {

	public bool isPlayingDemo = false;
	public DemoMotion demomotion;

	private ManagerEffects managerEffects;
	private PuzzleManagerStartScreen manager;
	private Vector3 positionFrame;

	public GameObject prefabHitElectricAir;
	public AudioClip swish;
	public AudioClip newpuzzle;
	public AudioClip crack;

	//INIT////////////////////////////////////////////////////////////////////
	
	// Use this for initialization
	void Start () {
		managerEffects = this.GetComponent<ManagerEffects>();
        manager = this.GetComponent<PuzzleManagerStartScreen>();
        setSkin();
        introDestroyAll();
        StartCoroutine("manageDemo");
	}

    void Destroy() {
        StopCoroutine("manageDemo");
    }

	//INTRO DEMO////////////////////////////////////////////////////////////////

	IEnumerator manageDemo() {

        // Delays all work until the end of the first frame.
        yield return new WaitForEndOfFrame();

        float time = 1.5f;
        int galax = 0;

        while (true) {
            // Galaxes that already have a count are passed over, so one with no count is still
            // reached.
            while (galax < StateManager.maxNbGalaxys && StateManager.Instance.getTotalPlanetNumber(galax) != 0) {
                galax++;
            }
            // Once galax reaches maxNbGalaxys, this branch stays false and every later pass goes
            // to the demo branch.
            if (galax < StateManager.maxNbGalaxys &&  StateManager.Instance.getTotalPlanetNumber(galax)==0) {

                float timeSpent = Time.realtimeSinceStartup;
                makePuzzlesFromBigShip(galax, true, true, true);
                galax++;
                // Measured with realtimeSinceStartup, so the logged duration is unaffected by
                // timeScale.
                timeSpent = Time.realtimeSinceStartup - timeSpent;

                Debug.LogError("PuzzleGenerateIntro.manageDemo - time spent to count levels for galax" + galax + ": " + timeSpent);

                // Yielding after each galaxy spreads the counting over several frames instead of
                // doing all of it in one.
                yield return new WaitForEndOfFrame();
            } else {
                // The four flags are combined into one: if any of them is set, the demo is
                // removed.
                bool isHiddenNow = StateManager.Instance.isCredits || StateManager.Instance.isSkin || StateManager.Instance.isGoingToLevelSelect || StateManager.Instance.isOptions;
                if (isHiddenNow) {
                    // Runs on every pass while a flag stays set, so a puzzle built just before
                    // hiding is removed on the next pass.
                    introDestroyAll();
                } else if (isPlayingDemo) {
                    if (!frame) {
                        time = introMakeShape();
                    } else {
                        // The 0.1 s wait comes before the count, so shapes added during it are
                        // included.
                        yield return new WaitForSeconds(0.1f);

                        int opened = countActiveShapes();

                        if (opened == countTotalShapes()) {

                            yield return new WaitForSeconds(time);

                            // The flags are read again after the pause, because a screen may have
                            // opened meanwhile. When hidden, the light-up and sounds are skipped,
                            // but the 3.3 s wait still runs.
                            isHiddenNow = StateManager.Instance.isCredits || StateManager.Instance.isSkin || StateManager.Instance.isGoingToLevelSelect || StateManager.Instance.isOptions;

                            GameObject flash = null;
                            if (!isHiddenNow) {
                                SoundManager.PlaySoundFX(newpuzzle, 1);

                                flash = Instantiate(
                                    this.prefabHitElectricAir,
                                    getCenterOfFrame() + new Vector3(0, 0, -5),
                                    Quaternion.identity
                                ) as GameObject;
                                flash.SetActive(false);

                                managerEffects.lightItUp(frame, shapes, statics);

                                yield return new WaitForSeconds(0.1f);
                                flash.SetActive(true);

                                SoundManager.PlaySoundFX(swish, 1);
                            }

                            yield return new WaitForSeconds(3.3f);

                            if (isPlayingDemo) {
                                // flash stays null when the light-up was skipped, hence the check
                                // before Destroy.
                                if (flash) {
                                    Destroy(flash);
                                }
                                introDestroyAll();
                            }
                        }
                    }
                }

                // Together with the end-of-frame yield below, the demo branch advances about every
                // 0.3 s.
                yield return new WaitForSeconds(0.3f);
            }

            yield return new WaitForEndOfFrame();
        }
	}
	
	public void playDemo() {
		isPlayingDemo = true;
	}
	
	public void stopDemo() {
		isPlayingDemo = false;
	}

	public void introDestroyAll()
	{
        try {
            // Any exception from StopByName is only logged, so the teardown goes on.
            iTween.StopByName("success");
        } catch (System.Exception e) {
            Debug.Log(e.ToString());
        }

        // Removes the SuccessLight object by name, if one exists in the scene.
        GameObject go = GameObject.Find("SuccessLight");
        if (go != null) {
            Destroy(go);
        }

		ClearChildren(lettersPanel.gameObject);
		
		for(int i=shapes.Count-1; i>=0; i--)
			Destroy(shapes[i]);
		for(int i=statics.Count-1; i>=0; i--)
			Destroy(statics[i]);
		
		Destroy(frame);
		shapes.Clear();

        // Requires demomotion to be assigned; without it every teardown would throw here.
        demomotion.newPuzzle();
	}
	
	public float introMakeShape()
	{
		Debug.LogWarning("introMakeShape");

		mainCamera = Camera.main;

		// Sides are 6 to 10 cells, because the integer upper bound is exclusive.
		int size_x = UnityEngine.Random.Range(6, 11);
		int size_y = Random.Range(6, 11);
		
		reset();
		
		// Letters are generated only when the game is in word mode.
		makePuzzle( size_x, size_y, true, StateManager.Instance.mode==StateManager.PuzzleMode.word, true );

		int numero = 1;
		
		int[] origin;
		// Unlike the word demo, this search has no attempt cap. It ends only when searchOrigin
		// returns null.
		do {
			origin = searchOrigin();
			
			if(origin != null)
			{
				GameObject shape = createShape(numero, origin, null, true, false);
				
				if(shape != null)
				{
					shapes.Add(shape);		
					numero++;
				}
			}
		}
		while( origin != null );
		
		mergeSmallShapes();
		
		// Only the y of the point 33% up the viewport is kept; x and z are zeroed.
		positionFrame = Camera.main.ViewportToWorldPoint(new Vector3( 0.0f, 0.33f, 0 ));
		positionFrame.x = 0;
		positionFrame.z = 0;
		
		Vector3 stepFrame = getPositionInFrame();
		
		frame.transform.position += positionFrame;
		
		float time = UnityEngine.Random.Range(1.0f, 3.0f);
		
		foreach(GameObject s in shapes) {
			s.transform.position = positionFrame + stepFrame;
			s.transform.rotation = Quaternion.identity;
			
			foreach( Transform trans in s.transform ) {
				trans.localScale = 0.9f * trans.localScale;
				fixTextureUV(trans.GetComponent<Renderer>().material);
			}
			
			float alpha = UnityEngine.Random.Range(0.0f, 359.0f);
			float beta = UnityEngine.Random.Range(0.0f, 6.28f);
            iTween.MoveFrom(
                s,
                iTween.Hash(
                    "x", Mathf.Cos(beta) * 20,
                    "y", Mathf.Sin(beta) * 20,
                    "z", -5f,
                    "delay", Random.Range(0.0f, 0.5f),
                    "time", time,
                    "easeType", "easeOutQuad"
                )
            );
            iTween.RotateFrom(
                s,
                iTween.Hash(
                    "rotation", new Vector3(5, 5, alpha),
                    "time", time,
                    "easetype", iTween.EaseType.linear
                )
            );
		}
		
		foreach(GameObject s in statics) {
			s.transform.position = positionFrame + stepFrame;
			s.transform.rotation = Quaternion.identity;
			
			float beta = UnityEngine.Random.Range(0.0f, 6.28f);
			iTween.MoveFrom(
				s, 
				iTween.Hash(
					"x", Mathf.Cos(beta)*20,
					"y", Mathf.Sin(beta)*20,
					"z", 5f,
					"delay", Random.Range(0.0f, 0.5f),
					"time", 1.5f,
					"easeType", "easeOutCubic"
				)
			);
			
			foreach( Transform trans in s.transform )
			{
				trans.localScale = 0.9f * trans.localScale;
				fixTextureUV(trans.GetComponent<Renderer>().material);
			}
		}
		
		StartCoroutine(this.AddToTilesProgressively(true));
		
		return time;
	}
}
