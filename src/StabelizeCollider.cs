/*
 * Keeps this object at the offset from the player measured at Start, reapplied in LateUpdate after
 * each frame's movement.
 */
using UnityEngine;

public class StabelizeCollider : MonoBehaviour {

	public GameObject PlayerToStabelize;

	Vector3 offsetFromSkater;

	void Start () {

		offsetFromSkater = PlayerToStabelize.transform.position - transform.position;

	}
	

	void LateUpdate () {

		this.transform.position = PlayerToStabelize.transform.position - offsetFromSkater;

	}
}
