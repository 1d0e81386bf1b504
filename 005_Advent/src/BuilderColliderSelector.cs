/*
 * At start, activates only the collider object that matches the builder's index, using a one-based
 * mapping; for example, builderIndex 2 leaves colliders[1] active and every other entry inactive.
 */
using System;
using UnityEngine;

public class BuilderColliderSelector : MonoBehaviour
{
    public GameObject[] colliders;

    public void Start()
    {
        BuilderInteractionManager interactionManager = GetComponent<BuilderInteractionManager>();
        // A missing component, or an index of -1, stops Start with an exception before any
        // collider is changed.
        if (interactionManager == null)
        {
            throw new ArgumentNullException("No BuilderInteractionManager found!");
        }

        BuilderManager manager = interactionManager.builderManager;
        if (manager == null)
        {
            throw new ArgumentNullException("No BuilderManager found!");
        }

        if (manager.builderIndex == -1)
        {
            throw new ArgumentException("BuilderIndex invalid!");
        }

        for(int i = 0; i < colliders.Length; i ++)
        {
            colliders[i].SetActive(manager.builderIndex == (i + 1));
        }
    }
}
