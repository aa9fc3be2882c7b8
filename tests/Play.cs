using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene on a fresh data folder and plays commands through it.</summary>
static class Play
{
	public static string NewDataFolder()
	{
		string path = Path.Combine(Path.GetTempPath(), "skater-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}

	/// <summary>Starts a run; with keys, those PlayerPrefs are stored first.</summary>
	public static string Start(int seed = 1, string data = null, params (string key, int value)[] prefs)
	{
		data = data ?? NewDataFolder();
		Engine.DataPath = data;
		foreach (var (key, value) in prefs)
			PlayerPrefs.SetInt(key, value);
		GameConsole.Start(seed, data);
		return data;
	}

	/// <summary>Runs the commands and returns everything they printed.</summary>
	public static string Run(params string[] commands)
	{
		return string.Join("\n", commands.Select(GameConsole.Execute));
	}

	public static T Find<T>(string name) where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().First(c => c.name == name);
	}

	/// <summary>Crashes, then waits for the game over screen to be in place.</summary>
	public static string UntilGameOverScreen()
	{
		UntilCrash();
		return Run("wait 8");
	}

	/// <summary>Runs frames until the skater has crashed (at most 20 s).</summary>
	public static void UntilCrash()
	{
		for (int i = 0; i < 1000 && GameManager.Instance.PlayerState != PlayerState.Crashed; i++)
			GameConsole.Frames(GameConsole.FrameTime);
		Assert.Equal(PlayerState.Crashed, GameManager.Instance.PlayerState);
	}
}
