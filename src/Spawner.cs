/*
 * Spawns objects from prefab pools where a cache exists, and by Instantiate otherwise. Awake
 * initializes every cache and sizes a table of handed-out pooled objects. Destroy deactivates
 * objects in that table instead of destroying them. Both static methods fall back to Instantiate
 * and Object.Destroy when no Spawner instance exists.
 */
using UnityEngine;
using System.Collections;

public class Spawner : SingletonBehaviour<Spawner>
{
    public ObjectCache[] caches;
    /// <summary>
    /// Keys are pooled objects handed out by Spawn: true while in use, false after Destroy. Keys
    /// are never removed.
    /// </summary>
    Hashtable activeCachedObjects;

    void Start()
    {
    }

    void Update()
    {

    }

    void Awake()
    {
        int activeCachedObjectsCapacity = 0;
        for (int i = 0; i < caches.Length; i++)
        {
            caches[i].Initialize();
            activeCachedObjectsCapacity += caches[i].cacheSize;
        }
        // The capacity is the sum of all cache sizes.
        activeCachedObjects = new Hashtable(activeCachedObjectsCapacity);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        ObjectCache targetCache = null;

        if (SingletonBehaviour<Spawner>.Instance)
        {
            // The loop does not break, so if two caches share a prefab the last one wins.
            for (int i = 0; i < SingletonBehaviour<Spawner>.Instance.caches.Length; i++)
            {
                if (SingletonBehaviour<Spawner>.Instance.caches[i].prefab == prefab)
                {
                    targetCache = SingletonBehaviour<Spawner>.Instance.caches[i];
                }
            }
        }

        if (targetCache == null)
        {
            return Object.Instantiate(prefab, position, rotation) as GameObject;
        }

        GameObject cachedGO = targetCache.GetNextObjectInCache();

        cachedGO.transform.position = position;
        cachedGO.transform.rotation = rotation;

        SingletonBehaviour<Spawner>.Instance.activeCachedObjects[cachedGO] = true;

        return cachedGO;
    }

    void OnDestroy()
    {
        // Clears the singleton so later static calls fall back to Instantiate and Destroy.
        instance = null;
    }

    public static void Destroy(GameObject objectToDestroy)
    {
        if (SingletonBehaviour<Spawner>.Instance && SingletonBehaviour<Spawner>.Instance.activeCachedObjects.ContainsKey(objectToDestroy))
        {
            SingletonBehaviour<Spawner>.Instance.activeCachedObjects[objectToDestroy] = false;
            objectToDestroy.SetActive(false);
        }
        else
        {
            Object.Destroy(objectToDestroy);
        }
    }
}
