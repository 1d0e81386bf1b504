/*
 * Deselects every listed button, so a button calls it before marking itself selected.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnowmanBuilderButtonGroup : MonoBehaviour {
	[SerializeField] List<SnowmanBuilderButton> buttons;

	public void OnButtonSelected() {
		foreach (SnowmanBuilderButton button in buttons) {
			button.DeselectButton();
		}
	}

}
