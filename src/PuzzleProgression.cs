/*
 * Static rules for level setup and scoring: difficulty per galaxy, item rewards after a puzzle, a
 * star rating from an energy score, and board dimensions per galaxy and level. Energy comes from
 * StateManager's timePlayed and movesDone, stars come from energy, and the star hint comes from
 * stars, so all three change together.
 */
using UnityEngine;

public class PuzzleProgression
{
	/// <summary>
	/// Only galaxies 1 to 9 are handled; any other number leaves both ref values as passed in.
	/// </summary>
	public static void progression(int galaxynumber, ref float difficulty, ref string difficultyText)
	{
		switch (galaxynumber)
		{
		case 1: //planet 1;
			difficulty=0.03f;
			difficultyText="Difficulty: easy";
			break;
		case 2: //planet 2;
			difficulty=0.25f;
			difficultyText="Difficulty: not so easy";
			break;
		case 3:
			difficulty=0.25f;
			difficultyText="Difficulty: not so easy";
			break;
		case 4:
			difficulty=0.5f;
			difficultyText="Difficulty: medium";			
			break;
		case 5:
			difficulty=0.5f;
			difficultyText="Difficulty: medium";			
			break;
		case 6:
			difficulty=0.75f;
			difficultyText="Difficulty: complicated";
			break;
		case 7:
			difficulty=0.75f;
			difficultyText="Difficulty: complicated";
			break;
		case 8:
			difficulty=0.95f;
			difficultyText="Difficulty: hard";
			break;
		case 9:
			difficulty=1f;
			difficultyText="Difficulty: very hard";
			break;
		}
	}
	
	public static int[] attributeItems(bool isNewRank, ref bool isFirstPuzzle, bool isLastInGalaxy, bool isPuzzleOfTheDay)
	{
		// items
		int[] item = new int[3];
		
		// give nothing
		item[0]=0;
		item[1]=0;
		item[2]=0;

		int maxMagnets=6;
		int maxStatics=4;
		int maxMoves=2;
		
		if(isPuzzleOfTheDay)
		{
			// decide what gift gets based on its chance to get it....
			int perc = Random.Range(0, 100);
			if(perc <= 74)
			{
				// first range
				item[0]=Random.Range(1, maxMagnets);
			}else if((perc>=75) && (perc<=94))
			{
				// second range
				item[1]=Random.Range(1, maxStatics);
			}else{
				// third range
				item[2]=Random.Range(1, maxMoves);
			}
		}
		else if(isNewRank || isLastInGalaxy)
		{
			// A new rank or the last puzzle in a galaxy always yields exactly 1 move.
			item[2]=Random.Range(1, maxMoves);
		}else {
			// give something down randomly
			if(StateManager.Instance.currentLevel == 0)
			{
				//give something
				item[0]=3;
				isFirstPuzzle=true;
			}else if(StateManager.Instance.currentLevel==1){
				//extra items
				item[1]=Random.Range(1, maxStatics);
			}else if(StateManager.Instance.currentLevel==3){
				//extra moves
				item[2]=Random.Range(1, maxMoves);
			}else if(StateManager.Instance.currentLevel==5){
				//extra items
				item[1]=Random.Range(1, maxStatics);
			}else if(StateManager.Instance.currentLevel==9){
				item[0]=Random.Range(1, maxMagnets);
			}else if(StateManager.Instance.currentLevel==15){
				item[1]=Random.Range(1, maxStatics);
			}				
		}
		
		return item;
	}
	
	public static string whyNotMoreStars()
	{
		int stars = calculateStars();
		
		// The hint depends only on the star count; zero or three stars return an empty string.
		if(stars==1)
			return ". Finish with energy > 5 for 2 stars. ";
		else if(stars==2)
			return ". Finish with energy > 8 for 3 stars. ";
		else
			return string.Empty;
	}
	
	public static float calculateEnergy()
	{
		float distractedTimePercentage=StateManager.Instance.timePlayed*(1.0f/60.0f);
		
		// timePlayed / 60 below 0.5 is ignored. E.g. timePlayed 120 and movesDone 20 give 2.0, so
		// energy = 10 - 1 - 2 = 7; the result can go negative.
		if(distractedTimePercentage < 0.5f)
			distractedTimePercentage=0.0f;
		
		float result = 10.0f - distractedTimePercentage/2.0f-StateManager.Instance.movesDone/10.0f;
		
		return result;
	}
	
	public static int calculateStars()
	{
		int stars=0;
		
		float energy=PuzzleProgression.calculateEnergy();
		
		// Truncated before comparing: 8.9 becomes 8 and earns 2 stars, 9.0 earns 3, and 0.5 earns
		// 1 through the untruncated check. Zero or negative energy earns 0.
		int energyInt = (int)energy;
		
		if(energyInt > 8)
			stars=3;
		else if(energyInt > 4)
			stars=2;
		else if(energy > 0)
			stars=1;

		return stars;
	}

	public static float getTimeLimit()
	{
		return -1;
	}

	/// <summary>
	/// Board size from lev and base s: level 0 is s×s, 1 is (s+1)², 2 to 10 default to (s+1)×s, 11
	/// to 20 to (s+1)², and above 20 to (s+2)². The listed levels override these defaults, e.g. s =
	/// 5 at level 8 gives 8×8.
	/// </summary>
	private static PuzzleFeatures createGalaxyProgression(int lev, int s)
	{
		PuzzleFeatures puzzleResult = new PuzzleFeatures();
		if(lev == 0) // tutorial
		{
			puzzleResult.size_x=s;
			puzzleResult.size_y=s;
		}else if(lev == 1){
			puzzleResult.size_x=s+1;
			puzzleResult.size_y=s+1;
		}else if (lev <= 10){
			puzzleResult.size_x=s+1;
			puzzleResult.size_y=s;
			
			if(lev == 3)
			{
				puzzleResult.size_x=s+3;
				puzzleResult.size_y=s+2;
			}
			if(lev == 4)
			{
				puzzleResult.size_x=s+1;
				puzzleResult.size_y=s+1;
			}
			if(lev == 6)
			{
				puzzleResult.size_x=s+3;
				puzzleResult.size_y=s+1;
			}
			if(lev == 8)
			{
				puzzleResult.size_x=s+3;
				puzzleResult.size_y=s+3;
			}
			if(lev == 10)
			{
				puzzleResult.size_x=s+1;
				puzzleResult.size_y=s+3;
			}							
		}else if (lev <= 20){
			puzzleResult.size_x=s+1;
			puzzleResult.size_y=s+1;
			
			if(lev == 11)
			{
				puzzleResult.size_x=s+2;
				puzzleResult.size_y=s+3;
			}
			if(lev == 13)
			{
				puzzleResult.size_x=s+3;
				puzzleResult.size_y=s+2;
			}
			if(lev == 14)
			{
				puzzleResult.size_x=s+3;
				puzzleResult.size_y=s+1;
			}
			if(lev == 16)
			{
				puzzleResult.size_x=s+1;
				puzzleResult.size_y=s+2;
			}
			if(lev == 17)
			{
				puzzleResult.size_x=s+1;
				puzzleResult.size_y=s+3;
			}							
			
		}else{
			puzzleResult.size_x=s+2;
			puzzleResult.size_y=s+2;
			
			if(lev == 21)
			{
				puzzleResult.size_x=s+3;
				puzzleResult.size_y=s+3;
			}
			if(lev == 23)
			{
				puzzleResult.size_x=s+2;
				puzzleResult.size_y=s+4;
			}
			if(lev == 24)
			{
				puzzleResult.size_x=s+3;
				puzzleResult.size_y=s+2;
			}
			if(lev == 27)
			{
				puzzleResult.size_x=s+2;
				puzzleResult.size_y=s+3;
			}
			if(lev == 26)
			{
				puzzleResult.size_x=s+4;
				puzzleResult.size_y=s+2;
			}
			if(lev == 33)
			{
				puzzleResult.size_x=s+4;
				puzzleResult.size_y=s+4;
			}
		}
		
		// Both sides are capped at 13, e.g. s = 12 at level 33 would give 16, which becomes 13.
		if(puzzleResult.size_x > 13)
			puzzleResult.size_x = 13;
		if(puzzleResult.size_y > 13)
			puzzleResult.size_y = 13;
		
		return puzzleResult;
	}
	
	public static PuzzleFeatures galaxyProgressionFromShip(int galaxy)
	{
		PuzzleFeatures puzzleResult = new PuzzleFeatures();
	
		// Galaxy 1 gives ceil(3.5) = 4 per side, and galaxy 4 gives 5.
		puzzleResult.size_x= Mathf.CeilToInt((3 + galaxy * 0.50f));
		puzzleResult.size_y= Mathf.CeilToInt((3 + galaxy * 0.50f));
		
		return puzzleResult;
	}

	public static PuzzleFeatures galaxyProgression(int galaxy, int level)
	{
		int size=0;
		
		// Both modes use galaxy + 3 as the base, e.g. galaxy 2 gives s = 5.
		if(StateManager.Instance.mode==StateManager.PuzzleMode.word)
		{
			size = galaxy+3;
		}else{
			size = galaxy+3;
		}
		
		return createGalaxyProgression(level, size);
	}
}
