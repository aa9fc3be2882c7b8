/*
 * Moves a background strip left and snaps it back to its start after a set number of tile widths,
 * so it loops without end. On each SpawnManager stage change it swaps the child sprites to the
 * matching stage art, one at a time from the rightmost, with a delay before each swap. It
 * subscribes in OnEnable and unsubscribes in OnDisable, so the static event does not reach a
 * disabled strip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScrollScript : MonoBehaviour {

	public int ResetPositionOnTileNr;
	public float scrollFactor;
	private float startXPosition;
	private Vector3 offsetFromCamera;
	private tk2dSprite sprite;
	private float spriteLengthX;

	private Transform _myTransform;
	private GameManager _gm;
	private SpawnManager _sm;
	private Vector3 _vectorRight;

	private List<tk2dSprite> _spriteList = new List<tk2dSprite>();

	void OnEnable()
	{
		SpawnManager.OnStageChange += UpdateSprites;
	}

	void OnDisable()
	{
		SpawnManager.OnStageChange -= UpdateSprites;
	}

	void Awake()
	{
		foreach(tk2dSprite spr in GetComponentsInChildren<tk2dSprite>())
		{
			_spriteList.Add(spr);
		}
		_myTransform = transform;
		_gm = GameManager.Instance;
		_sm = SpawnManager.Instance;
		_vectorRight = Vector3.right;
	}

	// Use this for initialization
	void Start () {
		spriteLengthX = 0f;
		startXPosition = _myTransform.position.x;
		sprite = GetComponentInChildren<tk2dSprite>();
		// The tile width is twice the bounds extent. The swap coroutine replaces it with the width
		// of each sprite it changes.
		spriteLengthX = sprite.GetBounds().extents.x * 2;
	}
	
	// Update is called once per frame
	void Update () {

		// With start x 0, width 10 and ResetPositionOnTileNr 2, the strip snaps back once x is -20
		// or less. The snap comes before the move, so that frame's movement still applies.
		if(!_gm.GameOver)
		{
			//resetting position
			if(_myTransform.position.x <= startXPosition - (spriteLengthX) * ResetPositionOnTileNr)
				_myTransform.position = new Vector3(startXPosition, _myTransform.position.y, _myTransform.position.z);
				
			//moving position
			_myTransform.position -= _vectorRight * (Time.deltaTime * scrollFactor * _gm.ScrollSpeed);
		}
	}

	private void UpdateSprites()
	{
		if(_sm.CurrentStage == 2 || _sm.CurrentStage == 7)
		{
			if(name.Contains("Skyline"))
			{
				// On stages 2 and 7, skyline objects swap between these two factors, and any other
				// value is left unchanged.
				if(scrollFactor == 0.5f)
					scrollFactor = 0.4f;
				else if(scrollFactor == 0.4f)
					scrollFactor = 0.5f;
			}
		}

		StartCoroutine(SpriteUpdater());
	}

	private IEnumerator SpriteUpdater()
	{
		List<tk2dSprite> SpritesToChange = new List<tk2dSprite>(_spriteList);
		int currentStage = _sm.CurrentStage;
		int spriteStageNr = 0;
		// Stages above 4 count back down: stage 5 uses set 3, stage 6 uses set 2 and stage 7 uses
		// set 1.
		if(currentStage > 4) 
			spriteStageNr = 4 - (currentStage-4);
		else 
			spriteStageNr = currentStage;
		while(true)
		{
			if(SpritesToChange.Count == 0)
				break;
			
			tk2dSprite spriteToUpdate = GetLastUnchangedSprite(ref SpritesToChange);
			
			yield return new WaitForSeconds(_sm.TimeToChangeStageTile) ;
			
			string spriteName = spriteToUpdate.CurrentSprite.name;
			// Index 8 is the first character after "BG_Stage", so only a single-digit stage number
			// is read. For example, "BG_Stage3_Sky" at stage 6 becomes "BG_Stage2_Sky".
			int _spriteStage = int.Parse(spriteName.Substring(8, 1));
			string nextSpriteName = spriteName.Replace("BG_Stage" + _spriteStage, "BG_Stage" + spriteStageNr);
			
			spriteToUpdate.SetSprite(nextSpriteName);
			
			if(_sm.CurrentStage == 2 || _sm.CurrentStage == 7)
			{
				if(spriteToUpdate.name.Contains("Skyline"))
				{
					if(spriteToUpdate.SortingOrder == -12)
						spriteToUpdate.SortingOrder = -13;
					else if(spriteToUpdate.SortingOrder == -13)
						spriteToUpdate.SortingOrder = -12;
				}
			}

			spriteLengthX = spriteToUpdate.GetBounds().extents.x * 2.0f;
			SpritesToChange.Remove(spriteToUpdate);
		}
	}
	
	private tk2dSprite GetLastUnchangedSprite(ref List<tk2dSprite> SprToChange)
	{
		// Picks the rightmost sprite still waiting, so swaps run from right to left.
		tk2dSprite returnSpr = null;
		
		float maxX = -1000f;
		for(int i=0; i<SprToChange.Count; i++)
		{
			float Xpos = SprToChange[i].transform.position.x;
			if(Xpos > maxX)
			{
				maxX = Xpos;
				returnSpr = SprToChange[i];
			}
		}

		return returnSpr;
	}
}
