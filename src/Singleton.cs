/*
 * Lazily creates one shared T through new T() on first Instance read.
 */
using UnityEngine;

public class Singleton<T>  where T : class, new()
{
	
	protected static T instance;
	
	public static T Instance{
		get{
			if (instance == null){
				instance = new T();
			}
			
			return instance;
		}
	}
}
