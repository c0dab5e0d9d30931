using UnityEngine;
using System.Collections.Generic;

// Pools of spawned objects (shells, effects, roster rows ...): a pool of inactive instances per prefab.
// Destroying the manager's GameObject (at the end of a level) empties every pool; a new manager comes with the next use.
public class ObjectPoolManager : MonoBehaviour
{
	private static ObjectPoolManager instance;
	private Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();	// Inactive instances, per prefab.
	private Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();	// The prefab of each instance.

	private static ObjectPoolManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(ObjectPoolManager)) as ObjectPoolManager;
				if (instance == null) {
					instance = new GameObject("ObjectPoolManager").AddComponent<ObjectPoolManager>();
				}
			}
			return instance;
		}
	}

	// An instance of the prefab at that place, from its pool if one waits there, else a new one.
	public static GameObject CreatePooled (GameObject prefab, Vector3 position, Quaternion rotation) {
		ObjectPoolManager manager = Instance;
		Stack<GameObject> pool;
		if (manager.pools.TryGetValue(prefab, out pool)) {
			while (pool.Count > 0) {
				GameObject go = pool.Pop();
				if (go == null) {
					continue;	// Destroyed while in the pool
				}
				go.transform.parent = null;
				go.transform.position = position;
				go.transform.rotation = rotation;
				Rigidbody body = go.GetComponent<Rigidbody>();
				if (body != null) {
					body.velocity = Vector3.zero;
				}
				go.SetActive(true);
				go.SendMessage("Start", null, SendMessageOptions.DontRequireReceiver);	// Starts again as a fresh object would
				return go;
			}
		}
		GameObject created = (GameObject)Instantiate(prefab, position, rotation);
		created.SetActive(true);	// Even if the prefab is kept inactive
		manager.prefabOf[created] = prefab;
		return created;
	}

	// Puts an instance back in its pool, inactive; an object not from a pool is destroyed.
	public static void DestroyPooled (GameObject go) {
		if (go == null) {
			return;
		}
		ObjectPoolManager manager = Instance;
		GameObject prefab;
		if (!manager.prefabOf.TryGetValue(go, out prefab)) {
			Destroy(go);
			return;
		}
		Stack<GameObject> pool;
		if (!manager.pools.TryGetValue(prefab, out pool)) {
			pool = new Stack<GameObject>();
			manager.pools[prefab] = pool;
		}
		if (pool.Contains(go)) {
			return;		// Already back
		}
		go.SetActive(false);
		go.transform.parent = manager.transform;
		pool.Push(go);
	}
}
