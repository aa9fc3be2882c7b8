/*
 * Sets the player state to Crashed when the skater collides with anything tagged Box, GroundBox or
 * Obstacle.
 */
using UnityEngine;

public class SkaterCollisonDetection : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

	void OnCollisionEnter2D(Collision2D col){
	
		if (col.collider.tag == "Box" || col.collider.tag == "GroundBox" || col.collider.tag == "Obstacle"){

			GameManager.Instance.SetPlayerState(PlayerState.Crashed);

		}

	}

}
