/*
 * Keeps one level's result as medals (0–3), two 0/1 bonus flags, best time and best surviving
 * cargo. The LevelObject constructor rates a finished run. Stored and new results are merged field
 * by field, with larger counts and the smaller time winning, and the differences give merit counts
 * and the list of newly earned awards. Results persist as the '%'-separated string from
 * ToPrefString and are read back by the string constructor, so both must keep the same field
 * order.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

// Holder for level score necessities

// Medals: 0 - 3
// Best time: int.MaxValue - x
// Best cargo: 0 - x

public class LevelScore {
	/// <summary>
	/// bestTime starts at int.MaxValue so any real run beats it under Min.
	/// </summary>
	public int medalsCompleted,
		smugglersRunAchieved,
		visaCardAchieved,
		bestAliveCargo,
		bestTime = int.MaxValue;
	
// ==================
// Constructors	
// ==================

	public LevelScore()
	{
		Reset();
	}
	
	public LevelScore( int _medalsCompleted
	                  ,int _smugglersRunAchieved
	                  ,int _visaCardAchieved
	                  ,int _bestTime
	                  ,int _bestAliveCargo )
	{
		medalsCompleted = _medalsCompleted;
		smugglersRunAchieved = _smugglersRunAchieved;
		visaCardAchieved = _visaCardAchieved;
		bestTime = _bestTime;
		bestAliveCargo = _bestAliveCargo;
	}
	
	public LevelScore( LevelScore score )
	{
		medalsCompleted = score.medalsCompleted;
		smugglersRunAchieved = score.smugglersRunAchieved;
		visaCardAchieved = score.visaCardAchieved;
		bestTime = score.bestTime;
		bestAliveCargo = score.bestAliveCargo;
	}
	
	/// <summary>
	/// An empty string gives the reset defaults; otherwise at least five integer pieces are
	/// required, and the empty sixth piece left by the trailing '%' is ignored.
	/// </summary>
	public LevelScore( string pref )
	{
		if ( pref == string.Empty )
		{
			Reset();
			return;
		}
		
		string[] scoreParams = pref.Split('%');
		
		medalsCompleted = int.Parse(scoreParams[0]);
		smugglersRunAchieved = int.Parse(scoreParams[1]);
		visaCardAchieved = int.Parse(scoreParams[2]);
		bestTime = int.Parse(scoreParams[3]);
		bestAliveCargo = int.Parse(scoreParams[4]);
	}
	
	// Compute scores from completing a level
	public LevelScore( LevelObject level, int levelTime, int aliveCargo )
	{
		bestTime = levelTime;
		bestAliveCargo = aliveCargo;
		
		medalsCompleted = 0;
		
		// Thresholds are scaled by 100 to the run's time units, and tiers are tried from gold
		// down, so the first tier whose time and cargo limits both hold wins. With GoldTime 30 and
		// GoldCargo 5, time 2950 with 5 cargo gives 3, but with 4 cargo it falls through to
		// silver.
		if ( bestTime <= (level.GoldTime * 100) && bestAliveCargo >= level.GoldCargo )
			medalsCompleted = 3;
		else if ( bestTime <= (level.SilverTime * 100) && bestAliveCargo >= level.SilverCargo )
			medalsCompleted = 2;
		else if ( bestTime <= (level.BronzeTime * 100) && bestAliveCargo >= level.BronzeCargo )
			medalsCompleted = 1;
		
		smugglersRunAchieved = bestTime <= (level.SmugglerTime * 100) && bestAliveCargo >= level.SmugglerCargo ? 1 : 0;
		// The visa card depends on cargo alone.
		visaCardAchieved = bestAliveCargo >= level.VisaCargo ? 1 : 0;
	}

// ==================
// Save/Load helper functions
// ==================
	
	public string ToPrefString()
	{
		StringBuilder sb = new StringBuilder();
			
		// Every field, the last included, is followed by '%', e.g. "3%1%0%2950%5%".
		sb.Append(medalsCompleted.ToString() + '%');
		sb.Append(smugglersRunAchieved.ToString() + '%');
		sb.Append(visaCardAchieved.ToString() + '%');
		sb.Append(bestTime.ToString() + '%');
		sb.Append(bestAliveCargo.ToString() + '%');
		
		return sb.ToString();
	}
	
	public override string ToString()
	{
		return ToPrefString();
	}
	
	// Mend the score so that we only save the scores improved upon
	public void AmendWithBetterScores( LevelScore scores )
	{
		// A worse run never lowers a stored value, and a reset score's int.MaxValue time gives way
		// to any real time.
		medalsCompleted = Mathf.Max(medalsCompleted, scores.medalsCompleted);
		smugglersRunAchieved = Mathf.Max(smugglersRunAchieved, scores.smugglersRunAchieved);
		visaCardAchieved = Mathf.Max(visaCardAchieved, scores.visaCardAchieved);
		bestTime = Mathf.Min(bestTime, scores.bestTime);
		bestAliveCargo = Mathf.Max(bestAliveCargo, scores.bestAliveCargo);
	}

// ==================
// Public static functions
// ==================
	
	// Get the best score for each element in each of two scores
	public static LevelScore GetBestLevelScore(LevelScore scores1, LevelScore scores2)
	{
		LevelScore resultScore = new LevelScore();
		
		resultScore.medalsCompleted = Mathf.Max(scores1.medalsCompleted, scores2.medalsCompleted);
		resultScore.smugglersRunAchieved = Mathf.Max(scores1.smugglersRunAchieved, scores2.smugglersRunAchieved);
		resultScore.visaCardAchieved = Mathf.Max(scores1.visaCardAchieved, scores2.visaCardAchieved);
		resultScore.bestTime = Mathf.Min(scores1.bestTime, scores2.bestTime);
		resultScore.bestAliveCargo = Mathf.Max(scores1.bestAliveCargo, scores2.bestAliveCargo);
		
		return resultScore;
	}
	
	// Calculate merits for new score achievements
	public static int CalculateNewMerits(LevelScore oldScores, LevelScore newScores)
	{
		// Only gains count: medals going from 1 to 3 plus a newly set smuggler flag gives 2 + 1 +
		// 0 = 3, and a drop adds 0, never a negative amount.
		return Mathf.Max(newScores.medalsCompleted - oldScores.medalsCompleted, 0)
			 + Mathf.Max(newScores.smugglersRunAchieved - oldScores.smugglersRunAchieved, 0)
			 + Mathf.Max(newScores.visaCardAchieved - oldScores.visaCardAchieved, 0);
	}
	
	// Return a dictionary of only the newly achieved scores
	public static Dictionary<string, float> GetNewScoreDictionary(LevelScore oldScores, LevelScore newScores)
	{
		Dictionary<string, float> newScoresDictionary = new Dictionary<string, float>(7);
		
		// Every tier newly passed gets a key, e.g. going from 1 to 3 adds silver and gold, while
		// no change or a drop adds none. Medal and flag entries hold 0; only time and cargo hold
		// values.
		if (newScores.medalsCompleted - oldScores.medalsCompleted == 1)
		{
			if ( newScores.medalsCompleted == 1 )
				newScoresDictionary.Add("bronzeMedal", 0);
			else if ( newScores.medalsCompleted == 2 )
				newScoresDictionary.Add("silverMedal", 0);
			else if ( newScores.medalsCompleted == 3 )
				newScoresDictionary.Add("goldMedal", 0);
		}
		else if (newScores.medalsCompleted - oldScores.medalsCompleted == 2)
		{
			if ( newScores.medalsCompleted == 2 )
			{
				newScoresDictionary.Add("bronzeMedal", 0);
				newScoresDictionary.Add("silverMedal", 0);
			}
			else if ( newScores.medalsCompleted == 3 )
			{
				newScoresDictionary.Add("silverMedal", 0);
				newScoresDictionary.Add("goldMedal", 0);
			}
		} 
		else if (newScores.medalsCompleted - oldScores.medalsCompleted == 3)
		{
			newScoresDictionary.Add("bronzeMedal", 0);
			newScoresDictionary.Add("silverMedal", 0);
			newScoresDictionary.Add("goldMedal", 0);
		}
		
		if ( newScores.smugglersRunAchieved > oldScores.smugglersRunAchieved)
			newScoresDictionary.Add("smugglersRun", 0);
		
		if (newScores.visaCardAchieved > oldScores.visaCardAchieved)
			newScoresDictionary.Add("visaCard", 0);
		
		// The time is divided by 100 back to the level's time unit, e.g. 2950 becomes 29.5.
		if (newScores.bestTime < oldScores.bestTime)
			newScoresDictionary.Add("bestTime", newScores.bestTime / 100f);
		
		if (newScores.bestAliveCargo > oldScores.bestAliveCargo)
			newScoresDictionary.Add("bestAliveCargo", newScores.bestAliveCargo);
		
		// Special case for tutorial
		if (GameController.levelObj != null)
		{
			// The tutorial medal is added only if a TutorialEndGameHandler is in the scene and
			// reports that the tutorial was not completed when it began.
			if (GameController.levelObj.Name == "Tutorial")
			{
				TutorialEndGameHandler thandler = Object.FindObjectOfType(typeof(TutorialEndGameHandler)) as TutorialEndGameHandler;
				if (thandler != null && !thandler.tutorialCompletedAtStart)
				{
					newScoresDictionary.Add("tutorialMedal", 0);
				}
			}
		}
		
		return newScoresDictionary;
	}
	
// ==================
// Public helper functions
// ==================

	public void Reset()
	{
		medalsCompleted = 0;
		smugglersRunAchieved = 0;
		visaCardAchieved = 0;
		bestTime = int.MaxValue;
		bestAliveCargo = 0;
	}
	
}
