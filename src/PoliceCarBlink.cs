using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class  PoliceCarBlink : MonoBehaviour {

	private tk2dSprite sprite;

	// Use this for initialization
	void Start () {
		sprite = GetComponent<tk2dSprite>();
		// Fades alpha to 0 over 0.2 s and back, looping forever, which makes the blink. RGB stays
		// as it was at Start.
		DOTween.To(()=> sprite.color, x=> sprite.color = x, new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0), 0.2f).SetLoops(-1,LoopType.Yoyo);
	}
	
	// Update is called once per frame
	void Update () {
	
	}


}
