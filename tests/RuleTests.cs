/*
 * Checks gameplay rules by driving the game through the Play and Engine helpers. Most tests start
 * a level, sometimes seed the saved "CurChal" preference, and run scripted steps such as "tap" and
 * timed waits. They then inspect the shared singletons GameManager, ChallengeManager and
 * GUIManager. Because those singletons and PlayerPrefs are global, each test that uses them starts
 * play again before asserting.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules the gameplay rests on: challenges, unlock progress, singletons, car block clean-up, crash points.</summary>
public class RuleTests
{
	[Theory]
	[InlineData(ChallengeType.GetPoints, "Get <color=#B34F55>7</color> trick points!")]
	[InlineData(ChallengeType.DoTricks, "Do <color=#B34F55>7</color> tricks!")]
	[InlineData(ChallengeType.GetCrashPoints, "Get <color=#B34F55>7</color> crash points!")]
	[InlineData(ChallengeType.SkateMeters, "Skate <color=#B34F55>7</color> meters!")]
	[InlineData(ChallengeType.GetStage, "Get to <color=#B34F55>stage 7</color>!")]
	[InlineData((ChallengeType)99, "")]
	public void ChallengeText_NamesTheGoal(ChallengeType type, string text)
	{
		// The first TakeLog drains older messages, so the second one sees only what
		// GetChallengeText logged.
		Engine.TakeLog();
		Assert.Equal(text, new Challenge { TypeOfChallenge = type, value = 7 }.GetChallengeText());
		// The error message must appear exactly for the unknown type 99, which is also the only
		// case that yields empty text.
		Assert.Equal(text == "", Engine.TakeLog().Contains("error: Challenge Object has no challenge type!"));
	}

	/// <summary>The scene's challenges: 0 skate 10 m, 1 get 30 points, 2 do 1 trick, 3 get 20 crash points, 4 get to stage 2.</summary>
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	public void ChallengeCheck_FailsUntilMet_ThenAdvances(int challenge)
	{
		Play.Start(1, null, ("CurChal", challenge));
		Play.Run("tap");
		ChallengeManager cm = ChallengeManager.Instance;
		// Before anything is done, the check must fail and leave the challenge index unchanged.
		Assert.False(cm.CheckForChallengeSuccess());
		Assert.Equal(challenge, cm.CurrentChallenge);

		GameManager gm = GameManager.Instance;
		// Picks the step that meets the indexed challenge. For example, challenge 0 relies on 5.5
		// seconds of play covering 10 m, and challenge 3 adds 20 bonus points.
		Action meet = new Action[]
		{
			() => Play.Run("wait 5.5"),
			() => gm.IncrementScore(30, Vector2.zero),
			() => gm.IncrementTricksPerformed(),
			() => gm.IncrementScoreBonus(20),
			() => SpawnManager.Instance.ChangeToNextStage(),
		}[challenge];
		meet();
		Assert.True(cm.CheckForChallengeSuccess());
		// A successful check advances CurrentChallenge by exactly one.
		Assert.Equal(challenge + 1, cm.CurrentChallenge);
	}

	[Fact]
	public void GameOver_FailedChallengeSaysFail_AndEveryChallengeDoneStillShowsTheScore()
	{
		// Challenge 2 needs one trick, but none is done, so game over shows the fail text and the
		// saved index stays at 2.
		Play.Start(1, null, ("CurChal", 2));
		Play.Run("tap");
		Play.UntilGameOverScreen();
		Assert.Equal("Fail :-(", GUIManager.Instance.Text_ChallengeText.text);
		Assert.Equal(2, PlayerPrefs.GetInt("CurChal"));

		// Index 5 is past the last challenge, so game over must log no error and show the current
		// score instead.
		Play.Start(1, null, ("CurChal", 5));
		Play.Run("tap");
		Assert.DoesNotContain("error", Play.UntilGameOverScreen());
		Assert.Equal(GameManager.Instance.CurrentScore.ToString(), GUIManager.Instance.TextGameOverScore.text);
	}

	[Theory]
	[InlineData(0, 0f, 0f)]
	[InlineData(3, 0f, 0.5f)]
	[InlineData(4, 0.5f, 1f)]
	[InlineData(6, 1f, 1f)]
	public void GetPercentages_ProgressTowardsTheNextSkater(int doneChallenges, float before, float after)
	{
		Play.Start();
		// The preference is written after Start, so the expected pairs hold only if GetPercentages
		// reads it at call time.
		PlayerPrefs.SetInt("CurChal", doneChallenges);
		Assert.Equal(new[] { before, after }, ChallengeManager.Instance.GetPercentages());
	}

	class ReadsChallengeManagerOnAwake : MonoBehaviour
	{
		/// <summary>
		/// Touches Instance before the manager's own Awake has run.
		/// </summary>
		void Awake() { _ = ChallengeManager.Instance; }
	}

	[Fact]
	public void Singleton_ReadBeforeItsOwnAwake_StaysTheInstance()
	{
		// The reader is created first, so its Awake comes before ChallengeManager's own Awake.
		Engine.RegisterLevel(99, () =>
		{
			new GameObject("Reader").AddComponent<ReadsChallengeManagerOnAwake>();
			new GameObject("ChallengeManager").AddComponent<ChallengeManager>();
		});
		Engine.LoadLevel(99);
		Assert.True(ChallengeManager.Instance != null);
	}

	[Fact]
	public void CarBlock_GoesBackToThePoolOnlyOnceWhollyPastTheLeftEdge()
	{
		Play.Start();
		Play.Run("tap");
		var block = (CarMovementScript)Object.FindObjectOfType(typeof(CarMovementScript));
		var pieces = Enumerable.Range(0, block.transform.childCount).Select(block.transform.GetChild).Where(t => t.name.StartsWith("Car1")).ToList();
		float right = pieces.Last().position.x + 0.4f;

		// Every child moves by the same amount, so the last piece's right edge lands at -6.9,
		// which must not yet count as off screen.
		block.transform.position -= new Vector3(right + 6.9f, 0, 0);
		Play.Run("wait 0.02");
		Assert.True(block != null);
		Assert.Equal(0, GameManager.Instance.DestroyedCars);

		// Another 0.2 puts that edge at -7.1, which must release the block and count one destroyed
		// car.
		block.transform.position -= new Vector3(0.2f, 0, 0);
		Play.Run("wait 0.02");
		Assert.True(block == null);
		Assert.Equal(1, GameManager.Instance.DestroyedCars);
		var pool = PathologicalGames.PoolManager.Pools["Pool"];
		// Each piece must be despawned, parented back under the pool and left inactive.
		Assert.All(pieces, p => Assert.False(pool.IsSpawned(p)));
		Assert.All(pieces, p => Assert.Same(pool.transform, p.parent));
		Assert.All(pieces, p => Assert.False(p.gameObject.activeSelf));
	}

	[Fact]
	public void CrashScoreFX_ShowsThePointsAddsThemToTheBonusThenGoes()
	{
		Play.Start();
		Play.Run("tap");
		var prefab = ((BoxScript)Object.FindObjectOfType(typeof(BoxScript))).CrashScorePrefab;
		var popup = (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		// The label shows only the latest amount, but both amounts add to the bonus: 50 + 25 = 75.
		popup.GetComponent<CrashScoreFX>().ShowScore(50);
		popup.GetComponent<CrashScoreFX>().ShowScore(25);
		Assert.Equal("+25", popup.GetComponent<Text>().text);
		Assert.Equal(75, GameManager.Instance.BonusScore);
		Assert.Equal("+75", GUIManager.Instance.BonusScoreText.text);
		// After 1.1 seconds the popup must have destroyed itself.
		Play.Run("wait 1.1");
		Assert.True(popup == null);
	}
}
