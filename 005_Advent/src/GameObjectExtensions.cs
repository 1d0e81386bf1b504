/*
 * Returns the GameObject's existing component of type T, adding one first when none is found.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : UnityEngine.Component
    {
        T result = gameObject.GetComponent<T>();
        if (result == null)
        {
            result = gameObject.AddComponent<T>();
        }
        return result;
    }
}
