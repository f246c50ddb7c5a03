// Stand-in for PoolManager's SpawnPool (an object pool): Spawn reuses a despawned instance of the
// same prefab or instantiates a new one under the pool; Despawn deactivates the instance and keeps
// it. Instances get the OnSpawned / OnDespawned messages, as the pool sends them.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnPool : MonoBehaviour, IEnumerable<Transform>
{
	List<Transform> spawned = new List<Transform>();
	Dictionary<Transform, Transform> prefabOfInstance = new Dictionary<Transform, Transform>();

	public int Count
	{
		get { return spawned.Count; }
	}

	public Transform this[int index]
	{
		get { return spawned[index]; }
	}

	public Transform Spawn(Transform prefab)
	{
		Transform instance = null;
		foreach (KeyValuePair<Transform, Transform> pair in prefabOfInstance)
		{
			if (pair.Value == prefab && !spawned.Contains(pair.Key))
			{
				instance = pair.Key;
				break;
			}
		}
		if (instance == null)
		{
			instance = (Transform)Object.Instantiate(prefab);
			instance.name = prefab.name;
			prefabOfInstance.Add(instance, prefab);
		}
		instance.parent = transform;
		instance.gameObject.SetActive(true);
		spawned.Add(instance);
		instance.gameObject.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
		return instance;
	}

	public void Despawn(Transform instance)
	{
		if (!spawned.Remove(instance))
		{
			return;
		}
		instance.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
		instance.gameObject.SetActive(false);
	}

	public bool IsSpawned(Transform instance)
	{
		return spawned.Contains(instance);
	}

	public IEnumerator<Transform> GetEnumerator()
	{
		return spawned.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
