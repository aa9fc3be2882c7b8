using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class  CrashScoreFX : MonoBehaviour {

	public Color toColor;
	public float toScale;
	public float scaleDuration;

	private Color startColor;
	private RectTransform rectTrans;
	private Text text;
	private Tweener tweener;
	private Vector3 startScale;

	void Awake()
	{
		// DOTween is set up here so tweens on this text log only errors.
		DOTween.Init (false, true, LogBehaviour.ErrorsOnly);

		rectTrans = GetComponent<RectTransform>();
		text = GetComponent<Text>();
		startScale = rectTrans.localScale;
		startColor = text.color;
	}

	/// <summary>
	/// Shows the points, adds them to the crash bonus, then grows to toScale and turns toColor over
	/// scaleDuration before finishing.
	/// </summary>
	public void ShowScore(int score)
	{
		text.text = "+" + score;
		GameManager.Instance.IncrementScoreBonus(score);

		rectTrans.localScale = startScale;
		text.color = startColor;
		text.DOColor(toColor, scaleDuration);
		tweener = DOTween.To(() => rectTrans.localScale, x => rectTrans.localScale = x, startScale * toScale, scaleDuration);
		tweener.OnComplete(FinishAnimation);
	}

	/// <summary>
	/// Destroys the popup, unlike ScoreCounterFX, which only hides its own for reuse.
	/// </summary>
	void ExitAnimation()
	{
			Destroy(gameObject);
	}

	void FinishAnimation()
	{
		ExitAnimation();
	}
}
