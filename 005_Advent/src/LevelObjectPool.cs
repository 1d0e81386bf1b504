using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Growable stack pool: startingAmount is only the initial fill, and the pool grows without limit.
/// </summary>
[System.Serializable]
public class LevelObjectPool
{
    #region Variables
    // The prefab to generate the pool from
    public GameObject template;
    // The STARTING number of objects to have in the pool - THIS IS NOT THE MAXIMUM SIZE
    public int startingAmount;
    // The Transform to store pooled objects under
    [HideInInspector]
    public Transform storageTransform;
    #endregion


    #region Methods
    // Fill the pool with the amount of initial objects
    public void FillPoolWithInitialObjects()
    {
        // Make sure the template is poolable
        if (template.GetComponent<IPoolable>() == null) return;

        // The template must carry IPoolable, otherwise nothing is created and the template stays
        // active.
        for (int i = 0; i < startingAmount; i++)
        {
            CreatePoolableInstance();
        }

        // Disable the template so people don't accidently mess with it
        template.SetActive(false);
    }

    // Creates and disables a new poolable instance
    void CreatePoolableInstance()
    {
        GameObject spawnedObject = GameObject.Instantiate(template, storageTransform);
        IPoolable poolable = spawnedObject.GetComponent<IPoolable>();
        poolable.Init(this);
        // Every new instance starts out stored in the pool.
        poolable.ReturnToPool();
    }

    // Return an instance from the pool - creates one if there are none available
    public IPoolable GetInstanceFromPool()
    {
        // If the pool is empty, create a new entry [NO MAXIMUM, GROWS INFINATELY]
        if (objectPool.Count <= 0)
        {
            // When the stack is empty, one new instance is created and pushed, so the Pop below
            // always succeeds.
            CreatePoolableInstance();
        }

        //  1) Pop an instance from the stack
        IPoolable obj = objectPool.Pop();
        //  2) Enable the object
        //  3) Return the object
        obj.GetInstance();
        return obj;
    }
    // Return an instance to the pool
    public void ReturnToPool(IPoolable obj)
    {
        objectPool.Push(obj);
    }
    #endregion

    #region Variables
    // The pool stack of level objects - GROWS INFINITELY.
    Stack<IPoolable> objectPool = new Stack<IPoolable>();
    #endregion
}
