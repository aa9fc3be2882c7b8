using DG.Tweening;

public partial class GUIManager
{
	/// <summary>
	/// Shows the current score, flashing ScoreUpdateColor back to ScoreBasicColor; a flash still running
	/// is not restarted.
	/// </summary>
	public void UpdateScoreLabel()
	{
		ScoreText.text = _gm.CurrentScore.ToString();

		if (!updateScoreLock)
		{
			updateScoreLock = true;
			ScoreText.color = ScoreUpdateColor;
			ScoreText.DOColor(ScoreBasicColor, 0.5f).OnComplete(() => { updateScoreLock = false; });
		}
	}

	/// <summary>
	/// Shows the crash bonus, flashing BonusScoreUpdateColor back to BonusScoreBasicColor.
	/// </summary>
	public void ShowBonusScore(int bonusScore)
	{
		BonusScoreText.text = "+" + bonusScore;

		if (!_bonusScoreLock)
		{
			_bonusScoreLock = true;
			BonusScoreText.color = BonusScoreUpdateColor;
			BonusScoreText.DOColor(BonusScoreBasicColor, 0.5f).OnComplete(() => { _bonusScoreLock = false; });
		}
	}
}
