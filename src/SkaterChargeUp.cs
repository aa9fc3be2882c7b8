/*
 * Owns the skater's ground detection and the run speed kept in GameManager.ScrollSpeed. Each
 * physics step, FixedUpdate raycasts down to set IsGrounded and scores gap cars. It starts
 * ChargeUpPower when the player is charging on the ground, or CoolDown when speed sits above
 * BaseSpeed with no charge running. ChargeUpPower raises speed and PowerMultiplier while the state
 * stays Charging. Once the state moves on, it picks a plain or trick jump animation and awards
 * score. A crash sets the speed to zero.
 */
using UnityEngine;
using System.Collections;

public class SkaterChargeUp : MonoBehaviour {
	
	public float BaseSpeed;
	public float MaxSpeed;
	
	public float AccelerationFactor;
	public float DeccelerationFactor;

	public float AccelartionTime;
	public float MultiplierUpdateInterval;

	public Transform GroundRayCastPosition;
	public float RayCastLength;
	public LayerMask raycastMask;

	int _powerMultiplier;
	bool _isPowerCharging;
	bool _isCoolingDown;
	bool _isGrounded;

	SkaterAnimation _skateAnim;
	SkaterJump _skateJump;

	bool _detectOnce;

	GameManager _gm;

	public bool IsGrounded {
		get { return _isGrounded; }
	}

	public int PowerMultiplier {
		get { return _powerMultiplier; }
	}

	public bool IsPowerCharging {
		get { return _isPowerCharging; }
	}

	void Awake() {
		_skateAnim = GetComponent<SkaterAnimation> ();
		_skateJump = GetComponent<SkaterJump>();

		_isGrounded = true;

		_detectOnce = true;

		_gm = GameManager.Instance;
	}
	
	void Start () {

		_isPowerCharging = false;
		_isCoolingDown = false;
		_powerMultiplier = 0;

		_gm.ScrollSpeed = BaseSpeed;

	}
	
	void FixedUpdate () {

		if (_gm.PlayerState != PlayerState.Crashed) {

			RaycastHit2D rayHit = Physics2D.Raycast (GroundRayCastPosition.position, -Vector2.up, RayCastLength, raycastMask.value);
			if (rayHit) {

				
				if (rayHit.collider.transform.parent != null) {
					
					// Scores 50 once per gap car. The flag drops on the first hit and is re-armed
					// only when the ray hits a parented collider without the tag.
					if (rayHit.collider.CompareTag("GapCar") && _detectOnce == true) {
						_detectOnce = false;
						
						_gm.IncrementScore(50, Vector2.zero);
					} else if (!rayHit.collider.CompareTag("GapCar")) {

						_detectOnce = true;

					}
					
					
				}
				
				
				// The landing sound plays only on the step where the skater goes from airborne to
				// grounded.
				if (_isGrounded == false){
					SoundManager.Instance.PlaySound("HitGround");
				}
				
				_isGrounded = true;
				
				
				// The flag stops a second charge coroutine from starting while one runs.
				if (_isPowerCharging == false && _gm.PlayerState == PlayerState.Charging) {
					StartCoroutine (ChargeUpPower ());
				}

				if (rayHit.collider != null) {
					if (_gm.PlayerState == PlayerState.Jumping || _gm.PlayerState == PlayerState.SpecialJumping) {
						
						// The ground is still under the ray for a few steps after take-off, so the
						// state only returns to Idle once 0.25 seconds have passed since the last
						// jump.
						if (Time.time > _skateJump.LastJumpTime + 0.25f) {
							
							_gm.SetPlayerState (PlayerState.Idle);
						} 
					}
				}
				
			} else {
				_isGrounded = false;
			}
			
			
			// The cooling flag keeps a single CoolDown running at a time.
			if (_isPowerCharging == false && _isCoolingDown == false && _gm.PlayerState != PlayerState.Charging && _gm.ScrollSpeed > BaseSpeed) {
				StartCoroutine (CoolDown ());
			}
		} else {

			_gm.ScrollSpeed = 0;

		}
	}
	
	IEnumerator ChargeUpPower(){
		
		_powerMultiplier = 0;
		_isPowerCharging = true;
		
		float startTime = Time.time;
		float lastUpdateTime = Time.time;
		
		float startSpeed = _gm.ScrollSpeed;
		
		while (_gm.PlayerState == PlayerState.Charging && _gm.PlayerState != PlayerState.Crashed) {
			
			float timeFactor = Time.time - startTime;
			
			// The multiplier climbs by one each MultiplierUpdateInterval; an interval of 0.5 held
			// for 2 seconds gives 4.
			if (Time.time >= lastUpdateTime + MultiplierUpdateInterval) {
				
				_powerMultiplier += 1;
				
				GUIManager.Instance.ShowPowerMultiplierFX(_powerMultiplier);
				
				lastUpdateTime = Time.time;
			}

			// Speed grows linearly from where charging began: start 5 and factor 2 give 8 after
			// 1.5 seconds. Growth stops after AccelartionTime or once speed exceeds MaxSpeed.
			if (timeFactor <= AccelartionTime && _gm.ScrollSpeed <= MaxSpeed) {
				_gm.ScrollSpeed = startSpeed + (timeFactor * AccelerationFactor);
			} 
			
			yield return null;
		}
		
		
		if (_gm.PlayerState != PlayerState.Crashed) {
			
			// A multiplier of 0 or 1 gives a plain jump. Two or more counts as a trick and plays a
			// random special hop from 3 to 6, since the upper bound is exclusive.
			if (_powerMultiplier <= 1) {
				
				_skateAnim.PlayJumpAnimation (0);
				
			} else {

				GameManager.Instance.IncrementTricksPerformed();
				_skateAnim.PlayJumpAnimation(Random.Range(3,7));
				
				_gm.SetPlayerState(PlayerState.SpecialJumping);
				SoundManager.Instance.PlaySound("SpecialPoint");
			}
			
			SoundManager.Instance.PlaySound("Scream" + Random.Range(1, 10));
			GUIManager.Instance.ShowPowerMultiplierFX(0);
			
			// Score is the multiplier times the current stage's box points; the stage list is
			// indexed with CurrentStage minus one.
			GameManager.Instance.IncrementScore(_powerMultiplier * SpawnManager.Instance.Stages[(SpawnManager.Instance.CurrentStage - 1)].BoxScorePoints, transform.position);
		} else {
			
			_gm.ScrollSpeed = 0;
			
		}
		
		_isPowerCharging = false;
	}
	
	IEnumerator CoolDown(){
		_isCoolingDown = true;
		
		float startTime = Time.time;
		float startSpeed = _gm.ScrollSpeed;
		
		while (_gm.PlayerState != PlayerState.Charging && _gm.PlayerState != PlayerState.Crashed && _gm.ScrollSpeed > BaseSpeed) {
		
			float timeFactor = Time.time - startTime;
			
			// Speed falls linearly and can end slightly below BaseSpeed because the loop checks
			// only after each step. Start 9 and factor 2 reach a base of 5 after 2 seconds.
			_gm.ScrollSpeed = startSpeed - (timeFactor * DeccelerationFactor);
			
			yield return null;
		}
		
		if (_gm.PlayerState == PlayerState.Crashed) {
			
			_gm.ScrollSpeed = 0;
			
		}
		
		_isCoolingDown = false;
	}
}
