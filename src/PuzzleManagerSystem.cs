/*
 * Builds and runs the planet-selection screen for one galaxy. It lays out one planet per level on
 * a zigzag grid, runs a spline path through them, attaches a UI button to each, and lets the
 * player select, zoom into and load an unlocked level. Start calls Changed, which clears the
 * previous layout and then shows the shop, shows the thank-you window, or rebuilds the system
 * through createSystem, addPlanet and createSystemCoroutine. Planets are named by their rank, and
 * selectMe, selectPlanet and loadlevel parse that name to find the level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleManagerSystem : MonoBehaviour {
	/// <summary>
	/// Perspective field of view for the system view; Changed sets it directly and the intro tweens
	/// back to it from 125.
	/// </summary>
	public const float initFieldOfView = 70.0f;
	public Material[] skyboxes;
	public AudioClip[] musics;
	public GameObject currentPlanet;
	public Material darkPlanetMaterial;
	public GameObject pathSphere;
	public GameObject planetsParent;
	public GameObject asteroid;

	public AudioClip fail;
	public AudioClip swipe;
	public AudioClip tap;
	public AudioClip magnet;
	public AudioClip beepDistinct;
	public AudioClip zoom;

	public GameObject panelSystem;
	public GameObject panelShopItems;
	public GameObject modalWindowThanksForPurchase;
	public Camera uiCamera;
	public GameObject thunderboltPrefab;
	public GameObject prefabPlayButton;

	public AudioClip explosion;

	public UILabel labelRank;
	public UILabel labelRank2;
	public UISprite spriteRank;


	public GameObject prefabPlanet;
	public GameObject prefabButtonPlanet;

	public GameObject panelBuyPowerUps;
	public GameObject buyButton;

	private Camera mainCamera;
	private SplineBend splineScript;
	/// <summary>
	/// Grid cell size set by createSystem: 100 units split over nbCols and 250 over nbRows, so 20
	/// by about 35.7 for the 5 by 7 grid.
	/// </summary>
	private float deltaX;
	private float deltaY;
	int nbCols;
	int nbRows;

	UILabel labelSprite;
	/// <summary>
	/// Set by addPlanet to the highest-ranked planet at or below the top cleared level, which is
	/// the planet the camera opens on.
	/// </summary>
	private GameObject firstPlanet;
		
	/// <summary>
	/// Indexed by rank; planetScales holds each planet's resting scale, which the intro grows
	/// planets to and selectPlanet returns unselected planets to.
	/// </summary>
	private GameObject[] planets;
	Vector3[] planetScales;

	private Material[] planetsMats;

	private TBPan pan;
	PuzzleGenerate puzzGenerator;

	/// <summary>
	/// Captured in Start and restored by Changed each time the system view is rebuilt.
	/// </summary>
	Vector3 camPosition;

	public UILabel labelUnlockedStars;
	public UILabel labelExplanationsPowerUps;
	public UILabel labelHints;
	public UILabel labelStatics;
	public UILabel labelSpaceship;

	public GameObject spaceShip;
	public GameObject vortex;

	/// <summary>
	/// Single play/help button, created on the first selection and retargeted afterwards;
	/// DestroyAllButtonsAndPlanets removes it.
	/// </summary>
	private GameObject btnPlay;

	/// <summary>
	/// selectPlanet ignores a repeat selection of this name; shopItems clears it so the next
	/// selection runs again.
	/// </summary>
	private string previousPlanet;

	AudioClip currentMusic;

	void Awake() {
	}

	void OnApplicationQuit() {
		StateManager.Instance.saveState();
	}

	// Use this for initialization
	void Start () {
		StateManager.Instance.initPlanetNames();
		// Changed replaces this seed with a per-galaxy seed before any random layout value is
		// drawn.
		UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
		mainCamera = Camera.main;
		puzzGenerator = GetComponent<PuzzleGenerate>();
		// Captured before Changed, because Changed moves the camera back to this position and the
		// coroutine it starts drives pan.
		camPosition = mainCamera.transform.position;
		pan = mainCamera.GetComponent<TBPan>();
		
		initMusic();
		
		Changed();

		StateManager.Instance.UpdateStatus(labelRank, spriteRank, labelRank2, labelUnlockedStars,
		   labelHints, labelStatics, labelSpaceship);
	}

	/// <summary>
	/// Pauses music, waits five seconds, then loads the furthest unlocked planet's level; selectMe
	/// parses the planet's rank name.
	/// </summary>
	IEnumerator autozoom() {
		SoundManager.PauseMusic();
		yield return new WaitForSeconds(5.0f);
		selectMe(firstPlanet);

	}

	/// <summary>
	/// Plays the intro only outside word mode and only when the top-cleared value for 0 is zero. It
	/// then rebuilds the spline, enables panning and flies the camera to firstPlanet. initPos takes
	/// firstPlanet's x and y with the camera's depth, so addPlanet must have set firstPlanet;
	/// createSystem only warns when it is null.
	/// </summary>
	IEnumerator createSystemCoroutine(Vector3[] planetPositions) {
		Vector3 initPos = new Vector3(firstPlanet.transform.position.x, firstPlanet.transform.position.y, mainCamera.transform.position.z);
			asteroid.SetActive(false);
				spaceShip.SetActive(false);

		if  (StateManager.Instance.mode!=StateManager.PuzzleMode.word) {
		if (StateManager.Instance.getTopLevelCleared(0)==0) {
			List<List<GameObject>> puzzles = puzzGenerator.makePuzzlesFromBigShip(StateManager.Instance.currentGalaxy, true, false, true);
			puzzGenerator.fixCameraNow();
			Vector3 positionShapes = puzzGenerator.getPositionInFrame();
			
			// The ship starts two shape widths left of -50 and ends at -15. For example, with
			// size_x 10, begX is -70, the camera pans from x -58 to -3 relative to positionShapes,
			// and the asteroid heads to -10.
			float begX = -50.0f - 2 * puzzGenerator.size_x;
			float endX = -15.0f ; // End of the asteroid

			// During the fly-by, panning is off, the camera is orthographic at size 12, and the UI
			// camera is hidden.
			pan.enabled = false;
			mainCamera.orthographic = true;
			mainCamera.orthographicSize = 12.0f;
			mainCamera.gameObject.transform.position = positionShapes + new Vector3(begX + 12.0f, 0, -12.0f);
			uiCamera.enabled = false;

			// Timing: 4 s of flight, then 4 s of explosion, then a 1 s return to perspective.
			// Tweens with a delay of timeFlying start when the flight ends.
			float timeFlying = 4.0f;
			float timeExploding = 4.0f;
			Vector3 centerSpaceship = positionShapes + new Vector3(endX + puzzGenerator.size_x / 2.0f, 0, 0);


			//planets placed at planetPosition. 
			SoundManager.PlaySoundFXAsLoop(magnet,1.0f);
			puzzGenerator.makeBigShipFlyingAnimation(timeFlying, puzzles, begX, endX);
			puzzGenerator.makeBigShipExplodingAnimation(timeFlying,timeExploding, planetPositions, puzzles);
			int k=0;
			// addPlanet left the planets at scale 1; they grow to their stored scales during the
			// explosion, with k following the rank index.
			foreach(GameObject newPlanet in planets) {
				iTween.ScaleTo(newPlanet, iTween.Hash("x",planetScales[k].x, "y",planetScales[k].y, "delay", timeFlying,"time",timeExploding));
				k++;
			}

			
			iTween.MoveTo(mainCamera.gameObject, iTween.Hash("position", positionShapes + new Vector3(endX + 12.0f, 0, -35.0f), 
			                                                 "time", timeFlying, "easetype", iTween.EaseType.linear));
			// The orthographic size goes from 12 to 25 during the flight and from 25 to 50 during
			// the explosion. TweenedOrthoSize keeps the generator's value equal to the camera's.
			iTween.ValueTo(gameObject, iTween.Hash("from", mainCamera.orthographicSize, "to", 25.0f, "time", timeFlying, "onupdate", "TweenedOrthoSize")); 
			
			spaceShip.SetActive(true);
			spaceShip.transform.position = positionShapes + new Vector3(begX - 15, 0, -2);
			iTween.MoveTo(spaceShip, iTween.Hash("position", positionShapes + new Vector3(endX - 15, 0, -2),
			                                     "time", timeFlying, "easetype", iTween.EaseType.linear));
			asteroid.SetActive(true);
			iTween.MoveTo(asteroid, iTween.Hash("position", centerSpaceship, "time", timeFlying, "easetype", iTween.EaseType.linear));
			iTween.RotateTo(asteroid, iTween.Hash("rotation", new Vector3(5.0f, 5.0f, 75.0f), "time", timeFlying, "easetype", iTween.EaseType.linear));
			// Explosion
			
			iTween.MoveTo(spaceShip, iTween.Hash("position", positionShapes + new Vector3(endX + (endX - begX)/4.0f - 15,(endX - begX)/4.0f, -2), 
			                                     "time", timeExploding,  "delay", timeFlying, "easetype", iTween.EaseType.linear));
			iTween.RotateTo(spaceShip, iTween.Hash("rotation", new Vector3(5.0f, 5.0f, 160.0f),"delay", timeFlying, "time", timeExploding, "easetype", iTween.EaseType.linear));
			iTween.MoveTo(asteroid, iTween.Hash ("position", new Vector3(-70.0f,-70.0f,70.0f), "delay", timeFlying, "time", timeExploding, "easetype", iTween.EaseType.linear));
			iTween.RotateTo(asteroid, iTween.Hash("rotation", new Vector3(5.0f, 5.0f, 359.0f), "delay", timeFlying,"time", timeExploding, "easetype", iTween.EaseType.linear));
			iTween.ScaleTo(asteroid, iTween.Hash("scale", new Vector3(0.005f,0.005f,0.005f), "delay", timeFlying, "time", timeExploding, "easetype", iTween.EaseType.linear));
			
			//Camera movement
			iTween.MoveTo(mainCamera.gameObject, iTween.Hash("position", new Vector3(-0.5f, 30.0f,-25.0f), 
			                                                 "delay",timeFlying, "time", timeExploding, "easetype", iTween.EaseType.easeInQuad));
			
			iTween.ValueTo(gameObject, iTween.Hash("from", 25.0f, "to", 50.0f, "delay", timeFlying, "time", timeExploding, "onupdate", "TweenedOrthoSize")); 

			yield return new WaitForSeconds(timeFlying);

			// A failure to stop the shake tween is only logged, so the sequence continues.
			try {
				iTween.StopByName("spaceshipshake");
			} catch (Exception ex) {
				Debug.Log(ex.ToString());
			}
			SoundManager.PlaySoundFX(explosion,1.0f);
			GameObject thunderbolt = Instantiate(thunderboltPrefab) as GameObject;
			thunderbolt.transform.parent = asteroid.transform;
			thunderbolt.transform.localPosition = new Vector3(0,0,-5);		
			vortex.SetActive(false);
			SoundManager.StopSoundFXAsLoop();
			yield return new WaitForSeconds(timeExploding);
			spaceShip.SetActive(false);
			asteroid.SetActive(false);
			// The camera switches to perspective at 125 degrees and eases to initFieldOfView while
			// moving back over the same second, which zooms in on the first planet.
			mainCamera.orthographic = false;
			mainCamera.fieldOfView = 125.0f;
			iTween.ValueTo(gameObject, iTween.Hash("from", mainCamera.fieldOfView, "to", initFieldOfView, "time", 1.0f, "onupdate", "TweenedField")); 

			iTween.MoveTo(mainCamera.gameObject, iTween.Hash("position", initPos, "time", 1.0f, "easetype", iTween.EaseType.easeOutQuad));
			yield return new WaitForSeconds(1.0f);
			uiCamera.enabled = true;
			//Wait a few for smoother transition
			puzzGenerator.reset();// We can reset all shapes and move on to planets
			panelBuyPowerUps.SetActive(false);
		}
		else {
			// Without the intro the generator's shapes are hidden at once; in word mode neither
			// branch runs.
			puzzGenerator.hideAll();
		}
		}

		// Runs after any intro, so the spline picks up the markers addPlanet placed and rebuilds
		// the path.
		createMarkers();

		pan.enabled = true;
		pan.moveArea = GetComponent<BoxCollider>();
		pan.FlyTo(initPos);
		selectPlanetAt(initPos);
			
	}


	/// <summary>
	/// Called by iTween on each update; the generator's orthographic size has to follow the
	/// camera's.
	/// </summary>
	void TweenedOrthoSize(float value) {
		puzzGenerator.orthoGraphicSize = value;
		mainCamera.orthographicSize = value;
	}

	void TweenedField(float value) {
		mainCamera.fieldOfView = value;
	}
	
	/// <summary>
	/// Lays out nb planets in a zigzag so that consecutive ranks stay neighbours along the path.
	/// With 5 columns, row 0 holds ranks 0-4 in columns 0-4, and row 1 holds ranks 5-9 in columns 4
	/// down to 0. The 7 rows fit 35 planets.
	/// </summary>
	void createSystem() {
		nbCols = 5;
		nbRows=7;
		int nb; 
		Vector3[] allPositions=null;
		nb = StateManager.Instance.getTotalPlanetNumber(StateManager.Instance.currentGalaxy);


		// Only logged; the layout continues with nb planets.
		if (nb>=StateManager.maxNbLevels) {
			Debug.LogError("Number of puzzles in the big ship is larger than maxNbLevels "+nb+" >= "+StateManager.maxNbLevels);
		}	
		allPositions = new Vector3[nb];

		StateManager.Instance.initPlanetNames();

		planets = new GameObject[nb];
		planetScales = new Vector3[nb];
		planetsMats = new Material[nb];
		
		BoxCollider col = GetComponent<BoxCollider>();
		// The collider bounds the pan area to x -25..75 and y -204.5..80.5, since the integer
		// 250/7 = 35 is added to the height. That encloses the planet centres addPlanet places
		// between x -20..60 and y 71.4..-142.9, plus jitter.
		col.center = new Vector3(25.0f, (-50.0f - 12.0f),10.0f); 
		col.size = new Vector3(100.0f, 250 + 250 / nbRows,10.0f);
		splineScript = pathSphere.GetComponent<SplineBend>();
		
		deltaX = 100.0f / nbCols;
		deltaY = 250.0f / nbRows;

		
		planetsParent.gameObject.SetActive(true);
		// Old planets are still children here, because Destroy takes effect only at the end of the
		// frame; deactivating them hides them. New planets are added after this loop.
		foreach(Transform child in planetsParent.transform) {
			child.gameObject.SetActive(false);
		}


		for (int i=0; i<nbRows; i++) {
			for(int j=0; j<nbCols; j++) {
				int rank = j + i*nbCols;
				if (rank>=nb) break;
				addPlanet(j,i,rank);
				if (allPositions!=null) allPositions[rank] = planets[rank].transform.position; // Make a copy
			}


			// Moves to the next row for the right-to-left pass; the outer loop's own increment
			// then moves on to the next left-to-right row.
			i++;
			
			for(int j=nbCols-1; j>=0; j--) {
				int rank = (nbCols-1-j) + i*nbCols;
				// Once a rank reaches nb every later rank does too, so breaking out of the inner
				// loop is enough.
				if (rank>=nb) break;
				addPlanet(j,i,rank);
				if (allPositions!=null) allPositions[rank] = planets[rank].transform.position; // Make a copy
			}
		}

		// Both are only reported; createSystemCoroutine reads firstPlanet and mainCamera at once.
		if (firstPlanet==null) {
			Debug.LogWarning("PuzzleManagerSelect.createSystem: firstPlanet is null ");
		}
		
		if (mainCamera == null) {
			Debug.LogWarning("PuzzleManagerSelect.createSystem: mainCamera is null ");
		}
						
		StartCoroutine(createSystemCoroutine(allPositions));
	}

	/// <summary>
	/// Creates the planet for rank i at column x and row y, plus its UI button, and extends the
	/// spline. The planet's name is the rank as text.
	/// </summary>
	void addPlanet(int x,int y,int i) {
		GameObject newPlanet = Instantiate(prefabPlanet) as GameObject;
		newPlanet.transform.parent = planetsParent.transform;
		newPlanet.name=""+i;
		newPlanet.SetActive(true);
		
		// Column 0 sits at x -20 and each column adds deltaX; row 0 sits at y about 71.4 and each
		// row subtracts deltaY. Each position gets up to a quarter cell of jitter from the
		// per-galaxy seed, so a galaxy's layout repeats.
		newPlanet.transform.position = new Vector3 (-deltaX*(-3+nbCols)/2.0f+x*deltaX + UnityEngine.Random.Range(-deltaX/4, deltaX/4), 
		                                            deltaY*(nbRows-3)/2.0f- y*deltaY  + UnityEngine.Random.Range(-deltaY/4,deltaY/4), 0.0f);

		newPlanet.transform.localScale = new Vector3(1,1,1);
		// Ranks arrive in increasing order, so the last assignment wins and firstPlanet ends at
		// rank min(top cleared, nb-1).
		if (i<=StateManager.Instance.getTopLevelCleared()) firstPlanet = newPlanet;


		// Child 0 is the mesh that the button follows on screen.
		GameObject mesh = newPlanet.transform.GetChild(0).gameObject;
		planets[i] = newPlanet;
		planetScales[i] = UnityEngine.Random.Range(6.0f,9.0f) * Vector3.one;
		TapSelect tapPlanet = newPlanet.GetComponent<TapSelect>();
		tapPlanet.manager = this;
		
		GameObject newButton = Instantiate(prefabButtonPlanet) as GameObject;
		newButton.transform.parent = panelSystem.transform;
		newButton.transform.localScale = new Vector3(1,1,1);
		newButton.transform.localRotation = Quaternion.identity;
		newButton.name = "button" + i;
		hideStars(newButton);


		// The caption label is taken only when the button has exactly one UILabel.
		UILabel[] labelsInButton=newButton.GetComponentsInChildren<UILabel>();
		if(labelsInButton.Length==1) {
			labelSprite = labelsInButton[0];
			labelSprite.text = "";
			labelSprite.fontSize = 24;
		}
		
		TapSelect tapBut = newButton.GetComponent<TapSelect>();
		tapBut.manager = this;
		
		UIFollowTarget followTarget = newButton.GetComponent<UIFollowTarget>();
		followTarget.target = mesh.transform;
		followTarget.gameCamera = mainCamera;
		followTarget.uiCamera = uiCamera;
		followTarget.enabled = true;
		followTarget.disableIfInvisible = false;
		
		
		int topCleared = StateManager.Instance.getTopLevelCleared();
		planetsMats[i] = StateManager.Instance.planetMaterials[i];
		Renderer rendMat = newPlanet.GetComponent<Renderer>();
		// Unlocked planets are tinted white and get a visible button with stars and a 1-based
		// caption, so rank 0 shows "Planet 1". Only the top-cleared planet gets the label scale
		// tween. Locked planets are tinted gray and their button stays inactive.
		if (i<=topCleared) {
			bool tweenLabel=(i==topCleared);
			showStars(newButton, StateManager.Instance.getStars(i), tweenLabel);
			if (rendMat != null) {
				rendMat.material = StateManager.Instance.planetMaterials[i];
				rendMat.material.SetColor("_Color",Color.white);
			}
			if (labelSprite!=null) {
				labelSprite.text = "Planet "+(i+1)+"\n"+
					StateManager.Instance.GetPlanetName(i);
				labelSprite.fontSize=24;
			}
			newButton.SetActive(true);
		}
		else {
			if (rendMat != null) {
				rendMat.material = StateManager.Instance.planetMaterials[i];
				rendMat.material.SetColor("_Color",Color.gray);
			}
			newButton.SetActive(false);
		}
		
		pathSphere.SetActive(true);
		Vector3 vOffset = new Vector3(0,0,1);
		// Ranks 0 and 1 move the spline's two existing markers; each later rank adds a marker
		// through AddMarker at index i-1. Markers sit one unit behind the planet in z.
		if (i<2) {
			splineScript.markers[i].transform.position = newPlanet.transform.position + vOffset;
			splineScript.markers[i].name = "Marker" + i;
		} else {
			splineScript.AddMarker(i-1, newPlanet.transform.position + vOffset);
		}
	}


	/// <summary>
	/// Removes pathSphere's children past the first two, then makes the spline re-read its markers
	/// and rebuild.
	/// </summary>
	void createMarkers() {

		for (int i=pathSphere.transform.childCount-1; i>=2; i--) {
			Transform child = pathSphere.transform.GetChild(i);
			UnityEngine.Object.Destroy(child.gameObject);
		}

		splineScript.RefreshMarkers();
		splineScript.UpdateNow();
	}

	/// <summary>
	/// Called by Start and by each menu action. It clears the old layout first. A confirmed
	/// purchase shows only the thank-you window and returns early, skipping the demo check.
	/// levelSelectMenu 3 shows the shop; any other value rebuilds the system.
	/// </summary>
	void Changed() {
		DestroyAllButtonsAndPlanets();
		if (StateManager.Instance.isBuyConfirmed) {
			planetsParent.SetActive(false);
			showPanel(modalWindowThanksForPurchase);
			return;
		}
		
		int selection = StateManager.Instance.levelSelectMenu;
		if (selection==3) {
			showPanel(panelShopItems);
			mainCamera.gameObject.GetComponent<MoveSkyboxOnDrag>().enabled=false;
			mainCamera.orthographic = false;
			mainCamera.fieldOfView = 25.0f;
		}
		else {
			showPanel(panelSystem);

			mainCamera.transform.position = camPosition;
			mainCamera.orthographic = false;
			
			mainCamera.fieldOfView = initFieldOfView;
			
			mainCamera.gameObject.GetComponent<MoveSkyboxOnDrag>().enabled=true;
			// A fixed seed per galaxy, plus 200 in word mode, so the skybox, jitter and scales
			// repeat on each visit. For example, galaxy 2 gives 1002, or 1202 in word mode.
			UnityEngine.Random.seed = StateManager.Instance.currentGalaxy + 1000;
			if (  StateManager.Instance.mode==StateManager.PuzzleMode.word) UnityEngine.Random.seed += 200;
			changeSkybox();
			createSystem();
			}

		if (StateManager.Instance.isDemo) {
			buyButton.SetActive(false);
		}
	}


	void DestroyAllButtonsAndPlanets() {
		// Destroy is deferred to the end of the frame, so destroying children while iterating a
		// transform does not skip any.
		if (btnPlay) Destroy(btnPlay);

		foreach(Transform child in panelSystem.transform) {
			if (child.name.StartsWith("button")) {
				Destroy(child.gameObject);
			}
		}

		foreach(Transform child in planetsParent.transform) {
			Destroy(child.gameObject);
		}
		
		// Keeps pathSphere's first two children and removes the rest, then hides pathSphere until
		// addPlanet reactivates it.
		for (int i = pathSphere.transform.childCount - 1; i >= 2; i--) {
			Transform child = pathSphere.transform.GetChild(i);
			UnityEngine.Object.Destroy(child.gameObject);
		}
		pathSphere.SetActive(false);
	}
	
	/// <summary>
	/// Opens the shop; clearing previousPlanet lets the nearest planet be selected again on return.
	/// </summary>
	public void shopItems() {
		previousPlanet=null;
		SoundManager.PlaySoundFX(beepDistinct,1);
		StateManager.Instance.levelSelectMenu = 3;
		Changed();
	}

	public void processIAP() {
		StateManager.Instance.saveState ();
	}
	
	/// <summary>
	/// Each buy method plays the tap sound and requests a purchase by product id; BuyConfirmed
	/// handles completion.
	/// </summary>
	public void buySurvivalKit() {
		SoundManager.PlaySoundFX(tap);
		MonetizationManager.purchase("com.evteto.superpuzzlegalaxy.survivalkit");
	}

	public void buyBuilderKit() {
		SoundManager.PlaySoundFX(tap);
		MonetizationManager.purchase("com.evteto.superpuzzlegalaxy.builderkit");
	}
	public void buyDeluxeKit() {
		SoundManager.PlaySoundFX(tap);
		MonetizationManager.purchase("com.evteto.superpuzzlegalaxy.deluxekit");
	}

	public void updateSocial() {
	}
	
	/// <summary>
	/// Saves state and sets the flag, so Changed shows the thank-you window instead of the system.
	/// </summary>
	public void BuyConfirmed() {
		processIAP();
		StateManager.Instance.isBuyConfirmed=true;
		Changed();
	}



	/// <summary>
	/// Clearing the flag and returning to menu 0 makes Changed rebuild the system view.
	/// </summary>
	public void quitModalWindowThankYouPurchase() {
		SoundManager.PlaySoundFX(tap, 1);
		StateManager.Instance.isBuyConfirmed=false;
		StateManager.Instance.levelSelectMenu = 0;
		Changed();
	}


	public void backToSystem() {
		SoundManager.PlaySoundFX(tap, 1);
		StateManager.Instance.levelSelectMenu = 0;
		Changed();
	}


	/// <summary>
	/// Picks a random skybox under the seed Changed has just set, so each galaxy keeps its skybox.
	/// </summary>
	void changeSkybox() {
		RenderSettings.skybox=skyboxes[UnityEngine.Random.Range(0,skyboxes.Length)];
	}

	void initSkybox() {
		RenderSettings.skybox=skyboxes[0];
	}

	void initMusic() {
		currentMusic = musics [0];
		SoundManager.PlayMusic(currentMusic);
	}

	public void IAPWordActivator()
	{
		SoundManager.PlaySoundFX(tap, 1);
		MonetizationManager.purchase("com.evteto.superpuzzlegalaxy.wordsgalaxies");	}

	/// <summary>
	/// Leaves this scene for the level-select scene.
	/// </summary>
	public void backToUniverse() {
		SoundManager.PlaySoundFX(tap, 1);
		StateManager.Instance.levelSelectMenu = 0;
		Application.LoadLevel ("2levelselect");
	}

	/// <summary>
	/// Star children are counted in child order. The first `stars` of them are activated with their
	/// subtrees and the rest deactivated, so 2 stars with three star children shows the first two.
	/// A child whose name contains Label has its TweenScale enabled only when tweenLabel is true.
	/// </summary>
	void showStars(GameObject button, int stars, bool tweenLabel) {
		int i=1;
		foreach(Transform child in button.transform) {
			GameObject obj = child.gameObject;
			if (obj.name.Contains("Star")) {
				if (i>stars)
					Activate(obj, false);
				else
					Activate(obj,true);
				i++;
			}
			if (tweenLabel && obj.name.Contains("Label")) {
				TweenScale tw = obj.GetComponent<TweenScale>();
				tw.enabled = tweenLabel;
			}
		}
	}

	/// <summary>
	/// Hides the star and background children of a new button; showStars later turns stars back on
	/// for unlocked planets.
	/// </summary>
	void hideStars(GameObject parent){
		foreach(Transform child in parent.transform) {
			GameObject obj = child.gameObject;
			if (obj.name.Contains("Star") || obj.name.Contains("Back")) {
				Activate(obj,false);
			}
		}
	}

	void loadGame() {
		Application.LoadLevel("3game");

	}

	/// <summary>
	/// For an unlocked level, resets the state, marks it as playing, hands over this system's
	/// materials and saves before the zoom animation loads the game scene. For a locked level,
	/// plays the fail sound unless the pointer is over an object on layer 8.
	/// </summary>
	public void loadlevel(GameObject planet,int level) {
		int topLevelCleared = StateManager.Instance.getTopLevelCleared();
		
		if (level <= topLevelCleared) {
			StateManager.Instance.currentLevel=level;
			StateManager.Instance.resetAll();
			StateManager.Instance.isPlaying=true;
			StateManager.Instance.planetMaterials=planetsMats;
			StateManager.Instance.saveState();
			StartCoroutine(animationLoadGame(planet));


		}
		else {
			if (UICamera.hoveredObject==null || UICamera.hoveredObject.layer != 8) { 

				// If the player has tapped on the screen and NOT a button or a UI element. ( or is he?).
				SoundManager.PlaySoundFX(fail,1);
				Debug.Log("UICamera.hoveredObject.layer="+(UICamera.hoveredObject!=null ? UICamera.hoveredObject.layer.ToString() : "none"));
			}
		}
	}
						
	/// <summary>
	/// Hides the path, the other planets and the buttons, and grows the chosen planet to 45 over
	/// one second with a thunderbolt attached. It loads the game scene once the growth ends.
	/// </summary>
	IEnumerator animationLoadGame(GameObject planet) {
		SoundManager.PlaySoundFX(zoom);
		pathSphere.SetActive(false);
		foreach(GameObject p in planets) {
			if ( p!=null && p !=planet)
				p.SetActive(false);
		}
		Activate(panelSystem, false);

		iTween.ScaleTo(planet, iTween.Hash("x", 45.0f, "y", 45.0f,"time", 1.0f, "easetype", iTween.EaseType.easeInCubic));

		GameObject thunderbolt = Instantiate(thunderboltPrefab) as GameObject;
		thunderbolt.transform.parent = planet.transform;
		thunderbolt.transform.localPosition = new Vector3(0,0,-1);
		yield return new WaitForSeconds(1);
		loadGame();
	}

	public void selectMe(GameObject planet) {
		// Planet objects are named by their rank in addPlanet and their buttons "button" + rank,
		// so the name parses back to the level index; the planet of that rank zooms.
		int id = int.Parse(planet.name.Replace("button", "")) ;
		loadlevel(planets[id],id);
	}

	/// <summary>
	/// Waits 0.1 s, then reuses or creates the single play button and points it at the planet with
	/// the given sprite.
	/// </summary>
	IEnumerator prepareButtonPlay(Transform planetT, string spriteName) {
		yield return new WaitForSeconds(0.1f);
		if (btnPlay==null) {
			btnPlay = Instantiate(prefabPlayButton) as GameObject;
			btnPlay.transform.parent = panelSystem.transform;
			btnPlay.transform.localScale = Vector3.one;
		}

		UISprite playSprite = btnPlay.GetComponent<UISprite>();
		if (playSprite!=null) playSprite.spriteName= spriteName;
		
		UIFollowTarget followTarget = btnPlay.GetComponent<UIFollowTarget>();
		if (followTarget!=null) {
			followTarget.uiCamera= uiCamera;
			followTarget.gameCamera = mainCamera;
			
			followTarget.target = planetT;
			followTarget.disableIfInvisible=false;
			followTarget.enabled=true;
			
		}
	}
			
	/// <summary>
	/// An unlocked planet grows to 15 and gets the next icon; a locked planet gets the help icon
	/// and the fail sound. Every other planet whose scale differs from its resting scale is tweened
	/// back to it. i equals the rank because planets is filled in rank order, and the loop stops at
	/// the first empty entry.
	/// </summary>
	private void selectPlanet(GameObject planet) {
		if (planet==null) return;
			
		string selectedName = planet.name;
		if (selectedName == previousPlanet) return;
		
		int i=0;
		int topLevelCleared = StateManager.Instance.getTopLevelCleared();
		int selectedLevel = int.Parse(selectedName);

		if (planets!=null) {


			foreach (GameObject g in planets) {
				if (g==null)
					break;
					
				if (g.name.Equals(selectedName)) {
					previousPlanet=selectedName;
						
					if (i <= topLevelCleared) {
						StartCoroutine(prepareButtonPlay(planet.transform,"Icon-Grey-Next"));
						iTween.ScaleTo(g,iTween.Hash("x",15.0f, "y",15.0f, "time",1.0f));
						SoundManager.PlaySoundFX(swipe,1);
					}
					else { // The player Has to reach it using other means
						StartCoroutine(prepareButtonPlay(planet.transform,"Icon-Grey-Help"));
						SoundManager.PlaySoundFX(fail,1);
					}		
				}
				else {
					
					if (g.transform.localScale.x != planetScales[i].x || g.transform.localScale.y != planetScales[i].y) {
						iTween.ScaleTo(g,iTween.Hash("x", planetScales[i].x, "y", planetScales[i].y,"time",1.0f));
					}
				}
				i++;
			}
		}
	}


	/// <summary>
	/// Flies the camera back to the furthest unlocked planet and selects it; does nothing when the
	/// top-cleared value is past the last planet.
	/// </summary>
	public void centerMe() {
		if (planets != null) {
			int topLevelCleared = StateManager.Instance.getTopLevelCleared();
			if (topLevelCleared < planets.Length) {
				firstPlanet = planets[topLevelCleared];
				
				Vector3 target = new Vector3 (firstPlanet.transform.position.x, firstPlanet.transform.position.y, mainCamera.transform.position.z);
				
				pan.enabled = true;
				pan.FlyTo(target);
				selectPlanetAt(target);
			}
		}
	}
	
	/// <summary>
	/// Selects the planet nearest the point in the xy plane, ignoring depth; on a tie the first
	/// child wins. For example, from (0, 0) a planet at (-20, 71) is 73.8 away and one at (0, 36)
	/// is 36 away, so the second is chosen.
	/// </summary>
	public void selectPlanetAt(Vector3 camPos) {

		if (planetsParent.transform.childCount==0) return;
		GameObject nearest = null;
		camPos = new Vector3(camPos.x, camPos.y, 0.0f);
		float distMin=System.Single.MaxValue;
	
		foreach (Transform tr in planetsParent.transform) {
			GameObject pl = tr.gameObject;
			float dist = Vector3.Distance(pl.transform.position,camPos);
			if (dist<distMin) {
				nearest = pl;
				distMin=dist;
			}
		}

		selectPlanet(nearest);
	}
				
	/// <summary>
	/// Sets the active state of the object and, recursively, of each descendant, so children that
	/// hideStars deactivated are switched too.
	/// </summary>
	private void Activate(GameObject g, bool b)
	{
		g.SetActive (b);
		for(int i=0; i<g.transform.childCount;i++)
		    Activate (g.transform.GetChild(i).gameObject, b);
	}
	
	private void hideAllPanels()
	{
		Activate(panelSystem, false);
		Activate(panelShopItems, false);
		Activate(modalWindowThanksForPurchase, false);
	}
	
	/// <summary>
	/// Hides all three panels first, so only the requested one ends up active.
	/// </summary>
	private void showPanel(GameObject panel)
	{
		hideAllPanels();
		Activate(panel, true);
	}
}
