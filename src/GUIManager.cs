/*
 * Drives the game's on-screen UI: the score and charge bar, the pause overlay, stage banners, the
 * challenge panel, the settings and skater-select panels, the tutorial screen and the game-over
 * screen. Awake caches the GameManager singleton and its speed limits, and the other methods read
 * game state from it, from ChallengeManager, from SpawnManager and from PlayerPrefs keys. Update
 * turns a new touch into closing the tutorial or a call to PauseGame, and refreshes the charge bar
 * every third frame. Game over runs as a coroutine that shows the challenge result and may unlock
 * a skater before it fills in the score texts and slides the game-over parts into place. Most
 * fades and moves are DOTween tweens.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class GUIManager : Singleton<GUIManager>
{
	/// <summary>
	/// Indexed by the last unlocked skater in GameOverCoroutine, so it needs an entry for every
	/// slot of the challenge manager's unlockedCharacters array.
	/// </summary>
	public Sprite[] characterIcons;

	/// <summary>
	/// Fill shows where the current scroll speed sits between the base and max speeds cached in
	/// Awake.
	/// </summary>
	public Image ChargeFactorProgess;
	
	public CanvasGroup Panel_Challenge;
	public Text Text_ChallengeTitle;
	public Text Text_ChallengeText;

	public CanvasGroup SkaterSelectPanel;
	
	public CanvasGroup ProgressBar;
	public CanvasGroup SettingsPanel;
	public Image ProgressBarFrontImage;
	public Text ProgressBarText;
	public Image ProgressBarIconHead;

	public Text ScoreText;
    public Text BonusScoreText;
    public CanvasGroup FadeBG;
	public GameObject GameOverScreen;

    public Text GameOverTitleText;
    public RectTransform GameOverScoreTexts;
    public RectTransform GameOverButtonGroup;
	
	public Color ScoreBasicColor;
    public Color ScoreUpdateColor;

	public Color BonusScoreBasicColor;
    public Color BonusScoreUpdateColor;

	public Text StageText;

	public Text PowerMultiplierText;
	public Text ScoreCounterText;

    public Text TextGameOverScore;
    public Text TextGameOverHighscore;
    public Text TextGameOverDistance;
    public Text TextGameOverTricks;

    public Image SettingsMuteButton;
	public Image SettingsChallengeButton;
	public Sprite ToggleOffSprite;
	public Sprite ToggleOnSprite;

	public Text TextPaused;
	public CanvasGroup PanelTutorialScreen;

    public Text ScoreFXText; // scoreFX
    public Vector3 scoreFXoffset = new Vector3(2.5f, -4);
	public Color scoreFXWinColor = new Color(0.04f, 0.66f, 0.17f);
    public Color scoreFXLoseColor = new Color(0.55f, 0.15f, 0.15f);

    public Image PauseButton;
	public Image TutorialButton;

    private bool updateScoreLock;
    private bool _bonusScoreLock;

	private bool tutorialScreenVisible;
	/// <summary>
	/// Set by ShowPauseMenu; while true, a new touch in Update calls PauseGame on the GameManager.
	/// </summary>
	public bool pausedScreenVisible;
    private bool _gameOverScreenVisible;

	private GameManager _gm;

    /// <summary>
    /// Copied once in Awake, so later changes to the GameManager's speeds do not reach the charge
    /// bar.
    /// </summary>
    private float _baseSpeed;
    private float _maxSpeed;

    public bool GameOverScreenVisible { get { return _gameOverScreenVisible; }}
	
    private void Awake()
    {
        // Duplicate managers destroy themselves and stop here.
        if (Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
			
		// Every later method uses _gm, so it must be set here before Update or any public method
		// runs.
		_gm = GameManager.Instance;
		_baseSpeed = _gm.BaseSpeed;
        _maxSpeed = _gm.MaxSpeed;

		updateScoreLock = false;
		_bonusScoreLock = false;

		// Both start invisible and are only shown later through fades.
		ProgressBar.alpha = 0;
		Panel_Challenge.alpha = 0;

		GameOverScreen.SetActive(false);

        tutorialScreenVisible = false;

		tutorialScreenVisible = false;
		pausedScreenVisible = false;
        _gameOverScreenVisible = false;

		// The paused label stays active but drops to zero alpha at once, so ShowPauseMenu can fade
		// it in and out instead of toggling it.
		TextPaused.gameObject.SetActive(true);
		TextPaused.CrossFadeAlpha(0, 0, true);

        UpdateScoreLabel();

		PanelTutorialScreen.gameObject.SetActive(false);
        Panel_Challenge.gameObject.SetActive(false);
		SettingsPanel.gameObject.SetActive(false);
		SkaterSelectPanel.gameObject.SetActive(false);

		// Needs ChallengeManager.Instance to exist already, because the challenge toggle reads its
		// mode flag.
		UpdateSettingsToggles();
	}

	protected override void Start()
	{
		// The screen starts fully covered, then the cover fades out over half a second.
		FadeBG.alpha = 1;
		FadeBackground(0f);
	}

    private void Update()
    {
        if (Input.touchCount > 0)
        {
			// Only the first touch counts, and only in the frame it begins. Both checks are
			// independent, so one tap can close the tutorial and also call PauseGame.
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				if (tutorialScreenVisible)
					ShowTutorialScreen(0);
				if (pausedScreenVisible)
					_gm.PauseGame();
			}
        }

    	// Runs when the frame count divides by 3, so the bar is refreshed on every third frame.
    	if ((Time.frameCount % 3) == 0)
    		UpdateChargeFactor();
    }

	public void UpdateChargeFactor()
	{
		// Skipped while the tutorial is open, because time is frozen then.
		if (tutorialScreenVisible)
			return;

		if (_gm.GameOver) {
			ChargeFactorProgess.fillAmount = 0;
		}
		else {
			// Example: base 10, max 20, scroll speed 15 gives (15 - 10) / (20 - 10) = 0.5.
			ChargeFactorProgess.fillAmount = (_gm.ScrollSpeed - _baseSpeed) / (_maxSpeed - _baseSpeed);
		}
	}

	public void ShowPauseMenu(bool show)
	{
		// Showing hides the pause and tutorial buttons and darkens the background to 0.7; hiding
		// restores both. The true argument lets the label fade run while time is scaled.
		if (show) {
			PauseButton.gameObject.SetActive(false);
			TutorialButton.gameObject.SetActive(false);

			pausedScreenVisible = true;
			TextPaused.CrossFadeAlpha(1.0f, 0.4f, true);
			FadeBackground(0.7f);
		}
		else {
            PauseButton.gameObject.SetActive(true);
            TutorialButton.gameObject.SetActive(true);

            pausedScreenVisible = false;
			TextPaused.CrossFadeAlpha(0.0f, 0.4f, true);	
			FadeBackground(0f);
		}
	}

    public void FadeBackground(float alpha)
    {
		// SetUpdate(true) makes the fade ignore Time.timeScale, so it still plays while the
		// tutorial sets the scale to 0.
		FadeBG.DOFade(alpha, .5f).SetUpdate(true);
    }
	
	public void ShowNextStageInfo(int NextStageNr)
	{
		// A negative stage number shows nothing.
		if (NextStageNr >= 0) {
			Sequence stageSeq = DOTween.Sequence();
	
			StageText.rectTransform.anchoredPosition = new Vector2(0, 166);
            StageText.rectTransform.localScale = Vector3.one;
            StageText.text = "Stage " + NextStageNr;
			// The text drops from y 166 to y -62 over 1 s. The fade-in is inserted at time 0, so
			// it runs during the drop, and the appended fade-out follows it, for 2 s in all.
			stageSeq.Append(DOTween.To(
                () => StageText.rectTransform.anchoredPosition,
				x => StageText.rectTransform.anchoredPosition = x,
                new Vector2(StageText.rectTransform.anchoredPosition.x, -62), 1));
			stageSeq.Append(StageText.DOFade(0, 1));
			stageSeq.Insert(0, StageText.DOFade(1, 1));
		}
    }

    public void ShowChallengePanel()
    {
        Panel_Challenge.gameObject.SetActive(true);
        ChallengeManager cm = ChallengeManager.Instance;

        // The title number comes from the CurChal preference, not from CurrentChallenge. Timing is
        // 0.5 s fade in, a 1.5 s hold and 0.5 s fade out; the panel stays active at alpha 0
        // afterwards.
        if (cm.CurrentChallenge <= cm.challanges.Length) {
            Panel_Challenge.alpha = 0f;
            Text_ChallengeTitle.text = "Challenge " + (PlayerPrefs.GetInt("CurChal") + 1);
            Text_ChallengeText.text = ChallengeManager.Instance.GetCurrentChallengeText();
            Sequence seq = DOTween.Sequence();

            seq.Append(Panel_Challenge.DOFade(1f, 0.5f));
            seq.AppendInterval(1.5f);
            seq.Append(Panel_Challenge.DOFade(0f, 0.5f));
        }
    }

    public void HideUIForScreenShot()
    {
        // The score text snaps to full alpha and then fades out over 1 s, while the game-over
        // group snaps to 0 and fades in over 1 s.
        ScoreText.CrossFadeAlpha(1, 0, true);
        ScoreText.CrossFadeAlpha(0, 1, true);

        CanvasGroup cg = GameOverScreen.GetComponent<CanvasGroup>();

        cg.alpha = 0;
        cg.DOFade(1f, 1f);
    }

	public void UpdateSettingsToggles()
	{
		// A stored value of 1 shows the off sprite; any other value, including an unset key read
		// as 0, shows on.
		if (PlayerPrefs.GetInt("AudioMuted") == 1) 
			SettingsMuteButton.sprite = ToggleOffSprite;
		else
			SettingsMuteButton.sprite = ToggleOnSprite;

		if (ChallengeManager.Instance.ChallengeModeEnabled == true) 
		    SettingsChallengeButton.sprite = ToggleOnSprite;
		else
		{	
			SettingsChallengeButton.sprite = ToggleOffSprite;
		}
	}

    public void ShowScoreUpdateFX(int scoreAmount, Vector2 fxSpawnPosition)
	{
        // Only activates the label and writes a plus sign before the amount.
        ScoreFXText.gameObject.SetActive(true);
        ScoreFXText.text = "+" + scoreAmount;
    }

    public void OpenSkaterSelectPanel()
    {
        FadeBackground(0.25f);
        SkaterSelectPanel.gameObject.SetActive(true);
        GameOverScreen.GetComponent<CanvasGroup>().DOFade(0f, 0.5f);
        // Refreshed before the fade-in so the buttons show the current unlock state as soon as the
        // panel appears.
        UpdateSelectButtons();
        SkaterSelectPanel.alpha = 0;
        SkaterSelectPanel.DOFade(1f, 0.5f);
    }

    public void UpdateSelectButtons()
    {
        // Called after the panel is activated in OpenSkaterSelectPanel, because this overload only
        // finds components on active objects.
        var allBtnInSelectPanel = SkaterSelectPanel.GetComponentsInChildren<SelectButtonScript>();

        foreach (var button in allBtnInSelectPanel)
        {    
            button.UpdateButton();
        }
    }

    public void CloseSkaterSelectPanel()
    {
        FadeBackground(0f);
        GameOverScreen.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
        // Deactivated only when the fade ends, so the fade-out stays visible.
        SkaterSelectPanel.DOFade(0f, 0.5f).OnComplete(() => { SkaterSelectPanel.gameObject.SetActive(false); });
    }

    public void OpenSettingsPanel()
    {
        FadeBackground(0.25f);
        GameOverScreen.GetComponent<CanvasGroup>().DOFade(0f, 0.5f);
        SettingsPanel.gameObject.SetActive(true);
        SettingsPanel.alpha = 0;
        SettingsPanel.DOFade(1f, 0.5f);
    }

    public void CloseSettingsPanel()
    {
        FadeBackground(0f);
        GameOverScreen.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
        SettingsPanel
            .DOFade(0f, 0.5f)
            .OnComplete(() => { SettingsPanel.gameObject.SetActive(false); });
    }

    IEnumerator GameOverCoroutine()
    {
        Sequence seq = DOTween.Sequence();
        _gameOverScreenVisible = true;
        GameOverScreen.SetActive(true);

        CanvasGroup cg = GameOverScreen.GetComponent<CanvasGroup>();
        // Kept at zero alpha until the fade near the end of this coroutine.
        cg.alpha = 0;

        ScoreText.CrossFadeAlpha(0.0f, 0.2f, true);
        BonusScoreText.CrossFadeAlpha(0.0f, 0.2f, true);
        PauseButton.CrossFadeAlpha(0.0f, 0.4f, true);
		TutorialButton.CrossFadeAlpha(0.0f, 0.4f, true);

		Panel_Challenge.alpha = 0f;
		ChallengeManager cm = ChallengeManager.Instance;
        // Show Challenge Fail/Success
        if (cm.CurrentChallenge < cm.challanges.Length && cm.ChallengeModeEnabled) {
            // Set only when a skater is unlocked, and used to open skater select after the result.
            bool unlockedCharacter = false;

			int unlockedIndex = cm.unlockedCharacters.Length - 1;

			// Finds the last unlocked skater: stops at the first locked slot and takes the one
			// before it. Example: unlocked flags {true, true, false} give index 1. If slot 0 is
			// locked the index is -1 and the icon is left unchanged; if every slot is unlocked the
			// loop never matches and the index stays at the last slot.
			for (int i = 0; i < cm.unlockedCharacters.Length; i++) {
				if (!cm.unlockedCharacters[i]) {
					unlockedIndex = i - 1;
					i = cm.unlockedCharacters.Length;
				}
			}

			if (unlockedIndex >= 0)
				ProgressBarIconHead.sprite = characterIcons[unlockedIndex];

            Text_ChallengeTitle.text = "Challenge " + (PlayerPrefs.GetInt("CurChal") + 1);
            seq.Append(Panel_Challenge.DOFade(1.0f, 0.5f));
            if (cm.CheckForChallengeSuccess())
            {
                Text_ChallengeText.text = "Success!";
                // Index 0 is read as the old progress and index 1 as the new one, both as
                // fractions, since they are multiplied by 100 for display.
                float[] percentages = cm.GetPercentages();
                float currentProgress = percentages[1];
                float oldProgress = percentages[0];
                float progresTime = 1f;
                float progresStart = Time.time;

                ProgressBarFrontImage.fillAmount = oldProgress;
                ProgressBarText.text = (oldProgress * 100).ToString("F1") + "%";

                ProgressBar.alpha = 0;
                ProgressBar.DOFade(1, 0.5f);

                // Animates over 1 s of scaled time, one step per frame. Example: old 0.4 and new
                // 0.6 give 0.5 after 0.5 s, shown as "50.0%". Any value of 0.97 or more is shown
                // as 100.0%.
                while (Time.time <= progresStart + progresTime)
                {
                    float progress = Mathf.Lerp(oldProgress, currentProgress, (Time.time - progresStart) / progresTime);

                    if (progress >= 0.97f)
                        progress = 1;
                    ProgressBarFrontImage.fillAmount = progress;
                    ProgressBarText.text = (progress * 100).ToString("F1") + "%";

                    yield return null;
                }
                
                // Needs the new progress to be exactly 1. Every character whose unlock number
                // matches the current challenge is unlocked, so one challenge can unlock several.
                if (currentProgress == 1) { 
                    unlockedCharacter = true;
                    Text_ChallengeText.text = "Success! New Skater Unlocked!";
                    // A loop count of -1 repeats the color tween without end.
                    Text_ChallengeText.DOColor(Color.red, 0.4f).SetLoops(-1);
                    
                    for (int i = 0; i < cm.characterUnlockNr.Length; i++) {
                        if (cm.characterUnlockNr[i] == cm.CurrentChallenge) {
                            cm.UnlockCharacter(i);
                        }
                    }
                }
            }
            else {
                Text_ChallengeText.text = "Fail :-(";
            }

            // Holds the result on screen for 1.5 s of scaled time before its fade-out is queued.
            yield return new WaitForSeconds(1.5f);
			
            seq.Append(Panel_Challenge.DOFade(0f, 0.5f));

			if (unlockedCharacter) {
				OpenSkaterSelectPanel();	
			}
		
		}

        // Update and Show Score/Highscore
        int tempHighscore = _gm.HighScore;
        // The old best was read into tempHighscore just before this line, so the highscore label
        // shows the value from before this run. The comparison uses the stored preference, not the
        // GameManager value.
        if (_gm.CurrentScore > PlayerPrefs.GetInt("Highscore"))
            _gm.UpdateAndSaveHighscore();
        TextGameOverScore.DOColor(Color.red, 0.4f).SetLoops(-1);
        TextGameOverScore.text = _gm.CurrentScore.ToString();
		TextGameOverHighscore.text = tempHighscore.ToString();
        TextGameOverDistance.text = _gm.Distance.ToString("F1") + "m";
        TextGameOverTricks.text = _gm.TricksPerformed.ToString();

        // Waits 1 s before the game-over group fades in over 0.25 s. The title then slides to y
        // -120, the score texts to y -4 and the buttons to y 0, each over 0.4 s.
        yield return new WaitForSeconds(1f);

		seq.Append(cg.DOFade(1.0f, 0.25f));
        seq.Append(
            DOTween.To(
                () => GameOverTitleText.rectTransform.anchoredPosition,
                x => GameOverTitleText.rectTransform.anchoredPosition = x,
                new Vector2(GameOverTitleText.rectTransform.anchoredPosition.x,
                -120f), 0.4f)
            );

        seq.Append(
            DOTween.To(
                () => GameOverScoreTexts.anchoredPosition,
                x => GameOverScoreTexts.anchoredPosition = x,
                new Vector2(GameOverScoreTexts.anchoredPosition.x,
                -4f), 0.4f)
            );

        seq.Append(
            DOTween.To(
                () => GameOverButtonGroup.anchoredPosition,
                x => GameOverButtonGroup.anchoredPosition = x,
                new Vector2(GameOverButtonGroup.anchoredPosition.x,
                0f), 0.4f)
            );

		// A second check against the GameManager's HighScore, which writes the preference directly
		// when the score is higher.
		if (_gm.CurrentScore > _gm.HighScore)
			PlayerPrefs.SetInt("Highscore", _gm.CurrentScore);
    }

    public void ShowGameOverScreen()
    {
        // GameOverCoroutine is private, so this is how callers start the game-over sequence.
        StartCoroutine(GameOverCoroutine());
    }

    public void ShowPowerMultiplierFX(int multiplier)
    {
        // 0 hides both labels. Otherwise the box score of the current stage is shown, read at
        // index CurrentStage - 1, so stage 1 reads Stages[0].
        if ( multiplier == 0 ) {
            ScoreCounterText.gameObject.SetActive(false);
            PowerMultiplierText.gameObject.SetActive(false);
        }
        else {
            ScoreCounterText.gameObject.SetActive(true);
            ScoreCounterText.text = SpawnManager.Instance.Stages[SpawnManager.Instance.CurrentStage - 1].BoxScorePoints.ToString();
            PowerMultiplierText.gameObject.SetActive(true);
            // Example: 3 gives "3<size=18>x</size>", a rich-text string with the x drawn at size
            // 18.
            PowerMultiplierText.text = multiplier + "<size=18>x</size>";
        }
    }
	
    public void ShowTutorialScreen(int nr)
    {
		// 0 closes the tutorial and resumes time; audio comes back only if the player has not
		// muted it. 1 opens it, hides the challenge panel, pauses audio and sets the time scale to
		// 0. Other values do nothing.
		if (nr == 0) {
			Panel_Challenge.gameObject.SetActive(true);
            if (PlayerPrefs.GetInt("AudioMuted") != 1)
                AudioListener.pause = false;
			
			PauseButton.gameObject.SetActive(true);
			TutorialButton.gameObject.SetActive(true);
			PanelTutorialScreen.DOFade(0.0f, 1.0f).SetUpdate(true);
			PanelTutorialScreen.gameObject.SetActive(false);
			Time.timeScale = 1;
			FadeBackground(0f);
			tutorialScreenVisible = false;
		}
        else if (nr == 1) {
            Panel_Challenge.gameObject.SetActive(false);
            AudioListener.pause = true;
			PanelTutorialScreen.gameObject.SetActive(true);
			PauseButton.gameObject.SetActive(false);
			TutorialButton.gameObject.SetActive(false);
			Time.timeScale = 0;
			// SetUpdate(true) is needed here because the time scale was set to 0 just above.
			PanelTutorialScreen.DOFade(1.0f, 1.0f).SetUpdate(true);
			FadeBackground(0.5f);
			tutorialScreenVisible = true;
		}
    }
}
