/*
 * Builds the end-of-level screen for both a time-out and a won puzzle, driving PuzzleManager's
 * labels, sprites and sounds and recording results in StateManager. init must run first, since it
 * copies every UI reference from the PuzzleManager on the same GameObject. A time-out runs
 * WaitAndFinishTimeOut, which awards one or two hints as a consolation. A win calls success, which
 * starts the WaitAndFinishSuccess coroutine: piece animation, stars, rank panel, times, rewards,
 * then saving state. The reward helpers add items to StateManager and then call
 * manager.processIAP.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class PuzzleGameOver : MonoBehaviour 
{
	/// <summary>
	/// Sprite names for the reward icon, chosen in rewardMessage by which kind of item was granted.
	/// </summary>
	private const string spriteNameMagnet = "33";
	private const string spriteNameStatic = "64";
	private const string spriteNameSpaceship = "111";
    
    private PuzzleManager manager;
    private PuzzleGenerate puzzGenerator; 
	private ManagerEffects managerEffects; 

    private UITexture             textureGameOverPlanet;
    private UILabel labelGameOverTitle;
    private UILabel labelGameOverTime;
    private UILabel labelExtraReward;
    private UILabel labelCongrats;
    private UILabel labelRewardedPowerupNumber;
    private UISprite spriteRewardedItems;
    private UILabel labelMagnets;
    private UILabel labelStatics;
    private UILabel labelSpaceship;
    private UILabel labelStarTitle;
    private UILabel labelStar;
    private GameObject spriteStar1;
    private GameObject spriteStar2;
    private GameObject spriteStar3;
    private Texture empty_Texture;
    private Texture star_Texture;
    private Camera mainCamera;

    /// <summary>
    /// One entry is picked at random each time showCongratsMessage(true) runs.
    /// </summary>
    string [] congratsMessage = new string[] {"You win!", "Congrats", "Well done", "Bravo", "Hip, hip, hooray!", "Compliments", "Nice one", "That’s the way", "Good thinking", "You’re a genius", "Kudos", "Laurels", "Respect"};
	// Use this for initialization
    public void init()
    {
        // Every field below is read from this PuzzleManager, so the other methods fail with null
        // references until init has run.
        manager = this.gameObject.GetComponent<PuzzleManager>();
        managerEffects = GetComponent<ManagerEffects>();
        puzzGenerator = this.GetComponent<PuzzleGenerate>();
        labelGameOverTitle = manager.labelGameOverTitle;
        labelGameOverTime = manager.labelGameOverTime;
        labelExtraReward = manager.labelExtraReward;
        labelCongrats = manager.labelCongrats;
        spriteRewardedItems = manager.spriteRewardedItems;
        labelRewardedPowerupNumber = manager.labelRewardedPowerupNumber;

        labelMagnets = manager.labelMagnets;
        labelStatics = manager.labelStatics;
        labelSpaceship = manager.labelSpaceship;
        labelStarTitle = manager.labelStarTitle;
        labelStar = manager.labelStar;
        spriteStar1 = manager.spriteStar1;
        spriteStar2 = manager.spriteStar2;
        spriteStar3 = manager.spriteStar3;
        empty_Texture = manager.empty_Texture;
        star_Texture = manager.star_Texture;
        textureGameOverPlanet = manager.textureGameOverPlanet;
        mainCamera = manager.mainCamera;
    }

	/// <summary>
	/// Callers must start this as a coroutine. All the work runs before the final one-second wait,
	/// so the coroutine only ends one second after the screen is set up.
	/// </summary>
	public IEnumerator WaitAndFinishTimeOut(float timePlayed)
	{
        SoundManager.PlaySoundFX(manager.gameOverClip, 1.0f);
		// Levels are stored zero-based and shown one-based, so level index 0 appears as "Planet
		// 1". planetNames keeps the zero-based index.
		int currLevel = StateManager.Instance.currentLevel+1;
		labelGameOverTitle.text = "Planet " + currLevel + " " + StateManager.Instance.planetNames[StateManager.Instance.currentLevel] + "\nOut of energy!";

		labelGameOverTime.text = String.Empty;
		labelExtraReward.text = String.Empty;

        StateManager.Instance.timeSpent +=timePlayed;
		// isTimeOut is set before attributeHintsTimeOut runs, so rewardMessage picks the
		// "Consolation prize" wording.
		StateManager.Instance.isTimeOut = true;
		StateManager.Instance.isPlaying = false;
		manager.Changed();

        manager.buttonNext.SetActive(false);
        labelStarTitle.gameObject.SetActive(false);
        labelStar.gameObject.SetActive(false);
      
        managerEffects.showTimeOut(labelGameOverTime, 
                           labelExtraReward,
                           labelGameOverTitle,
                           spriteStar1, 
                           spriteStar2, 
                           spriteStar3, 
                           "icon_star",
                           "empty_star");

		// Adds the consolation hints and writes the reward line under the title.
		attributeHintsTimeOut();
        
        

		yield return new WaitForSeconds(1);
	}

    /// <summary>
    /// Passing true plays the sounds, shows a random message and plays its tweens forward. Passing
    /// false resets the tweens to their start before hiding the label, so the next show replays the
    /// same motion.
    /// </summary>
    public void showCongratsMessage(bool show)
    {
        if (show)
        {
            SoundManager.PlaySoundFX(manager.applause, 1.0f);
            SoundManager.PlaySoundFX(manager.leveldone, 1.0f);
            if (labelCongrats)
            {
                // The int overload of Random.Range excludes its upper bound, so every index from 0
                // to Length-1 can be drawn.
                labelCongrats.text = congratsMessage[UnityEngine.Random.Range(0, congratsMessage.Length)];
                labelCongrats.transform.gameObject.SetActive(true);
                TweenPosition tweenPos = labelCongrats.GetComponent<TweenPosition>();
                if (tweenPos)
                {
                    tweenPos.PlayForward();
                }
                TweenScale tweenScale = labelCongrats.GetComponent<TweenScale>();
                if (tweenScale)
                {
                    tweenScale.PlayForward();
                }
            }
        }
        else
        {
            if (labelCongrats)
            {
                TweenPosition tweenPos = labelCongrats.GetComponent<TweenPosition>();
                if(tweenPos)
                {
                    tweenPos.ResetToBeginning();
                }
                TweenScale tweenScale = labelCongrats.GetComponent<TweenScale>();
                if (tweenScale)
                {
                    tweenScale.ResetToBeginning();
                }
                labelCongrats.transform.gameObject.SetActive(false);
            }
        }
    }
	public void success(float timePlayed)
	{    
		// The three hint counters are cleared and hidden while the solved board lights up.
		labelMagnets.text = String.Empty;
		labelMagnets.transform.parent.gameObject.SetActive(false);
		labelStatics.text = String.Empty;
		labelStatics.transform.parent.gameObject.SetActive(false);
		labelSpaceship.text = String.Empty;
		labelSpaceship.transform.parent.gameObject.SetActive(false);

		managerEffects.lightItUp(puzzGenerator.frame,puzzGenerator.shapes,puzzGenerator.statics);
        showCongratsMessage(true);

		// Everything after the light-up, congratulations and sounds happens in the coroutine, so
		// success itself returns at once.
		StartCoroutine(WaitAndFinishSuccess(timePlayed));
	}

	private IEnumerator WaitAndFinishSuccess(float timePlayed)
	{
		// stars is one flat array with maxNbLevels slots per galaxy. For example, level 2 of
		// galaxy 1 reads slot 2 + maxNbLevels.
		bool isFirstTimeGoSoFar =  0 == StateManager.Instance.stars[StateManager.Instance.currentLevel + StateManager.maxNbLevels * StateManager.Instance.currentGalaxy];
		int currLevel = StateManager.Instance.currentLevel+1;
		yield return new WaitForSeconds(3);
        showCongratsMessage(false);
        manager.hideTopBar();
		// currLevel is one-based, so the planet is last in its galaxy when it equals the galaxy's
		// planet count.
		bool isLastInGalaxy = currLevel == StateManager.Instance.getTotalPlanetNumber(StateManager.Instance.currentGalaxy);
        
		// The puzzle of the day and word mode skip the piece-move, galaxy sparkle and zoom
		// sequence and go straight to hideAll.
		if (!StateManager.Instance.isPuzzleOfTheDay && StateManager.Instance.mode != StateManager.PuzzleMode.word)
		{
            float timeBigShipAnimation = 2f;
			List<GameObject> shapesToMove = 
            	puzzGenerator.makeMoveOnePieceAnimation(StateManager.Instance.currentGalaxy, StateManager.Instance.currentLevel, timeBigShipAnimation);
            yield return new WaitForSeconds(timeBigShipAnimation);
            ManagerEffects.RemoveGlow(shapesToMove);
			SoundManager.PlaySoundFX(manager.done, 1.0f);
			yield return new WaitForSeconds(.3f);
            SoundManager.PlaySoundFX(manager.newpuzzle, 1.0f);
            SoundManager.PlaySoundFX(manager.applause, 1.0f);
			float totalDelay = 0;
			
            if (isLastInGalaxy)
            {
				SoundManager.PlaySoundFX(manager.energyUp, 1.0f);
				// About 1.66 seconds of sparks are spread over the shapes. With 10 shapes each
				// gets 0.166 s, so totalDelay reaches 1.66 and the zoom below gets 3 − 1.66 = 1.34
				// s.
				float delay = 1.66f/manager.puzzGenerator.shapes.Count;
				int intervalCounter = 0;
                foreach(var shape in manager.puzzGenerator.shapes)
                {
                    SoundManager.PlaySoundFX(manager.crackSparks, 1.0f);
                    foreach(Transform t in shape.transform)
                    {
                        var hitWhite = Instantiate(manager.powerups.smallHitWhiteCPrefab) as GameObject;
                        hitWhite.transform.parent = t;
                        hitWhite.transform.localPosition = Vector3.zero;
                        hitWhite.transform.localScale =  .01f*Vector3.one;
                    }
                    // When the per-shape delay is shorter than one frame at 30 fps, the chain
                    // waits only on some iterations, picked by intervalCounter. Each iteration
                    // that does not wait adds 1/60 s to totalDelay instead.
                    if (delay >= 1.0f/30)
                    {
					    yield return new WaitForSeconds(delay);
					    totalDelay += delay;
                    }
                    else if (delay >= 1.0f/2/30 &&  intervalCounter%2 == 0)
                    {
					    yield return new WaitForSeconds(delay);
					    totalDelay += delay;					    
                    }
                    else if (delay >= 1.0f/3/30 && intervalCounter%3 == 0)
                    {
					    yield return new WaitForSeconds(delay);
					    totalDelay += delay;					    
                    }
                    else if (delay >= 1.0f/4/30 && intervalCounter%4 == 0)
                    {
					    yield return new WaitForSeconds(delay);
					    totalDelay += delay;					    
                    }
                    else if (delay >= 1.0f/5/30 && intervalCounter%5 == 0)
                    {
					    yield return new WaitForSeconds(delay);
					    totalDelay += delay;					    
                    }
                    else
                        totalDelay += 1.0f/60;
                        
					intervalCounter++;
                    
                }
			}

	        // The zoom and the wait share the same 3 − totalDelay length, so the sparkle and the
	        // zoom together take about three seconds.
	        puzzGenerator.zoomIn(1f, 3f-totalDelay);
			yield return new WaitForSeconds(3f-totalDelay);
		}

		puzzGenerator.hideAll();

        bool isNewRank = false;
		// num_star, newStars and heldStars are all read before doSuccess records the win. newStars
		// therefore compares against the stars stored for this level before this win.
		int num_star = PuzzleProgression.calculateStars();
      	int newStars = num_star - StateManager.Instance.getStars();
		int heldStars = StateManager.Instance.unlockedStars();
		if (!StateManager.Instance.isPuzzleOfTheDay)
		{
			// Recorded before the rank is asked, so the win that reaches a rank shows it, and a win
			// that clears nothing new never does.
			bool clearsNew = StateManager.Instance.getTopLevelCleared(StateManager.Instance.currentGalaxy) <= StateManager.Instance.currentLevel;
			StateManager.Instance.doSuccess(timePlayed, num_star);
			isNewRank = clearsNew && StateManager.Instance.isNewRank();
			if (isNewRank)
			{
                showNewRankPanel();
                yield return new WaitForSeconds(4);
                hideNewRankPanel();
			}
		}
		SoundManager.PlaySoundFX(manager.flyingAway, 1.0f);

		// Splits seconds into minutes and seconds. For example, 125.4 s gives min 2.09 and sec
		// 5.4, shown as "02:05".
		float min = timePlayed*1f/60;
		float sec = (min-(int)min)*60;
		if (StateManager.Instance.isPuzzleOfTheDay)
		{
            labelGameOverTitle.text = "Puzzle of the day. DONE!";
			textureGameOverPlanet.mainTexture = null;			
		}
		else if (isLastInGalaxy)
		{
			int currGalax = StateManager.Instance.currentGalaxy+1;
            labelGameOverTitle.text = "Galaxy " + currGalax + " " + StateManager.Instance.galaxyNames[StateManager.Instance.currentGalaxy] + " DONE!";
			textureGameOverPlanet.mainTexture = null;			
		}
		else
		{
            // Only reached when the planet is not last in its galaxy, so currentLevel+1 names the
            // following planet.
            labelGameOverTitle.text = "Next planet is " + StateManager.Instance.planetNames[StateManager.Instance.currentLevel+1];
			if (StateManager.Instance.planetMaterials != null && StateManager.Instance.currentLevel+1 < StateManager.Instance.planetMaterials.Length)
			{
				textureGameOverPlanet.mainTexture = StateManager.Instance.planetTextures[StateManager.Instance.currentLevel+1];
				TweenPosition tweenPlanet = textureGameOverPlanet.gameObject.GetComponent<TweenPosition>();
				if (tweenPlanet != null)
				{
					// Playing, resetting and playing again restarts the planet's slide-in from its
					// first frame, even if it ran on an earlier win.
					tweenPlanet.PlayForward();
					tweenPlanet.ResetToBeginning();
					tweenPlanet.PlayForward();
				}
			}
			else
			{
				textureGameOverPlanet.mainTexture = null;
			}
		}
		// A value above zero means a best time is already stored. A lower timePlayed replaces it.
		// With no stored time, this run becomes the best, and the why-not-more-stars hint is added
		// when fewer than three stars were earned.
		float pbTime = StateManager.Instance.getBestTime();
		// The puzzle of the day shows its time and keeps no best time.
		if (StateManager.Instance.isPuzzleOfTheDay)
		{
			labelGameOverTime.text = "Time: "+((int)min).ToString("00")+":"+((int)sec).ToString("00");
		}
		else if (pbTime > 0)
		{
			float pbmin = pbTime*1f/60;
			float pbsec = (pbmin-(int)pbmin)*60;
			if (timePlayed < pbTime)
			{
				labelGameOverTime.text = "Time: "+((int)min).ToString("00")+":"+((int)sec).ToString("00")+" Congratulations!\nNew personal best."; 
				StateManager.Instance.setBestTime(timePlayed);
			}
			else
			{
				labelGameOverTime.text = "Time: "+((int)min).ToString("00")+":"+((int)sec).ToString("00")+"\nPersonal best:" +((int)pbmin).ToString("00")+":"+((int)pbsec).ToString("00");
			}
		}
		else
		{
			labelGameOverTime.text = "Time: "+((int)min).ToString("00")+":"+((int)sec).ToString("00")+string.Empty;
			if (num_star < 3)
			{
				labelGameOverTime.text += PuzzleProgression.whyNotMoreStars();
			}
			StateManager.Instance.setBestTime(timePlayed);
		}
        
		// The end-of-level flag is set before manager.Changed() is called.
		StateManager.Instance.isEndLevel = true;
		manager.Changed();
       
		if (StateManager.Instance.isPuzzleOfTheDay)
		{
			labelStarTitle.text = String.Empty;
			labelStar.text = String.Empty;
		}
		else
		{
			labelStarTitle.text = "Collected Stars:";
			labelStar.text = String.Empty+heldStars;
		}

		// Rewards are granted and labelled before showGameOver animates the labels.
		attributeItems(isNewRank, isLastInGalaxy, StateManager.Instance.isPuzzleOfTheDay);

		mainCamera.orthographic = false;
		mainCamera.fieldOfView = 25f;
		managerEffects.showGameOver(
									labelStar, 
									labelGameOverTime, 
									labelExtraReward,
									labelGameOverTitle,  
									labelStarTitle,  
									spriteStar1, 
									spriteStar2, 
									spriteStar3, 
									num_star,
									newStars,
									"icon_star",
									"empty_star");
        ManagerEffects.addSpaceship(manager.ship, manager.smoke, Camera.main.gameObject);

		SoundManager.PlaySoundFXAsLoop(manager.motorBurning, 0.4f);
        
		// Called after the rewards, the best time and the end-level flag have all been set on
		// StateManager.
		StateManager.Instance.saveState();

		yield return new WaitForSeconds(4);
		bool isShowAd = false;
		// buyMoreItems runs only when showAd returns true, four seconds after the result screen
		// appears.
		isShowAd = MonetizationManager.showAd();
		if (isShowAd)
			manager.buyMoreItems();
    }

    /// <summary>
    /// The panel has children named "SpriteRank 0" to "SpriteRank 16". Ranks are one-based, so
    /// GetRank 3 gives rankIndex 2: sprites 0 to 2 tween to white, and sprite 2 also pulses from
    /// gray and gets a spark effect.
    /// </summary>
    private void showNewRankPanel()
    {
        manager.Activate(manager.panelNewRank, true);
        manager.UpdateStatus();
        var rankIndex = StateManager.Instance.GetRank()-1;
        for(int i = 0 ; i < 17; i++)
        {
            var rankChildName = "SpriteRank " + i;
            var child = manager.panelNewRank.transform.FindChild(rankChildName);
            if (i <= rankIndex)
            {
                var tween = child.GetComponent<TweenColor>();
                if (tween != null)
                {
                    tween.to = Color.white;
                    if (i == rankIndex)
                    {
                        tween.from = Color.gray;
                        tween.style = UITweener.Style.PingPong;

                        var hitWhite = Instantiate(manager.powerups.smallHitWhiteCPrefab) as GameObject;
                        hitWhite.transform.parent = child;
                        hitWhite.transform.localPosition = Vector3.zero;
                        hitWhite.transform.localScale =  .01f*Vector3.one;
                    }
                }
            }
        }
    }

    private void hideNewRankPanel()
    {
        manager.Activate(manager.panelNewRank, false);
    }

	/// <summary>
	/// Writes the reward line and shows one icon with the total count. For example, 2 statics and 1
	/// magnet show "+3" with the magnet icon, because magnets are checked first. A total of zero
	/// hides the icon and count and clears the text.
	/// </summary>
	private void rewardMessage(bool isFirstPuzzle, bool isNewRank, bool isLastInGalaxy, bool isPuzzleOfTheDay, int nbstatics, int nbmagnets, int nbspaceships)
	{
		int totalRewarded = nbmagnets + nbstatics + nbspaceships;
		if (totalRewarded == 0)
		{
			labelExtraReward.text = String.Empty;
			spriteRewardedItems.gameObject.SetActive(false);
			labelRewardedPowerupNumber.gameObject.SetActive(false);
			return;
		}
		spriteRewardedItems.gameObject.SetActive(true);
		labelRewardedPowerupNumber.gameObject.SetActive(true);
		labelRewardedPowerupNumber.text = "+"+totalRewarded;

		// The prefix follows a fixed priority: time-out, new rank, daily, first puzzle, galaxy
		// done, then the generic wording.
		if (StateManager.Instance.isTimeOut)
		{
			labelExtraReward.text = "Consolation prize: ";
		}
		else if (isNewRank)
		{
			labelExtraReward.text = "New rank reward: ";
		}
		else if (isPuzzleOfTheDay)
		{
			labelExtraReward.text = "Daily reward: ";
		}
		else if (isFirstPuzzle)
		{
			labelExtraReward.text = "1st puzzle reward: ";
		}
		else if (isLastInGalaxy)
		{
			labelExtraReward.text = "Galaxy done reward: ";
		}
		else
		{
			labelExtraReward.text = "Extra reward: ";
		}

		if (nbmagnets > 0)
		{
			spriteRewardedItems.spriteName = spriteNameMagnet;
		}
		else if (nbstatics > 0)
		{
			spriteRewardedItems.spriteName = spriteNameStatic;
		}
		else if (nbspaceships > 0)
		{
			spriteRewardedItems.spriteName = spriteNameSpaceship;
		}

	}
	private void attributeHintsTimeOut()
	{
		// Slots are statics, magnets and spaceships, in the order rewardMessage and the Add calls
		// expect.
		int[] items = new int[3];

        // Range(0,2) yields 0 or 1, and Range(1,3) yields 1 or 2. A time-out therefore grants one
        // or two of either statics or magnets, and never spaceships.
        int randomHint = UnityEngine.Random.Range(0,2);
        switch (randomHint)
        {
            case 0:
            items[0] += UnityEngine.Random.Range(1,3); 
            break;
            case 1:
            items[1] += UnityEngine.Random.Range(1,3); 
            break;
        }
		rewardMessage(false, false, false, false, items[0], items[1], items[2]);
		StateManager.Instance.AddStatics(items[0]);
		StateManager.Instance.AddMagnets(items[1]);
		StateManager.Instance.AddSpaceship(items[2]);
        manager.processIAP();
	}
	
	private void attributeItems(bool isNewRank, bool isLastInGalaxy, bool isPuzzleOfTheDay)
	{              
		bool isFirstPuzzle = false;
		var items = new int[3];
        // Day key such as 20240131, built from local time. The daily puzzle pays out at most once
        // per day. Other modes always pay out and leave the key alone.
        int today = int.Parse(System.DateTime.Now.ToString("yyyyMMdd"));
        if (StateManager.Instance.lastPuzzleOfTheDay != today || !isPuzzleOfTheDay)
        {
		    // PuzzleProgression sets isFirstPuzzle through the ref parameter, and that value
		    // chooses the first-puzzle wording in rewardMessage.
		    items = PuzzleProgression.attributeItems(isNewRank, ref isFirstPuzzle, isLastInGalaxy, isPuzzleOfTheDay);
        }
        // A second daily puzzle on the same day leaves items all zero, so rewardMessage hides the
        // reward and nothing is added.
        if (isPuzzleOfTheDay)
            StateManager.Instance.lastPuzzleOfTheDay = today;
		rewardMessage(isFirstPuzzle, isNewRank, isLastInGalaxy, isPuzzleOfTheDay, items[0], items[1], items[2]);
		StateManager.Instance.AddStatics(items[0]);
		StateManager.Instance.AddMagnets(items[1]);
		StateManager.Instance.AddSpaceship(items[2]);

        manager.processIAP();
	}
}
