/*
 * Holds the run state for one scene and ties the other managers together. Awake forces landscape,
 * seeds missing PlayerPrefs keys and skins the skater. Start arms the level: first tutorial, first
 * stage through SpawnManager, level music and the one-shot game-over flag. While the run lasts,
 * Update adds scroll distance and other scripts report score, bonus, tricks and state changes. A
 * change to Crashed stops scrolling, swaps the skater for a physics ragdoll and triggers game
 * over, which waits four seconds, adds the bonus to the score and shows the game-over screen.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

/// <summary>
/// Idle is the first member, so it is the default value of a new PlayerState field; SetPlayerState
/// treats Crashed as final.
/// </summary>
public enum PlayerState
{
	Idle,
	Normal,
	Charging,
	Ready,
	InTricking,
	Jumping,
	SpecialJumping,
	Crashed,
}


/// <summary>
/// Central game state for one scene: score, bonus, distance, player state, game over and screenshot
/// sharing. Other scripts reach it through GameManager.Instance.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	public Canvas MainCanvas;
    public tk2dCamera tk2dCamera;
	/// <summary>
	/// World units per second added to Distance each frame; SetPlayerState sets it to 0 on a crash
	/// so Distance stops growing.
	/// </summary>
	public float ScrollSpeed;
	public GameObject playerObject;
    public GameObject playerRagdollPrefab;
    public GameObject skateboardPrefab;

    public bool resetPlayerPrefs;
    public bool resetScoreOnRetry;

    public tk2dSprite SkaterHead;
    public tk2dSprite SkaterTorso;
    public tk2dSprite SkaterArmTop1;
    public tk2dSprite SkaterArmBottom1;
    public tk2dSprite SkaterArmTop2;
    public tk2dSprite SkaterArmBottom2;

    private int _score;
	/// <summary>
	/// Kept apart from _score until GameOverTimer adds it in, so CurrentScore excludes the bonus
	/// during play.
	/// </summary>
	private int _bonusScore;
	private bool _gameOver;
	/// <summary>
	/// Armed by _InitLevel and cleared by the first SetGameOver, so the game-over event, sounds and
	/// timer run once per level; until Start runs it is false and SetGameOver does nothing.
	/// </summary>
	private bool _setGameOverOnce;
	private PlayerState _playerState;
	private int _multiplierAmount;
	private SkaterAnimation skaterAnim; //reference to animation script

	#region Delegates

	public delegate void ButtonClick(string bName);

	/// <summary>
	/// Raised with a short label naming the button; every raiser checks for null first, because
	/// invoking an event with no subscribers throws.
	/// </summary>
	public static event ButtonClick OnButtonClick;

	public delegate void GameIsOver();

	/// <summary>
	/// Raised once per level from SetGameOver, before the game-over sounds and timer start.
	/// </summary>
	public static event GameIsOver OnGameOver;

	#endregion

	private float _distance;
	/// <summary>
	/// Writes 0 when the key is missing, so the getter always returns a stored value.
	/// </summary>
	public int CurrentSelectedSkater 
	{
		get 
		{
			if(!PlayerPrefs.HasKey("SelectedCharacter"))
			{
                PlayerPrefs.SetInt("SelectedCharacter", 0);
			}

            return PlayerPrefs.GetInt("SelectedCharacter");
		} 
	}

	private int _destCars;
	public bool GameOver {
		get {
			return _gameOver;
		}
	}

	public GameObject PlayerObject {
		get {
			return playerObject;
		}
	}

	public int CurrentScore {
		get {
			return _score;
		}
	}

	public float Distance {
		get {
			return _distance;
		}
	}

	public int DestroyedCars {
		get {
			return _destCars;
		}
	}

	/// <summary>
	/// Reads the stored value; PlayerPrefs.GetInt returns 0 when the key is absent.
	/// </summary>
	public int HighScore {
		get {
			return PlayerPrefs.GetInt("Highscore");
		}
		set {

		}
	}

	public PlayerState PlayerState {
		get {
			return _playerState;
		}
	}

    private SkaterAnimation _skaterAnimScript;
    private bool _isProcessing;


    private Transform _ragdollInstance;
    public Transform RagdollInstance
    {
        get { return _ragdollInstance; }
    }

    
    private int _tricksPerformed;
    public int TricksPerformed
    {
        get { return _tricksPerformed; }
    }
    public int BonusScore { get {  return _bonusScore; } }


    private float _baseSpeed;
    /// <summary>
    /// Fetched lazily from the player's SkaterChargeUp and cached; 0 means not fetched yet, so a
    /// real speed of 0 is looked up again on every read.
    /// </summary>
    public float BaseSpeed
    {
        get
        {
            if(_baseSpeed == 0)
            {
                _baseSpeed = playerObject.GetComponent<SkaterChargeUp>().BaseSpeed;
            }

            return _baseSpeed;
        }
    }

    private float _maxSpeed;
    /// <summary>
    /// Same lazy lookup and 0-as-unfetched rule as BaseSpeed.
    /// </summary>
    public float MaxSpeed
    {
        get
        {
            if (_maxSpeed == 0)
            {
                _maxSpeed = playerObject.GetComponent<SkaterChargeUp>().MaxSpeed;
            }

            return _maxSpeed;
        }
    }

    

    /// <summary>
    /// Runs before any Start, so the keys seeded here already exist when _InitLevel reads
    /// TutorialShown1.
    /// </summary>
    void Awake()
	{
        // Set autorotate of device to only allow Landscape orientation
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.orientation = ScreenOrientation.AutoRotation;

		SetPlayerState (PlayerState.Idle);




		//only allow one Instance of gamemanager in a scene
		_score = 0;
		_multiplierAmount = 0;
		// A duplicate destroys itself and stops here.
		if (Instance != this) {
			DestroyImmediate (gameObject);
			return;
		}

        // Wipes every stored key, including Highscore, AudioMuted and SelectedCharacter; the keys
        // below are then seeded again.
        if (resetPlayerPrefs)
            PlayerPrefs.DeleteAll();

        if (!PlayerPrefs.HasKey("TutorialShown1"))
		{
            PlayerPrefs.SetInt("TutorialShown1", 0);
        }

		if (!PlayerPrefs.HasKey("Highscore")) {
            PlayerPrefs.SetInt("Highscore", 0);
		}

		if(!PlayerPrefs.HasKey("SelectedCharacter")) {
            PlayerPrefs.SetInt("SelectedCharacter", 0);
		}

        // get our current animation skater for slow down for the tricking before scoring phase
        skaterAnim = PlayerObject.GetComponent<SkaterAnimation>();

        // init skater with selected skin
        InitSkater(PlayerPrefs.GetInt("SelectedCharacter"));

		_distance = 0;
		_destCars = 0;
        _tricksPerformed = 0;

        _isProcessing = false;
	}

	/// <summary>
	/// Overrides the base Start without calling it. It runs after every Awake in the scene, so
	/// SoundManager's audio sources and SpawnManager's stage count exist before _InitLevel uses
	/// them.
	/// </summary>
	protected override void Start ()
	{

		//Init our level here
		_InitLevel ();
	}
		
    /// <summary>
    /// Scaled time is used, so Distance freezes while paused (timeScale 0). At ScrollSpeed 2 and a
    /// 0.02 s frame, Distance grows by 0.04.
    /// </summary>
    private void Update()
    {
        _distance += ScrollSpeed * Time.deltaTime;
    }


    /// <summary>
    /// Only reports the new value through OnButtonClick and does nothing when there are no
    /// subscribers; the bool parameter fits a UI toggle callback.
    /// </summary>
    public void ChallengeModeChanged(bool value)
    {
        if (OnButtonClick == null)
            return;

        if (value == false)
        {
            OnButtonClick("ChalModeDisabled");
        }
        else
        {
            OnButtonClick("ChalModeEnabled");
        }
    }


	/// <summary>
	/// Loads by the build index held in the Level asset's levelNumber.
	/// </summary>
	public void LoadLevel(Level LevelToLoad)
	{
		Application.LoadLevel(LevelToLoad.levelNumber);
	}

	public void QuitGame()
	{

		if (OnButtonClick != null)
			OnButtonClick ("Quit Game"); //call delegate and report what button is pressed

		Application.Quit();

	}

    public void ShowTutorial()
    {
        if (OnButtonClick != null)
            OnButtonClick("Show Tutorial");

        GUIManager.Instance.ShowTutorialScreen(1);
    }

    /// <summary>
    /// Toggles on timeScale being exactly 1; any other value takes the resume branch. Resuming
    /// unmutes only when the saved AudioMuted setting is not 1, so a player's mute survives the
    /// pause. Ignored after game over.
    /// </summary>
    public void PauseGame()
    {
        if (!_gameOver)
        {
            // toggle pausing game
            if (Time.timeScale == 1)
            {
                GUIManager.Instance.ShowPauseMenu(true);
                SoundManager.Instance.CheckMute(true);
                Time.timeScale = 0f;
            }
            else
            {
                GUIManager.Instance.ShowPauseMenu(false);
                if (PlayerPrefs.GetInt("AudioMuted") != 1)
                    SoundManager.Instance.CheckMute(false);
                Time.timeScale = 1f;
            }
        }
    }

	/// <summary>
	/// Only stores the choice; the sprites change when InitSkater next runs, which Awake does on
	/// every scene load.
	/// </summary>
	public void SetSelectSkater(int nr) {
        PlayerPrefs.SetInt("SelectedCharacter",nr);
    }

	
    /// <summary>
    /// Builds sprite names from the number, e.g. nr 2 gives "Skater2_New_Head" and
    /// "Skater2_New_ArmTop". A number above 4 logs an error, but the number is still saved and the
    /// sprites are still set; negative numbers are not checked.
    /// </summary>
    public void InitSkater(int nr)
    {
        if (nr > 4) {
            Debug.LogError("Can't init character nr " + nr + " - does not exist!");
        }
        PlayerPrefs.SetInt("SelectedCharacter", nr);
        SkaterHead.SetSprite("Skater"+nr+"_New_Head");
        SkaterTorso.SetSprite("Skater" + nr + "_New_Torso");
        SkaterArmTop1.SetSprite("Skater" + nr + "_New_ArmTop");
        SkaterArmTop2.SetSprite("Skater" + nr + "_New_ArmTop");
        SkaterArmBottom1.SetSprite("Skater" + nr + "_New_ArmBottom");
        SkaterArmBottom2.SetSprite("Skater" + nr + "_New_ArmBottom");
    }

    /// <summary>
    /// Reloading the scene builds a fresh GameManager, so score, distance and stage start again
    /// from Awake.
    /// </summary>
    public void ReloadCurrentLevel()
	{
		Application.LoadLevel (Application.loadedLevel);
	}

	public void SetGameOver()
	{
		// The flag makes repeat calls, such as a second crash report, do nothing.
		if (_setGameOverOnce) {
			if (OnGameOver != null)
				OnGameOver ();
			_setGameOverOnce = false;
			_gameOver = true;
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PlaySound("GameOverSound");
                SoundManager.Instance.PlaySound("HitGround");
                // Track 0 replaces the level music (track 1) that _InitLevel started.
                SoundManager.Instance.PlayMusicTrack(0);
            }
            StartCoroutine(GameOverTimer());
		}
	}

	/// <summary>
	/// WaitForSeconds uses scaled time; pausing is blocked once _gameOver is set, so the delay runs
	/// out. With score 1200 and bonus 300, the screen shows after 4 s with a score of 1500.
	/// </summary>
	IEnumerator GameOverTimer()
	{
		yield return new WaitForSeconds(4f);
        _score += _bonusScore;
		GUIManager.Instance.ShowGameOverScreen();

	}

    /// <summary>
    /// Making and sharing screenshot of the game over situation
    /// </summary>
    public void MakeAndShareScreenShot()
    {
        if (OnButtonClick != null)
            OnButtonClick("Share Screenshot");

        // _isProcessing stays true for the whole of ShareScreenshot, so a press during a share
        // still raises the click event but starts no second capture. The UI is hidden first so it
        // is not in the image.
        if (_isProcessing == false)
        {
            GUIManager.Instance.HideUIForScreenShot();
            StartCoroutine(ShareScreenshot());
        }
    }


    /// <summary>
    /// Process to make and share a screen shot.
    /// </summary>
    public IEnumerator ShareScreenshot()
    {
        // Set before the first yield, so a press in the same frame already sees the flag.
        _isProcessing = true;

        // Waits until the frame with the hidden UI has rendered, so the capture shows the game
        // without overlays.
        yield return new WaitForEndOfFrame();

        // Local time to the second; two shares within the same second produce the same file name.
        string screenshotName = System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png";

        Application.CaptureScreenshot(screenshotName); // create png of screenshot

        // The share URI points at this path, built from persistentDataPath and the bare file name
        // passed to the capture.
        string destination = Path.Combine(Application.persistentDataPath, screenshotName);


        // Android only for sharing picture
        if (Application.isEditor == false)
        {

            // Builds an ACTION_SEND intent through Unity's Java bridge, then attaches the image
            // URI, a text with current score and high score, a subject and a MIME type.
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "I just failed in #failskater ! " + _score + " points! Highscore is " + HighScore);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Fail Screenshot");
            intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            // Wrapping the intent in a chooser lets the player pick the target app; it is started
            // from Unity's current activity.
            AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Fail Image :-)");
            currentActivity.Call("startActivity", jChooser);
        }

        // Cleared only after the intent is sent, or at once in the editor, which shares nothing.
        _isProcessing = false;   
    }

    /// <summary>
    /// Stores _score as Highscore as is, with no comparison against the stored value.
    /// </summary>
    public void UpdateAndSaveHighscore()
    {
        PlayerPrefs.SetInt("Highscore", _score);
    }

	#region Getters & Setters

	public SkaterAnimation GetAnimationScript() { return skaterAnim; }

	

	public void SetPlayerState(PlayerState state)
	{
		// Crashed is final: once it is reached, no later call changes the state. Setting the same
		// state again does nothing, so the crash steps below run once.
		if(_playerState != PlayerState.Crashed && _playerState != state)
        {
            //if player is not crashed
            // and the state of the sent playerState is different that the old one

            if (state == PlayerState.Crashed)
            {
                // The skater's SkaterChargeUp stops the scrolling on a crash, but it is destroyed
                // with the skater, so the scrolling is stopped here.
                ScrollSpeed = 0;
                // The ragdoll reads playerObject's position before destroying it, and SetGameOver
                // follows so the ragdoll is already falling when the game-over event fires.
                SpawnSkaterRagdoll();
                SetGameOver();
                
            }

            _playerState = state;
        }
	}

    /// <summary>
    /// Adds to the running score and refreshes the label, then shows the amount as a floating
    /// effect at fxPosition.
    /// </summary>
    public void IncrementScore(int amount, Vector2 fxPosition)
	{
		_score += amount;

        GUIManager.Instance.UpdateScoreLabel();
        GUIManager.Instance.ShowScoreUpdateFX(amount, fxPosition);
	}

	/// <summary>
	/// The GUI receives the accumulated bonus, not the increment: after bonuses of 50 and 30 it
	/// shows 80.
	/// </summary>
	public void IncrementScoreBonus(int amount)
	{
		_bonusScore += amount;

		GUIManager.Instance.ShowBonusScore(_bonusScore);
	}

	public void IncrementDestroyedCars()
	{
		_destCars++;
	}

	public void IncrementMultiplier()
	{
		_multiplierAmount++;
	}
    
	#endregion

	/// <summary>
	/// Moves SpawnManager from stage 0 to stage 1, which also starts its stage timer, plays level
	/// music and arms the one-shot game-over flag. The tutorial shows only while TutorialShown1 is
	/// 0 and is then marked as seen.
	/// </summary>
	private void _InitLevel()
	{

		if (PlayerPrefs.GetInt ("TutorialShown1") == 0){
			GUIManager.Instance.ShowTutorialScreen(1);
			PlayerPrefs.SetInt ("TutorialShown1", 1);
		}


		//init current stage
		SpawnManager.Instance.ChangeToNextStage ();

        //play background music
        SoundManager.Instance.PlayMusicTrack(1);


        if (playerObject == null)
			Debug.LogError ("Could not find player prefab to spawn for this level! Check if assigned");

		
		_gameOver = false;
		_setGameOverOnce = true;

	}

    public void IncrementTricksPerformed()
    {
        _tricksPerformed++;
    }


    /// <summary>
    /// Spawns the ragdoll of the player skater who just crashed and destroys the skater used for the animation
    /// </summary>
    private void SpawnSkaterRagdoll()
    {
        // Position is taken before Destroy so the ragdoll and board spawn where the skater was.
        Vector3 ragdollPos = playerObject.transform.position;
        Destroy(playerObject);

        // spawn ragdoll player
        GameObject ragdollInstanceGO = Instantiate(playerRagdollPrefab, ragdollPos, Quaternion.identity) as GameObject;
        // RagdollInstance is the ragdoll prefab's first child, not its root.
        _ragdollInstance = ragdollInstanceGO.transform.GetChild(0);

        // spawn skateboard
        GameObject skateboardInstance = Instantiate(skateboardPrefab, ragdollPos - Vector3.up * 0.4f, Quaternion.identity) as GameObject;
        // The board spawns 0.4 units below the skater and gets a random push up and to the right,
        // 10 to 100 on each axis.
        skateboardInstance.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(0.1f,1f), Random.Range(0.1f, 1f)) * 100);

        Rigidbody2D[] rBodies = ragdollInstanceGO.GetComponentsInChildren<Rigidbody2D>();

        foreach(Rigidbody2D rBody in rBodies)
        {
            // Each body part gets x force from -200 to 500 and y force from 50 to 500, so limbs
            // scatter mostly forward and up.
            rBody.AddForce(new Vector2(Random.Range(-0.4f, 1f), Random.Range(0.1f, 1f)) * 500);

            // The int overload excludes the maximum, so torque is 50 to 79.
            rBody.AddTorque(Random.Range(50,80));
        }
    }
}
