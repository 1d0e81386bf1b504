/*
 * Wires one sprite type's previous, next and clear buttons to the SnowmanBuilder and manages this
 * entry's selected look within a SnowmanBuilderButtonGroup. Selecting first asks the parent group
 * to deselect all its buttons, then shows this entry's selector, previous and clear buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnowmanBuilderButton : MonoBehaviour {
	[SerializeField] SnowmanBuilder builder;
	[SerializeField] SnowmanSpriteType buttonType;
	[SerializeField] Button previous;
	[SerializeField] Button next;
	[SerializeField] Button clear;
	[SerializeField] GameObject selector;

	public bool selectedOnStart;

	void Start() {
		SetupButton();
	}

	void SetupButton() {
		previous.onClick.AddListener(() => {
			builder.GetPreviousSprite(buttonType);
		});

		next.onClick.AddListener(() => {
			builder.GetNextSprite(buttonType);
		});

		// Only the next button selects this entry; previous and clear change the sprite without
		// selecting.
		next.onClick.AddListener(() => {
			OnButtonSelected();
		});

		clear.onClick.AddListener(() => {
			builder.ClearSprite(buttonType);
		});

		if (selectedOnStart) {
			OnButtonSelected();
		}
	}

	void OnButtonSelected() {
		GetComponentInParent<SnowmanBuilderButtonGroup>().OnButtonSelected();
		selector.SetActive(true);
		previous.gameObject.SetActive(true);
		clear.gameObject.SetActive(true);
	}

	public void DeselectButton() {
		selector.SetActive(false);
		previous.gameObject.SetActive(false);
		clear.gameObject.SetActive(false);
	}
}
