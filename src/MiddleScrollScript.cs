/*
 * Moves this object's children left each frame at a speed chosen by tag and scaled by the game's
 * scroll speed. Any child that passes resetXPositon jumps forward by resetDistance. Without a
 * GameManager it runs at a fixed speed of 3 and moves only Cloud and CarPair children, and once
 * the game is over nothing moves.
 */
using UnityEngine;

public class MiddleScrollScript : MonoBehaviour {

	public float middleObjectSpeed;
	public float carsSpeed;
	public float cloudSpeed;
	public float lampSpeed;

	private Transform _myTransform;
	private Vector3 _vectorRight;
	public float resetXPositon = -6.0f;
	public float resetDistance = 15f;
	GameManager _gm;
	
	// Use this for initialization
	void Start () {
		_myTransform = transform;
		_vectorRight = Vector3.right;
		_gm = GameManager.Instance;
	}

// Update is called once per frame
	void Update () {
		float scrollSpeed;
		if(_gm == null)
		{
			scrollSpeed = 3f;

			//mid objects
			for (int i=0; i<_myTransform.childCount; i++)
			{
				Transform child = _myTransform.GetChild(i);

				if(child.CompareTag("Cloud"))
				{
					child.position -= _vectorRight * (Time.deltaTime * cloudSpeed * scrollSpeed);
				}

				else if(child.CompareTag("CarPair"))
				{
					child.position -= _vectorRight * (Time.deltaTime * carsSpeed * scrollSpeed);
				}

				// This check applies to every child, whatever its tag. With resetXPositon -6 and
				// resetDistance 15, a child at x = -6.1 jumps to 8.9.
				if(child.position.x <= resetXPositon)
				{
					resetPosition(child);
				}
			}
		}

		else if(!_gm.GameOver)
		{
			scrollSpeed = _gm.ScrollSpeed;

			//mid objects
			for (int i=0; i<_myTransform.childCount; i++)
			{
				Transform child = _myTransform.GetChild(i);

				if(child.CompareTag("MiddleObject"))
				{
					child.position -= _vectorRight * (Time.deltaTime * middleObjectSpeed * scrollSpeed);
				}

				else if(child.CompareTag("Cloud"))
				{
					child.position -= _vectorRight * (Time.deltaTime * cloudSpeed * scrollSpeed);
				}
				
				else if(child.CompareTag("CarPair"))
				{
					child.position -= _vectorRight * (Time.deltaTime * carsSpeed * scrollSpeed);
				}

				else if(child.CompareTag("Lamp"))
				{
					child.position -= _vectorRight * (Time.deltaTime * lampSpeed * scrollSpeed);
				}

				if(child.position.x <= resetXPositon)
				{
					resetPosition(child);
				}
			}
		}
	}

	public void resetPosition(Transform trans)
	{
		// Adds to the current x rather than setting a fixed spot, so any overshoot past the
		// threshold is kept.
		trans.position = new Vector3(trans.position.x+resetDistance, trans.position.y, trans.position.z);
	}
}
