// Small working replacement of the PoolManager plug-in (PathologicalGames), written from the game's calls:
// a SpawnPool in the scene registers under its name, reuses despawned instances of a prefab and sends
// OnSpawned / OnDespawned to the instance's scripts. Not PoolManager's code.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "Pool";

		readonly Dictionary<Transform, Transform> _prefabOf = new Dictionary<Transform, Transform>();
		readonly HashSet<Transform> _spawned = new HashSet<Transform>();

		void Awake() { PoolManager.Pools[poolName] = this; }

		void OnDestroy()
		{
			if (PoolManager.Pools.TryGetValue(poolName, out SpawnPool pool) && pool == this)
				PoolManager.Pools.Remove(poolName);
		}

		public bool IsSpawned(Transform instance) { return _spawned.Contains(instance); }

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot) { return Spawn(prefab, pos, rot, transform); }

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
		{
			Transform instance = null;
			foreach (var pair in _prefabOf)
				if (pair.Value == prefab && pair.Key != null && !_spawned.Contains(pair.Key))
				{
					instance = pair.Key;
					break;
				}
			if (instance == null)
			{
				instance = ((GameObject)Instantiate(prefab.gameObject, pos, rot)).transform;
				_prefabOf[instance] = prefab;
			}
			instance.SetParent(parent, true);
			instance.position = pos;
			_spawned.Add(instance);
			instance.gameObject.SetActive(true);
			Engine.Broadcast(instance.gameObject, "OnSpawned");
			return instance;
		}

		public void Despawn(Transform instance) { Despawn(instance, transform); }

		public void Despawn(Transform instance, Transform parent)
		{
			if (!_spawned.Remove(instance))
				return;
			Engine.Broadcast(instance.gameObject, "OnDespawned");
			instance.gameObject.SetActive(false);
			instance.SetParent(parent, false);
		}
	}
}
