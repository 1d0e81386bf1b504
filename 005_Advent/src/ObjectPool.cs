using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A data structure for objects being reused
/// </summary>
/// <typeparam name="T"></typeparam>
public class ObjectPool<T>
{ 
   Stack<T> stack;

    public ObjectPool()
    {
        stack = new Stack<T>();
    }

    public void PutObject(T obj)
    {
        stack.Push(obj);
    }

    public T GetObject()
    {
        if (stack.Count > 0)
        {
            return stack.Pop();
        }

        // An empty pool returns default, null for reference types, and creates nothing.
        return default;
    }

    public void PutGameObject(T obj)
    {
        // Only GameObjects are accepted; any other T throws, and pooled objects are deactivated
        // while they wait.
        GameObject gameObj = obj as GameObject;
        if(gameObj == null)
        {
            throw new System.NullReferenceException();
        }

        gameObj.SetActive(false);
        stack.Push(obj);
    }

    /// <summary>
    /// Wrapper for Object Pool GameObjects
    /// </summary>
    /// <param name="prefab">The reference to the prefab that pool will make if not presented</param>
    /// <param name="parent">Parent element for the GameObject that pool will make if not presented</param>
    /// <returns></returns>
    public GameObject GetGameObject(GameObject prefab = null, Transform parent = null)
    {
        GameObject obj = null;

        if (stack.Count > 0)
        {
            obj = stack.Pop() as GameObject;
        }
        else if(prefab != null)
        {
            obj = Object.Instantiate(prefab, parent);
        } 

        if(obj != null)
        {
            obj.SetActive(true);
        }

        return obj;
    }
}
