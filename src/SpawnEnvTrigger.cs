/*
 * Asks SpawnManager for the next car block when an object with TriggerTag enters this trigger. A
 * second entry in a row from the same block is ignored.
 */
using UnityEngine;

public class SpawnEnvTrigger : MonoBehaviour {
		
		public string TriggerTag;
	
		private Transform _currentBlock;
		
		// Use this for initialization
		void Start () {
				_currentBlock = null;
		}
		
		private void OnTriggerEnter2D(Collider2D col)
		{
				if(col.gameObject.CompareTag(TriggerTag) && _currentBlock != col.gameObject.transform)
				{
						_currentBlock = col.gameObject.transform;
						SpawnManager.Instance.CreateNextCarBlock(_currentBlock);
				}
		}
}
