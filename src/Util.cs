using System;
using UnityEngine;

public static class Util
{
    /// <summary>
    /// Logs an error when more than one active object of the type exists.
    /// </summary>
    public static void CheckIfUniqueObject(Type type)
    {
        UnityEngine.Object[] found = UnityEngine.Object.FindObjectsOfType(type);
        if (found.Length > 1)
            Debug.LogError("There should be only one " + type.Name + " in the scene, but there are " + found.Length + ".");
    }
}
