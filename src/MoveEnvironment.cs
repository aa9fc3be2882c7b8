using UnityEngine;

/// <summary>
/// Moves this whole transform left with no wrapping, scaled by the GameManager scroll speed.
/// </summary>
public class MoveEnvironment : MonoBehaviour {
	
	//class to scroll the environment backwards so it looks like the player is moving forward in the city

	public float speed;
	private Transform _myTransform;

	// Use this for initialization
	void Start () {
		_myTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
			// Keeps moving during states other than Crashed. A GameManager must exist, or this
			// line throws.
			if(GameManager.Instance.PlayerState != PlayerState.Crashed)
			_myTransform.position -= Vector3.right * (Time.deltaTime * speed * GameManager.Instance.ScrollSpeed);
	}
}
