/*
 * Each frame, divides the screen's longer side by its shorter one, so portrait and landscape give
 * the same ratio, and activates exactly one of two objects; 1920x1080 gives about 1.78, below the
 * default 2.
 */
using UnityEngine;

public class EnableGameObjectByAspectRatio : MonoBehaviour
{
	[Tooltip("Increase this value to swap gameobject sooner on wider screens.")]
	public float aspectRatioThreshold = 2f;

	public GameObject enableWhenLessThanThreshold;

	public GameObject enableWhenGreaterThanThreshold;

	public float currentAspectRatio;

	private void Update()
	{
		currentAspectRatio = Mathf.Max(Screen.width, Screen.height) / (float)Mathf.Min(Screen.width, Screen.height);

		enableWhenLessThanThreshold.SetActive(currentAspectRatio < aspectRatioThreshold);
		enableWhenGreaterThanThreshold.SetActive(currentAspectRatio >= aspectRatioThreshold);
	}
}
