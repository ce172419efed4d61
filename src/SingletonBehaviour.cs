/*
 * Finds the scene's T component on first Instance read and caches it in the static field.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T: MonoBehaviour 
{
	
	protected static T instance;
	
	public static T Instance{
		get{
			if (instance == null){
				
				instance = (T) FindObjectOfType(typeof(T));
				
				// With no T in the scene, this logs and returns null, and the next read searches
				// again.
				if (instance == null){
					Debug.LogError("An instance of " + typeof(T) + 
					               " is needed in the scene, but there is none.");
				}
			}
			
			return instance;
		}
	}
}
