/*
 * Tracks challenge-mode progress and character unlocks in PlayerPrefs: "CurChal" holds the index
 * of the next challenge, "ChalMode" holds the on/off switch and "Char1" to "Char4" hold the unlock
 * flags. Start fills in missing keys and loads the unlocks. When the saved index is inside the
 * challenges array and the mode is on, it also picks that challenge and shows its panel.
 * CheckForChallengeSuccess compares the current challenge against live GameManager or SpawnManager
 * values and, on success, raises OnChallengeCompleted and advances the saved index. GetPercentages
 * turns that index into progress between character unlock thresholds.
 */
using UnityEngine;

public class ChallengeManager : Singleton<ChallengeManager> 
{
	public Challenge[] challanges;
	public int[] characterUnlockNr;

	/// <summary>
	/// Start sets slot 0 to unlocked, and slots 1 to 4 mirror the "Char" keys.
	/// </summary>
	public bool[] unlockedCharacters = new bool[5];
	
	private Challenge _currentChallenge;

	// CHALLENGE MODE
	public delegate void ChallengeCompleted(int challengeNr);
	public static event ChallengeCompleted OnChallengeCompleted;

	public int CurrentChallenge
	{
		get
		{
			return PlayerPrefs.GetInt("CurChal");
		}
	}

	public bool ChallengeModeEnabled
	{
		get
		{
			// A missing key reads as 1, and any stored value other than 0 or 1 also counts as on.
			if(PlayerPrefs.GetInt("ChalMode", 1) == 1)
				return true;
			else if(PlayerPrefs.GetInt("ChalMode") == 0)
				return false;
			else
				return true; // in case it hs a weird number
		}
	}

	protected override void Start()
	{
		if(!PlayerPrefs.HasKey("CurChal"))
			PlayerPrefs.SetInt("CurChal", 0);
		if(!PlayerPrefs.HasKey("ChalMode"))
			PlayerPrefs.SetInt("ChalMode", 1);

		unlockedCharacters[0] = true;

		for(int i=1; i<= 4; i++)
		{
			if(!PlayerPrefs.HasKey("Char" + i.ToString()))
				PlayerPrefs.SetInt("Char" + i.ToString(), 0);
			else if(PlayerPrefs.GetInt("Char" + i.ToString()) == 1)
				unlockedCharacters[i] = true;
		}


		if(PlayerPrefs.GetInt("CurChal") < challanges.Length)
		{
				if(ChallengeModeEnabled)
				{
						_currentChallenge = challanges[PlayerPrefs.GetInt("CurChal")];
						GUIManager.Instance.ShowChallengePanel();
				}
		}
	}

	public void ToggleChallengeMode()
	{
		if(ChallengeModeEnabled)
		{
			// GameManager is told before the pref is written, so during that call
			// ChallengeModeEnabled still returns the old state.
			GameManager.Instance.ChallengeModeChanged(false);
			PlayerPrefs.SetInt("ChalMode",0);
		}
		else if(!ChallengeModeEnabled)
		{
			GameManager.Instance.ChallengeModeChanged(true);
			PlayerPrefs.SetInt("ChalMode",1);
		}

		GUIManager.Instance.UpdateSettingsToggles();
	}

	public void UnlockCharacter(int nr)
	{
		PlayerPrefs.SetInt("Char" + nr.ToString(),1);
		unlockedCharacters[nr] = true;
	}

	public float[] GetPercentages()
	{
		int playerPrefsChallenges = PlayerPrefs.GetInt("CurChal");
		float[] returnArray = new float[2];
		// Example for the later branch: with [0, 5, 10] and CurChal at 3, index 1 is the first
		// threshold above 3, giving [(3-1-0)/5, (3-0)/5] = [0.4, 0.6].
		for(int i=0; i<characterUnlockNr.Length; i++)
		{
			// Reaching an unlock after the first exactly gives [previous, 1]. With a list of
			// [0, 5, 10] and CurChal at 5, the result is [(5-1-0)/5, 1] = [0.8, 1].
			if(i > 0 && characterUnlockNr[i] == playerPrefsChallenges)
			{
				float returnPrevious = (float)(playerPrefsChallenges-1-characterUnlockNr[i-1]) / (characterUnlockNr[i]-characterUnlockNr[i-1]); // letztes
				float returnNext = 1f;

				returnArray[0]= returnPrevious;
				returnArray[1]= returnNext;

				return returnArray;
			}
			else if(characterUnlockNr[i] > playerPrefsChallenges)
			{
				float returnPrevious = -1f;
				if(playerPrefsChallenges == 0)
					returnPrevious = 0f;
				else
					returnPrevious = (float)(playerPrefsChallenges-1-characterUnlockNr[i-1]) / (characterUnlockNr[i]-characterUnlockNr[i-1]); // letztes
				float returnNext = (float)(playerPrefsChallenges-characterUnlockNr[i-1]) / (characterUnlockNr[i]-characterUnlockNr[i-1]);

				returnArray[0]= returnPrevious;
				returnArray[1]= returnNext;
				return returnArray;
			}
		}
		// Getting here means no threshold after the first equalled CurChal and none lay above it,
		// so progress is reported as complete.
		returnArray[0] = 1f;
		returnArray[1] = 1f;
		return returnArray;
	}

	public string GetCurrentChallengeText()
	{
		// Needs _currentChallenge, which is set only in Start, and only when the saved index is in
		// range and challenge mode is on.
		return _currentChallenge.GetChallengeText();
	}

	public bool CheckForChallengeSuccess()
	{
		// Every case follows the same steps. This method does not move _currentChallenge to the
		// next entry; it only raises the saved "CurChal" index, which Start reads.
		switch(_currentChallenge.TypeOfChallenge)
		{
			
		case ChallengeType.GetPoints:
				if(GameManager.Instance.CurrentScore >= _currentChallenge.value)
				{
						// The event fires before CurChal goes up, so handlers get the index of the
						// challenge just finished.
						if(OnChallengeCompleted != null)
							OnChallengeCompleted(CurrentChallenge);
						PlayerPrefs.SetInt("CurChal", PlayerPrefs.GetInt("CurChal") + 1);
						return true;
				}
				else
						return false;
		
		case ChallengeType.DoTricks:
				if(GameManager.Instance.TricksPerformed >= _currentChallenge.value)
				{
						if(OnChallengeCompleted != null)
							OnChallengeCompleted(CurrentChallenge);
						PlayerPrefs.SetInt("CurChal", PlayerPrefs.GetInt("CurChal") + 1);
						return true;
				}
				else
						return false;
				
		case ChallengeType.GetCrashPoints:
				if(GameManager.Instance.BonusScore >= _currentChallenge.value)
				{
						if(OnChallengeCompleted != null)
							OnChallengeCompleted(CurrentChallenge);
						PlayerPrefs.SetInt("CurChal", PlayerPrefs.GetInt("CurChal") + 1);
						return true;
				}
				else
						return false;
			
		case ChallengeType.SkateMeters:
				if(GameManager.Instance.Distance >= _currentChallenge.value)
				{
						if(OnChallengeCompleted != null)
							OnChallengeCompleted(CurrentChallenge);
						PlayerPrefs.SetInt("CurChal", PlayerPrefs.GetInt("CurChal") + 1);
						return true;
				}
				else
						return false;
				
		case ChallengeType.GetStage:
				if(SpawnManager.Instance.CurrentStage >= _currentChallenge.value)
				{
						if(OnChallengeCompleted != null)
							OnChallengeCompleted(CurrentChallenge);
						PlayerPrefs.SetInt("CurChal", PlayerPrefs.GetInt("CurChal") + 1);
						return true;
				}
				else
				return false;
			
		default:
				Debug.LogError("Challenge Object has no challenge type!");
				return false;
		}
	}
}
