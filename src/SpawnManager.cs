/*
 * Runs the stage timer and builds the next block of cars from pooled parts. Stages advance on a
 * timer per stage, and each advance raises OnStageChange from stage 2 on. CreateNextCarBlock joins
 * parts by their child anchors "_BottomLeft", "_BottomRight" and "_TopLeft". It lays down an
 * optional gap, a back part, several middles and a front, then stacks columns of boxes on top.
 * Every part is spawned off-screen at (-1000, -1000) and then moved into place, and all values
 * come from Stages[_currentStage - 1], so ChangeToNextStage must have run at least once.
 */
using UnityEngine;
using PathologicalGames;

/// <summary>
/// This script will calculate and instantiate the next level part.
/// </summary>
public class SpawnManager : Singleton<SpawnManager>
{
	public Transform EnvironmentParentObject;
	public Transform PengFXPrefab;
    public GameObject BikePrefab; //prefab to set for later obstacles which where used as gaps and should now be drawn on screen
    public GameObject GapCar1Prefab; //prefab to set for later obstacles which where used as gaps and should now be drawn on screen
    public tk2dCamera tk2dCam;

    /// <summary>
    /// Stage n uses Stages[n - 1]; stage 0 means no stage has started yet.
    /// </summary>
    public Stage[] Stages;
	public float TimeToChangeStageTile;

    public delegate void ChangeStage();

    public static event ChangeStage OnStageChange;

	
	#region Private Parameters

	/// <summary>
	/// Starts at 0 and must be at most 0 for a gap to be rolled.
	/// </summary>
	private int _blockLengthCounter;
	private int _lastBlockHeight;
	private int _currentStage;
	/// <summary>
	/// Time.time of the last stage change; Update measures the current stage's duration from here.
	/// </summary>
	private float _lastStageChangeTime;
	private int _stageCount;

	#endregion

	public int CurrentStage {
		get {
			return _currentStage;
		}
	}
	public int StageCount {
		get {
			return _stageCount;
		}
	}


    private float blockWidth; //w/h != 2:1  here the width of the block is not a double to its height this is needed for a better scolling background

    #region Unity methods 

	private void Awake ()
	{
        // Horizontal gap unit: a gap of GapLength 3 spans 0.795 world units.
        blockWidth = 0.265f;

        _stageCount = Stages.Length;
		_blockLengthCounter = 0;
		_currentStage = 0;	
	}
	
    /// <summary>
    /// Empty override, so Singleton's Start does not assign the instance; Instance resolves it by
    /// lookup.
    /// </summary>
    protected override void Start()
    {

    }

    private void Update()
    {
		// Advances once stage 1 has begun, the current stage's Time has elapsed, the stage is
		// below 7 and the game is not over. Example: stage 2 with Time 20, entered at 30 s,
		// changes once Time.time passes 50.
		if (_currentStage > 0 && Time.time > _lastStageChangeTime + Stages[_currentStage-1].Time && _currentStage < 7 && 
			GameManager.Instance.GameOver == false) {
			ChangeToNextStage ();
		}
    }

	#endregion


	#region Car Block Functions

	/// <summary>
	/// currentCarFrontTransform is the front of the previous block; the new block starts at that
	/// part's "_BottomRight" anchor.
	/// </summary>
	public void CreateNextCarBlock(Transform currentCarFrontTransform)
	{
		// Each block gets its own parent carrying the movement and cleanup scripts, so all its
		// parts move and are removed together.
		GameObject carBlockParentObject = new GameObject ("CarInstance");
		carBlockParentObject.AddComponent<CarMovementScript>();
		carBlockParentObject.AddComponent<CarInstanceDestroy>();
		carBlockParentObject.transform.parent = EnvironmentParentObject;

        // search for carInstanceHolds -> front/middles car tile
        Transform carInstanceHolder = null;
        for (int i = 0; i < currentCarFrontTransform.childCount; i++)
        {
            // No break, so with several matching children the last one wins.
            if (currentCarFrontTransform.GetChild(i).name == "_BottomRight")
            {
               carInstanceHolder = currentCarFrontTransform.GetChild (i);
            }
        }
        if (carInstanceHolder == null) {
            Debug.LogError ("Could not find current block lower right anchor!");
        }

		Vector3 gapOffset;
		// The int overload excludes the maximum, so a gap is rolled with chance 1 in GapFrequency:
		// GapFrequency 4 gives 25%.
		if (Random.Range (0, Stages[_currentStage-1].GapFrequency) == 0 && _blockLengthCounter <= 0) {
            // set gap distance
            Vector3 _blockWidthBottomRightAnchor = Vector3.zero;
            Vector3 _blockWidthBottomLeftAnchor = Vector3.zero;

            // spawn gap parts
            if (Random.Range(0,2) == 0 && Stages[_currentStage-1].GapLength >= 1) {
                Transform bikeInstance;

                if (Random.Range(0, 2) == 0)
                {
                    bikeInstance = PoolManager.Pools["Pool"].Spawn(BikePrefab.transform, new Vector2(-1000, -1000), Quaternion.identity, EnvironmentParentObject);
                }
                else
                {
                    bikeInstance = PoolManager.Pools["Pool"].Spawn(GapCar1Prefab.transform, new Vector2(-1000, -1000), Quaternion.identity, EnvironmentParentObject);
                }

                // offset gap part downwards to align bottom of it to level
                for (int i = 0; i < bikeInstance.childCount; i++)
                {
                    if (bikeInstance.GetChild(i).name == "_BottomLeft")
                    {
                        // InverseTransformPoint gives the anchor in the part's local space;
                        // Vector3.zero doubles as "not found", so an anchor sitting exactly at the
                        // pivot reads as missing.
                        _blockWidthBottomLeftAnchor = bikeInstance.InverseTransformPoint(bikeInstance.transform.GetChild(i).position);
                    }
                }
                if (_blockWidthBottomLeftAnchor == Vector3.zero)
                {
                    Debug.LogError("Could not find current block offset anchor bottom left of bike!");
                }

					// offset gap part towards left side of corridor to center gap part
				for (int i = 0; i < bikeInstance.childCount; i++)
				{
					if (bikeInstance.GetChild(i).name == "_BottomRight")
					{
						_blockWidthBottomRightAnchor =bikeInstance.InverseTransformPoint( bikeInstance.transform.GetChild (i).position);
					}
				}
				if (_blockWidthBottomRightAnchor == Vector3.zero)
				{
					Debug.LogError("Could not find current block offset anchor bottom right of bike!");
				}

				if (carInstanceHolder != null && _blockWidthBottomLeftAnchor != Vector3.zero)
				{
					// World anchor minus local offset puts the filler's bottom-left on the
					// previous front's bottom-right; the cast to Vector2 drops z.
					Vector2 gapOffset1 = carInstanceHolder.position - _blockWidthBottomLeftAnchor;
					bikeInstance.position = gapOffset1;
				}

				// The gap spans GapLength units plus the filler's local right edge, so the next
				// back part starts past the filler.
				gapOffset = Vector3.right * blockWidth * Stages [_currentStage - 1].GapLength +new Vector3(_blockWidthBottomRightAnchor.x,0f, 0f);
            }
            else
            {
                // Without a filler the gap is only GapLength × blockWidth wide.
                gapOffset = Vector3.right * blockWidth * Stages [_currentStage - 1].GapLength;
            }            
		} else {
			gapOffset = Vector3.zero;
		}

		Transform carInstanceBack = PoolManager.Pools["Pool"].Spawn (Stages[_currentStage-1].Car1_Back.transform, new Vector2(-1000, -1000), Quaternion.identity, carBlockParentObject.transform);
		
		
        Vector3 _blockWidthBottomLeftAnchor1 = Vector3.zero;
        // offset back part of car to move it to the right
		for (int i = 0; i < carInstanceBack.childCount; i++) {
			if (carInstanceBack.GetChild (i).name == "_BottomLeft") {
				_blockWidthBottomLeftAnchor1 = carInstanceBack.InverseTransformPoint (carInstanceBack.GetChild (i).position);
			}
		}
		if (_blockWidthBottomLeftAnchor1 == Vector3.zero) {
			Debug.LogError ("Could not find current block offset anchor bottom left!");
		}

        if (carInstanceHolder != null && _blockWidthBottomLeftAnchor1 != Vector3.zero) {
			Vector2 gapOffset1 = carInstanceHolder.position - _blockWidthBottomLeftAnchor1;
            // gapOffset is zero when no gap was rolled, so the back part then joins the previous
            // front directly.
            gapOffset1 += (Vector2) gapOffset;
            carInstanceBack.position = gapOffset1;
        }
		
		Transform lastInstance = carInstanceBack;

		// Max is exclusive: Min 2 and Max 5 give 2, 3 or 4 middle parts.
		int carLength = Random.Range (Stages [_currentStage - 1].MinCarLength, Stages [_currentStage - 1].MaxCarLength);
		for (int i = 0; i < carLength; i++) {
			Transform carInstance = PoolManager.Pools["Pool"].Spawn (Stages[_currentStage-1].Car1_Middle.transform, new Vector2(-1000,-1000), Quaternion.identity,carBlockParentObject.transform);
			
			Transform lastCarHolder = null;
			for (int j = 0; j < lastInstance.childCount; j++)
			{
				if (lastInstance.GetChild(j).name == "_BottomRight")
				{
					lastCarHolder = lastInstance.GetChild (j);
				}
			}
			Vector3 _carInstanceBottomLeftAnchor = Vector3.zero;
			for (int j = 0; j < carInstance.childCount; j++)
			{
				if (carInstance.GetChild(j).name == "_BottomLeft")
				{
					_carInstanceBottomLeftAnchor = carInstance.InverseTransformPoint( carInstance.GetChild (j).position);
				}
			}
			if (_carInstanceBottomLeftAnchor == Vector3.zero)
			{
				Debug.LogError("Could not find last instance car part anchor bottom right!");
			}
			// Chains each middle to the previous part's world "_BottomRight", starting from the
			// back part.
			carInstance.position = lastCarHolder.position - _carInstanceBottomLeftAnchor;
			
			lastInstance = carInstance;
		}

        Transform carInstanceFront = PoolManager.Pools["Pool"].Spawn (Stages [_currentStage - 1].Car1_Front.transform, new Vector2(-1000, -1000), Quaternion.identity, carBlockParentObject.transform);
        Vector3 _blockWidthBottomLeftAnchor2 = Vector3.zero;
		for (int i = 0; i < carInstanceFront.childCount; i++) {
			if (carInstanceFront.GetChild (i).name == "_BottomLeft") {
				_blockWidthBottomLeftAnchor2 = carInstanceFront.InverseTransformPoint (carInstanceFront.GetChild (i).position);
			}
		}
		if (_blockWidthBottomLeftAnchor2 == Vector3.zero) {
			Debug.LogError ("Could not find front car part anchor bottom left!");
		}

        Vector3 _lastInstanceBottomRightAnchor = Vector3.zero;
		for (int i = 0; i < lastInstance.childCount; i++) {
			if (lastInstance.GetChild (i).name == "_BottomRight") {
				// Unlike the other anchors this one is kept in world space, since it is the target
				// point for the front part.
				_lastInstanceBottomRightAnchor = lastInstance.GetChild (i).position;
			}
		}
        if (_blockWidthBottomLeftAnchor2 != Vector3.zero) {
			Vector2 gapOffset1 = _lastInstanceBottomRightAnchor - _blockWidthBottomLeftAnchor2;
			carInstanceFront.position = gapOffset1;
		}

		// Max is exclusive: MaxRowHeight 4 gives stacks of 1 to 3 boxes.
		int rowHeight = Random.Range (1, Stages [_currentStage - 1].MaxRowHeight);
		GameObject tmpColumn;
		Transform lastRowBox;
		Transform lastInstance1 = carInstanceBack;
		Transform carInstanceHolderInner = null;
		for (int i = 0; i < lastInstance1.childCount; i++)
		{
			// Boxes start from the back part's "_TopLeft" anchor.
			if (lastInstance1.transform.GetChild(i).name == "_TopLeft")
			{
				carInstanceHolderInner = lastInstance1.transform.GetChild (i);
			}
		}
		// One column per middle part plus one, e.g. 3 middles give 4 columns.
		for (int i = 0; i < carLength + 1; i++) {
		
			tmpColumn = new GameObject ("Column");
			tmpColumn.transform.parent = 
				carBlockParentObject.transform;
			for (int j = 0; j < rowHeight; j++) {
				 lastRowBox = PoolManager.Pools["Pool"].Spawn (Stages [_currentStage - 1].BoxPrefab.transform, new Vector2(-1000, -1000), Quaternion.identity, tmpColumn.transform);
					Vector3 boxSize = lastRowBox.GetComponentInChildren<tk2dSprite> ().GetBounds ().extents;
					// Extents are half sizes, so boxes step by their full width and height: with
					// extents 0.1 by 0.05, box (i, j) sits 0.2·i right and 0.1·j up from the
					// anchor.
					lastRowBox.position = new Vector3 (carInstanceHolderInner.position.x + boxSize.x * 2 * i,
						carInstanceHolderInner.position.y + 2 * boxSize.y * j,
						0);
			}
		}
	}

	#endregion

	#region Stage Functions

	/// <summary>
	/// First called by GameManager._InitLevel to move from stage 0 to 1, then by Update when a
	/// stage's time runs out.
	/// </summary>
	public void ChangeToNextStage()
    {
        // play sound
        SoundManager.Instance.PlaySound("LevelStart");

        _currentStage++;


        // update Stage info
        GUIManager.Instance.ShowNextStageInfo(_currentStage);

        // if stage is for example 2,... peng delegate
        if (OnStageChange != null && _currentStage >1)
        {
            // Stage 1 starts silently for listeners; only later changes raise the event.
            OnStageChange();
        }

        // Restarts the timer that Update compares against the new stage's Time.
        _lastStageChangeTime = Time.time;
    }

	#endregion



}
