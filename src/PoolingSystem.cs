using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of one prefab. A copy is free while its object is inactive.
/// </summary>
public class PoolingSystem<T> where T : Object
{
    private T prefab;
    private List<T> elements = new List<T>();

    /// <summary>
    /// Makes size inactive copies of prefab.
    /// </summary>
    public PoolingSystem(T prefab, int size)
    {
        this.prefab = prefab;
        for (int i = 0; i < size; i++)
            elements.Add(Create());
    }

    /// <summary>
    /// Hands out a free copy, made active; the pool grows when none is free.
    /// </summary>
    public T GetElement()
    {
        foreach (T element in elements)
        {
            if (element != null && !GameObjectOf(element).activeSelf)
            {
                GameObjectOf(element).SetActive(true);
                return element;
            }
        }
        T added = Create();
        elements.Add(added);
        GameObjectOf(added).SetActive(true);
        return added;
    }

    public void ReleaseElement(T element)
    {
        if (element != null)
            GameObjectOf(element).SetActive(false);
    }

    public void ReleaseAll()
    {
        foreach (T element in elements)
            ReleaseElement(element);
    }

    private T Create()
    {
        T element = (T)Object.Instantiate(prefab);
        GameObjectOf(element).SetActive(false);
        return element;
    }

    private static GameObject GameObjectOf(T element)
    {
        GameObject gameObject = element as GameObject;
        if (gameObject == null)
            gameObject = ((Component)(Object)element).gameObject;
        return gameObject;
    }
}
