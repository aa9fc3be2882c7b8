using UnityEngine;
using PathologicalGames;

/// <summary>
/// Once a car block has scrolled wholly past x = -7 (where BoxScript despawns its boxes), returns its
/// pooled car pieces to the pool and removes the block.
/// </summary>
public class CarInstanceDestroy : MonoBehaviour {

	void Update () {
		foreach (Transform part in GetComponentsInChildren<Transform>())
		{
			if (part.position.x > -7.00f)
				return;
		}

		SpawnPool pool = PoolManager.Pools["Pool"];
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			if (pool.IsSpawned(transform.GetChild(i)))
				pool.Despawn(transform.GetChild(i), pool.transform);
		}

		GameManager.Instance.IncrementDestroyedCars();
		Destroy(gameObject);
	}
}
