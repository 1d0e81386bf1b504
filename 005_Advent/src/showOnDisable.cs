/*
 * Keeps the listed objects opposite to this one: they are hidden when it enables and shown when it
 * disables.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowOnDisable : MonoBehaviour
{
	public List<GameObject> ShowThisOnDisable;

	private void OnDisable() {
		foreach(GameObject goodbye in ShowThisOnDisable) {
			goodbye.SetActive(true);
		}
	}

	private void OnEnable() {
		foreach (GameObject goodbye in ShowThisOnDisable) {
			goodbye.SetActive(false);
		}
	}
}
