/*
 * Runs a looping showcase of random word puzzles. Start clears any leftovers and launches
 * manageDemo, which checks every 0.3 seconds and idles until playDemo sets isPlayingDemo. While
 * the demo is playing, it builds a puzzle with introMakeShape whenever no frame exists. Once
 * countActiveShapes equals countTotalShapes, it lights the pieces, shows a flash and clears
 * everything with introDestroyAll so the next pass builds a new puzzle. The frame, shapes, statics
 * and lettersPanel it uses come from PuzzleGenerate.
 */
using UnityEngine;
using System.Collections;

public class PuzzleGenerateDemoWords : PuzzleGenerate {

	public bool isPlayingDemo = false;

	private ManagerEffects managerEffects;
	private PuzzleManagerLevelSelect manager;
	private Vector3 positionFrame;

	public GameObject prefabHitElectricAir;
	public AudioClip swish;
	public AudioClip newpuzzle;
	public AudioClip crack;

	//INIT////////////////////////////////////////////////////////////////////
	
	// Use this for initialization
	void Start () {
        manager = this.GetComponent<PuzzleManagerLevelSelect>();
		managerEffects = this.GetComponent<ManagerEffects>();
        setSkin();
        introDestroyAll();
        StartCoroutine("manageDemo");
	}

    void Destroy() {
        StopCoroutine("manageDemo");
    }

	void Update () {
	
	}
	
	//INTRO DEMO////////////////////////////////////////////////////////////////

	IEnumerator manageDemo() {

        float time = 3.5f;
        
		while(true) {
		
			if(isPlayingDemo) {
				if(!frame) {
		     		// The returned fly-in duration is reused below as the pause before the flash.
		     		time = introMakeShape();
				} else {
			
					lettersPanel.gameObject.SetActive(true);
			
					int opened = countActiveShapes();
			
					// The flash sequence only starts once every shape counts as active; until then
					// the loop keeps checking.
					if(opened == countTotalShapes()) {
					
						yield return new WaitForSeconds(time);
						
						SoundManager.PlaySoundFX(newpuzzle, 1);
					
						GameObject flash = Instantiate(
							this.prefabHitElectricAir,
							getCenterOfFrame() + new Vector3(0, 0, -5),
							Quaternion.identity
						) as GameObject;
						// The flash is spawned hidden, 5 units in front of the frame centre, and
						// shown 0.1 s after lightItUp starts.
						flash.SetActive(false);
						
						managerEffects.lightItUp(frame, shapes, statics);
						
						yield return new WaitForSeconds(0.1f);
						flash.SetActive(true);
						
						SoundManager.PlaySoundFX(swish, 1);

                        yield return new WaitForSeconds(3.3f);

						Destroy(flash);

						// If stopDemo is called during the 3.3 s wait, the finished puzzle stays
						// on screen.
						if (isPlayingDemo) {
							introDestroyAll();
						}
					}
				}
			}
	
			yield return new WaitForSeconds( 0.3f );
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
		ClearChildren(lettersPanel.gameObject);
		
		for(int i=shapes.Count-1; i>=0; i--)
			Destroy(shapes[i]);
		for(int i=statics.Count-1; i>=0; i--)
			Destroy(statics[i]);
		
		Destroy(frame);
		shapes.Clear();
	}
	
	public float introMakeShape()
	{
		mainCamera = Camera.main;
		
		// Integer Random.Range excludes the upper bound, so each side is 4 to 7 cells.
		int size_x = UnityEngine.Random.Range(4, 8);
		int size_y = Random.Range(4, 8);
		
		reset();
		
		makePuzzle(size_x, size_y, true, true, true);
		
		int numero = 1;
		
		// Caps the shape search; a 5 by 6 grid allows 8 * 9 = 72 tries.
		int tentatives = (size_x+3)*(size_y+3);
		
		int[] origin;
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
			tentatives--;
		}
		while(origin != null && tentatives>0);
		
		mergeSmallShapes();
		

		positionFrame = Camera.main.ViewportToWorldPoint(new Vector3( 0.65f, 0.5f, 0 ));
		positionFrame.x = 0;
        positionFrame.z = 0;
		
		Vector3 stepFrame = getPositionInFrame();
		
		frame.transform.position += positionFrame;
		
		float time = Random.Range(2.0f, 4.0f);
		
		foreach(GameObject s in shapes) {
			s.transform.position = positionFrame + stepFrame;
			s.transform.rotation = Quaternion.identity;
			
			foreach( Transform trans in s.transform ) {
				trans.localScale = 0.9f * trans.localScale;
				fixTextureUV(trans.GetComponent<Renderer>().material);
			}
			
			float alpha = Random.Range(0.0f, 359.0f);
			float beta = Random.Range(0.0f, 6.28f);
			// Each shape starts on a circle of radius 20 at angle beta (beta 1.57 gives about (0,
			// 20, 5)) and eases into its placed position after a delay of up to 0.5 s.
			iTween.MoveFrom(
				s,
				iTween.Hash(
					"x", Mathf.Cos(beta) * 20,
					"y", Mathf.Sin(beta) * 20,
					"z", 5f,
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
		
		StartCoroutine(this.AddToTilesProgressively(true));	
		
		return time;
	}
}
