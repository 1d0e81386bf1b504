/*
 * Deactivates every listed GameObject as soon as this component wakes, so they start the scene
 * hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeactivateGameObjectOnAwake : MonoBehaviour
{
	public List<GameObject> DisableThese;
    
    public void Awake() {
		foreach(GameObject deleteMe in DisableThese) {
			deleteMe.SetActive(false);
		}
	}

}
