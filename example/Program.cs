using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part of a start: loads the scene, runs its frames and turns typed commands into
/// touches and button clicks, then prints what a player would see and hear.
/// </summary>
public static class GameConsole
{
	public const float FrameTime = 0.02f;
	static float _tutorialClock;
	static float _scoreFXClock = -1;

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount, null);
		Console.WriteLine(Report());
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0)
				continue;
			Console.WriteLine("> " + line.Trim());
			Console.WriteLine(Execute(line));
		}
	}

	/// <summary>Seeds Random, points the data folder (null: GAME_DATA_PATH or ./data), loads level 0 and runs its first frame.</summary>
	public static void Start(int seed, string dataPath)
	{
		if (dataPath != null)
			Engine.DataPath = dataPath;
		UnityEngine.Random.InitState(seed);
		Engine.Reset();
		Engine.RegisterLevel(0, Scene.Build);
		Engine.LoadLevel(0);
		Frames(FrameTime);
	}

	/// <summary>Runs one command and returns the print-out.</summary>
	public static string Execute(string command)
	{
		string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string argument = words.Length > 1 ? words[1] : null;
		switch (words.Length == 0 ? "" : words[0])
		{
			case "wait":
				Frames(Seconds(argument));
				break;
			case "hold":
			case "tap":
				Input.SetTouch(true);
				Frames(words[0] == "tap" ? FrameTime : Seconds(argument));
				Input.SetTouch(false);
				Frames(FrameTime);
				break;
			case "pause": Click(() => GameManager.Instance.PauseGame()); break;
			case "tutorial": Click(() => GameManager.Instance.ShowTutorial()); break;
			case "settings": Click(() => GUIManager.Instance.OpenSettingsPanel()); break;
			case "skaters": Click(() => GUIManager.Instance.OpenSkaterSelectPanel()); break;
			case "close":
				if (argument == "settings")
					Click(() => GUIManager.Instance.CloseSettingsPanel());
				else if (argument == "skaters")
					Click(() => GUIManager.Instance.CloseSkaterSelectPanel());
				else
					return "unknown command: " + command;
				break;
			case "mute": Click(() => SoundManager.Instance.MuteSounds()); break;
			case "challenges": Click(() => ChallengeManager.Instance.ToggleChallengeMode()); break;
			case "select":
				SelectButtonScript button = UnityEngine.Object.FindObjectsOfType(typeof(SelectButtonScript)).Cast<SelectButtonScript>()
					.FirstOrDefault(b => b.transform.parent.name == "Skater" + argument);
				if (button == null)
					return "no select button for skater " + argument + " (open skater select first)";
				Click(button.SelectButton);
				break;
			case "share": Click(() => GameManager.Instance.MakeAndShareScreenShot()); break;
			case "retry": Click(() => GameManager.Instance.ReloadCurrentLevel()); break;
			case "quit": Click(() => GameManager.Instance.QuitGame()); break;
			case "background":
				Engine.SendToAll("OnApplicationPause", true);
				Engine.SendToAll("OnApplicationPause", false);
				Frames(FrameTime);
				break;
			default:
				return "unknown command: " + command;
		}
		return Report();
	}

	static float Seconds(string argument)
	{
		return argument == null ? 0f : float.Parse(argument, CultureInfo.InvariantCulture);
	}

	/// <summary>A button click, as the UI's event system sends it, then two frames (a level loaded at the
	/// end of the first starts in the second).</summary>
	static void Click(Action onClick)
	{
		try { onClick(); }
		catch (Exception e) { Engine.LogException(e); }
		if (!Engine.QuitRequested)
			Frames(2 * FrameTime);
	}

	/// <summary>Runs frames for the given real time; plays the tutorial panel's and the score label's clips.</summary>
	public static void Frames(float seconds)
	{
		for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i < n && !Engine.QuitRequested; i++)
		{
			Engine.Frame(FrameTime);
			PlayTutorialClip();
			PlayScoreFXClip();
		}
	}

	/// <summary>The "+N" score label's animation, restarted on each activation: its end event,
	/// ScoreCounterFX.FinishAnimation, once the component's scaleDuration has passed.</summary>
	static void PlayScoreFXClip()
	{
		GUIManager gui = GUIManager.Instance;
		if (gui == null || !gui.ScoreFXText.gameObject.activeInHierarchy)
		{
			_scoreFXClock = -1;
			return;
		}
		var scoreFX = gui.ScoreFXText.GetComponent<ScoreCounterFX>();
		_scoreFXClock = _scoreFXClock < 0 ? 0 : _scoreFXClock + FrameTime;
		if (_scoreFXClock < scoreFX.scaleDuration - FrameTime / 2)
			return;
		Engine.Send(scoreFX, "FinishAnimation", null);
		_scoreFXClock = -1;
	}

	/// <summary>The tutorial panel's animation: AnimateCharge, then StopAnimateCharge 1.5 s later, every 2 s.</summary>
	static void PlayTutorialClip()
	{
		GUIManager gui = GUIManager.Instance;
		if (gui == null || !gui.PanelTutorialScreen.gameObject.activeInHierarchy)
		{
			_tutorialClock = 0;
			return;
		}
		var tutorial = gui.PanelTutorialScreen.GetComponentInChildren<SkaterTutorial>();
		float before = _tutorialClock;
		_tutorialClock = (_tutorialClock + FrameTime) % 2f;
		if (before == 0 || _tutorialClock < before)
			tutorial.AnimateCharge();
		else if (before < 1.5f && _tutorialClock >= 1.5f)
			tutorial.StopAnimateCharge();
	}

	/// <summary>The game state, the texts a player sees and what happened since the last report.</summary>
	public static string Report()
	{
		var sb = new StringBuilder();
		GameManager gm = GameManager.Instance;
		if (gm != null)
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture,
				"[{0:F2}s] stage {1} | {2} | speed {3:F2} | score {4} | bonus {5} | distance {6:F1}m | tricks {7} | highscore {8}",
				Time.time, SpawnManager.Instance.CurrentStage, gm.PlayerState, gm.ScrollSpeed, gm.CurrentScore, gm.BonusScore,
				gm.Distance, gm.TricksPerformed, PlayerPrefs.GetInt("Highscore")));
		List<string> texts = VisibleTexts();
		if (texts.Count > 0)
			sb.AppendLine("  texts: " + string.Join(" | ", texts));
		foreach (string line in Engine.TakeLog())
			sb.AppendLine("  " + line);
		if (Engine.QuitRequested)
			sb.AppendLine("  the game has quit");
		return sb.ToString().TrimEnd();
	}

	public static List<string> VisibleTexts()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(Text)).Cast<Text>()
			.Where(t => t.VisibleAlpha > 0.01f && t.text.Length > 0)
			.Select(t => t.name + " \"" + t.text + "\"" + (t.VisibleAlpha < 0.5f ? " (faint)" : "")).ToList();
	}
}
