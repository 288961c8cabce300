/*
 * Each frame maps the scroll pane's horizontal clip offset to one of the pane's children and
 * selects it. The previous child snaps back to its rest scale, and the new one plays its scale
 * tween and swipe sound. The unlock panel shows only for a locked galaxy. Once the offset holds
 * still for over 0.1 s, the label lists the planets left to clear. moveTo scrolls to a galaxy
 * number, and child names must parse as integers.
 */
using UnityEngine;

// Detect when the pane has been moved to the next galaxy
// then proceed to select the galaxy (play sound, scale it up and update its unlock conditions)
public class LevelSelectUniverseOnFinished : MonoBehaviour
{
	public GameObject panelUnlockConditions;
	UILabel labelUnlockConditions;
	
	private Vector3 scaleInit = new Vector3(0.6f, 0.6f, 0.6f);
	
	public MoveSkyboxOnDrag skyboxMover;
	GameObject[] galaxies;
	
	AudioClip swipe;
	
	/// <summary>
	/// Holds the selected child's parsed name minus one; it stays -1 until the first selection,
	/// which keeps the idle branch off.
	/// </summary>
	private int previous = -1;
	UIPanel scrollview;
	
	GameObject previousSprite;
	
	public PuzzleManagerLevelSelect manager;
	
	private float lastTime;
	private float previousX;

	void selectGalaxy (GameObject galaxy)
	{
		// Update calls this on every frame the pane moves; returning for the same galaxy stops the
		// tween and sound from replaying.
		if (previousSprite == galaxy)
			return;
		
		// reset the previous one
		TweenScale tw;
		
		if (previousSprite != null)
		{
			tw = previousSprite.GetComponent<TweenScale>(); 
			tw.ResetToBeginning();
			tw.enabled = false;
            previousSprite.transform.localScale = scaleInit;
		}
		
		int number = int.Parse(galaxy.name);
				
		tw = galaxy.GetComponent<TweenScale>();
		tw.enabled = true;
		tw.PlayForward();
        SoundManager.PlaySoundFX(swipe,1);
				
		changeValues(number);
				
		// change the previous galaxy
		previousSprite = galaxy;
	}

	public void moveTo (int galaxy)
	{
		// Galaxy 1 sits at 0 and galaxy 3 at -544, one 272-unit step per galaxy.
		float posX = -(galaxy-1f) * 272f;
		
		Vector3 pos = Vector3.zero;
		
		// MoveRelative is relative to where the pane is now.
		pos.x = posX - transform.localPosition.x;
		
		UIScrollView uisv = GetComponent<UIScrollView>();
		
		if (uisv)
			uisv.MoveRelative(pos);
	}

	public void changeValues (int number)
	{
		if (StateManager.Instance.isGalaxyUnlocked(number))
		{
			panelUnlockConditions.SetActive(false);
		}
		else
		{
			panelUnlockConditions.SetActive(true);
		}
	}

	// Use this for initialization
	void Start ()
	{
		int cpt = 0;
		
		labelUnlockConditions = panelUnlockConditions.GetComponent<UILabel>();
		
		galaxies = new GameObject[transform.childCount];
		foreach (Transform t in transform)
		{
			galaxies[cpt] = t.gameObject;
            galaxies[cpt].transform.localScale = scaleInit;
			cpt++;
		}
		
		scrollview = GetComponent<UIPanel>();
		
		swipe = manager.swipe;
	}

	// Update is called once per frame
	void Update ()
	{
		float currentX = scrollview.clipOffset.x;
		if (previous > 0 && currentX == previousX)
		{
			// Real time ignores Time.timeScale; the empty-text test fills the label only once per
			// stop.
			if ((Time.realtimeSinceStartup - lastTime > 0.1f) && labelUnlockConditions.text.Length == 0)
			{
				int planetsLeft = StateManager.Instance.getTotalPlanetNumber(previous - 1) - StateManager.Instance.getTopLevelCleared(previous - 1);
				labelUnlockConditions.text = "Finish " + planetsLeft + " planets\nin galaxy " + previous + "\nto unlock";
			}

			return;
		}
		else
		{
			labelUnlockConditions.text = string.Empty;
		}

		GameObject currentGalaxy = null;
		int index = 0;
		// 340 + 272*(current-1)
		for (int cpt = 0 ; cpt < galaxies.Length ; cpt++)
		{
			// Galaxy i covers offsets below 340 + 272*i: an offset of 700 passes bounds 340 and
			// 612 and stops at 884, giving index 2.
			int bound = 340 + cpt * 272;
			if (currentX < bound)
			{
				index = cpt;
				currentGalaxy = galaxies[index];
				break;
			}
		}
		
		// Offsets at or past the last bound match no loop step, so they clamp to the last child.
		if (currentX >= 340 + (galaxies.Length-1)*272)
		{
			index = galaxies.Length - 1;
			currentGalaxy = galaxies[index];
		}
		
		// if found
		if (currentGalaxy != null)
		{
			selectGalaxy(currentGalaxy);
			previous = int.Parse(currentGalaxy.name) - 1;
		}

		// An offset of 2788 turns the skybox a full 360 degrees.
		skyboxMover.moveAngle (currentX * 360f / 2788f);
		previousX = currentX;
		lastTime = Time.realtimeSinceStartup;
	}
}
