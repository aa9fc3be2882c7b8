/*
 * Drives the game end to end: Play.Start builds a fresh run from a seed, an optional data folder
 * and preset preference values, and tests then feed commands to Play.Run or hold touch input while
 * GameConsole.Frames advances time. Play.Run and GameConsole.Report return the text the run
 * produced, with lines such as sound: X, music: X and Name "text", so many checks are substring
 * matches on it. Play.Start returns the data folder, and passing it back starts a new run over
 * what the earlier run stored. The timings in each check follow from the seed.
 */
using System.IO;
using Object = UnityEngine.Object;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each thing the game does, through the example's scene and commands (seed 1 crashes at about 6.5 s).</summary>
public class GameplayTests
{
	/// <summary>
	/// Read through Instance on every use: LoadLevel, as the last test shows, brings up a new
	/// GameManager, so a cached reference would go stale.
	/// </summary>
	static GameManager Gm { get { return GameManager.Instance; } }
	static GUIManager Gui { get { return GUIManager.Instance; } }

	[Fact]
	public void StartRun_TutorialOnFirstStartOnly_ThenStageOne()
	{
		// A new data folder means a first start, which shows the tutorial and freezes time and
		// audio; character 2 is preset, so the head uses the Skater2 sprite.
		string data = Play.Start(1, null, ("SelectedCharacter", 2));
		Assert.True(Gui.PanelTutorialScreen.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.Equal("Skater2_New_Head", Gm.SkaterHead.CurrentSprite.name);

		// Starting again over the same data folder skips the tutorial, so what the first run
		// stored carries over between starts.
		Play.Start(1, data);
		string start = GameConsole.Report();
		Assert.False(Gui.PanelTutorialScreen.gameObject.activeSelf);
		Assert.Contains("sound: LevelStart", start);
		Assert.Contains("music: Music_Level", start);
		Assert.Contains("StageText \"Stage 1\"", start);
		Assert.Equal(1, SpawnManager.Instance.CurrentStage);
		Assert.Equal("0", Gui.ScoreText.text);
		// The challenge title appears only after about half a second, so it is looked for in the
		// output of the wait.
		Assert.Contains("Text_ChallengeTitle \"Challenge 1\"", Play.Run("wait 0.6"));
	}

	[Fact]
	public void Tutorial_AnimatesAndTapDismisses_ButtonShowsItAgain()
	{
		Play.Start();
		var tutorial = Gui.PanelTutorialScreen.GetComponentInChildren<SkaterTutorial>();
		var image = tutorial.GetComponent<Image>();
		Play.Run("wait 1");
		// One second into the tutorial the skater shows a charge-up frame and the bar has begun to
		// fill; by 1.6 s it has moved on to the jump sprite.
		Assert.Contains(image.sprite, tutorial.ChargeUpSprites);
		Assert.True(tutorial.ChargeUpBar.fillAmount > 0);
		Play.Run("wait 0.6");
		Assert.Same(tutorial.JumpSprite, image.sprite);

		// A tap closes the tutorial, restores time scale 1 and audio and brings back the pause
		// button; the tutorial command reopens it and hides its own button.
		Play.Run("tap");
		Assert.False(Gui.PanelTutorialScreen.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.True(Gui.PauseButton.gameObject.activeSelf);

		Play.Run("tutorial");
		Assert.True(Gui.PanelTutorialScreen.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Gui.TutorialButton.gameObject.activeSelf);
	}

	[Fact]
	public void ChargeAndJump_ScoresMultiplierTimesBoxPoints()
	{
		Play.Start();
		Play.Run("tap");
		// Holding touch through 0.7 s of frames charges: the scroll speed rises to between 3 and
		// 5, the multiplier reaches 2x and the counter shows 10.
		Input.SetTouch(true);
		GameConsole.Frames(0.7f);
		Assert.Equal(PlayerState.Charging, Gm.PlayerState);
		Assert.InRange(Gm.ScrollSpeed, 3f, 5f);
		Assert.Equal("2<size=18>x</size>", Gui.PowerMultiplierText.text);
		Assert.Equal("10", Gui.ScoreCounterText.text);
		Assert.True(Gui.ChargeFactorProgess.fillAmount > 0.3f);

		Input.SetTouch(false);
		// Releasing jumps within one 0.04 s step, and the score becomes the multiplier times the
		// counter, 2 x 10 = 20, counted as one trick.
		string jump = Play.Run("wait 0.04");
		Assert.Equal(PlayerState.SpecialJumping, Gm.PlayerState);
		Assert.Equal(20, Gm.CurrentScore);
		Assert.Equal("20", Gui.ScoreText.text);
		Assert.Contains("ScoreFXText \"+20\"", jump);
		Assert.Equal(1, Gm.TricksPerformed);
		Assert.Contains("sound: JumpUp", jump);
		Assert.Contains("sound: SpecialPoint", jump);

		// Over the next 2 s the skater lands with no further score and the scroll speed falls back
		// to about 2.
		string landing = Play.Run("wait 2");
		Assert.DoesNotContain("ScoreFXText", landing);
		Assert.Contains("sound: Scream", landing);
		Assert.Contains("sound: HitGround", landing);
		Assert.Equal(PlayerState.Idle, Gm.PlayerState);
		Assert.InRange(Gm.ScrollSpeed, 1.9f, 2f);
	}

	[Fact]
	public void AirJumps_ScoreTenUpToMaxJumpsInAir()
	{
		Play.Start();
		// The first tap closes the tutorial and the second jumps; 0.2 s later a tap in the air
		// scores 10, and a further tap 0.1 s after that scores nothing, as the air-jump limit is
		// reached.
		Play.Run("tap", "tap", "wait 0.2");
		int before = Gm.CurrentScore;
		Assert.Contains("sound: ScoreSound", Play.Run("tap"));
		Assert.Equal(before + 10, Gm.CurrentScore);
		Play.Run("wait 0.1", "tap");
		Assert.Equal(before + 10, Gm.CurrentScore);
	}

	[Fact]
	public void ScrollingAndDistance_FollowTheScrollSpeed()
	{
		Play.Start();
		Play.Run("tap");
		Transform block = Play.Find<MoveEnvironment>("FirstCarBlock").transform;
		Transform lamp = Play.Find<MiddleScrollScriptNew>("MiddleLayer").transform.GetChild(3);
		Transform cloud = Play.Find<MiddleScrollScript>("FarClouds").transform.GetChild(0);
		Transform houses = Play.Find<ScrollScript>("BG_Houses").transform;
		// Positions are sampled right after the tutorial closes, so the 2 s wait measures
		// scrolling alone.
		float blockX = block.position.x, cloudX = cloud.position.x, distance = Gm.Distance;

		Play.Run("wait 2");
		// At a scroll speed of about 2, two seconds move the car block and the distance about 4
		// units; the far cloud moves 0.2, a twentieth of that.
		Assert.InRange(Gm.Distance - distance, 3.9f, 4.1f);
		Assert.InRange(blockX - block.position.x, 3.9f, 4.1f);
		Assert.InRange(cloudX - cloud.position.x, 0.19f, 0.21f);
		Assert.True(lamp.position.x > 0, "the lamp wrapped round");
		Assert.True(Play.Find<PoliceCarBlink>("PoliceCar").GetComponent<tk2dSprite>().color.a < 1f);

		Play.Run("tap", "wait 0.3");
		// 0.3 s into a jump the stabilised collider sits exactly where the player is.
		Assert.Equal(Gm.PlayerObject.transform.position, Play.Find<StabelizeCollider>("StabelizedCollider").transform.position);
		Play.Run("wait 3");
		Assert.InRange(houses.position.x, -12f, -8f);
	}

	[Fact]
	public void LevelGeneration_BuildsTheNextCarBlockWithBoxes()
	{
		Play.Start();
		Play.Run("tap");
		Transform block = Object.FindObjectsOfType(typeof(CarMovementScript)).Cast<CarMovementScript>().Single().transform;
		// Only one generated block exists at first. Its first child is a car back, and taking 0.4
		// either side of a part's position, the back's left edge must not lie before the right
		// edge of the first block's front part.
		Assert.Equal("Car1_Back(Clone)", block.GetChild(0).name);
		Transform front = Enumerable.Range(0, block.childCount).Select(block.GetChild).Single(t => t.name == "Car1_Front(Clone)");
		Transform firstFront = Play.Find<MoveEnvironment>("FirstCarBlock").transform.GetChild(14);
		Assert.True(block.GetChild(0).position.x - 0.4f >= firstFront.position.x + 0.4f - 0.001f, "the block starts after the first one");

		var columns = Enumerable.Range(0, block.childCount).Select(block.GetChild).Where(t => t.name == "Column").ToList();
		Assert.NotEmpty(columns);
		foreach (Transform column in columns)
			for (int j = 0; j < column.childCount; j++)
			{
				var box = column.GetChild(j).GetComponent<BoxScript>();
				// Box j of a column sits at y = -1.8 + 0.4 j, so the third box (j = 2) is at -1.0;
				// each box is either a bomb or shows one of its own colours.
				Assert.InRange(box.transform.position.y - (-1.8f + 0.4f * j), -0.001f, 0.001f);
				Assert.True(box._isBomb || box.BoxColors.Contains(box.GetComponent<tk2dSprite>().color));
			}

		Play.Run("wait 3");
		// After 3 s a second generated block has been built.
		Assert.Equal(2, Object.FindObjectsOfType(typeof(CarMovementScript)).Length);
	}

	[Fact]
	public void GapScore_FiftyOncePerGapCar()
	{
		Play.Start();
		// By 6.4 s, before the crash, the only points are 50 for one gap car, so the gap pays
		// once.
		Play.Run("tap", "wait 6.4");
		Assert.Equal(50, Gm.CurrentScore);
	}

	[Fact]
	public void Stages_AdvanceUpToSevenAndSwitchTheBackground()
	{
		Play.Start();
		Play.Run("tap");
		// Shortening every stage to 0.8 s makes them pass quickly: 1.3 s falls in stage 2 and 3.65
		// s in stage 5, and 5.65 s would be past stage 7, so the final 7 shows the cap.
		foreach (Stage stage in SpawnManager.Instance.Stages)
			stage.Time = 0.8f;
		var skyline = Play.Find<ScrollScript>("BG_Skyline");
		var tiles = skyline.GetComponentsInChildren<tk2dSprite>();

		Assert.Contains("StageText \"Stage 2\"", Play.Run("wait 1.3"));
		Assert.All(tiles, t => Assert.Equal("BG_Stage2_Skyline", t.CurrentSprite.name));
		// Stage 2 sets the skyline's scroll factor to 0.4 and its sorting order to -13; stage 7
		// gives 0.5 and -12.
		Assert.Equal(0.4f, skyline.scrollFactor);
		Assert.All(tiles, t => Assert.Equal(-13, t.SortingOrder));

		Play.Run("wait 2.35");
		Assert.Equal(5, SpawnManager.Instance.CurrentStage);
		Assert.All(tiles, t => Assert.Equal("BG_Stage3_Skyline", t.CurrentSprite.name));

		Play.Run("wait 2");
		Assert.Equal(7, SpawnManager.Instance.CurrentStage);
		Assert.Equal(0.5f, skyline.scrollFactor);
		Assert.All(tiles, t => Assert.Equal(-12, t.SortingOrder));
	}

	[Fact]
	public void Crash_SpawnsTheRagdollAndStopsEverything()
	{
		Play.Start(1, null, ("SelectedCharacter", 3));
		Play.Run("tap");
		// Character 3 is preset so that the ragdoll's sprites can be checked by name.
		Play.UntilCrash();
		string crash = Play.Run("wait 0.1");
		Assert.Contains("sound: GameOverSound", crash);
		Assert.Contains("music: Music_GameOver", crash);
		Assert.True(Gm.PlayerObject == null);
		Assert.Equal(0f, Gm.ScrollSpeed);
		var ragdoll = Gm.RagdollInstance.parent.GetComponent<RagdollAnim>();
		Assert.Equal("Skater3_New_Torso", ragdoll.Torso.CurrentSprite.name);

		float distance = Gm.Distance;
		Play.Run("wait 2");
		Assert.Equal(distance, Gm.Distance);
		Assert.Equal("Skater3_New_Head4", ragdoll.Head.CurrentSprite.name);
		Assert.True(ragdoll.Bubble.activeSelf);
		// Once crashed, the state no longer changes, so Idle is refused.
		Gm.SetPlayerState(PlayerState.Idle);
		Assert.Equal(PlayerState.Crashed, Gm.PlayerState);
	}

	[Fact]
	public void CrashPoints_BoxesTheRagdollHitsFillTheBonus_BombsBlast()
	{
		Play.Start();
		Play.Run("tap");
		Play.UntilCrash();
		// Every box becomes a bomb, so any box the ragdoll hits blasts; the loop then steps 50
		// single frames and looks for an FXPeng after each one.
		foreach (BoxScript box in Object.FindObjectsOfType(typeof(BoxScript)))
			box._isBomb = true;
		bool peng = false;
		for (int i = 0; i < 50; i++)
		{
			GameConsole.Frames(GameConsole.FrameTime);
			peng |= Object.FindObjectsOfType(typeof(FXPeng)).Length > 0;
		}
		string hit = GameConsole.Report();
		Assert.True(peng, "a bomb blasted");
		Assert.True(Gm.BonusScore > 0);
		Assert.Equal("+" + Gm.BonusScore, Gui.BonusScoreText.text);
		Assert.Contains("CrashScore(Clone) \"+", hit);
		// A struck box is one that has gained a Rigidbody2D.
		BoxScript struck = Object.FindObjectsOfType(typeof(BoxScript)).Cast<BoxScript>().First(b => b.GetComponent<Rigidbody2D>() != null);

		// a struck box back from the pool is struck anew: end colour (and points) again, and it falls again
		var pool = PathologicalGames.PoolManager.Pools["Pool"];
		pool.Despawn(struck.transform, pool.transform);
		Play.Run("wait 0.1");
		Gm.RagdollInstance.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		// Spawning the box prefab again must hand back the same despawned transform, placed at the
		// ragdoll, whose velocity is cleared first so that it stays put.
		Assert.Same(struck.transform, pool.Spawn(SpawnManager.Instance.Stages[0].BoxPrefab.transform, Gm.RagdollInstance.position, Quaternion.identity));
		Play.Run("wait 0.3");
		Assert.Equal(struck.EndTagColor, struck.GetComponent<tk2dSprite>().color);
		Assert.NotNull(struck.GetComponent<Rigidbody2D>());
	}

	[Fact]
	public void GameOverScreen_ShowsScoreAndTheChallengeResult()
	{
		Play.Start();
		Play.Run("tap");
		Play.UntilCrash();
		int score = Gm.CurrentScore;
		Play.Run("wait 8");
		int bonus = Gm.BonusScore;
		Assert.Equal(score + bonus, Gm.CurrentScore);
		Assert.Equal((score + bonus).ToString(), Gui.TextGameOverScore.text);
		// The total of score plus bonus is stored as Highscore, while the screen's highscore text
		// still reads 0 on this first run.
		Assert.Equal("0", Gui.TextGameOverHighscore.text);
		Assert.Equal(Gm.Distance.ToString("F1") + "m", Gui.TextGameOverDistance.text);
		Assert.Equal("0", Gui.TextGameOverTricks.text);
		Assert.Equal(score + bonus, PlayerPrefs.GetInt("Highscore"));
		Assert.Equal("Success! New Skater Unlocked!", Gui.Text_ChallengeText.text);
		Assert.Equal("100.0%", Gui.ProgressBarText.text);
		// Meeting the first challenge moves CurChal from 0 to 1, sets Char1 to unlock that skater
		// and opens the skater panel.
		Assert.Equal(1, PlayerPrefs.GetInt("CurChal"));
		Assert.Equal(1, PlayerPrefs.GetInt("Char1"));
		Assert.True(Gui.SkaterSelectPanel.gameObject.activeSelf);
		Assert.Equal(1f, Gui.GameOverScreen.GetComponent<CanvasGroup>().alpha);
	}

	[Fact]
	public void Challenges_AMetChallengeShowsTheNextOneOnTheNextRun()
	{
		Play.Start(1, null, ("CurChal", 1));
		Play.Run("tap");
		Play.UntilGameOverScreen();
		// CurChal counts from 0 and the title adds 1: starting at 1 and meeting it stores 2, so
		// the next run shows Challenge 3.
		Play.Run("retry", "wait 0.6");
		Assert.Equal(2, PlayerPrefs.GetInt("CurChal"));
		Assert.Equal("Challenge 3", Gui.Text_ChallengeTitle.text);
		Assert.Equal("Do <color=#B34F55>1</color> tricks!", Gui.Text_ChallengeText.text);
	}

	[Fact]
	public void ChallengeModeToggle_OffMeansNoPanelAndNoResult()
	{
		Play.Start();
		Assert.Equal("Toggle_On", Gui.SettingsChallengeButton.sprite.name);
		// The challenges command turns ChalMode from 1 to 0; while it is off, the next run prints
		// no challenge text and CurChal stays 0 after game over.
		Play.Run("tap", "challenges");
		Assert.Equal(0, PlayerPrefs.GetInt("ChalMode"));
		Assert.Equal("Toggle_Off", Gui.SettingsChallengeButton.sprite.name);
		Play.Run("retry", "wait 0.6");
		Assert.DoesNotContain("Challenge", GameConsole.Report());
		Play.UntilGameOverScreen();
		Assert.Equal(0, PlayerPrefs.GetInt("CurChal"));
		Assert.NotEqual("", Gui.TextGameOverScore.text);
		Play.Run("challenges");
		Assert.Equal(1, PlayerPrefs.GetInt("ChalMode"));
		Assert.Equal("Toggle_On", Gui.SettingsChallengeButton.sprite.name);
	}

	[Fact]
	public void Mute_IsStoredAndSurvivesPauseTutorialAndBackground()
	{
		Play.Start();
		Play.Run("tap", "mute");
		Assert.Equal(1, PlayerPrefs.GetInt("AudioMuted"));
		Assert.Equal("Toggle_Off", Gui.SettingsMuteButton.sprite.name);
		// Muted audio stays paused through pause and resume and through the tutorial; the flag is
		// cleared by hand so that the background command can be seen setting it again.
		Play.Run("pause", "pause");
		Assert.True(AudioListener.pause);
		Play.Run("tutorial", "tap");
		Assert.True(AudioListener.pause);
		AudioListener.pause = false;
		Play.Run("background");
		Assert.True(AudioListener.pause);
		Play.Run("mute");
		Assert.False(AudioListener.pause);
		Assert.Equal("Toggle_On", Gui.SettingsMuteButton.sprite.name);

		// started muted, unmuting turns the listener back on
		Play.Start(1, null, ("AudioMuted", 1));
		Play.Run("tap", "mute");
		Assert.True(Camera.main.GetComponent<AudioListener>().enabled);
	}

	[Fact]
	public void SettingsPanel_OpensAndClosesOverTheGameOverScreen()
	{
		Play.Start();
		Play.Run("tap");
		Play.UntilGameOverScreen();
		Play.Run("close skaters", "wait 1", "settings", "wait 1");
		CanvasGroup gameOver = Gui.GameOverScreen.GetComponent<CanvasGroup>();
		Assert.True(Gui.SettingsPanel.gameObject.activeSelf);
		Assert.Equal(1f, Gui.SettingsPanel.alpha);
		Assert.Equal(0f, gameOver.alpha);
		Play.Run("close settings", "wait 1");
		Assert.False(Gui.SettingsPanel.gameObject.activeSelf);
		Assert.Equal(1f, gameOver.alpha);
	}

	[Fact]
	public void SkaterSelect_OnlyUnlockedSkatersAndTheChoiceIsKept()
	{
		Play.Start(1, null, ("Char1", 1));
		Play.Run("tap", "skaters");
		var buttons = Gui.SkaterSelectPanel.GetComponentsInChildren<SelectButtonScript>();
		// Only Char1 is preset, so the third button is dimmed to 0.25 alpha and selecting it
		// leaves SelectedCharacter at 0.
		Assert.Equal(0.25f, buttons[2].CanvasGroup.alpha);
		Play.Run("select 2");
		Assert.Equal(0, PlayerPrefs.GetInt("SelectedCharacter"));
		Play.Run("select 1");
		Assert.Equal(1, PlayerPrefs.GetInt("SelectedCharacter"));
		Assert.Equal("Selected", buttons[1].ButtonText.text);
		Assert.Equal("Select", buttons[0].ButtonText.text);
		Play.Run("close skaters", "wait 1");
		Assert.False(Gui.SkaterSelectPanel.gameObject.activeSelf);
		Play.Run("retry");
		// Character 1's head sprite is named Skater1, so the retry uses the kept choice.
		Assert.Equal("Skater1_New_Head", Gm.SkaterHead.CurrentSprite.name);
	}

	[Fact]
	public void Pause_FreezesUntilATap_NotAfterGameOver()
	{
		Play.Start();
		Play.Run("tap");
		Assert.Contains("TextPaused \"Paused\"", Play.Run("pause", "wait 1"));
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.False(Gui.PauseButton.gameObject.activeSelf);
		Assert.False(Gui.TutorialButton.gameObject.activeSelf);
		Play.Run("tap");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.True(Gui.PauseButton.gameObject.activeSelf);
		Play.UntilCrash();
		// After the crash, pause does nothing and time scale stays 1.
		Play.Run("pause");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void Retry_RestartsTheRunAndKeepsWhatIsStored()
	{
		Play.Start();
		Play.Run("tap");
		Play.UntilGameOverScreen();
		Play.Run("select 1");
		int highscore = PlayerPrefs.GetInt("Highscore");
		// Retry resets score, stage and state but leaves the stored highscore, challenge and
		// character as they were.
		Play.Run("retry");
		Assert.Equal(0, Gm.CurrentScore);
		Assert.Equal(1, SpawnManager.Instance.CurrentStage);
		Assert.Equal(PlayerState.Idle, Gm.PlayerState);
		Assert.True(highscore > 0);
		Assert.Equal(highscore, PlayerPrefs.GetInt("Highscore"));
		Assert.Equal(1, PlayerPrefs.GetInt("CurChal"));
		Assert.Equal(1, PlayerPrefs.GetInt("SelectedCharacter"));
		Assert.False(Gui.PanelTutorialScreen.gameObject.activeSelf);
	}

	[Fact]
	public void Share_WritesOnePngAndSendsTheScoreOnce()
	{
		string data = Play.Start();
		Play.Run("tap");
		// Two calls in a row still give one PNG in the data folder and one share line, and the
		// score text is not reported again.
		Gm.MakeAndShareScreenShot();
		Gm.MakeAndShareScreenShot();
		string shared = Play.Run("wait 1");
		Assert.Single(Directory.GetFiles(data, "*.png"));
		Assert.Single(shared.Split('\n'), l => l.Contains(" 0 points! Highscore is 0"));
		Assert.DoesNotContain("ScoreText \"0\"", shared);
		Assert.InRange(Gui.GameOverScreen.GetComponent<CanvasGroup>().alpha, 0.99f, 1f);
	}

	[Fact]
	public void Quit_ReportsTheButtonAndQuits()
	{
		Play.Start();
		string quit = Play.Run("tap", "quit");
		Assert.Contains("the game has quit", quit);
		Assert.DoesNotContain("error", quit);

		Play.Start();
		string reported = null;
		GameManager.ButtonClick listener = name => reported = name;
		// OnButtonClick is static, so the listener is removed in finally; left in place, it would
		// hear the buttons of later tests.
		GameManager.OnButtonClick += listener;
		try
		{
			Assert.Contains("the game has quit", Play.Run("tap", "quit"));
			Assert.True(Engine.QuitRequested);
			Assert.Equal("Quit Game", reported);
		}
		finally
		{
			GameManager.OnButtonClick -= listener;
		}
	}

	[Fact]
	public void Sounds_NamedEffectsScreamsLateUnknownLoggedSilentWhilePaused()
	{
		Play.Start();
		Play.Run("tap");
		// Tag plays at once, Scream4 shows up in the output only after 0.3 s and an unknown name
		// logs an error; while AudioListener.pause is set, nothing is played.
		SoundManager.Instance.PlaySound("Tag");
		SoundManager.Instance.PlaySound("Scream4");
		SoundManager.Instance.PlaySound("Nope");
		string now = GameConsole.Report();
		Assert.Contains("sound: Tag", now);
		Assert.DoesNotContain("Scream4", now);
		Assert.Contains("error: Did not find sound \"Nope\"!", now);
		Assert.Contains("sound: Scream4", Play.Run("wait 0.3"));
		AudioListener.pause = true;
		SoundManager.Instance.PlaySound("Tag");
		Assert.DoesNotContain("sound: Tag", GameConsole.Report());
	}

	[Fact]
	public void AudioTrack_PlaysNowOrScheduledAndMeasuresRms()
	{
		Play.Start();
		Play.Run("tap");
		var source = new GameObject("Track").AddComponent<AudioSource>();
		// A one-second stereo clip at 44100 Hz holds 88200 floats, two per frame, all set to 0.5.
		AudioClip clip = AudioClip.Create("tone", 44100, 2, 44100, false);
		clip.SetData(Enumerable.Repeat(0.5f, 88200).ToArray(), 0);
		var track = new AudioTrack { audioClips = new[] { clip }, audioSource = source };

		track.PlayClipNow(0, true);
		Assert.True(source.loop);
		GameConsole.Frames(0.2f);
		Assert.InRange(track.GetRMS(), 0.99f, 1.01f);
		// There is only one clip, so index 1 does not play and the loop setting from the first
		// call stays.
		track.PlayClipNow(1, false);
		Assert.True(source.loop);

		// A clip queued one second ahead gives zero RMS until it starts; index 3 logs an error.
		track.QueueClip(0, AudioSettings.dspTime + 1, false);
		Assert.Equal(0f, track.GetRMS());
		GameConsole.Frames(1.2f);
		Assert.InRange(track.GetRMS(), 0.99f, 1.01f);
		track.QueueClip(3, 0, false);
		Assert.Contains("error: AudioClip number not found", GameConsole.Report());
	}

	[Fact]
	public void Levels_UnlockOnlyAt28_HighScore_LoadLevel()
	{
		Play.Start();
		var level = new Level { levelNumber = 3 };
		PlayerPrefs.SetInt("Level3Unlocked", 1);
		// A stored 1 does not unlock the level; only the 28 that UnlockLevel writes does. A new
		// Level with the same number reads it back, as it does the high score.
		level.CheckUserPrefForUnlock();
		Assert.False(level.Unlocked);
		level.UnlockLevel();
		Assert.Equal(28, PlayerPrefs.GetInt("Level3Unlocked"));
		var again = new Level { levelNumber = 3 };
		again.CheckUserPrefForUnlock();
		Assert.True(again.Unlocked);
		Assert.Equal(0, level.GetHighScore());
		level.SetHighScore(70);
		Assert.Equal(70, again.GetHighScore());

		GameManager before = Gm;
		Play.Run("tap", "hold 0.7");
		Assert.True(before.CurrentScore > 0);
		// One 0.04 s step after LoadLevel, a new GameManager is in place with a score of 0.
		before.LoadLevel(new Level { levelNumber = 0 });
		Play.Run("wait 0.04");
		Assert.NotSame(before, Gm);
		Assert.Equal(0, Gm.CurrentScore);
	}
}
