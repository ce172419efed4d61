using UnityEngine;

/// <summary>
/// This is an object cache helper.
/// </summary>


[System.Serializable]
public class ObjectCache 
{	
	//< summary>Prefab to cache instances of</ summary>
	public GameObject prefab;
	
	//< summary>Size of the cache</ summary>
	public int cacheSize = 2;
	
	//< summary>References to the cached objects</ summary>
	private GameObject[] objects;
	//< summary>Current index of the cache</ summary>
	private int cacheIndex;
	
	/// <summary>
	/// Initialization
	/// </summary>
	public void Initialize()
	{
		// Allocate cache
		objects = new GameObject[cacheSize];
		// Instantiate cached objects
		for (int i = 0; i < cacheSize; ++i)
		{
			// The index is added to the name so copies can be told apart.
			objects[i] = Object.Instantiate(prefab) as GameObject;
			// Hide cached object until needed
			objects[i].SetActive(false);
			objects[i].name = objects[i].name+i;
		}
	}
	
	
	/// <summary>
	/// Returns a reference to the next object in cache
	/// </summary>
	/// <returns></returns>
	public GameObject GetNextObjectInCache()
	{
		GameObject go = null;
		// Get next object in cache
		// It's usually the "oldest" instance,
		// so in most cases the function will just return the same
		// object without looping
		go = objects[cacheIndex];
		// Reactivate object
		// If this object is already active, the call will be ignored
		// In such case we might want to allocate new objects in the cache
		if(!go.activeSelf)
			go.SetActive(true);
		// Advance cache index modulo the size of the cache
		cacheIndex = (cacheIndex + 1) % cacheSize;
		return go;
	}
	
}
