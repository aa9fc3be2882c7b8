/*
 * Moves tagged children left, giving each tag its own speed, reset threshold and reset distance.
 * Children are captured once in Start, so children added later are never moved. Without a
 * GameManager all four tags move at a fixed speed of 3, and once the game is over everything
 * stops.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiddleScrollScriptNew : MonoBehaviour {
		
	public float middleScrollSpeed;
	public float middleResetPosition;
	public float middleResetDistance;
	
	public float LampScrollSpeed;
	public float LampResetPosition;
	public float LampResetDistance;
	
	public float CloudScrollSpeed;
	public float CloudResetPosition;
	public float CloudResetDistance;
	
	public float CarScrollSpeed;
	public float CarResetPosition;
	public float CarResetDistance;
	
	private GameManager _gm;
	private Transform _myTransform;
	
	private List<Transform> _childTransforms = new List<Transform>();
	
	// Use this for initialization
	void Start () {
		_gm = GameManager.Instance;
		_myTransform = transform;
		for(int i=0; i< _myTransform.childCount; i++)
			_childTransforms.Add(_myTransform.GetChild(i));
	}
	
	// Update is called once per frame
	void Update () {
		float scrollSpeed;
		if(_gm == null)
			scrollSpeed = 3f;
		else
			scrollSpeed = _gm.ScrollSpeed;

		// A missing GameManager counts as not over, so children still move when no GameManager
		// exists.
		if(_gm == null || !_gm.GameOver)
		{
			for (int i=0; i<_childTransforms.Count; i++)
			{
				// Children with none of the four tags are neither moved nor wrapped.
				Transform child = _childTransforms[i];
				
				if(child.CompareTag("MiddleObject"))
				{
					child.position -= Vector3.right * (middleScrollSpeed * Time.deltaTime * scrollSpeed);
					if(child.position.x <= middleResetPosition)
						resetPosition(child, middleResetDistance);
				}
				else if(child.CompareTag("Lamp"))
				{
					child.position -= Vector3.right * (LampScrollSpeed * Time.deltaTime * scrollSpeed);
					if(child.position.x <= LampResetPosition)
						resetPosition(child, LampResetDistance);
				}
				else if(child.CompareTag("Cloud"))
				{
					child.position -= Vector3.right * (CloudScrollSpeed * Time.deltaTime * scrollSpeed);
					if(child.position.x <= CloudResetPosition)
						resetPosition(child, CloudResetDistance);
				}
				else if(child.CompareTag("CarPair"))
				{
					child.position -= Vector3.right * (CarScrollSpeed * Time.deltaTime * scrollSpeed);
					if(child.position.x <= CarResetPosition)
						resetPosition(child, CarResetDistance);
				}
			}
		}
	}
	
	public void resetPosition(Transform trans, float distance)
	{
		// Adds distance to the current x, so a Lamp with reset position -8 and distance 20 at x =
		// -8.2 moves to 11.8.
		trans.position = new Vector3(trans.position.x+distance, trans.position.y, trans.position.z);
	}
}
