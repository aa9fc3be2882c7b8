/*
 * Stores a level's unlock state and high score in PlayerPrefs under keys built from levelNumber,
 * and caches the unlock state in Unlocked.
 */
using UnityEngine;

[System.Serializable]
public class Level
{
	public string levelName;
	public int levelNumber;
	public bool completed;
	public bool loaded; //for persist data

	private bool _unlocked;

	public bool Unlocked
	{
		get{ return _unlocked;}
	}

	public void UnlockLevel()
	{
		PlayerPrefs.SetInt("Level" + levelNumber + "Unlocked", 28);
		_unlocked = true;
		Debug.Log("LEVEL " + levelNumber + " unlocked!");
	}

	public void CheckUserPrefForUnlock()
	{
		if(PlayerPrefs.HasKey("Level" + levelNumber + "Unlocked"))
		{
			// A key holding any other value leaves _unlocked as it was; only a missing key clears
			// it.
			if(PlayerPrefs.GetInt("Level" + levelNumber + "Unlocked") == 28)
				_unlocked = true;
		}
		else
			_unlocked = false;
	}

	public int GetHighScore()
	{
		if(!PlayerPrefs.HasKey("Level" + levelNumber + "Highscore"))
			PlayerPrefs.SetInt("Level" + levelNumber + "Highscore", 0);

		return PlayerPrefs.GetInt("Level" + levelNumber + "Highscore");
	}

	public void SetHighScore(int NewHighScore)
	{
		// Overwrites the stored score without comparing it to the old one.
		PlayerPrefs.SetInt("Level" + levelNumber + "Highscore", NewHighScore);
	}

}
