/*
 * Drives the level-select scene. Changed reads StateManager.Instance.levelSelectMenu and the
 * purchase flag, shows exactly one panel and sets up the main camera to match it. Button handlers
 * write shared StateManager fields (menu index, current galaxy, puzzle mode) and then call
 * Changed, so the state must be set before the redraw. The universe view rebuilds the galaxy
 * buttons from unlock progress and from the word/spatial mode. Update keeps the UI camera's
 * orthographic size in step while the menu index is below 2.
 */
using System;
using UnityEngine;

public class PuzzleManagerLevelSelect : MonoBehaviour
{
		
	public const float initFieldOfView = 70;

	// page
	Camera mainCamera;
	SplineBend splineScript;
	float deltaX;
	float deltaY;
	int nbCols;
	int nbRows;
	
	// pools
	UILabel labelSprite;
	GameObject firstPlanet;
	public Texture[] galaxy_buttons;
	public Material[] skyboxes;
	public AudioClip[] musics;
	public LevelSelectUniverseOnFinished levelSelectUniverseOnFinished;
	
	// audio
	public AudioClip fail;
	public AudioClip loading;
	public AudioClip swipe;
	public AudioClip tap;
	public AudioClip beepDistinct;
	public AudioClip animateAppearBeep;
	
	// dom
	public UIButton[] galaxiesButton;
	public GameObject buyButton;
	public GameObject buyRob;
	public GameObject panelShop;
	public GameObject panelShopItems;
	public GameObject panelUniverse;
	public GameObject modalWindowThanksForPurchase;
	public UILabel labelHints;
	public UILabel labelStatics;
	public UILabel labelSpaceship;
	public Camera uiCamera;
	public UISprite checkSprite;
	PuzzleGenerateDemoWords puzzGenerator;

	Vector3 camPosition;
	
	/// <summary>
	/// Holds the wordsgalaxies value seen by the previous makeRobTalk call, so the next call can
	/// tell when it changed from false to true.
	/// </summary>
	bool prevWordsGalaxies;
	/// <summary>
	/// Set to 1 while the buy prompt is shown. makeRobTalk raises it to 2 after forcing word mode
	/// once, so the forced switch is not repeated while the words content stays owned.
	/// </summary>
	int alreadySeen;

	AudioClip currentMusic;

	public GameObject btnBuyWordActivator;
	public GameObject btnWordActivator;
	/// <summary>
	/// Update copies this value into uiCamera.orthographicSize every frame while levelSelectMenu is
	/// below 2.
	/// </summary>
	public float orthoGraphicSizeLevel = 1;

	void Awake () {
	}

	void OnApplicationQuit() {
		StateManager.Instance.saveState();
	}

	public void puzzleOfTheDay() {
		SoundManager.PlaySoundFX(tap);
		StateManager.Instance.isPuzzleOfTheDay = true;
		Application.LoadLevel("3game");
	}

	// Use this for initialization
	void Start () {
		StateManager.Instance.initPlanetNames();
		// The cast keeps only the low 32 bits of the tick count, which is enough to vary the seed,
		// and so the random skybox picks, from run to run.
		UnityEngine.Random.seed = (int) DateTime.Now.Ticks;

		mainCamera = Camera.main;
		// Saved once here so the default branch of Changed can put the camera back after the shop
		// branch has moved it.
		camPosition = mainCamera.transform.position;

		initMusic();
			

		puzzGenerator = gameObject.GetComponent<PuzzleGenerateDemoWords>();
		puzzGenerator.stopDemo();
		Changed();

		if(StateManager.Instance.levelSelectMenu == 0) {
		}

	}

	/// <summary>
	/// Chooses between the "buy words" button and the words on/off toggle by ownership, and sets
	/// the galaxy button art and the check mark to match the current mode.
	/// </summary>
	void makeRobTalk () {
		if(StateManager.Instance.wordsgalaxies) {
			Activate(btnBuyWordActivator, false);
			Activate(btnWordActivator, true);
			UILabel title = btnWordActivator.GetComponentInChildren<UILabel>();
			// The first time ownership is seen after the buy prompt was shown, and the previous
			// call saw it as not owned, the mode is forced to word.
			if(alreadySeen == 1 && !prevWordsGalaxies) {
				StateManager.Instance.mode = StateManager.PuzzleMode.word;
				alreadySeen += 1;
			}
			if(StateManager.Instance.mode == StateManager.PuzzleMode.word) {
				title.text = "Words activated";
				setGalaxiesButtons(true);
				checkSprite.enabled = true;
			} else {
				title.text = "Words disactivated";
				setGalaxiesButtons(false);
				checkSprite.enabled = false;
			}
		} else {
			UILabel title = btnBuyWordActivator.GetComponentInChildren<UILabel>();
			Activate(btnBuyWordActivator, true);
			Activate(btnWordActivator, false);
			title.text = "Hi, I'm Rob!\nCheck my new\nWord Puzzles!";
			setGalaxiesButtons(false);
			alreadySeen = 1;
		}
		prevWordsGalaxies = StateManager.Instance.wordsgalaxies;
	}

	/// <summary>
	/// Swaps each galaxy button's texture and its child 1 label. With N = maxNbGalaxys, button 0 in
	/// word mode gets galaxy_buttons[N-1] and label "1b"; in spatial mode it gets galaxy_buttons[0]
	/// and "1". galaxy_buttons needs at least N entries, and galaxiesButton.Length must not exceed
	/// N.
	/// </summary>
	private void setGalaxiesButtons(bool iswords) {
		for(int i = 0; i < galaxiesButton.Length; i++) {
			UITexture texture = galaxiesButton[i].GetComponent<UITexture>();
			UILabel lbl = galaxiesButton[i].transform.GetChild(1).gameObject.GetComponent<UILabel>();
			int galaxyNumber = i + 1; // for galaxies
			int reversedIndex = StateManager.maxNbGalaxys - i -1; // for sprites
			if(iswords) {
				texture.mainTexture = galaxy_buttons[reversedIndex];
				lbl.text = string.Empty + galaxyNumber + "b";
			} else {
				texture.mainTexture = galaxy_buttons[i];
				lbl.text = string.Empty + galaxyNumber;
			}
		}
	}
	
	void Changed() {

		// The thank-you modal takes priority over the menu index. The early return also skips
		// updateSocial and the demo-mode hiding of the buy buttons.
		if(StateManager.Instance.isBuyConfirmed) {
			puzzGenerator.stopDemo();
			puzzGenerator.introDestroyAll();
			showPanel(modalWindowThanksForPurchase);
            return;
        }
			

		switch(StateManager.Instance.levelSelectMenu) {
			case 1:
				Application.LoadLevel("4system");
				break;                
			// The shop switches to an orthographic camera at a fixed spot for the demo puzzle.
			// Dragging the skybox is disabled so swipes do not move the view.
			case 2:
				showPanel(panelShop);
                mainCamera.gameObject.GetComponent<MoveSkyboxOnDrag>().enabled=false;
                mainCamera.orthographic = true;
                mainCamera.orthographicSize = 9;
			    mainCamera.transform.position = new Vector3(-7, 0, -40);
				puzzGenerator.playDemo();
				break;
			case 3:
				showPanel(panelShopItems);
				mainCamera.gameObject.GetComponent<MoveSkyboxOnDrag>().enabled = false;
				mainCamera.orthographic = false;
				mainCamera.fieldOfView = 25;
				break;
			// Covers 0 and any unlisted value. It restores the saved camera position and the first
			// skybox, re-enables dragging, then rebuilds progress and the Rob prompt.
			default:
				orthoGraphicSizeLevel = 1;
				initSkybox();
				puzzGenerator.stopDemo();
				puzzGenerator.introDestroyAll();
                mainCamera.transform.position = camPosition;
                mainCamera.orthographic = false;
				mainCamera.fieldOfView = 60;
                mainCamera.gameObject.GetComponent<MoveSkyboxOnDrag>().enabled=true;
				showPanel(panelUniverse);
				updateUniverseProgress ();
				makeRobTalk();
				break;    
		}
		
		// everyone up
		updateSocial();

		if(StateManager.Instance.isDemo) {
			buyButton.SetActive(false);
			buyRob.SetActive(false);
		}
	}
	
	/// <summary>
	/// Locks a button. The child 0 label shows "?" and the child 1 number label is dimmed to 0.2
	/// grey.
	/// </summary>
	void DisableGalaxy(int i) {
		// getting interesting fields
		UIButton but = galaxiesButton[i];
		bool iswords = StateManager.Instance.mode == StateManager.PuzzleMode.word;
		
		// preparing local values
		Color grayish = new Color(0.2f, 0.2f, 0.2f);
		
		// preparing display interface
		but.isEnabled = false;
		UILabel but_lbl = but.transform.GetChild(0).gameObject.GetComponent<UILabel>();
		UILabel but_cat = but.transform.GetChild(1).gameObject.GetComponent<UILabel>();
		
		// update display interface values
		but_lbl.text = "?";
		but_cat.color = grayish;
		
	}

	/// <summary>
	/// Unlocks a button. It takes the name from galaxyNamesB in word mode, otherwise from
	/// galaxyNames, at the same 0-based index i; the number label gets a "b" suffix in word mode.
	/// </summary>
	void EnableGalaxy(int i) {
		// getting interesting fields
		UIButton but = galaxiesButton[i];
		bool iswords = StateManager.Instance.mode == StateManager.PuzzleMode.word;

		// preparing display interface
		but.isEnabled = true;
		UILabel but_lbl = but.transform.GetChild(0).gameObject.GetComponent<UILabel>();
		UILabel but_cat = but.transform.GetChild(1).gameObject.GetComponent<UILabel>();

		// update display interface values
		but_lbl.color = Color.white;
		but_cat.color = Color.white;
		int galaxyNumber = i + 1; // for galaxies
		int reversedIndex = StateManager.maxNbGalaxys - i - 1; // for sprites
		if(iswords) {
			but_lbl.text = StateManager.Instance.galaxyNamesB[i];
			but_cat.text = string.Empty + galaxyNumber + "b";
		} else {
			but_lbl.text = StateManager.Instance.galaxyNames[i];
			but_cat.text = string.Empty + galaxyNumber;
		}
	}
	
	/// <summary>
	/// Galaxy index 0 is always enabled. isGalaxyUnlocked takes a 1-based number, hence i + 1.
	/// </summary>
	public void updateUniverseProgress() {

		// cleanup galaxy buttons
		EnableGalaxy ( 0 );
		int _lockedStart = 0;
		for ( int i = 1; i < StateManager.maxNbGalaxys; i += 1) {
			
			if ( !StateManager.Instance.isGalaxyUnlocked ( i + 1 ) ) {
				DisableGalaxy ( i );
			} else {
				EnableGalaxy ( i );
				// Ends as one past the highest unlocked index. For example, with indices 1 and 3
				// unlocked the value is 4, whatever the gap. moveTo runs only if some galaxy after
				// the first is unlocked.
				_lockedStart = i+1;
			}
		}

		if (_lockedStart > 0) {
			levelSelectUniverseOnFinished.moveTo(_lockedStart);
		}
			
		// update some label
		labelHints.text = "" + StateManager.Instance.availableMagnets;
		labelStatics.text = "" + StateManager.Instance.availableStatics;
		labelSpaceship.text = "" + StateManager.Instance.availableSpaceship;
		
		levelSelectUniverseOnFinished.changeValues(1);
	}

	public void updateSocial() {
	}


	public void viewLeaderboard() {

	}

	void Update(){
		// Menus 0 and 1 (and any negative value) keep the UI camera size; the shop menus leave it
		// alone.
		if(StateManager.Instance.levelSelectMenu<2){
			uiCamera.orthographicSize=orthoGraphicSizeLevel;
		}
	}

	void changeSkybox() {
		// The integer Random.Range excludes its max, so the index spans 0 to Length-1.
		// UpdateEnvironment refreshes the ambient lighting from the new skybox.
		RenderSettings.skybox = skyboxes[UnityEngine.Random.Range(0, skyboxes.Length)];
		DynamicGI.UpdateEnvironment();
	}

	void initSkybox() {
		RenderSettings.skybox = skyboxes[0];
		DynamicGI.UpdateEnvironment();
	}

	void initMusic() {
		currentMusic = musics[0];
		SoundManager.PlayMusic(currentMusic);
	}

	// button handlers
	public void IAPWordActivator() {
		SoundManager.PlaySoundFX(tap);
		MonetizationManager.purchase("com.evteto.superpuzzlegalaxy.wordsgalaxies");
	}
	
	/// <summary>
	/// Once the words content is owned, this button toggles the puzzle mode instead of opening the
	/// shop. Changed then redraws with the new mode.
	/// </summary>
	public void shop() {
		SoundManager.PlaySoundFX(beepDistinct);
		if (StateManager.Instance.wordsgalaxies) {
			if(StateManager.Instance.mode==StateManager.PuzzleMode.word){
				StateManager.Instance.mode=StateManager.PuzzleMode.spatial;
			}else{
				StateManager.Instance.mode=StateManager.PuzzleMode.word;
			}
		} else {
			orthoGraphicSizeLevel = 1;
			StateManager.Instance.levelSelectMenu = 2;
		}
		Changed();
	}

	public void shopItems() {
		SoundManager.PlaySoundFX(beepDistinct);
		orthoGraphicSizeLevel = 1;
		StateManager.Instance.levelSelectMenu = 3;
		Changed();
	}
	
	/// <summary>
	/// Callers must set currentGalaxy (0-based) first. Menu 1 makes Changed load the system scene.
	/// </summary>
	void loadGalaxy() {

		SoundManager.PlaySoundFX(animateAppearBeep);
		StateManager.Instance.levelSelectMenu = 1;
		Changed();

	}
	
	public void loadGalaxy1() {
		StateManager.Instance.currentGalaxy = 0;
		loadGalaxy();
	}
	
	public void loadGalaxy2() {
		StateManager.Instance.currentGalaxy = 1;
		loadGalaxy();
	}
	
	public void loadGalaxy3() {
		StateManager.Instance.currentGalaxy = 2;
		loadGalaxy();
	}
	
	public void loadGalaxy4() {
		StateManager.Instance.currentGalaxy = 3;
		loadGalaxy();
	}
	
	public void loadGalaxy5() {
		StateManager.Instance.currentGalaxy = 4;
		loadGalaxy();
	}
	
	public void loadGalaxy6() {
		StateManager.Instance.currentGalaxy = 5;
		loadGalaxy();
	}
	
	public void loadGalaxy7() {
		StateManager.Instance.currentGalaxy = 6;
		loadGalaxy();
	}
	
	public void loadGalaxy8() {
		StateManager.Instance.currentGalaxy = 7;
		loadGalaxy();
	}   
	
	public void loadGalaxy9() {
		StateManager.Instance.currentGalaxy = 8;
		loadGalaxy();
	} 
	
	public void stop() {
		SoundManager.PlaySoundFX(tap);
		// Resets and then saves, so the cleared progress is persisted before the intro scene
		// loads.
		StateManager.Instance.resetAll();

		StateManager.Instance.saveState();
		loadIntro();
	}
	
	void loadIntro() {
		Application.LoadLevel("1intro");
	}
	
	
	
	void hideAllPanels() {
        Activate(panelShop,false);
        Activate(panelShopItems,false);
        Activate(panelUniverse,false);
       	Activate(modalWindowThanksForPurchase,false);
    }
    void showPanel(GameObject panel) {
    	hideAllPanels();
    	Activate(panel, true);
    }
    
    /// <summary>
    /// Recurses over the whole subtree, so every descendant's own active flag is set, not just the
    /// root's.
    /// </summary>
    void Activate (GameObject g, bool b) {
		g.SetActive(b);
    	for(int i = 0; i < g.transform.childCount; i++) {
    		Activate(g.transform.GetChild(i).gameObject, b);
    	}
   }


    public void BuyConfirmed() {
        processIAP();
        // Set after the save. Changed then sees the flag and shows the thank-you modal.
        StateManager.Instance.isBuyConfirmed = true;
        Changed();
    }

    public void processIAP(){
        StateManager.Instance.saveState();
    }
    
    public void buySurvivalKit() {
    	SoundManager.PlaySoundFX(tap);
    	Debug.Log("buySurvivalKit");
		MonetizationManager.purchase("com.evteto.superpuzzlegalaxy.survivalkit");
    }
    
    public void buyBuilderKit() {
    	SoundManager.PlaySoundFX(tap);
    	Debug.Log("buyBuilderKit");
		MonetizationManager.purchase("com.evteto.superpuzzlegalaxy.builderkit");
    }
    
    public void buyDeluxeKit() {
    	SoundManager.PlaySoundFX(tap);
    	Debug.Log("buyDeluxeKit");
		MonetizationManager.purchase("com.evteto.superpuzzlegalaxy.deluxekit");
    }
    
	public void quitModalWindowThankYouPurchase() {
		SoundManager.PlaySoundFX(tap);
		// The flag must be cleared, or Changed would keep returning early to the modal.
		StateManager.Instance.isBuyConfirmed = false;
		StateManager.Instance.levelSelectMenu = 0;
		Changed();
	}
	
	public void backToUniverse() {
		SoundManager.PlaySoundFX(tap);
		StateManager.Instance.levelSelectMenu = 0;
		Changed();
	}
}
