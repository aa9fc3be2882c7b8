/*
 * Animates a tutorial skater image. While AnimateCharge is active, it cycles three charge sprites
 * every speed seconds of real time and grows the bar's fill by speed each step. StopAnimateCharge
 * shows the jump sprite instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkaterTutorial : MonoBehaviour {

	public Image ChargeUpBar;

	public Sprite[] ChargeUpSprites = new Sprite[3];
	public Sprite JumpSprite;

	public float speed;
	Image _skaterImage;

	float _lastUpdate;

	int _index;

	bool _doAnimate;
	float _barPercentage;

	void Start () {
	
		_skaterImage = GetComponent<Image> ();

		_index = 0;
		_skaterImage.sprite = ChargeUpSprites [_index];

		_lastUpdate = Time.realtimeSinceStartup;
	}


	public void AnimateCharge(){

		_barPercentage = 0;
		_doAnimate = true;
		_skaterImage.sprite = ChargeUpSprites [_index];
	}

	public void StopAnimateCharge(){

		_barPercentage = 0;
		_doAnimate = false;
		_skaterImage.sprite = JumpSprite;
	}



	void Update () {
		// Real time keeps the animation running even when Time.timeScale is zero.
		if (Time.realtimeSinceStartup >= _lastUpdate + speed && _doAnimate == true) {

			++ _index;
			// With speed 0.25, the bar fills after four steps.
			_barPercentage += speed;

			ChargeUpBar.fillAmount = _barPercentage;

			if (_index > 2) {
				_index = 0;
			}

			_skaterImage.sprite = ChargeUpSprites[_index];

			_lastUpdate = Time.realtimeSinceStartup;
		}
	}
}
