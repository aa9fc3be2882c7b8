/*
 * Stores the text's starting scale and color in Awake. When its animation ends it deactivates the
 * object rather than destroying it, so the object stays available to reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class  ScoreCounterFX : MonoBehaviour {
	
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
		rectTrans = GetComponent<RectTransform>();
		text = GetComponent<Text>();
		startScale = rectTrans.localScale;
		startColor = text.color;
	}
	
	void Update()
	{

	}
	
	void OnDisable()
	{

	}
	
	void ExitAnimation()
	{

		gameObject.SetActive(false);
	}

	void FinishAnimation()
	{		
		ExitAnimation();
	}
}
