/*
 * Sets up the big-ship scene: it spawns a hidden spaceship and smoke effect, loads saved state,
 * points an orthographic camera at the scene, picks a random skybox and music track, and has
 * PuzzleGenerate play the big-ship animation for a fixed galaxy. Control runs Start, Changed,
 * startPlaying, startGame and then the createShips coroutine. The shared StateManager instance
 * carries the playing flag, seed, galaxy, level and sound toggles, and its state is saved on quit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG;
using System;

public class PuzzleBigShip : MonoBehaviour {

	public GameObject spaceshipPrefab;
	public GameObject whiteSmokePrefab;
	public Texture empty_Texture;
	public Texture star_Texture;
	public AudioClip audioTimeLimit;
	public AudioClip musicTimeLimited, applause, leveldone,newpuzzle;
	public AudioClip tap, done, fail, spark, magnet,magnetUsed,staticUsed,spaceshipUsed, reward, flyingAway;
	public AudioClip rotateDone, rotateFail;
	public AudioClip timeHints;
	public AudioClip finishedHints;
	public AudioClip collisionSound;
	public AudioClip motorBurning;
	public AudioClip flashFadeIn;

	public float ChallengeDisplayTime = 5;
	private float timeScaleGame;
	private float timeLeft;

	public Material [] skyboxes;
	public AudioClip[] musics;
	public Material whiteMaterial;
	public Camera mainCamera;
	private int moveLeft;
	private Vector3 camerapos_demo;
	public float timePlayed;


	private MonetizationManager social;
	public PuzzleGenerate puzzGenerator;
	public GameObject ship, smoke;

	private Areyousure areyousure;
	private AudioClip currentMusic;
	private float timeNextLevel;

	private bool readyToPlay;

	
	void OnApplicationQuit ()
	{
		StateManager.Instance.saveState();
	}

	// Use this for initialization
	void Start ()
	{
		mainCamera = Camera.main;
		ship = Instantiate(spaceshipPrefab);
		smoke = Instantiate(whiteSmokePrefab);
		
		ship.SetActive(false);
		smoke.SetActive(false);


        // Uses wall-clock time, which timeScale does not affect, so the logged duration of Start
        // is real time.
        float startTime = Time.realtimeSinceStartup;

		StateManager.Instance.loadState ();
		StateManager.Instance.isPlaying = true;
		puzzGenerator = gameObject.GetComponent<PuzzleGenerate> ();
		

		timeScaleGame = 1.0f;
		Time.timeScale = timeScaleGame;

		Changed ();
		startPlaying (true);
		
		SoundManager.PlaySoundFX(flashFadeIn ,1f);

        startTime = Time.realtimeSinceStartup - startTime;
        Debug.Log("PuzzleBigShip Start took " + startTime);
	}

	void changeSkybox ()
	{
		RenderSettings.skybox = skyboxes [UnityEngine.Random.Range (0, skyboxes.Length)];
	}
	
	void changeMusic ()
	{
		changeMusic (UnityEngine.Random.Range (2, musics.Length));	// a partir de 2 sino el sonido de tiempo limite se usa en juegos normales
	}

	void changeMusic (int musicIndex)
	{

		// A positive time limit overrides the chosen index, so musicIndex only matters for untimed
		// play.
		if (timeLeft>0) {
			currentMusic = musicTimeLimited;
		} else {
			currentMusic = musics [musicIndex];
		}

		SoundManager.PlayMusic (currentMusic);
	}

	public void Changed ()
	{
		processIAP ();
		initAudio ();
	}

	public void updateSocial ()
	{
	}

	private void startPlaying (bool withTutorial)
	{
		mainCamera.orthographic = true;
		mainCamera.transform.position = new Vector3 (-0.5f,  0, -25f);
		puzzGenerator.orthoGraphicSize = 5;

		readyToPlay = false;
		Time.timeScale = timeScaleGame;
		StateManager.Instance.resetAll ();
		
		// Must be read before changeMusic, which picks the time-limit track from this value.
		timeLeft = PuzzleProgression.getTimeLimit ();
	
		changeSkybox ();

		changeMusic ();
		
		startGame ();
	}
	
	public void startGame ()
	{
		

		StateManager.Instance.isPlaying = true;


		Changed ();

		// Seeding from saved state makes later Random calls repeat the same sequence for the same
		// seed; the skybox and music were already drawn before this point.
		UnityEngine.Random.seed = StateManager.Instance.GetSeed ();

		StartCoroutine (createShips ());
	}
	
	IEnumerator createShips ()
	{
		// Galaxy 7 and level 0 are written to the shared state before the animation is built from
		// that galaxy.
		StateManager.Instance.currentGalaxy = 7;
		StateManager.Instance.currentLevel = 0;
		
		// The body runs once because of the break; the coroutine then waits one frame and ends.
		while (true) {		
			
			puzzGenerator.makeBigShipAnimation (StateManager.Instance.currentGalaxy);

			break;
		}
		yield return null;
	}

	void hideAllPanels ()
	{
	
	}
	
	public void initAudio ()
	{
		SoundManager.PlayMusic (currentMusic);
	}


	public void switchAudio ()
	{
		SoundManager.PlaySoundFX(tap ,1f);
		StateManager.Instance.musicOn = !StateManager.Instance.musicOn;
		// Plays the current track again after the toggle, and switchEffect does the same.
		initAudio ();		
	}

	public void switchEffect ()
	{
		SoundManager.PlaySoundFX(tap ,1f);
		StateManager.Instance.effectOn = !StateManager.Instance.effectOn;
		initAudio ();		
	}

	public void processIAP ()
	{
	}
	void showPanel (GameObject panel)
	{
		hideAllPanels();
		Activate (panel, true);
	}

	/// <summary>
	/// Recurses depth-first and sets every descendant too, e.g. a panel with two children and one
	/// grandchild gets four SetActive calls.
	/// </summary>
	public void Activate (GameObject g, bool b) {
	    g.SetActive(b);
	    for (int i=0; i<g.transform.childCount; i++) {
		    Activate(g.transform.GetChild(i).gameObject, b);
	    } 
	}

}
