/*
 * Drives the skater's Animator and head sprite. Update blinks at random intervals of one to three
 * seconds. When the animator has a clip, Update also switches to the charging or idle clip to
 * match GameManager's player state. SkaterChargeUp calls PlayJumpAnimation with a jump number,
 * which picks a JumpFloat blend value and a playback speed. Face changes treat the Bubble object
 * as a lock: while it is shown, blinks are skipped so the special face stays visible.
 */
using UnityEngine;
using System.Collections;

public class SkaterAnimation : MonoBehaviour {

	public GameObject Bubble;

	public tk2dSprite Head;
	Animator anim;
	SkaterChargeUp _skateCharge;

	float _lastBlinkTime;
	float _blinkInterval;

	float _currentCharacterNr;

	void Awake () {
		anim = GetComponentInChildren<Animator> ();
		_skateCharge = GetComponent<SkaterChargeUp> ();

		_currentCharacterNr = GameManager.Instance.CurrentSelectedSkater;

		_lastBlinkTime = Time.time;
		// The first blink comes 1 to 3 seconds after wake; Update draws a new interval after each
		// blink.
		_blinkInterval = Random.Range (1f, 3f);
	}

	void ShowCrashFace(){

		StartCoroutine(SpecialFace());
	}

	IEnumerator Blink(){

		// Skipped entirely while the bubble shows a special face.
		if (Bubble.activeSelf == false) {
			Head.SetSprite ("Skater" + _currentCharacterNr + "_New_Head3");
			
			yield return new WaitForSeconds (0.3f);
			
			// Checked again because a special face may have started during the 0.3-second wait,
			// and reverting then would cut it short.
			if (Bubble.activeSelf == false)
				Head.SetSprite ("Skater" + _currentCharacterNr + "_New_Head");
		}
	}

		
	IEnumerator SpecialFace()
	{
		// Does nothing while a face is already showing, so overlapping calls don't stack.
		if (Bubble.activeSelf == false) {

			Head.SetSprite ("Skater" + _currentCharacterNr + "_New_Head2");
			Bubble.SetActive (true);
			yield return new WaitForSeconds (1);
			Head.SetSprite ("Skater" + _currentCharacterNr + "_New_Head");
			Bubble.SetActive (false);
		}
		
	}


	/// <summary>
	/// nr 0 is a plain jump, 3 to 6 are special hops and 15 is an air re-jump. Each writes its own
	/// JumpFloat value and skips the change if its clip is already playing. Any other number only
	/// logs an error.
	/// </summary>
	public void PlayJumpAnimation(int nr) {

		// Special hops also flash the special face.
		if (nr >= 3 && nr <= 6) {
			StartCoroutine(SpecialFace());
		}

		if (nr == 0) {

			if (anim.GetCurrentAnimatorClipInfo(0)[0].clip.name != "Jump1"){
				anim.SetFloat ("JumpFloat", 0.05f);
				// Unity's Clamp returns min when the value is below it, so with min 0.6 above max
				// the speed works out to max(0.6, PowerMultiplier × 0.1): multiplier 3 gives 0.6,
				// multiplier 10 gives 1.0.
				anim.speed = Mathf.Clamp (_skateCharge.PowerMultiplier * 0.1f, 0.6f, _skateCharge.PowerMultiplier * 0.1f);
				anim.SetBool ("Idle", false);
				anim.SetBool ("Charging", false);
				anim.SetBool ("ChargingCrouch", false);
			}


		} else if (nr == 3) { // SPECIAL HOP

			if (anim.GetCurrentAnimatorClipInfo(0)[0].clip.name != "JumpSpecial_3"){
				anim.SetBool ("Idle", false);
				anim.SetBool ("Charging", false);
				anim.SetBool ("ChargingCrouch", false);
				anim.SetFloat ("JumpFloat", 0.25f);
				anim.speed = Mathf.Clamp (_skateCharge.PowerMultiplier * 0.1f, 0.6f, _skateCharge.PowerMultiplier * 0.1f);
			}

			


		} else if (nr == 4) { // SPECIAL HOP

			if (anim.GetCurrentAnimatorClipInfo(0)[0].clip.name != "JumpSpecial_4"){
				anim.SetBool ("Idle", false);
				anim.SetBool ("Charging", false);
				anim.SetBool ("ChargingCrouch", false);
				anim.SetFloat ("JumpFloat", 0.35f);
				anim.speed = Mathf.Clamp (_skateCharge.PowerMultiplier * 0.1f, 0.6f, _skateCharge.PowerMultiplier * 0.1f);
			}

			
		} else if (nr == 5) { // SPECIAL HOP

			if (anim.GetCurrentAnimatorClipInfo(0)[0].clip.name != "JumpSpecial_5"){
				anim.SetBool ("Idle", false);
				anim.SetBool ("Charging", false);
				anim.SetBool ("ChargingCrouch", false);
				anim.SetFloat ("JumpFloat", 0.15f);
				anim.speed = Mathf.Clamp (_skateCharge.PowerMultiplier * 0.1f, 0.6f, _skateCharge.PowerMultiplier * 0.1f);
			}
			
		} else if (nr == 6) { // SPECIAL HOP

			if (anim.GetCurrentAnimatorClipInfo(0)[0].clip.name != "JumpSpecial_6"){
				anim.SetBool ("Idle", false);
				anim.SetBool ("Charging", false);
				anim.SetBool ("ChargingCrouch", false);
				anim.SetFloat ("JumpFloat", 0.45f);
				anim.speed = Mathf.Clamp (_skateCharge.PowerMultiplier * 0.1f, 0.6f, _skateCharge.PowerMultiplier * 0.1f);
			}
			
		} else if (nr == 15) { // DOUBLE JUMP

			if (anim.GetCurrentAnimatorClipInfo(0)[0].clip.name != "ReJump"){
				anim.SetBool ("Idle", false);
				anim.SetBool ("Charging", false);
				anim.SetBool ("ChargingCrouch", false);
				anim.SetFloat ("JumpFloat", 15.5f);
				anim.speed = Mathf.Clamp (_skateCharge.PowerMultiplier * 0.1f, 0.6f, _skateCharge.PowerMultiplier * 0.1f);
			}

			

		} else {
			Debug.LogError("Could not find animation nr.: " + nr);
		}
	}
	
	void Update () {

		if (Time.time > _lastBlinkTime + _blinkInterval) {

			_lastBlinkTime = Time.time;
			_blinkInterval = Random.Range(1f, 3f);

			StartCoroutine (Blink());
		}

		
		// Guards the [0] index below for frames where layer 0 has no clip.
		if (anim.GetCurrentAnimatorClipInfo (0).Length > 0) {
			if (GameManager.Instance.PlayerState == PlayerState.Charging) {
				
				// The charging clip only starts on the ground; charging in the air keeps the
				// current jump clip.
				if (_skateCharge.IsGrounded) {
					if (anim.GetCurrentAnimatorClipInfo (0) [0].clip.name != "Charging") {
						// JumpFloat 10 and speed 1 undo the values a jump animation set.
						anim.SetFloat ("JumpFloat", 10f);
						anim.speed = 1;
						anim.SetBool ("Idle", false);
						anim.SetBool ("ChargingCrouch", false);
						anim.SetBool ("Charging", true);
					}
				}
				
			} else if (GameManager.Instance.PlayerState == PlayerState.Idle) {
				
				if (anim.GetCurrentAnimatorClipInfo (0) [0].clip.name != "Idle") {
					anim.SetFloat ("JumpFloat", 10f);
					anim.speed = 1;
					anim.SetBool ("Idle", true);
					anim.SetBool ("Charging", false);
					anim.SetBool ("ChargingCrouch", false);
				}
			}
		}
	}
}
