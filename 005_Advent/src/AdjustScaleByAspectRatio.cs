/*
 * Sets local scale to defaultScale when width divided by height exceeds the threshold, and to
 * adjustedScale otherwise. Start applies it once, and Update applies it again on a resolution
 * change when the flag is set.
 */
using Advent.Core;
using UnityEngine;

public class AdjustScaleByAspectRatio : MonoBehaviour {

	public float aspectRatioThreshold = 1.4f;

	public Vector3 defaultScale, adjustedScale;
	public bool autoResizeIfScreenResolutionChanges;

	Vector2Int storedResolution;

	void Start()
	{
		AdjustScale();
	}

	void Update()
	{
		if(autoResizeIfScreenResolutionChanges)
		{
			if(storedResolution.x != Screen.width || storedResolution.y != Screen.height)
			{
				AdjustScale();
			}
		}
	}

	void AdjustScale()
	{
		float aspectRatio = (float)Screen.width / (float)Screen.height;

		// Example: a ratio of exactly 1.4 picks adjustedScale, because the test is strict.
		this.transform.localScale = aspectRatio > aspectRatioThreshold ? defaultScale: adjustedScale;

		storedResolution = new Vector2Int(Screen.width, Screen.height);
	}
}
