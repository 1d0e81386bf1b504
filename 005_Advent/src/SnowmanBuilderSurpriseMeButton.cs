/*
 * Hooks this object's Button so each click randomizes every part of the given snowman.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnowmanBuilderSurpriseMeButton : MonoBehaviour {
	[SerializeField] SnowmanBuilder builder;

	void Start() {
		this.GetComponent<Button>().onClick.AddListener(() => {
			builder.Randomize();
		});
	}
}
