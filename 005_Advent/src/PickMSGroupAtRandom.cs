using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PickMSGroupAtRandom : MonoBehaviour
{
	public List<GameObject> Objects;
	public GameObject Day25Special;

	public void DisableAll() {
		foreach (GameObject thing in Objects) {
			thing.SetActive(false);
		}
	}

	public void applyRandom() {
		DisableAll();

		// if it's the final day
		if (Advent.Core.DateModel.instance.CurrentCalendarDay == 25) {

			// if it's before christmas
			if (!Advent.Core.DateModel.instance.isPastChristmas()) {
				ShowSpecial();
			} // if it's after christmas
			else {
				ShowNormal();
			}
		} // if it's not the final day
		else {
			ShowNormal();
		}
	}

	public void ShowSpecial() {

		Day25Special.SetActive(true);
	}

	public void ShowNormal() {

		int listSize = Objects.Count;
		// Assumes Objects is non-empty. With Count 0 the index is out of range.
		int rollOne = UnityEngine.Random.Range(0, listSize);
		Objects[rollOne].SetActive(true);

		Debug.Log(Objects[rollOne].name + " HAS BEEN CHOSEN ********");
	}
}
