/*
 * Turns mouse input into jumps. Holding button 0 keeps the state Charging; releasing it sets
 * Jumping and calls Jump. The first jump's force depends on run speed, and later jumps' force
 * depends on how many air jumps remain.
 */
using UnityEngine;

public class SkaterJump : MonoBehaviour
{

	public float MaxPowerMultiplier;
	public float MaxJumpForce;
    public int MaxJumpsInAir;

    Rigidbody2D _rgb;

	float _lastJumpTime;

    int _airJumpsLeft;

    SkaterAnimation _skateAnim;
    SkaterChargeUp _skaterCharge;

    GameManager _gm;

    public float LastJumpTime {
    	get { return _lastJumpTime; }
    }

	void Awake ()
    {
    	_rgb = GetComponent<Rigidbody2D> ();
        _gm = GameManager.Instance;
    }

	void Start() {

		_skaterCharge = GetComponent<SkaterChargeUp> ();
		_skateAnim = GetComponent<SkaterAnimation> ();
	}

	void FixedUpdate () {

		if (_skaterCharge.IsGrounded == true) {
			// Air jumps refill whenever SkaterChargeUp reports ground.
			_airJumpsLeft = MaxJumpsInAir;
		}

	
		if (Input.GetMouseButton (0)) {

			if (_gm.PlayerState != PlayerState.Crashed) {
				
				_gm.SetPlayerState(PlayerState.Charging);
			
			}
		} else {

			if (_gm.PlayerState == PlayerState.Charging) {

				_gm.SetPlayerState(PlayerState.Jumping);

				Jump();
			}


		}

		if (_gm.PlayerState == PlayerState.Charging && _skaterCharge.PowerMultiplier > 0) {

			// Heavier gravity pulls the skater down while charging builds a multiplier.
			_rgb.gravityScale = 3f;

		} else {
			
			_rgb.gravityScale = 1.6f;
			
		}
	

	}



	void Jump(){

		SoundManager.Instance.PlaySound ("JumpUp");

		_lastJumpTime = Time.time;

        float velocityFactor = 1f;

        if (_airJumpsLeft > 0){

        	// Gives where speed sits between BaseSpeed and MaxSpeed, from 0 at base to 1 at max.
        	velocityFactor = (_gm.ScrollSpeed - _skaterCharge.BaseSpeed) / (_skaterCharge.MaxSpeed - _skaterCharge.BaseSpeed);
		
        	float finalJumpForce = 0f;

        	if (_airJumpsLeft == MaxJumpsInAir){

        		// The first jump since grounding uses this clamp: MaxJumpForce 40 and factor 0.25
        		// give 20, which is raised to 30.
        		finalJumpForce = Mathf.Clamp(MaxJumpForce * velocityFactor * 2,30f, 50f);
        		
        	} else {

				SoundManager.Instance.PlaySound("ScoreSound");

				_gm.IncrementScore(10, Vector2.zero);

				_skateAnim.PlayJumpAnimation(15);

        		// Later jumps shrink with the jumps left: MaxJumpForce 40 with 1 of 2 left gives
        		// 10. Existing velocity is first cut to a tenth.
        		finalJumpForce = MaxJumpForce * 0.5f * ((float)_airJumpsLeft / MaxJumpsInAir);

				_rgb.velocity = _rgb.velocity * 0.1f;
        	}

			_rgb.AddForce (Vector2.up * finalJumpForce);

			// Every child rigidbody gets the same force so the parts rise together.
			foreach(Rigidbody2D childRgb in GetComponentsInChildren<Rigidbody2D>()) {

				if (childRgb != _rgb)
					childRgb.AddForce(Vector2.up * finalJumpForce);

			}


        	_airJumpsLeft--;
            
        }
	}
}
