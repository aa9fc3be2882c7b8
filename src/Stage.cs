using UnityEngine;

/// <summary>
/// Per-stage tuning, read elsewhere. Time is in seconds.
/// </summary>
[System.Serializable]
public class Stage 
{
	//time in seconds
	public float Time;
	//general
	public float ScrollSpeed;

	//middle path stuff
	public int MinCarLength;
	public int MaxCarLength;
	public int MaxRowHeight;
	public int GapFrequency;
	public int GapLength;
	public int BoxScorePoints;


	//individual car prefabs for cars behind
	public GameObject Car1_Back;
	
	//platforms that the player can walk on
	public GameObject Car1_Middle;

	//something on top of platform that the player doesnt interact with
	public GameObject Car1_Front;

	//boxes on the street for tricks or avoiding

	public GameObject BoxPrefab;


}
