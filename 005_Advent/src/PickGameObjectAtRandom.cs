/*
 * Switches off every listed object, then, unless Lockout is set, switches one random object back
 * on and records it in Chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PickGameObjectAtRandom : MonoBehaviour
{
    public List<GameObject> Objects;
    public GameObject Chosen;
    public bool Lockout;

    public void DisableAll() {
        foreach (GameObject thing in Objects) {
            thing.SetActive(false);
        }
    }

    public void applyRandom() {
        DisableAll();
        // With Lockout set, every object stays off and Chosen keeps its previous value.
        if (!Lockout) {

            int listSize = Objects.Count;
            // The integer Range excludes its maximum, so the index runs from 0 to Count-1.
            int rollOne = UnityEngine.Random.Range(0, listSize);
            Objects[rollOne].SetActive(true);
            Chosen = Objects[rollOne];
        }
    }
}
