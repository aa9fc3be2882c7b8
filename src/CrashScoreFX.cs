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
