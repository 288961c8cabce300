/*
 * Runs the start screen. Changed checks StateManager flags in priority order (going to level
 * select, purchase modal, credits, options, not playing) and shows the matching panel; button
 * handlers flip one flag and call Changed. Start resets the time scale and starts launchShip,
 * which loads saved state, spawns the ship and smoke inactive, hands them to ManagerEffects and
 * starts the looping engine sound. Leaving flies the ship away if it has launched, stops that loop
 * and picks the tutorial scene or level select. The idle menu starts a delayed demo and two slow
 * planet tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleManagerStartScreen : MonoBehaviour
{

// show ads
float timeScaleGame;
/// <summary>
/// Written to Time.timeScale in Start so the screen never opens with a scale left over from
/// earlier.
/// </summary>
float timeLeft;

    // play screen
    public GameObject panelPlay;
	public GameObject btnClose;
	public GameObject btnCredits;
    public GameObject btnAudioOn;
    public GameObject btnAudioOff;
    public GameObject btnEffectOn;
    public GameObject btnEffectOff;

    // options
    public GameObject panelOptions;

    // credits
    public GameObject panelCredits;

    // thank you for buying
    public GameObject modalWindowThanksForPurchase;
    public GameObject btnFacebookLogout;
    public GameObject btnConnect;
    public GameObject playerTexture;
    public GameObject labelWelcome;
	public Material[] skyboxes;
    public AudioClip introMusic;
	public Camera spaceshipCamera;
	Camera mainCamera;

	public PuzzleGenerateIntro puzzGenerator;
	Vector3 camerapos_game;
	Vector3 camerapos_demo;
	public Transform planetGreen, planetYellow;
	public List<GameObject> objectsWithShader;
	public AudioClip spaceshipWarping;
	public AudioClip motorBurning;
	public AudioClip tap;
	public AudioClip pingPlay;
	public AudioClip whooshShort;

	GameObject ship;
	GameObject smoke;
	public GameObject particleFadePuzzleAppear;

	/// <summary>
	/// Set only after ManagerEffects.addSpaceship, so loadLevelSelect animates the ship only once
	/// it has been handed over.
	/// </summary>
	bool isShipLaunched;

	public GameObject spaceshipPrefab;
	public GameObject whiteSmokePrefab;
	public GameObject shipCamera;

	void Update() {
		
		// GetKey is true on every frame the key is held. The check applies only on desktop
		// players.
		if (isDesktop() && Input.GetKey (KeyCode.Escape)) {
			Application.Quit();
		}
		
	}

	public void Quit() {
		SoundManager.PlaySoundFX(tap);
		Application.Quit();
	}

	void OnApplicationQuit() {
		StateManager.Instance.saveState();
	}


    //Use this for initialization
    void Start () {
        Debug.Log("PuzzleManagerStartScreen Start");

		camerapos_game = Camera.main.transform.position;
		// The demo view keeps the scene camera's x and y and moves it to z = -10.
		camerapos_demo = new Vector3(camerapos_game.x,camerapos_game.y,-10);
		UnityEngine.Random.seed = (int) DateTime.Now.Ticks;

		timeScaleGame = 1;
        Time.timeScale = timeScaleGame;

  
        mainCamera = Camera.main;

    
		// Replaces the inspector value with the PuzzleGenerateIntro on this same object.
		puzzGenerator = gameObject.GetComponent<PuzzleGenerateIntro>();

        initAudio();
		Changed();

		StartCoroutine(launchShip());

		Debug.Log("PuzzleManagerStartScreen Start done.");

    }

	/// <summary>
	/// Saved state is loaded only after the first Changed has run, so initAudio runs again to show
	/// the loaded music and effect settings. The end-of-frame waits put each step on its own frame.
	/// </summary>
	IEnumerator launchShip() {
		yield return new WaitForEndOfFrame();
		StateManager.Instance.loadState();
		initAudio();
		yield return new WaitForEndOfFrame();
		ship = Instantiate (spaceshipPrefab) as GameObject;
		ship.SetActive (false);
		yield return new WaitForEndOfFrame();
		smoke = Instantiate (whiteSmokePrefab) as GameObject;
		smoke.SetActive (false);
		yield return new WaitForSeconds (2.5f);

		ManagerEffects.addSpaceship (ship, smoke, shipCamera.gameObject);
		isShipLaunched = true;
		yield return new WaitForSeconds (0.5f);
		// Loops the engine sound at volume 10/100 = 0.1.
		SoundManager.PlaySoundFXAsLoop (motorBurning, 10f / 100f);
	}
    
    public void updateSocial() {
    }

    /// <summary>
    /// Checks direct children only, with a case-sensitive substring match on their names.
    /// </summary>
    private void setChildrenActiveBasedOnName(GameObject parent, string name, bool isActive) {
        for(int i=0;i<parent.transform.childCount;i++) {
            GameObject go = parent.transform.GetChild(i).gameObject;
            if(go.name.Contains(name)) {
                go.SetActive(isActive);
            }
        }
    }

	IEnumerator loadLevelSelect() {

		if (ship != null && isShipLaunched) {
			// Viewport (0.75, 0.75) is the upper right of the ship camera's view, taken 50 units
			// in front of it.
			Vector3 flyToPosition = spaceshipCamera.ViewportToWorldPoint(new Vector3(0.75f, 0.75f, 50.0f));

			iTween.MoveTo (ship, iTween.Hash ("position", flyToPosition, "time", 0.99f, "easetype", iTween.EaseType.easeInQuad));
			iTween.RotateTo (ship, iTween.Hash ("rotation", new Vector3 (16f, -136f, 35f),
				"easetype", iTween.EaseType.easeInQuad, "time", 0.95f));
			SoundManager.PlaySoundFX (spaceshipWarping);
			// 1.1 s outlasts the 0.99 s move and the 0.95 s turn, so both finish before the scene
			// changes.
			yield return new WaitForSeconds (1.1f);

		}



		SoundManager.StopSoundFXAsLoop ();
			
		// load tuto if never won lvl 1 on lst galaxy
		if ((StateManager.Instance.mode == StateManager.PuzzleMode.spatial) && (StateManager.Instance.getTopLevelCleared(0) == 0)) {
			Application.LoadLevel("4system");
		} else {
			Application.LoadLevel("2levelselect");
		}
	}
	
    public void Changed() {

		// A demo start still waiting out its delay is dropped; only the idle menu below starts one.
		StopCoroutine("makePuzzleDemo");

		if(StateManager.Instance.isGoingToLevelSelect) {
			puzzGenerator.stopDemo();
			puzzGenerator.hideAll();
			// Menu 0 makes the level-select scene open on its universe panel. The return skips the
			// close-button update below.
			StateManager.Instance.levelSelectMenu = 0;
			StateManager.Instance.saveState();
			StartCoroutine(loadLevelSelect());

			return;
		}

    	// The main camera is switched off while paused.
    	mainCamera.enabled = !StateManager.Instance.isPaused;

		// Both planets are hidden here; only the idle branch shows them again.
		planetGreen.gameObject.SetActive(false);
		planetYellow.gameObject.SetActive(false);
    	
		if(StateManager.Instance.isBuyConfirmed) {
			showPanel(modalWindowThanksForPurchase);
        } else if(StateManager.Instance.isCredits) {
			puzzGenerator.stopDemo();
			puzzGenerator.hideAll();
			showPanel(panelCredits);
		} else if(StateManager.Instance.isOptions) {
			puzzGenerator.stopDemo();
			puzzGenerator.hideAll();
			showPanel(panelOptions);
			initAudio();
		} else if(!StateManager.Instance.isPlaying){
			initAudio();
			Camera.main.transform.position = camerapos_demo;

			// A demo already playing is not restarted.
			if(!puzzGenerator.isPlayingDemo) {
				StartCoroutine("makePuzzleDemo");		
			}
			
        	
			showPanel(panelPlay);

			// magic
			planetGreen.gameObject.SetActive(true);
			planetYellow.gameObject.SetActive(true);
			// Both tweens share the name "planets", so this stops the previous pair and repeated
			// Changed calls do not stack tweens.
			iTween.StopByName("planets");
			// Each vector packs scale in x and screen position in y, z. The green planet goes from
			// scale 1 at (7.5, 8.5) to scale 10 at (5, 6) over 120 s.
			Hashtable hash = iTween.Hash("name", "planets", "from", new Vector3(1, 7.5f, 8.5f),
				"to", new Vector3(10, 5, 6),
				"time",  120f,
				"easetype", iTween.EaseType.easeOutCubic,
				"onupdate", "changePlanetGreen");
			iTween.ValueTo(gameObject, hash);

			hash = iTween.Hash("name", "planets", "from", new Vector3(14f, -5.8f, -1.5f),
				"to", new Vector3(1, -8.5f, -3.5f),
				"time",  160f,
				"easetype", iTween.EaseType.easeOutCubic,
				"onupdate", "changePlanetYellow");
			iTween.ValueTo(gameObject, hash);


		}
		
		processIAP();
    	updateSocial();

		if (isDesktop()) {
			btnClose.SetActive(true);
		} else {
			btnClose.SetActive(false);
		}
    }

	/// <summary>
	/// True only for the Windows, macOS and Linux standalone players; the editor and mobile builds
	/// return false.
	/// </summary>
	bool isDesktop() {
		if(Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.LinuxPlayer ) 
			return true;
		return false;
	}

	public void changePlanetGreen(Vector3 value) {
		planetGreen.localScale = new Vector3(value.x, value.x, value.x);
		// The planet keeps its own z; only x and y come from the tween.
		planetGreen.position = new Vector3(value.y, value.z, planetGreen.position.z);
	}

	public void changePlanetYellow(Vector3 value) {
		planetYellow.localScale = new Vector3(value.x, value.x, value.x);
		planetYellow.position = new Vector3(value.y, value.z, planetYellow.position.z);
	}
 
	/// <summary>
	/// Started by name, so StopCoroutine("makePuzzleDemo") in Changed can cancel it during the 3.5
	/// s wait.
	/// </summary>
	IEnumerator makePuzzleDemo() {
		yield return new WaitForSeconds(3.5f);
		puzzGenerator.playDemo();
	}

	public void pickDifficulty() {
		SoundManager.PlaySoundFX(pingPlay);
		StateManager.Instance.isGoingToLevelSelect = true;
		Changed();
	}
	
	public int currentLevel() {
		return StateManager.Instance.currentLevel;
	}
    
    public void options() {
        SoundManager.PlaySoundFX(tap);
        StateManager.Instance.isOptions = true;
        Changed();
    }
    
    public void resetAllConfirm() {
    	SoundManager.PlaySoundFX(tap);
    	StateManager.Instance.resetAll();
    	// Deletes the stored data as well, then saves the cleared state before redrawing.
    	StateManager.Instance.deleteDataToo();
    	StateManager.Instance.saveState();

    	Changed();
    }
    
    public void Logout() {
    	SoundManager.PlaySoundFX(tap);
	   updateSocial();
    }

    public void restoreIAP(){
        SoundManager.PlaySoundFX(tap);
        Debug.Log("restoreIAP");
        Unibiller.restoreTransactions();
    }

	public void facebook() {
    	SoundManager.PlaySoundFX(tap);
		Application.OpenURL("https://social.example/gamepage");
	}
	
    public void connect() {
    	SoundManager.PlaySoundFX(tap);
		Application.OpenURL("https://social.example/gamepage");
    }
    
    /// <summary>
    /// Shows exactly one button of each on/off pair, according to the stored flags.
    /// </summary>
    public void initAudio() {
        if(StateManager.Instance.musicOn) {
            btnAudioOn.SetActive(true);
            btnAudioOff.SetActive(false);
        } else {	
            btnAudioOn.SetActive(false);
            btnAudioOff.SetActive(true);
        }
        if(StateManager.Instance.effectOn) {
            btnEffectOn.SetActive(true);
            btnEffectOff.SetActive(false);
        } else {
            btnEffectOn.SetActive(false);
            btnEffectOff.SetActive(true);
        }
        //play music
        SoundManager.PlayMusic(introMusic);
    }
    
    public void switchAudio() {
    	SoundManager.PlaySoundFX(tap);
    	StateManager.Instance.musicOn = !StateManager.Instance.musicOn;
    	initAudio();
    }
    
    public void switchFX() {
    	SoundManager.PlaySoundFX(tap);
    	StateManager.Instance.effectOn = !StateManager.Instance.effectOn;
    	initAudio();
    }
    
    public void backOptions() {
        SoundManager.PlaySoundFX(tap);
    	StateManager.Instance.isOptions = false;
    	Changed();
    }
    
    public void backCredits() {
        SoundManager.PlaySoundFX(tap);
    	StateManager.Instance.isCredits = false;
    	Changed();
    }

    /// <summary>
    /// Leaving skins goes back to options, not to the play panel.
    /// </summary>
    public void backSkins() {
        SoundManager.PlaySoundFX(tap);
        StateManager.Instance.isSkin = false;
        StateManager.Instance.isOptions = true;
        Changed();
    }

	private void hideAllPanels() {
       	Activate(panelCredits,false);
       	Activate(panelOptions,false);
       	Activate(modalWindowThanksForPurchase,false);

		//hidden in following states
		if(StateManager.Instance.isGoingToLevelSelect || StateManager.Instance.isSkin || StateManager.Instance.isOptions
			|| StateManager.Instance.isGameOver || StateManager.Instance.isPaused
			|| StateManager.Instance.isPlaying || StateManager.Instance.isCredits) {
			Activate(panelPlay,false);
		}
	}
	
	private void showPanel(GameObject panel) {
		hideAllPanels();
		Activate(panel, true);
	}
    
	private void Activate (GameObject g, bool b) {
		g.SetActive(b);
		for(int i = 0; i < g.transform.childCount; i++) {
			Activate(g.transform.GetChild(i).gameObject, b);
		}
	}
    
	public void credits() {
		SoundManager.PlaySoundFX(tap);
		StateManager.Instance.isCredits = true;
		Changed();
	}
	
	/// <summary>
	/// Expects the children LabelUse and LabelBuy and a sibling SpriteCurrent. Transform.Find
	/// returns null for a missing name, so .gameObject would throw. Owned skins get a green accept
	/// icon and hide the current marker unless in use; unowned ones show a lock.
	/// </summary>
	private void ActivateSkinButton(GameObject button, bool alreadyPurchased, bool alreadyUsing) {
		GameObject useLabel = button.transform.Find("LabelUse").gameObject;
        GameObject buyLabel = button.transform.Find("LabelBuy").gameObject;
            
        GameObject currentLabel = button.transform.parent.Find("SpriteCurrent").gameObject;
        UISprite sprite = currentLabel.GetComponent<UISprite>();
            
        if(alreadyPurchased) {
            Activate(buyLabel,false);
            Activate(useLabel,true);
            if(sprite != null) {
                sprite.spriteName = "Icon-Grey-Accept";
                sprite.color = Color.green;
            }
            if(!alreadyUsing) {
                currentLabel.SetActive(false);
            }
        } else {
            Activate(buyLabel,true);
            Activate(useLabel,false);
            if(sprite != null) {
                sprite.spriteName = "lock";
                sprite.color = Color.white;
            }
        }
    }

    public void processIAP(){
        Debug.Log("PROCESS IAP");
    }

    public void BuyConfirmed() {
        processIAP();
        StateManager.Instance.isBuyConfirmed = true;
        Changed();
    }

    public void quitModalWindowThankYouPurchase() {
        SoundManager.PlaySoundFX(tap);
        // Only the modal flag is cleared; the remaining flags decide which panel Changed shows
        // next.
        StateManager.Instance.isBuyConfirmed = false;
        Changed();
    }

    
}
