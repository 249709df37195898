// Stand-in for the SimplePool script (object pooling): Spawn reuses an inactive instance of the prefab, else
// instantiates one; Despawn deactivates a pooled instance (and destroys an object the pool did not make).
using System.Collections.Generic;
using UnityEngine;

public static class SimplePool
{
    static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();
    static readonly Dictionary<GameObject, List<GameObject>> inactive = new Dictionary<GameObject, List<GameObject>>();

    static SimplePool()
    {
        EngineLoop.Resetting += () => { prefabOf.Clear(); inactive.Clear(); };
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (inactive.TryGetValue(prefab, out List<GameObject> pool))
        {
            pool.RemoveAll(o => o == null);
            if (pool.Count > 0)
            {
                GameObject reused = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
                reused.transform.position = position;
                reused.transform.rotation = rotation;
                reused.SetActive(true);
                return reused;
            }
        }
        GameObject obj = Object.Instantiate(prefab, position, rotation);
        prefabOf[obj] = prefab;
        return obj;
    }

    public static void Despawn(GameObject obj)
    {
        if (!prefabOf.TryGetValue(obj, out GameObject prefab))
        {
            Object.Destroy(obj);
            return;
        }
        if (!inactive.TryGetValue(prefab, out List<GameObject> pool)) inactive[prefab] = pool = new List<GameObject>();
        obj.SetActive(false);
        if (!pool.Contains(obj)) pool.Add(obj);
    }
}
