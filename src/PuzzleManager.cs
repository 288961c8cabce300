/*
 * Runs one puzzle level scene from start to finish. Start loads saved state, finds the sibling
 * components, picks a skybox and music from the current planet material and starts the level.
 * Every screen change sets StateManager flags and then calls Changed, which refreshes the counters
 * and shows the single panel that matches the highest-priority flag. Update checks for inactivity,
 * for completion every quarter second, for the time limit and for energy, and ends the level
 * through energyOut or success, which hand the result to PuzzleGameOver. Pause, restart, quit and
 * next level adjust Time.timeScale and those flags; restart, next level and quit ignore a repeat
 * tap within one second.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;

using UnityEngine;

public class PuzzleManager : MonoBehaviour
{
 	/// <summary>
 	/// Time scale restored by Start, resume, restart, stop and quit; Start sets it to 1, and
 	/// pausing screens force Time.timeScale to 0 until one of those runs.
 	/// </summary>
 	float timeScaleGame ;
	public GameObject gravity;
	/// <summary>
	/// Time.time captured by startGame. Play time is Time.time minus this value, so it counts
	/// scaled time and does not advance while Time.timeScale is 0.
	/// </summary>
	float startTime;
    /// <summary>
    /// Seconds allowed on a timed level, read from PuzzleProgression.getTimeLimit. A positive value
    /// means the level is timed. energyOut and success set it to -1 so the timed track and the
    /// countdown stop.
    /// </summary>
    float timeLeft;
    int moveLeft;
    /// <summary>
    /// Seconds a random tip stays in labelLevel2 before tipsa clears it.
    /// </summary>
    const float timeTipsAppear = 5;
	/// <summary>
	/// Real seconds without dragging or twisting before Update shows a tip.
	/// </summary>
	const float timeInactivity = 15;

    public GameObject spaceshipPrefab;
	public GameObject whiteSmokePrefab;
	public GameObject modalWindowthanksYourPowerUpsAreNowLoaded;
	public GameObject modalWindowAreyousure;
	public GameObject modalDemoFinished;
	public GameObject btnAudioOn;
	public GameObject btnAudioOff;
	public GameObject btnEffectOn;
	public GameObject btnEffectOff;
	public GameObject panelPause;
	public GameObject panelInGame;
	public GameObject panelGameOver;
	public GameObject panelLetters;
	public GameObject panelViral;
	public GameObject panelNewRank ;
    public GameObject panelShareForMoreHints ;
    public GameObject panelBuyMoreHints;
	public GameObject spriteRobInstructions;
	public GameObject btnChallengeFriends;
    public GameObject containerPowerups;
	public GameObject spriteStar1;
	public GameObject spriteStar2;
	public GameObject spriteStar3;
    public GameObject buttonOfferHints;
    public GameObject buttonPause;
	public GameObject buyButtonPause;
	public GameObject buyButtonGameOver;
	public GameObject buyButtonInGame;

    public UITexture texturePlanetLevel;
	public UITexture textureGameOverPlanet;
	public Texture empty_Texture;
	public Texture star_Texture;
    public UILabel  labelLevel;
	public UILabel  labelLevel2;
	public UILabel  labelGameOverTitle;
	public UILabel  labelGameOverTime;
	public UILabel  labelExtraReward;
	public UILabel  labelCongrats;
	public UILabel  labelStarTitle;
	public UILabel  labelStar;
	public UILabel  labelMagnets;
	public UILabel  labelStatics;
	public UILabel  labelSpaceship;
	public UILabel  labelPauseMagnets;
	public UILabel  labelPauseStatics;
	public UILabel  labelPauseSpaceship;
    public UILabel  labelOfferHints;
	public UILabel  labelRewardedPowerupNumber;
    public UISprite spriteRewardedItems;
	public UILabel  labelRank ;
    public UILabel  labelRank2 ;
    public UILabel  labelUnlockedStars ;
    public UILabel  labelNewRank ;
     public UILabel  labelNewRank2 ;
	public UILabel labelEmail ;
	public UILabel labelEmailStatus ;
     public UISprite spriteRank;
	public GameObject buttonNext;
	public UILabel labelEnergy ;
	public UISprite spriteEnergyStar1;
	public UISprite spriteEnergyStar2;
	public UISprite spriteEnergyStar3;
	public UISprite spriteEnergyProgress;

	public AudioClip audioTimeLimit;
	public AudioClip musicTimeLimited;
	public AudioClip gameOverClip;
	public GameObject ingameBuyPowerUps ;
	public AudioClip applause;
	public AudioClip leveldone;
	public AudioClip newpuzzle;
	public AudioClip tap;
	public AudioClip done;
	public AudioClip fail;
	public AudioClip spark ;
	public AudioClip magnet ;
	public AudioClip magnetUsed;
	public AudioClip staticUsed;
	public AudioClip spaceshipUsed;
	public AudioClip reward;
	public AudioClip flyingAway;
	public AudioClip rotateDone;
	public AudioClip rotateFail;
	public AudioClip timeHints ;
	public AudioClip finishedHints ;
	public AudioClip collisionSound;
	public AudioClip repulsionSound;
	public AudioClip motorBurning;
	public AudioClip flashFadeIn;
	public AudioClip energyUp;
	public AudioClip energyDown;
	public AudioClip crackSparks;
	public AudioClip jumpThreeNoteUp;


	/// <summary>
	/// Indexed by changeSkybox. The planet mapping reaches index 11, so every mapped name needs at
	/// least 12 entries here.
	/// </summary>
	public Material[] skyboxes;
	/// <summary>
	/// Indexed by the music_* constants below; the planet mapping uses indices up to 7.
	/// </summary>
	public AudioClip[] musics;
	public Material whiteMaterial;
	public Camera mainCamera;
    private Vector3 camerapos_demo;
	const int  music_bangin = 0 ;
	const int  music_darksmile = 1 ;
	const int  music_goallin = 2 ;
	const int  music_pullup = 3 ;
	const int  music_slow = 4 ;
	const int  music_travelfar = 5 ;
	const int  music_watchem= 6 ;
	const int  music_raw = 7 ;


    public float timePlayed ; 
    MonetizationManager social;
	public PuzzleGenerate puzzGenerator ;
	ManagerEffects managerEffects ;
	PuzzleTutorial tutorial ;
	PuzzleGameOver gameover ;
	public PuzzlePowerUps powerups ;
    public GameObject ship;
	public GameObject smoke;
	public GameObject softStarPrefab;
    Areyousure areyousure ;
    /// <summary>
    /// Real-time stamp of the last completion check. Update overwrites it before any comparison,
    /// and MaxValue makes the elapsed difference negative until then, so nothing fires early.
    /// </summary>
    private float timeToCheckIfFinished = float.MaxValue;
    /// <summary>
    /// Real-time stamp of the last drag, twist or tip; Update compares it against timeInactivity.
    /// </summary>
    private float timeSinceLastMove = float.MaxValue;
	AudioClip currentMusic;
	/// <summary>
	/// Real-time stamps for the one-second repeat-tap guards of nextLevel, restart and quitting;
	/// timeBackGalax is shared by askForQuitting and backGalaxy.
	/// </summary>
	float timeNextLevel ;
	float timeRestart ;
	float timeBackGalax;
    bool previousLoggedInStatus = false;
    /// <summary>
    /// False from startPlaying until startGame finishes. While false, Update only keeps both timers
    /// current.
    /// </summary>
    bool readyToPlay;
    public float ChallengeDisplayTime = 5f;
	/// <summary>
	/// Persists progress when the application closes, because a quit skips the scene-change paths
	/// that save.
	/// </summary>
	void OnApplicationQuit () {
		StateManager.Instance.saveState();
	}
    /// <summary>
    /// The order of these steps matters. Saved state is loaded before anything reads StateManager,
    /// and the components are fetched before Changed uses powerups and gameover. gameover.init also
    /// runs before Changed shows any panel. startPlaying(true) does not start the level itself;
    /// StuffToInstantiateLater does that with the tutorial.
    /// </summary>
    private void Start()
    {
        mainCamera = Camera.main;
		StateManager.Instance.loadState();
		puzzGenerator = gameObject.GetComponent<PuzzleGenerate> ();
		powerups = gameObject.GetComponent<PuzzlePowerUps> ();
		tutorial = gameObject.GetComponent<PuzzleTutorial> ();
		gameover = gameObject.GetComponent<PuzzleGameOver> ();
        areyousure = modalWindowAreyousure.GetComponent<Areyousure>();
		StateManager.Instance.isPlaying = true;
        managerEffects = GetComponent<ManagerEffects>();
		timeScaleGame = 1;
        Time.timeScale = timeScaleGame;
		gameover.init ();
        Changed ();
        startPlaying(true);
        SoundManager.PlaySoundFX(flashFadeIn);
		gravity.SetActive ( true );
        TweenPosition tweenPosition = spriteRobInstructions.GetComponent<TweenPosition>();
        tweenPosition.ResetToBeginning();
        tweenPosition.enabled = false;
		// Resets the _Color of each planet material to white at scene start.
		for( int i = 0 ; i < StateManager.Instance.planetMatCollection.Length ; i++) {
			StateManager.Instance.planetMatCollection[i].SetColor("_Color",Color.white);
		}
		StartCoroutine (StuffToInstantiateLater ());
    }
	/// <summary>
	/// Starts the level and schedules the tutorial, then waits one scaled second before creating
	/// the spaceship and smoke hidden. ship and smoke stay null during that second, and a timeScale
	/// of 0 delays this wait further.
	/// </summary>
	IEnumerator StuffToInstantiateLater() {
		displayStartGameAnimation ( true );
		yield return new WaitForSeconds ( 1 );
		ship = Instantiate (spaceshipPrefab) as GameObject;
		ship.SetActive( false );
		smoke = Instantiate (whiteSmokePrefab ) as GameObject;
		smoke.SetActive( false );
	}
    /// <summary>
    /// Maps the current level's planet material name to a fixed skybox index. A name outside the
    /// list keeps index 0. With no material for the level, Random.Range picks an index from 0 up
    /// to, but not including, the array length. For example, Planet_04 selects skyboxes[11].
    /// </summary>
    private void changeSkybox()
    {
		if( StateManager.Instance.planetMaterials != null && StateManager.Instance.currentLevel < StateManager.Instance.planetMaterials.Length ) {
			Material planetMaterial = StateManager.Instance.planetMaterials [StateManager.Instance.currentLevel];
			int choice = 0;
			if( planetMaterial.name == "Planet_01" ) {
				choice = 3;
			} else if( planetMaterial.name == "Planet_02" ) {
				choice = 9;
			} else if ( planetMaterial.name == "Planet_03" ) {
				choice = 6;
			} else if( planetMaterial.name == "Planet_04" ) {
				choice = 11;
			} else if( planetMaterial.name == "Planet_05" ) {
				choice = 3;
			} else if( planetMaterial.name == "Planet_06" ) {
				choice = 9;
			} else if( planetMaterial.name == "Planet_07" ) {
				choice = 1;
			} else if (  planetMaterial.name == "Planet_08" ) {
				choice = 10;
			} else if( planetMaterial.name == "Planet_09" ) {
				choice = 5;
			} else if ( planetMaterial.name == "Planet_10" ) {
				choice = 10;
			} else if (  planetMaterial.name == "Planet_11" ) {
				choice = 6;
			} else if( planetMaterial.name == "Planet_12" ) {
				choice = 8;
			} else if(planetMaterial.name == "Planet_13") {
				choice = 4;
			} else if ( planetMaterial.name == "Planet_14" ) {
				choice = 2;
			} else if (  planetMaterial.name == "Planet_15" ) {
				choice = 7;
			} 
			RenderSettings.skybox = skyboxes [choice];
		} else {
			RenderSettings.skybox = skyboxes [UnityEngine.Random.Range (0, skyboxes.Length)];
		}
		// Recomputes ambient lighting so it matches the new skybox.
		DynamicGI.UpdateEnvironment ();
    }
    /// <summary>
    /// Uses the same lookup as changeSkybox but picks a music constant; an unlisted name keeps
    /// index 0. For example, Planet_09 gives music_raw, which is 7, and plays musics[7]. Without a
    /// material for the level a random track is used.
    /// </summary>
    private void changeMusic()
    {
		if( StateManager.Instance.planetMaterials != null && StateManager.Instance.currentLevel < StateManager.Instance.planetMaterials.Length)
		{
			Material planetMaterial = StateManager.Instance.planetMaterials[StateManager.Instance.currentLevel];
			int choice = 0;
			if(planetMaterial.name == "Planet_01") {
				choice = music_travelfar;
			} else if( planetMaterial.name == "Planet_02" )
			{
				choice = music_darksmile;
			} else if( planetMaterial.name == "Planet_03")
			{
				choice = music_slow;
			} else if( planetMaterial.name =="Planet_04")
			{
				choice = music_slow;
			} else if( planetMaterial.name == "Planet_05")
			{
				choice = music_bangin;
			} else if( planetMaterial.name == "Planet_06")
			{
				choice = music_watchem;
			} else if( planetMaterial.name == "Planet_07")
			{
				choice= music_goallin;
			} else if (  planetMaterial.name == "Planet_08")
			{
				choice = music_watchem;
			} else if( planetMaterial.name == "Planet_09")
			{
				choice = music_raw;
			} else if( planetMaterial.name == "Planet_10")
			{
				choice = music_darksmile;
			} else if(  planetMaterial.name == "Planet_11")
			{
				choice = music_bangin;
			} else if( planetMaterial.name == "Planet_12")
			{
				choice = music_pullup;
			} else if( planetMaterial.name == "Planet_13")
			{
				choice = music_pullup;
			} else if (planetMaterial.name == "Planet_14")
			{
				choice = music_travelfar;
			} else if ( planetMaterial.name == "Planet_15")
			{
				choice = music_slow;
			}
			changeMusic(choice);
        } else {
			changeMusic ( UnityEngine.Random.Range( 0 , musics.Length)); 
		}
    }
	
	/// <summary>
	/// A positive timeLeft overrides the requested index with the timed-level track. That is why
	/// energyOut and success set timeLeft to -1 before calling changeMusic: otherwise the timed
	/// track would keep playing.
	/// </summary>
	private void changeMusic(int music)
    {
		if (timeLeft > 0) {
			currentMusic = musicTimeLimited;
		}
		else {
			currentMusic = musics[music];
		}
		SoundManager.PlayMusic (currentMusic);
        
    }
	/// <summary>
	/// The tap sound plays even when the guard rejects the call. Two taps 0.4 real seconds apart
	/// start only one transition.
	/// </summary>
	public void nextLevel()
	{
		SoundManager.PlaySoundFX(tap);
		if( Time.realtimeSinceStartup - timeNextLevel < 1 ) {
			return ;
		}
		timeNextLevel = Time.realtimeSinceStartup ;
		StartCoroutine ( nextLevelAnim() );
	}
	/// <summary>
	/// Plays the exit effect and waits one scaled second. It then removes the scene's SuccessLight
	/// object and hides the puzzle before moving on.
	/// </summary>
	IEnumerator nextLevelAnim() {
		managerEffects.exitLevel ();
		yield return new WaitForSeconds ( 1 );
		GameObject SuccessLight = GameObject.Find ("SuccessLight") ;
		Destroy ( SuccessLight );
		puzzGenerator.hideAll ();
		bool time4social = false;

        if (time4social)
        {
			StateManager.Instance.isEndLevel = false;
			StateManager.Instance.isTimeOut = false;
			StateManager.Instance.isViral = true ;
			// The first power-up with at least five in stock, checked as spaceships, then magnets,
			// then statics, is offered as a gift to a friend.
			if( StateManager.Instance.availableSpaceship >= 5 ) {
				labelOfferHints.text = "You have " +StateManager.Instance.availableSpaceship+" spaceships\nOffer one to a friend"; 
				Activate ( buttonOfferHints , true );
				Activate ( btnChallengeFriends , false );
			} else if( StateManager.Instance.availableMagnets >= 5 ) {
				labelOfferHints.text = "You have " +StateManager.Instance.availableMagnets+" magnets\nOffer one to a friend"; 
				Activate ( buttonOfferHints , true );
				Activate ( btnChallengeFriends , false );
			} else if( StateManager.Instance.availableStatics >= 5 ) {
				labelOfferHints.text = "You have " +StateManager.Instance.availableStatics+" statics\nOffer one to a friend"; 
				Activate ( buttonOfferHints , true );
				Activate ( btnChallengeFriends , false );
			} else {
				Activate ( buttonOfferHints , false );
			}
            Changed();
        }
        else
        {
			nextLevelYes();
        }
	}
	
    /// <summary>
    /// Clears the end-of-level flags before leaving. A puzzle of the day returns to the level
    /// select scene on menu 0. Otherwise StateManager.nextLevel decides: results 1 and 2 go to the
    /// level select scene on menu 0, and any other result loads the system scene on menu 1.
    /// </summary>
    public void nextLevelYes()
    {
		StateManager.Instance.isViral = false;
		StateManager.Instance.isEndLevel = false;
		StateManager.Instance.isTimeOut = false;

        Activate(panelGameOver, false);
        Activate(panelViral, false);
        if (StateManager.Instance.isPuzzleOfTheDay)
        {
            StateManager.Instance.levelSelectMenu = 0;
            StateManager.Instance.isPuzzleOfTheDay = false ;
            Application.LoadLevel("2levelselect");
            return;
        }
        else
        {
            int nextLevelResult = StateManager.Instance.nextLevel();
            switch (nextLevelResult)
            {
                case 1:
                    StateManager.Instance.levelSelectMenu = 0;
                    Application.LoadLevel("2levelselect");
                    break;
                case 2:
                    StateManager.Instance.levelSelectMenu = 0;
                    Application.LoadLevel("2levelselect");
                    break;
                default:
                    StateManager.Instance.levelSelectMenu = 1;
                    Application.LoadLevel("4system");
                    break;
            }
        }
	}

	/// <summary>
	/// Ends a level that ran out of time or energy. It turns gravity off and records the play time.
	/// It leaves timed mode so Update's countdown cannot trigger a second time, and it hides the
	/// puzzle before PuzzleGameOver finishes the time-out.
	/// </summary>
	public void energyOut(){
	
		gravity.SetActive ( false );
        timePlayed = Time.time - startTime;
		if( timeLeft > 0 ) {
			timeLeft = - 1;
            changeMusic();
		}
		Activate ( ingameBuyPowerUps , false );
		puzzGenerator.hideAll ();
		StartCoroutine ( gameover.WaitAndFinishTimeOut(timePlayed) );
	}
	/// <summary>
	/// Same shutdown as energyOut but keeps the puzzle visible and reports a win. checkIfFinished
	/// calls it once isEndLevel has been set.
	/// </summary>
	public void success(){

		gravity.SetActive ( false );
		timePlayed = Time.time - startTime;
		if( timeLeft > 0 ) {
			timeLeft = - 1;
            changeMusic();
		}
		Activate ( ingameBuyPowerUps , false );
		gameover.success( timePlayed );
	}
	

    /// <summary>
    /// Looks only at direct children. It changes every child whose name contains the given text,
    /// using an ordinal match that is case-sensitive.
    /// </summary>
    private void setChildrenActiveBasedOnName(GameObject parent, string name, bool isActive)
    {
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            GameObject child_i =parent.transform.GetChild(i).gameObject;
           if( child_i.name.Contains(name) )
            {
                child_i.SetActive(isActive);
            }
        }
    }
    /// <summary>
    /// Freezes game time and refreshes the counters. It then raises isBuyConfirmed, so Changed
    /// shows the thanks modal, which outranks every flag after the demo and quit dialogs. resume
    /// clears the flag.
    /// </summary>
    public void BuyConfirmed()
    {
        Time.timeScale = 0;

        processIAP();
		StateManager.Instance.isBuyConfirmed = true ;
		Changed ( );
	}
    /// <summary>
    /// StateManager fills the rank, star and power-up labels. The new-rank panel then copies the
    /// rank texts so both screens agree.
    /// </summary>
    public void UpdateStatus() {
        StateManager.Instance.UpdateStatus(labelRank, spriteRank, labelRank2, labelUnlockedStars, labelMagnets, labelStatics, labelSpaceship);
        labelNewRank.text = labelRank.text;
        labelNewRank2.text = labelRank2.text;
    }
    /// <summary>
    /// Checks the flags in a fixed priority and shows the first panel that matches. For example,
    /// being paused with isBuyMoreHint set shows the buy panel, because that flag is checked before
    /// isPaused. After any branch the counters and audio buttons are refreshed. The demo build also
    /// hides all three buy buttons.
    /// </summary>
    public void Changed()
    {
        UpdateStatus();
		
		// The main camera is switched off while paused, so the puzzle is not rendered behind the
		// pause panel.
		mainCamera.enabled = ! StateManager.Instance.isPaused; 
		if (StateManager.Instance.isDemoFinished)
        {
			showPanel(modalDemoFinished);
		} else if (StateManager.Instance.isDialogAreYouSure)
        {
			showPanel ( modalWindowAreyousure);
		} else if (StateManager.Instance.isBuyConfirmed ){
			
			showPanel(modalWindowthanksYourPowerUpsAreNowLoaded);
		}
        else if (StateManager.Instance.isBuyMoreHint)
        {
            showPanel(panelBuyMoreHints);
        }
        else if (StateManager.Instance.isViral)
        {
			showPanel(panelViral);
		} else if (StateManager.Instance.isEndLevel || StateManager.Instance.isTimeOut || StateManager.Instance.isGameOver)
        {
			showPanel(panelGameOver);

			labelExtraReward.text = string.Empty ;
            spriteRewardedItems.gameObject.SetActive(false);
            labelRewardedPowerupNumber.gameObject.SetActive(false);
			StateManager.Instance.saveState ();
		} else if ( StateManager.Instance.isPaused)
        {
			showPanel(panelPause);
		} else if ( ! StateManager.Instance.isPlaying )
        {
			StateManager.Instance.saveState (); 
			StartCoroutine( backGalaxy() );
        }
        else
        {
			showPanel(panelInGame);
			powerups.decideIfShowInGameBuyPowerUps ();
			gameover.showCongratsMessage ( false );
			// The label shows a number starting at 1: currentLevel 0 becomes "PLANET 1 - "
			// followed by that planet's name.
			int numLevel = StateManager.Instance.currentLevel + 1;
			if( StateManager.Instance.isPuzzleOfTheDay ) {
				labelLevel.text = "Puzzle of the day" ;
			} else {
				labelLevel.text =  "PLANET " + numLevel +" - " + StateManager.Instance.planetNames[StateManager.Instance.currentLevel];
			}
            if (timeLeft > 0)
            {
				// Replaces the XXX placeholder in the tutorial text with the seconds allowed, for
				// example 90.
				labelLevel2.text = PuzzleTutorial.timeLimitedYouHave.Replace ( "XXX" , ""+ timeLeft);
			} else {
				labelLevel2.text  = string.Empty;
			}
			if( StateManager.Instance.planetMaterials != null && StateManager.Instance.currentLevel < StateManager.Instance.planetMaterials.Length && !StateManager.Instance.isPuzzleOfTheDay)
			{
            	texturePlanetLevel.mainTexture = StateManager.Instance.planetTextures[StateManager.Instance.currentLevel];
			} else {
				// Without a planet texture, or on a puzzle of the day, both planet textures are
				// cleared; the other branch sets only the in-game one.
				texturePlanetLevel.mainTexture = null;
				textureGameOverPlanet.mainTexture = null;
			}
		}
		processIAP ();
		initAudio ();

        if (StateManager.Instance.isDemo)
        {
			buyButtonPause.SetActive(false);
			buyButtonGameOver.SetActive(false);
			buyButtonInGame.SetActive(false);
		}
	}
	
	public void inactivityDetected()
    {
        StartCoroutine(tipsa());
    }
	/// <summary>
	/// Random.Range(0,4) picks a tip index from 0 to 3. The tip overwrites labelLevel2, including a
	/// timed-level message, for five scaled seconds.
	/// </summary>
	IEnumerator tipsa(){
		int index = UnityEngine.Random.Range(0,4);
		labelLevel2.text = PuzzleTutorial.shortExp(index);
		yield return new WaitForSeconds ( timeTipsAppear );
		labelLevel2.text = string.Empty;
	}

    /// <summary>
    /// Shows a waiting message, configures the subscription client and sends the entered address.
    /// The callback first restores the previous status text and then starts an alert. On error it
    /// reads the first "code" element. Code 214 gives the already-registered message, while any
    /// other code, or no code element, gives the generic failure.
    /// </summary>
    public void postEmailAddress()
    {
        string emailAddress = labelEmail.text;
        string oldMessage = labelEmailStatus.text;
        labelEmailStatus.text = "Sit Tight";
        MailChimpCore mc = MailChimpCore.Instance();
        mc.apiKey = "YOUR_MAILCHIMP_API_KEY";
        mc.listId = "YOUR_MAILCHIMP_LIST_ID";
        mc.dataCenter = "us11";
        mc.groupValue = string.Empty;
        mc.groupingsName = string.Empty;
        mc.Subscribe("", "", emailAddress, (XmlDocument doc) =>
        {
            labelEmailStatus.text = oldMessage;
            if (mc.isErrored)
            {
                XmlNodeList codeNode = doc.GetElementsByTagName("code");
                int code = 0;
                if (codeNode.Count > 0)
                {
                    code = int.Parse(codeNode[0].InnerText);
                }
                switch (code)
                {
                    case 214:
                        StartCoroutine(Alert("According to our records, you're already registered. Also, You Rock!"));
                        break;
                    default:
                        StartCoroutine(Alert("There was a problem with your submission, try again later."));
                        break;
                }
            }
            else
            {
                StartCoroutine(Alert("You are awesome. We'll be in touch. Now check your email and confirm your subscription."));
            }
        });
    }
    /// <summary>
    /// The status label shows the message for 5 s and then goes back to its previous text.
    /// </summary>
    IEnumerator Alert(string message)
    {
        // The text is captured when the alert starts. If a second alert starts while one is
        // showing, the second one restores the first alert's message when it ends.
        string oldMessage = labelEmailStatus.text;
        labelEmailStatus.text = message;
        yield return new WaitForSeconds(5);
        labelEmailStatus.text = oldMessage;
    }

	/// <summary>
	/// Restores the time scale so the next scene is not frozen. It then clears the level and the
	/// dialog flag and loads the system scene on menu 1.
	/// </summary>
	public void quitConfirmed(){
		Debug.Log ( "quitConfirmed" );
        Time.timeScale = timeScaleGame;
		puzzGenerator.hideAll ();
		StateManager.Instance.resetAll ();
        StateManager.Instance.isDialogAreYouSure = false;
        StateManager.Instance.levelSelectMenu = 1;	
        StateManager.Instance.isPuzzleOfTheDay = false;
        Application.LoadLevel("4system");
	}
	public void quitCanceled(){
		Debug.Log ( "quitCanceled" );
		StateManager.Instance.isDialogAreYouSure = false;
		Changed ();
    }
    /// <summary>
    /// Changed starts this when play has stopped. It shares timeBackGalax with askForQuitting, so a
    /// quit within one real second of the last stamp is ignored.
    /// </summary>
    IEnumerator backGalaxy()
    {
		if( Time.realtimeSinceStartup - timeBackGalax < 1 ) {
			yield break;
		}
		quitConfirmed();
		timeBackGalax = Time.realtimeSinceStartup;
    }

	/// <summary>
	/// Ignored within one second of the last quit stamp. Otherwise it registers quitConfirmed and
	/// quitCanceled as the dialog callbacks and raises the dialog flag, which Changed shows above
	/// every panel except the demo-finished one.
	/// </summary>
	public void askForQuitting() {

		if( Time.realtimeSinceStartup - timeBackGalax < 1 ) {
			return ;
		}
		SoundManager.PlaySoundFX(tap);
		Debug.Log ( "modalWindowAreyousure shown" );
		StateManager.Instance.isDialogAreYouSure = true;
        areyousure.SetDialog("do you want to quit the current game ?", quitConfirmed, quitCanceled);
		Changed ();
		timeBackGalax = Time.realtimeSinceStartup;
	}
    /// <summary>
    /// Plays the tap sound and asks MonetizationManager to buy this kit's product identifier.
    /// Nothing here changes the power-up counts.
    /// </summary>
    public void buySurvivalKit()
    {
		SoundManager.PlaySoundFX(tap);
		Debug.Log ( "buySurvivalKit" );

        MonetizationManager.purchase ( "com.evteto.superpuzzlegalaxy.survivalkit" );
    }
    public void buyBuilderKit()
    {
		SoundManager.PlaySoundFX(tap);
		Debug.Log ( "buyBuilderKit" );

		MonetizationManager.purchase ( "com.evteto.superpuzzlegalaxy.builderkit" );
    }
    public void buyDeluxeKit()
    {
		SoundManager.PlaySoundFX(tap);
		Debug.Log ( "buyDeluxeKit" );

        MonetizationManager.purchase("com.evteto.superpuzzlegalaxy.deluxekit");
    }
	/// <summary>
	/// If the game is not already paused, the first Changed shows the pause panel. Setting
	/// isBuyMoreHint and calling Changed again then replaces it with the buy panel, which outranks
	/// the pause panel. resume clears both flags.
	/// </summary>
	public void buyMoreItems()
    {
		SoundManager.PlaySoundFX(tap);
		if( !StateManager.Instance.isPaused) {
			StateManager.Instance.isPaused = true;
			Changed ();
		}
		StateManager.Instance.isBuyMoreHint = true ;
		Changed ();
	}
	
	/// <summary>
	/// Other code sets this flag while the player is manipulating pieces. While it is set, the
	/// magnet loop plays, the inactivity timer resets and completion checks are held off.
	/// </summary>
	public bool isDraggingOrTwisting = false;
    private void Update()
    {
        if (!readyToPlay)
        {
            timeSinceLastMove = Time.realtimeSinceStartup;
            timeToCheckIfFinished = Time.realtimeSinceStartup;
            return;
        }
        if (isDraggingOrTwisting == true)
        {
            SoundManager.PlayMagnetIfNotPlaying(magnet);
            timeSinceLastMove = Time.realtimeSinceStartup;
            timeToCheckIfFinished = Time.realtimeSinceStartup;
        }
        else
        {
            SoundManager.StopMagnetNow(magnet);
        }
        // After 15 real seconds without a move a tip is shown. The stamp is then reset, so tips
        // repeat at most every 15 seconds.
        if ((Time.realtimeSinceStartup - timeSinceLastMove) > timeInactivity)
        {
            inactivityDetected();
            timeSinceLastMove = Time.realtimeSinceStartup;
        }
		if( StateManager.Instance.IsPlaying() ) {
            // Completion is tested at most every 0.25 real seconds, and only when no drag is under
            // way, so a piece passing through the goal position mid-drag does not end the level.
            if (!isDraggingOrTwisting && (Time.realtimeSinceStartup - timeToCheckIfFinished) > 0.25F)
            {
                checkIfFinished();
                timeToCheckIfFinished = Time.realtimeSinceStartup;
            }
            float currentTimePlayed = Time.time - startTime;
            if (timeLeft > 0)
            {
                // Example: with timeLeft 60 and 61 scaled seconds played, timeLeftTmp is -1 and
                // energyOut runs. energyOut sets timeLeft to -1, so this branch stops afterwards.
                float timeLeftTmp = timeLeft - currentTimePlayed;
                float mins = timeLeftTmp * (1F / 60F);
                float secs = (mins - (int)mins) * 60F;
                if (timeLeftTmp <= 0)
                {
                    energyOut();
                }

            }
            // Energy is recomputed only when play time has moved more than half a second from the
            // stored value, which is about twice a second during play.
            if (Mathf.Abs(currentTimePlayed-StateManager.Instance.timePlayed) > 0.5f)
            {
                StateManager.Instance.timePlayed = currentTimePlayed;
                showEnergy();
            }
        }
        else
        {
            // While not playing, both stamps keep moving, so resuming does not immediately trigger
            // a tip or a stale completion check.
            timeSinceLastMove = Time.realtimeSinceStartup;
            timeToCheckIfFinished = Time.realtimeSinceStartup;
        }
	}
/// <summary>
/// Drops the fraction of the energy value. A value of 1 to 4 lights one star, 5 to 8 two stars and
/// 9 or 10 three stars; anything else shows one star and Progress00. For example, 7.8 becomes 7:
/// two stars and Progress07. Any change of the bar sprite plays the hit effect. A raw value of 0 or
/// less ends the level, but 0.5 only shows Progress00.
/// </summary>
private void showEnergy () {
		float rawEnergy = PuzzleProgression.calculateEnergy( );
		int energy = ( int) rawEnergy;
		string saveSpriteEnergyProgress = spriteEnergyProgress.spriteName  ;
		switch ( energy ) {
		case 1: 
			spriteEnergyStar1.spriteName = "icon_star";
			spriteEnergyStar2.spriteName = "empty_star";
			spriteEnergyStar3.spriteName = "empty_star";
			spriteEnergyProgress.spriteName = "Progress01";
			break;
		case 2: 
			spriteEnergyStar1.spriteName = "icon_star";
			spriteEnergyStar2.spriteName = "empty_star";
			spriteEnergyStar3.spriteName = "empty_star";
			spriteEnergyProgress.spriteName = "Progress02";
			break;
		case 3: 
			spriteEnergyStar1.spriteName = "icon_star";
			spriteEnergyStar2.spriteName = "empty_star";
			spriteEnergyStar3.spriteName = "empty_star";
			spriteEnergyProgress.spriteName = "Progress03";
			break;
		case 4: 
			spriteEnergyStar1.spriteName = "icon_star";
			spriteEnergyStar2.spriteName = "empty_star";
			spriteEnergyStar3.spriteName = "empty_star";
			spriteEnergyProgress.spriteName = "Progress04";
			break;
		case 5: 
			spriteEnergyStar1.spriteName = "icon_star";
			spriteEnergyStar2.spriteName = "icon_star";
			spriteEnergyStar3.spriteName = "empty_star";
			spriteEnergyProgress.spriteName = "Progress05";
			break;
		case 6: 
			spriteEnergyStar1.spriteName = "icon_star";
			spriteEnergyStar2.spriteName = "icon_star";
			spriteEnergyStar3.spriteName = "empty_star";
			spriteEnergyProgress.spriteName = "Progress06";
			break;
		case 7: 
			spriteEnergyStar1.spriteName = "icon_star";
			spriteEnergyStar2.spriteName = "icon_star";
			spriteEnergyStar3.spriteName = "empty_star";
			spriteEnergyProgress.spriteName = "Progress07";
			break;
		case 8: 
			spriteEnergyStar1.spriteName = "icon_star";
			spriteEnergyStar2.spriteName = "icon_star";
			spriteEnergyStar3.spriteName = "empty_star";
			spriteEnergyProgress.spriteName = "Progress08";
			break;
		case 9: 
			spriteEnergyStar1.spriteName = "icon_star";
			spriteEnergyStar2.spriteName = "icon_star";
			spriteEnergyStar3.spriteName = "icon_star";
			spriteEnergyProgress.spriteName = "Progress09";
			break;
		case 10: 
			spriteEnergyStar1.spriteName = "icon_star";
			spriteEnergyStar2.spriteName = "icon_star";
			spriteEnergyStar3.spriteName = "icon_star";
			spriteEnergyProgress.spriteName = "Progress10";
			break;
		default: 
			spriteEnergyStar1.spriteName = "icon_star";
			spriteEnergyStar2.spriteName = "empty_star";
			spriteEnergyStar3.spriteName = "empty_star";
			spriteEnergyProgress.spriteName = "Progress00";
			break;
		} 
		if( saveSpriteEnergyProgress != spriteEnergyProgress.spriteName ) {
			StartCoroutine( energyDownEffects() );
		}
		if ( rawEnergy <= 0 ) {
			energyOut ();
		}
	}
	/// <summary>
	/// Waits half a scaled second, then plays the drop sound and attaches a white hit effect at
	/// three times its size to the centre of the progress bar.
	/// </summary>
	IEnumerator energyDownEffects() {
		yield return new WaitForSeconds (0.5F);
		SoundManager.PlaySoundFX(energyDown);
		GameObject hitWhite = (GameObject) Instantiate ( powerups.smallHitWhiteCPrefab ) ;
		hitWhite.transform.parent = spriteEnergyProgress.transform ;
		hitWhite.transform.localPosition = Vector3.zero ;
		hitWhite.transform.localScale = Vector3.one * 3 ;
	}
	public void updateSocial () {

    }
    /// <summary>
    /// Resets the timers and puts the camera in its fixed orthographic pose. readyToPlay stays off
    /// until startGame. The time limit is read before the skybox and music are chosen, so a timed
    /// level gets the timed track. Without the tutorial, as on restart, the level starts
    /// immediately; otherwise Start's coroutine starts it.
    /// </summary>
    private void startPlaying(bool withTutorial)
    {
		timeSinceLastMove = Time.realtimeSinceStartup;
		timeToCheckIfFinished = Time.realtimeSinceStartup;
		mainCamera.orthographic = true ;
        mainCamera.transform.position = new Vector3(-0.5f, 0, -25);

		puzzGenerator.orthoGraphicSize = 5f;
		readyToPlay = false;
		Activate ( panelGameOver , false );
		Time.timeScale = timeScaleGame;
		StateManager.Instance.resetAll ();
		timeLeft = PuzzleProgression.getTimeLimit ();
		changeSkybox ();
        changeMusic();
		if( ! withTutorial ){ 
        	displayStartGameAnimation(withTutorial);
		} 
    }
	/// <summary>
	/// Starts the level first and puts the instruction sprite's tween back at its start and
	/// disabled. With the tutorial, a dialog follows six scaled seconds later.
	/// </summary>
	private void displayStartGameAnimation( bool withTutorial ) {
		startGame();
        TweenPosition tweenPosition = spriteRobInstructions.GetComponent<TweenPosition>();
        tweenPosition.ResetToBeginning();
        tweenPosition.enabled = false;
		if( withTutorial ) {
			StartCoroutine ( displayTutorialAfterDelay ( 6 ) );
		}

	}
	/// <summary>
	/// The time-limit dialog takes precedence. Otherwise, levels 0 to 4 of galaxy 0 in rotation
	/// mode show the tutorial page with the same number as the level.
	/// </summary>
	IEnumerator displayTutorialAfterDelay( float delay ) {
		yield return new WaitForSeconds ( delay );
		if (timeLeft > 0)
		{
			tutorial.displayTimeLimitDialog();
		}
		else if (StateManager.Instance.currentLevel == 0 && StateManager.Instance.currentGalaxy == 0 && StateManager.Instance.mode == StateManager.PuzzleMode.rotation)
		{
			tutorial.displayTutorialDialog(0);
		}
		else if (StateManager.Instance.currentLevel == 1 && StateManager.Instance.currentGalaxy == 0 && StateManager.Instance.mode == StateManager.PuzzleMode.rotation)
		{
			tutorial.displayTutorialDialog(1);
		}
		else if (StateManager.Instance.currentLevel == 2 && StateManager.Instance.currentGalaxy == 0 && StateManager.Instance.mode == StateManager.PuzzleMode.rotation)
		{
			tutorial.displayTutorialDialog(2);
		}
		else if (StateManager.Instance.currentLevel == 3 && StateManager.Instance.currentGalaxy == 0 && StateManager.Instance.mode == StateManager.PuzzleMode.rotation)
		{
			tutorial.displayTutorialDialog(3);
		}
		else if (StateManager.Instance.currentLevel == 4 && StateManager.Instance.currentGalaxy == 0 && StateManager.Instance.mode == StateManager.PuzzleMode.rotation)
		{
			tutorial.displayTutorialDialog(4);
		}
	}
    /// <summary>
    /// In the demo build any level index of 7 or more stops here and raises the demo-finished modal
    /// instead. Otherwise it resets moves and time, marks play as on and shows the in-game panel.
    /// It then rebuilds the puzzle, records the start time, enables Update and shows letters only
    /// in word mode.
    /// </summary>
    public void startGame()
    {
		if( StateManager.Instance.isDemo && StateManager.Instance.currentLevel >= 7 ) {
			StateManager.Instance.isDemoFinished = true;
			Changed ();
			return;
		}
		mainCamera.orthographic = true ; 
		spriteEnergyProgress.spriteName = "Progress10";
		labelEnergy.text = " ";
		StateManager.Instance.movesDone = 0;
		StateManager.Instance.timePlayed	= 0;
		StateManager.Instance.isPlaying = true;
		Changed();
		puzzGenerator.replay();
        startTime = Time.time;

		readyToPlay = true;
        
		bool withLetters = (StateManager.Instance.mode == StateManager.PuzzleMode.word);
		activateWords(withLetters);
		powerups.showPowerUps();
		
    }

	public void hideTopBar() {
		spriteEnergyProgress.gameObject.SetActive ( false );
		labelEnergy.gameObject.SetActive ( false );
		buttonPause.SetActive(false);
	}

	/// <summary>
	/// Freezes scaled time, so WaitForSeconds coroutines and play time stop. Changed then disables
	/// the camera and shows the pause panel.
	/// </summary>
	public void pause()
    {
		SoundManager.PlaySoundFX(tap);
		Time.timeScale = 0;
		StateManager.Instance.isPaused = true;
		Changed();
	}
	/// <summary>
	/// Clears every overlay flag and lets Changed choose the panel. Time, letters and power-ups
	/// come back only if the game is not over, so a finished game stays frozen.
	/// </summary>
	public void resume()
    {
		SoundManager.PlaySoundFX(tap);
		StateManager.Instance.isPaused = false;
		StateManager.Instance.isBuyMoreHint = false;
		StateManager.Instance.isSkin = false ;
		StateManager.Instance.isOptions = false;
        StateManager.Instance.isBuyConfirmed = false;
		Changed();
		if ( ! StateManager.Instance.isGameOver )
        {
			bool withLetters = (StateManager.Instance.mode == StateManager.PuzzleMode.word);
			activateWords(withLetters);
			powerups.showPowerUps();
			Time.timeScale = timeScaleGame;
		}
    }

	/// <summary>
	/// Freezes time and marks play as over. Changed then shows the game-over panel and saves state.
	/// </summary>
	public void noMoreMoves()
    {
		Time.timeScale = 0;
		StateManager.Instance.isGameOver = true;
		StateManager.Instance.isPlaying = false;
		Changed();
	}

	public void restart()
    {
		SoundManager.PlaySoundFX(tap);
		if( Time.realtimeSinceStartup - timeRestart < 1 ) {
			return ;
		}
		timeRestart = Time.realtimeSinceStartup ;
		StartCoroutine ( restartAnim() );
	}
	/// <summary>
	/// Unlike restart and quitting, this has no repeat-tap guard. The dialog calls restartNow or
	/// restartCanceled.
	/// </summary>
	public void askForRestart() {
		SoundManager.PlaySoundFX(tap);
		Debug.Log ( "modalWindowAreyousure shown" );
		StateManager.Instance.isDialogAreYouSure = true;
        areyousure.SetDialog("do you want to restart the current game ?", restartNow, restartCanceled);
		Changed ();

	}
	/// <summary>
	/// Removes the success light if there is one. It then unpauses and calls startPlaying(false),
	/// which starts the level at once without the tutorial.
	/// </summary>
	public void restartNow(){
		GameObject SuccessLight = GameObject.Find ("SuccessLight") ;
		if ( SuccessLight ) {
			Destroy ( SuccessLight ) ;
		}
		StateManager.Instance.isPaused = false ;
		startPlaying ( false );
	}
	public void restartCanceled(){
		Debug.Log ( "quitCanceled" );
		StateManager.Instance.isDialogAreYouSure = false;
		Changed ();
	}
	/// <summary>
	/// Hides the puzzle and plays the exit effect, then restarts after one scaled second.
	/// </summary>
	IEnumerator restartAnim() {
	
		puzzGenerator.hideAll ();
		managerEffects.exitLevel();
		yield return new WaitForSeconds ( 1 );
		restartNow ();
	}

	/// <summary>
	/// Adds this session's scaled play time to the total time spent before resetting; stop calls
	/// startTime neither here nor later, so the stamp from startGame is the one used.
	/// </summary>
	public void stop()
    {
		SoundManager.PlaySoundFX(tap);
		Time.timeScale = timeScaleGame;
		puzzGenerator.hideAll ();
		StateManager.Instance.resetAll ();
		StateManager.Instance.isHighScore = false;
		StateManager.Instance.timeSpent +=  Time.time  - startTime;
		Changed();
	}

	public void pickDifficulty()
    {
        StateManager.Instance.isGoingToLevelSelect = true;
		Changed();
    }
    public int currentLevel()
    {
        return StateManager.Instance.currentLevel;
    }

	public void options()
	{
		StateManager.Instance.isOptions = true;
		Changed ();
	}
    
    /// <summary>
    /// Every modal is always hidden. The in-game and letters panels stay up only while playing
    /// without the dialog. Pause stays only while paused with no overlay. Game over stays only
    /// while an end flag is set and neither the buy panel nor the dialog is up. As a result, a
    /// modal such as the thanks window can keep the pause panel visible behind it.
    /// </summary>
    private void hideAllPanels()
    {

        Activate(panelBuyMoreHints, false);
        Activate(panelShareForMoreHints, false);
        Activate(panelViral, false);
        Activate(modalWindowthanksYourPowerUpsAreNowLoaded, false);
        Activate(panelNewRank, false);
        Activate(modalWindowAreyousure, false);
        Activate(modalDemoFinished, false);
        if (!StateManager.Instance.IsPlaying() || StateManager.Instance.isDialogAreYouSure )
        {
            Activate(panelInGame, false);
            Activate(panelLetters, false);
        }
        if (!StateManager.Instance.isPaused || StateManager.Instance.isOptions || StateManager.Instance.isSkin || StateManager.Instance.isBuyMoreHint || StateManager.Instance.isDialogAreYouSure )
        {
            Activate(panelPause, false);
        }
        if ((!StateManager.Instance.isGameOver && !StateManager.Instance.isEndLevel &&!StateManager.Instance.isTimeOut ) || ( StateManager.Instance.isBuyMoreHint || StateManager.Instance.isDialogAreYouSure ) )
        {
            Activate(panelGameOver, false);
        }
    }
    /// <summary>
    /// Shows whichever on or off button matches each saved setting, then replays the current track
    /// so a music change takes effect.
    /// </summary>
    public void initAudio()
    {

        if (StateManager.Instance.musicOn)
        {
            btnAudioOn.SetActive(true);
            btnAudioOff.SetActive(false);
        }
        else
        {
            btnAudioOn.SetActive(false);
            btnAudioOff.SetActive(true);
        }
        if (StateManager.Instance.effectOn)
        {
            btnEffectOn.SetActive(true);
            btnEffectOff.SetActive(false);
        }
        else
        {
            btnEffectOn.SetActive(false);
            btnEffectOff.SetActive(true);
        }
		SoundManager.PlayMusic ( currentMusic );

	}
    public void switchAudio()
    {
		SoundManager.PlaySoundFX(tap);
        StateManager.Instance.musicOn = ! StateManager.Instance.musicOn;
		initAudio();
    }
    public void switchEffect()
    {
		SoundManager.PlaySoundFX(tap);
        StateManager.Instance.effectOn = ! StateManager.Instance.effectOn;
        initAudio();
    }

	public void backOptions(){
		SoundManager.PlaySoundFX(tap);
		StateManager.Instance.isOptions = false;
		Changed ();
	}
	
	/// <summary>
	/// A power-up whose count is 0 has its in-game counter and the counter's parent hidden. The
	/// pause labels always show the number, including 0. Every call also saves state.
	/// </summary>
	public void processIAP()
    {
        if (StateManager.Instance.availableMagnets > 0)
        {
            labelMagnets.text = "" + StateManager.Instance.availableMagnets;
            labelMagnets.transform.parent.gameObject.SetActive(true);
        } else {
            labelMagnets.text = string.Empty ;
			labelMagnets.transform.parent.gameObject.SetActive(false);
        }
        if (StateManager.Instance.availableStatics > 0)
        {
            labelStatics.text = "" + StateManager.Instance.availableStatics;
            labelStatics.transform.parent.gameObject.SetActive(true);
        } else {
            labelStatics.text = string.Empty ;
			labelStatics.transform.parent.gameObject.SetActive(false);
        }
        if (StateManager.Instance.availableSpaceship > 0)
        {
            labelSpaceship.text = "" + StateManager.Instance.availableSpaceship;
            labelSpaceship.transform.parent.gameObject.SetActive(true);
        } else {
            labelSpaceship.text = string.Empty ;
            labelSpaceship.transform.parent.gameObject.SetActive(false);
        }




		labelPauseMagnets.text = "" + StateManager.Instance.availableMagnets;
		labelPauseStatics.text = "" + StateManager.Instance.availableStatics;
		labelPauseSpaceship.text = "" + StateManager.Instance.availableSpaceship;

        StateManager.Instance.saveState();
		
	}
    /// <summary>
    /// Hides panels first so exactly one primary panel ends up shown, apart from what hideAllPanels
    /// deliberately keeps.
    /// </summary>
    private void showPanel(GameObject panel)
    {
		hideAllPanels ();
        Activate(panel, true);
    }
    /// <summary>
    /// Sets the active flag on the object and, recursively, on every descendant. Plain SetActive
    /// would leave the children's own flags as they were.
    /// </summary>
    public void Activate(GameObject g, bool b)
    {
        g.SetActive(b);
        for (int i = 0; i < g.transform.childCount; i++)
        {
            Activate(g.transform.GetChild(i).gameObject, b);
        }
    }
    /// <summary>
    /// A help effect counts as finished five real seconds after powerups.timeLastHelp, and
    /// completion is not tested while it runs. The isEndLevel check makes success run only once per
    /// level.
    /// </summary>
    public void checkIfFinished()
    {
        if ((Time.realtimeSinceStartup - powerups.timeLastHelp) > 5)
        {
            powerups.isHelping = false;
        }
        if (powerups.isHelping == false)
        {
            if( puzzGenerator == null ) {
                puzzGenerator = gameObject.GetComponent<PuzzleGenerate> ();
            }
            if (!StateManager.Instance.isEndLevel && puzzGenerator != null && puzzGenerator.isSuccess())
            {
                StateManager.Instance.isEndLevel = true;
				puzzGenerator.success();
				success();
            }
        }
    }
	public void activateWords(bool isActive)
    {
		Debug.Log ("activateWords = " + isActive );
		Activate(panelLetters, isActive);
	}
}
