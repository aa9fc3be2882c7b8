/*
 * Builds level 0 in one pass, in this order: camera and object pool, then the skater, then a first
 * car block under the skater with a spawn trigger ahead of it, then the background layers, the
 * prefabs and a seven-stage table, then the managers and the UI, and the GameManager last so it
 * can be handed references to all of them. The helpers at the end create every object. All
 * positions they take are world coordinates. No state is kept between calls: each part of Build
 * passes its objects on by reference.
 */
using System;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game scene (level 0) in code, as Unity's scene file would: every object and every
/// inspector field is set before any Awake runs. Art and sounds are named placeholders.
/// Layers: 0 roofs and street (what the skater's ray sees), 2 triggers, 8 skater and ragdoll, 9 boxes.
/// </summary>
public static class Scene
{
	/// <summary>
	/// The top of the car roofs. Pieces of height CarHeight are centred at RoofY - CarHeight / 2 =
	/// -2.4, so their tops sit exactly at -1.8.
	/// </summary>
	const float RoofY = -1.8f;
	const float CarHeight = 1.2f;

	public static void Build()
	{
		// An orthographic size of 3.5 gives a view 7 units tall around y = 0.
		GameObject cam = Obj("Main Camera", null, 0, 0, typeof(Camera), typeof(AudioListener), typeof(tk2dCamera));
		cam.tag = "MainCamera";
		cam.GetComponent<Camera>().orthographicSize = 3.5f;

		// Its poolName must stay "Pool", because CarInstanceDestroy looks the pool up as
		// PoolManager.Pools["Pool"]. It sits far below the view at y = -50.
		Obj("Pool", null, 0, -50, typeof(SpawnPool)).GetComponent<SpawnPool>().poolName = "Pool";

		// the skater
		GameObject player = Obj("Skater", null, -3f, RoofY + 0.3f);
		player.tag = "Player";
		player.layer = 8;
		var body = player.AddComponent<Rigidbody2D>();
		body.mass = 0.0875f;
		body.gravityScale = 1.6f;
		Collider(player, 0.3f, 0.6f);
		// The ray starts 0.05 above the roof and RayCastLength is 0.15, so it reaches from -1.75
		// down to -1.9. That is past the roof top at -1.8, so the roof is in reach while the
		// skater stands on it.
		GameObject ray = Obj("GroundRayCastPosition", player.transform, -3f, RoofY + 0.05f);
		var charge = player.AddComponent<SkaterChargeUp>();
		charge.BaseSpeed = 2f;
		charge.MaxSpeed = 5f;
		charge.AccelerationFactor = 2.5f;
		charge.DeccelerationFactor = 2f;
		charge.AccelartionTime = 1.2f;
		charge.MultiplierUpdateInterval = 0.3f;
		charge.GroundRayCastPosition = ray.transform;
		charge.RayCastLength = 0.15f;
		// Mask value 1 is bit 0 only, so the ray sees layer 0 and ignores the skater's own layer
		// 8, triggers on 2 and boxes on 9.
		charge.raycastMask = 1;
		var jump = player.AddComponent<SkaterJump>();
		jump.MaxPowerMultiplier = 10;
		jump.MaxJumpForce = 40;
		jump.MaxJumpsInAir = 2;
		var skaterAnim = player.AddComponent<SkaterAnimation>();
		player.AddComponent<SkaterCollisonDetection>();
		GameObject skaterBody = Obj("Body", player.transform, -3f, RoofY + 0.3f, typeof(Animator));
		// The state name is chosen in priority order: "Idle" wins over "Charging", and otherwise
		// it is "Jump" followed by the float. For example, JumpFloat 2 gives "Jump2".
		skaterBody.GetComponent<Animator>().Controller = a => a.GetBool("Idle") ? "Idle" : a.GetBool("Charging") ? "Charging" : "Jump" + a.GetFloat("JumpFloat");
		// The order is Head, Torso, ArmTop1, ArmTop2, ArmBottom1, ArmBottom2. The GameManager
		// fields at the end of Build rely on these indexes.
		tk2dSprite[] skin = SkinSprites(skaterBody.transform);
		skaterAnim.Head = skin[0];
		skaterAnim.Bubble = Obj("Bubble", skaterBody.transform, -2.7f, RoofY + 1f);
		skaterAnim.Bubble.SetActive(false);

		var stabelize = Obj("StabelizedCollider", null, -3f, RoofY + 0.3f).AddComponent<StabelizeCollider>();
		stabelize.PlayerToStabelize = player;

		// the street, the first car block under the skater and the spawn trigger ahead of it
		GameObject street = Obj("Street", null, 0, -3.5f);
		street.tag = "GroundBox";
		Collider(street, 400f, 1f);
		Transform environment = Obj("Environment").transform;
		GameObject firstBlock = Obj("FirstCarBlock", environment);
		firstBlock.AddComponent<MoveEnvironment>().speed = 1f;
		// x is the running left edge of the block. Trace: the back piece spans -6 to -5.2, the
		// thirteen middle pieces end at 7.8, and the front spans 7.8 to 8.6, so the block is 14.6
		// units long.
		float x = -6f;
		Piece("Car1_Back", 0.8f, "Untagged", firstBlock.transform, ref x);
		for (int i = 0; i < 13; i++)
			Piece("Car1_Middle", 1f, "Untagged", firstBlock.transform, ref x);
		// Only the front piece is tagged CarFront, which is the tag the spawn trigger below
		// watches for. At the start its collider (7.8 to 8.6) already overlaps the trigger (8.25
		// to 8.75).
		Piece("Car1_Front", 0.8f, "CarFront", firstBlock.transform, ref x);
		GameObject trigger = Obj("SpawnTrigger", null, 8.5f, 0);
		trigger.layer = 2;
		// A height of 10 lets the trigger span the whole view vertically, whatever height a car's
		// front has.
		Collider(trigger, 0.5f, 10f).isTrigger = true;
		trigger.AddComponent<SpawnEnvTrigger>().TriggerTag = "CarFront";

		// background strips and middle layers
		Strip("BG_Skyline", "Skyline", 1.5f, 0.5f, -12);
		Strip("BG_Houses", "Houses", 0f, 0.8f, -10);
		var middle = Obj("MiddleLayer").AddComponent<MiddleScrollScriptNew>();
		middle.middleScrollSpeed = 0.6f; middle.LampScrollSpeed = 0.9f; middle.CloudScrollSpeed = 0.1f; middle.CarScrollSpeed = 0.7f;
		middle.middleResetPosition = middle.LampResetPosition = middle.CloudResetPosition = middle.CarResetPosition = -8f;
		middle.middleResetDistance = middle.LampResetDistance = middle.CloudResetDistance = middle.CarResetDistance = 18f;
		// This makes twelve children in a fixed order: MiddleObject0-2, Lamp0-2, Cloud0-2,
		// CarPair0-2. Each one is tagged with its group name and placed at x = -6, 0 and 6. Clouds
		// go at y 3 and all others at -1.
		foreach (string tag in new[] { "MiddleObject", "Lamp", "Cloud", "CarPair" })
			for (int i = 0; i < 3; i++)
				Obj(tag + i, middle.transform, -6f + 6f * i, tag == "Cloud" ? 3f : -1f).tag = tag;
		// Child index 9 is CarPair0, the first of the fourth group of three, so the police car is
		// parented to it. Reordering the tag list above would move it to another group.
		GameObject police = Obj("PoliceCar", middle.transform.GetChild(9), -6f, -1.2f, typeof(tk2dSprite), typeof(PoliceCarBlink));
		police.GetComponent<tk2dSprite>().SetSprite("PoliceCar_Light");
		var clouds = Obj("FarClouds").AddComponent<MiddleScrollScript>();
		clouds.cloudSpeed = 0.05f; clouds.carsSpeed = 0.5f; clouds.middleObjectSpeed = 0.6f; clouds.lampSpeed = 0.9f;
		clouds.resetXPositon = -8f;
		clouds.resetDistance = 18f;
		for (int i = 0; i < 3; i++)
			Obj("Cloud" + i, clouds.transform, -6f + 6f * i, 2.5f).tag = "Cloud";

		// prefabs
		GameObject ragdoll = Prefab("Ragdoll", typeof(RagdollAnim));
		GameObject ragdollBody = Obj("RagdollBody", ragdoll.transform, 0, 0);
		ragdollBody.tag = "Ragdoll";
		ragdollBody.layer = 8;
		ragdollBody.AddComponent<Rigidbody2D>().mass = 0.5f;
		// The ragdoll body uses the skater's layer 8, with a collider slightly wider than the
		// skater's (0.4 against 0.3).
		Collider(ragdollBody, 0.4f, 0.6f);
		tk2dSprite[] ragdollSkin = SkinSprites(ragdollBody.transform);
		var ragdollAnim = ragdoll.GetComponent<RagdollAnim>();
		ragdollAnim.Head = ragdollSkin[0]; ragdollAnim.Torso = ragdollSkin[1];
		ragdollAnim.ArmTop1 = ragdollSkin[2]; ragdollAnim.ArmTop2 = ragdollSkin[3];
		ragdollAnim.ArmBottom1 = ragdollSkin[4]; ragdollAnim.ArmBottom2 = ragdollSkin[5];
		ragdollAnim.Bubble = Obj("Bubble", ragdollBody.transform, 0.3f, 0.7f);
		GameObject skateboard = Prefab("Skateboard", typeof(Rigidbody2D), typeof(tk2dSprite));
		skateboard.GetComponent<Rigidbody2D>().mass = 0.2f;
		Collider(skateboard, 0.5f, 0.1f);

		GameObject crashScore = Prefab("CrashScore", typeof(RectTransform), typeof(Text), typeof(CrashScoreFX));
		var crashFX = crashScore.GetComponent<CrashScoreFX>();
		// The target colour has alpha 0, so the crash score fades out while it scales to 2 over 1
		// second.
		crashFX.toColor = new Color(1f, 0.2f, 0.2f, 0f);
		crashFX.toScale = 2f;
		crashFX.scaleDuration = 1f;

		GameObject box = Prefab("Box", typeof(BoxScript), typeof(tk2dSprite));
		box.tag = "Box";
		box.layer = 9;
		box.GetComponent<tk2dSprite>().scale = new Vector3(0.4f, 0.4f, 1f);
		// The 0.4 by 0.4 collider is offset by half its size, so it covers 0 to 0.4 from the box's
		// position instead of being centred on it. The Points label is placed at that same centre
		// (0.2, 0.2).
		Collider(box, 0.4f, 0.4f).offset = new Vector2(0.2f, 0.2f);
		var boxScript = box.GetComponent<BoxScript>();
		boxScript.CrashScorePrefab = crashScore;
		boxScript.ScoreText = Obj("Points", box.transform, 0.2f, 0.2f, typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
		// BoxColors and BoxPoints both have five entries. They are paired by index, so white goes
		// with 10 and the last colour with 100.
		boxScript.BoxColors = new[] { Color.white, new Color(0.4f, 0.8f, 1f), new Color(0.4f, 1f, 0.4f), new Color(1f, 0.8f, 0.2f), new Color(1f, 0.3f, 1f) };
		boxScript.BoxPoints = new[] { 10, 20, 30, 50, 100 };
		boxScript.EndTagColor = new Color(0.5f, 0.5f, 0.5f);

		GameObject peng = Prefab("Peng", typeof(tk2dSprite), typeof(FXPeng));
		peng.GetComponent<tk2dSprite>().SetSprite("FX_Peng");
		GameObject bike = GapPart("Bike", 0.8f, 0.5f, "Obstacle");
		GameObject gapCar = GapPart("GapCar1", 1f, 0.9f, "GapCar");
		// These five are passed to Engine.Prefab only here, after all their children and fields
		// are in place. The bike, the gap car and the car pieces are passed inside GapPart and
		// PiecePrefab instead.
		foreach (GameObject prefab in new[] { ragdoll, skateboard, crashScore, box, peng })
			Engine.Prefab(prefab);

		// The pooled piece prefabs use the same widths and tags as the pieces of the first block.
		GameObject back = PiecePrefab("Car1_Back", 0.8f, "Untagged");
		GameObject middlePiece = PiecePrefab("Car1_Middle", 1f, "Untagged");
		GameObject front = PiecePrefab("Car1_Front", 0.8f, "CarFront");
		// All seven stages are identical except for BoxScorePoints = 10 + 5 * i, which runs from
		// 10 in stage 0 to 40 in stage 6.
		var stages = new Stage[7];
		for (int i = 0; i < stages.Length; i++)
		{
			stages[i] = new Stage
			{
				Time = 15f, ScrollSpeed = 2f, MinCarLength = 1, MaxCarLength = 4, MaxRowHeight = 3, GapFrequency = 2, GapLength = 4,
				BoxScorePoints = 10 + 5 * i,
				Car1_Back = back, Car1_Middle = middlePiece, Car1_Front = front,
				BoxPrefab = box,
			};
		}

		// managers
		var sm = Obj("SpawnManager").AddComponent<SpawnManager>();
		// New car blocks get the same parent as the first block.
		sm.EnvironmentParentObject = environment;
		sm.PengFXPrefab = peng.transform;
		sm.BikePrefab = bike;
		sm.GapCar1Prefab = gapCar;
		sm.tk2dCam = cam.GetComponent<tk2dCamera>();
		sm.Stages = stages;
		sm.TimeToChangeStageTile = 0.1f;

		var sound = Obj("SoundManager").AddComponent<SoundManager>();
		// Entry 0 is the game-over music and entry 1 the level music, so any index into musicClips
		// depends on this order.
		sound.musicClips = new[] { Clip("Music_GameOver"), Clip("Music_Level") };
		sound.GameOverSound = Clip("GameOverSound");
		sound.LevelStart = Clip("LevelStart");
		sound.HitGround = Clip("HitGround");
		sound.JumpUp = Clip("JumpUp");
		sound.ScoreSound = Clip("ScoreSound");
		sound.Tag = Clip("Tag");
		sound.SpecialPoint = Clip("SpecialPoint");
		// The names run from Scream1 to Scream9 (i + 1), while the array indexes run from 0 to 8.
		sound.Screams = new AudioClip[9];
		for (int i = 0; i < 9; i++)
			sound.Screams[i] = Clip("Scream" + (i + 1));

		var cm = Obj("ChallengeManager").AddComponent<ChallengeManager>();
		cm.challanges = new[]
		{
			new Challenge { TypeOfChallenge = ChallengeType.SkateMeters, value = 10 },
			new Challenge { TypeOfChallenge = ChallengeType.GetPoints, value = 30 },
			new Challenge { TypeOfChallenge = ChallengeType.DoTricks, value = 1 },
			new Challenge { TypeOfChallenge = ChallengeType.GetCrashPoints, value = 20 },
			new Challenge { TypeOfChallenge = ChallengeType.GetStage, value = 2 },
		};
		// This has five entries, as many as challanges.
		cm.characterUnlockNr = new[] { 0, 1, 2, 4, 5 };

		GameObject canvas = BuildUI(out GUIManager gui);

		// The GameManager is created after every object it refers to.
		var gm = Obj("GameManager").AddComponent<GameManager>();
		gm.MainCanvas = canvas.GetComponent<Canvas>();
		gm.tk2dCamera = cam.GetComponent<tk2dCamera>();
		gm.playerObject = player;
		gm.playerRagdollPrefab = ragdoll;
		gm.skateboardPrefab = skateboard;
		// The skin indexes follow the part order in SkinSprites.
		gm.SkaterHead = skin[0]; gm.SkaterTorso = skin[1];
		gm.SkaterArmTop1 = skin[2]; gm.SkaterArmTop2 = skin[3];
		gm.SkaterArmBottom1 = skin[4]; gm.SkaterArmBottom2 = skin[5];
	}

	static GameObject BuildUI(out GUIManager gui)
	{
		GameObject canvas = UI("Canvas", null, typeof(Canvas));
		((RectTransform)canvas.transform).sizeDelta = new Vector2(1280, 720);
		Transform c = canvas.transform;
		gui = Obj("GUIManager").AddComponent<GUIManager>();
		gui.characterIcons = new Sprite[5];
		// There are five icons, Skater0_Icon to Skater4_Icon, matching the five select slots built
		// further down.
		for (int i = 0; i < 5; i++)
			gui.characterIcons[i] = new Sprite("Skater" + i + "_Icon");
		gui.ToggleOnSprite = new Sprite("Toggle_On");
		gui.ToggleOffSprite = new Sprite("Toggle_Off");
		gui.ScoreBasicColor = gui.BonusScoreBasicColor = Color.white;
		gui.ScoreUpdateColor = gui.BonusScoreUpdateColor = new Color(1f, 0.9f, 0.2f);

		gui.FadeBG = Group("FadeBG", c);
		gui.ScoreText = Label("ScoreText", c, "");
		gui.BonusScoreText = Label("BonusScoreText", c, "");
		gui.StageText = Label("StageText", c, "");
		gui.PowerMultiplierText = Label("PowerMultiplierText", c, "");
		// PowerMultiplierText, ScoreCounterText and ScoreFXText start inactive, so only code that
		// activates them makes them show.
		gui.PowerMultiplierText.gameObject.SetActive(false);
		gui.ScoreCounterText = Label("ScoreCounterText", c, "");
		gui.ScoreCounterText.gameObject.SetActive(false);
		gui.ScoreFXText = Label("ScoreFXText", c, "");
		var scoreFX = gui.ScoreFXText.gameObject.AddComponent<ScoreCounterFX>();
		scoreFX.toColor = new Color(1f, 0.9f, 0.2f, 0f);
		scoreFX.toScale = 1.5f;
		// GameConsole.PlayScoreFXClip sends FinishAnimation once this duration has passed. At 0.02
		// s a frame, its clock reaches 1.0 on the 50th frame after the activation frame (0.98 is
		// still under the 0.99 threshold), and the event fires then.
		scoreFX.scaleDuration = 1f;
		gui.ScoreFXText.gameObject.SetActive(false);
		gui.ChargeFactorProgess = Picture("ChargeFactorProgess", c);
		gui.TextPaused = Label("TextPaused", c, "Paused");
		gui.PauseButton = Picture("PauseButton", c);
		gui.TutorialButton = Picture("TutorialButton", c);

		gui.Panel_Challenge = Group("Panel_Challenge", c);
		gui.Text_ChallengeTitle = Label("Text_ChallengeTitle", gui.Panel_Challenge.transform, "");
		gui.Text_ChallengeText = Label("Text_ChallengeText", gui.Panel_Challenge.transform, "");

		gui.ProgressBar = Group("ProgressBar", c);
		gui.ProgressBarFrontImage = Picture("ProgressBarFrontImage", gui.ProgressBar.transform);
		gui.ProgressBarText = Label("ProgressBarText", gui.ProgressBar.transform, "");
		gui.ProgressBarIconHead = Picture("ProgressBarIconHead", gui.ProgressBar.transform);

		CanvasGroup gameOver = Group("GameOverScreen", c);
		gui.GameOverScreen = gameOver.gameObject;
		gui.GameOverTitleText = Label("GameOverTitleText", gameOver.transform, "Game Over");
		gui.GameOverScoreTexts = (RectTransform)UI("GameOverScoreTexts", gameOver.transform).transform;
		gui.TextGameOverScore = Label("TextGameOverScore", gui.GameOverScoreTexts, "");
		gui.TextGameOverHighscore = Label("TextGameOverHighscore", gui.GameOverScoreTexts, "");
		gui.TextGameOverDistance = Label("TextGameOverDistance", gui.GameOverScoreTexts, "");
		gui.TextGameOverTricks = Label("TextGameOverTricks", gui.GameOverScoreTexts, "");
		gui.GameOverButtonGroup = (RectTransform)UI("GameOverButtonGroup", gameOver.transform).transform;

		gui.SettingsPanel = Group("SettingsPanel", c);
		gui.SettingsMuteButton = Picture("SettingsMuteButton", gui.SettingsPanel.transform);
		gui.SettingsChallengeButton = Picture("SettingsChallengeButton", gui.SettingsPanel.transform);

		gui.SkaterSelectPanel = Group("SkaterSelectPanel", c);
		for (int i = 0; i < 5; i++)
		{
			// The slot must be named "Skater" + i. The console's select command finds the button
			// whose parent has that name, so "select 3" picks this loop's fourth slot.
			GameObject slot = UI("Skater" + i, gui.SkaterSelectPanel.transform);
			GameObject button = UI("SelectButton", slot.transform, typeof(CanvasGroup), typeof(SelectButtonScript));
			var select = button.GetComponent<SelectButtonScript>();
			select.CanvasGroup = button.GetComponent<CanvasGroup>();
			select.ButtonText = Label("Skater" + i + "_ButtonText", button.transform, "Select");
			select.SelectedColor = new Color(1f, 0.9f, 0.2f);
			select.NotSelectedColor = Color.white;
		}

		gui.PanelTutorialScreen = Group("PanelTutorialScreen", c);
		Label("TutorialText", gui.PanelTutorialScreen.transform, "Hold to charge, let go to jump!");
		// GameConsole finds this SkaterTutorial with GetComponentInChildren on the tutorial panel,
		// so it has to stay under PanelTutorialScreen.
		GameObject tutorialSkater = UI("TutorialSkater", gui.PanelTutorialScreen.transform, typeof(Image), typeof(SkaterTutorial));
		var tutorial = tutorialSkater.GetComponent<SkaterTutorial>();
		tutorial.ChargeUpBar = Picture("ChargeUpBar", gui.PanelTutorialScreen.transform);
		tutorial.ChargeUpSprites = new[] { new Sprite("Tutorial_Charge1"), new Sprite("Tutorial_Charge2"), new Sprite("Tutorial_Charge3") };
		tutorial.JumpSprite = new Sprite("Tutorial_Jump");
		tutorial.speed = 0.25f;
		return canvas;
	}

	#region Helpers

	/// <summary>
	/// The parent is set first with worldPositionStays false, and then the world position is set.
	/// So x and y are world coordinates even under a moved parent, and z is always 0.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent, false);
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>Built like any object; Build marks it a prefab once its children are in place.</summary>
	static GameObject Prefab(string name, params Type[] components)
	{
		return Obj(name, null, 0, 0, components);
	}

	static GameObject UI(string name, Transform parent, params Type[] components)
	{
		// RectTransform is put first among the types, ahead of any components the caller passes.
		var types = new Type[components.Length + 1];
		types[0] = typeof(RectTransform);
		components.CopyTo(types, 1);
		return Obj(name, parent, 0, 0, types);
	}

	static Text Label(string name, Transform parent, string text)
	{
		var label = UI(name, parent, typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	static Image Picture(string name, Transform parent) { return UI(name, parent, typeof(Image)).GetComponent<Image>(); }

	static CanvasGroup Group(string name, Transform parent) { return UI(name, parent, typeof(CanvasGroup)).GetComponent<CanvasGroup>(); }

	static BoxCollider2D Collider(GameObject go, float width, float height)
	{
		var collider = go.AddComponent<BoxCollider2D>();
		// The collider's offset stays zero unless the caller sets it, so it is centred on the
		// object's position.
		collider.size = new Vector2(width, height);
		return collider;
	}

	/// <summary>
	/// 22050 samples at 44100 Hz, mono, make every clip half a second long.
	/// </summary>
	static AudioClip Clip(string name) { return AudioClip.Create(name, 22050, 1, 44100, false); }

	/// <summary>Head, torso, two upper and two lower arms.</summary>
	static tk2dSprite[] SkinSprites(Transform parent)
	{
		string[] parts = { "Head", "Torso", "ArmTop1", "ArmTop2", "ArmBottom1", "ArmBottom2" };
		var sprites = new tk2dSprite[parts.Length];
		for (int i = 0; i < parts.Length; i++)
			sprites[i] = Obj(parts[i], parent, parent.position.x, parent.position.y, typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		return sprites;
	}

	/// <summary>A car piece whose pivot is its centre, with the anchors SpawnManager lines pieces up by.</summary>
	static GameObject CarPiece(string name, float width, float height, string tag, Transform parent, float x, float y)
	{
		GameObject piece = Obj(name, parent, x, y);
		piece.tag = tag;
		Collider(piece, width, height);
		// The anchors are placed at the piece's own edges in world space. For example, a 1 by 1.2
		// piece at the origin gets _BottomLeft at (-0.5, -0.6), _BottomRight at (0.5, -0.6) and
		// _TopLeft at (-0.5, 0.6).
		Obj("_BottomLeft", piece.transform, x - width / 2, y - height / 2);
		Obj("_BottomRight", piece.transform, x + width / 2, y - height / 2);
		Obj("_TopLeft", piece.transform, x - width / 2, y + height / 2);
		return piece;
	}

	static void Piece(string name, float width, string tag, Transform parent, ref float left)
	{
		// The piece is centred half its width right of the left edge. For the back piece, left =
		// -6 gives a centre at -5.6, and y = -2.4 puts its top on RoofY.
		CarPiece(name, width, CarHeight, tag, parent, left + width / 2, RoofY - CarHeight / 2);
		left += width;
	}

	static GameObject PiecePrefab(string name, float width, string tag)
	{
		return Engine.Prefab(CarPiece(name, width, CarHeight, tag, null, 0, 0));
	}

	/// <summary>What stands in a gap, standing on the street and moving with it.</summary>
	static GameObject GapPart(string name, float width, float height, string tag)
	{
		// A gap part is built at the origin with its own height, not CarHeight, and scrolls at
		// speed 1 like the first car block.
		GameObject part = CarPiece(name, width, height, tag, null, 0, 0);
		part.AddComponent<MoveEnvironment>().speed = 1f;
		return Engine.Prefab(part);
	}

	/// <summary>A background strip of four tiles, 4 units wide each, named BG_Stage1_...</summary>
	static void Strip(string name, string art, float y, float scrollFactor, int sortingOrder)
	{
		// ResetPositionOnTileNr is 2 for every strip.
		var strip = Obj(name, null, -8f, y).AddComponent<ScrollScript>();
		strip.scrollFactor = scrollFactor;
		strip.ResetPositionOnTileNr = 2;
		for (int i = 0; i < 4; i++)
		{
			// The tiles are 4 units apart, at x = -8, -4, 0 and 4, and each is scaled by 4. All
			// four show the same sprite, for example BG_Stage1_Skyline.
			var tile = Obj(art + "_" + i, strip.transform, -8f + 4f * i, y, typeof(tk2dSprite)).GetComponent<tk2dSprite>();
			tile.SetSprite("BG_Stage1_" + art);
			tile.scale = new Vector3(4f, 4f, 1f);
			tile.SortingOrder = sortingOrder;
		}
	}

	#endregion
}
