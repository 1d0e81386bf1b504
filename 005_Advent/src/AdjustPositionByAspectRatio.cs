/*
 * Places this object at one of two preset positions according to the screen's width-to-height
 * ratio, and writes the choice to the anchored, local or world position as the flags select. Start
 * applies it once. Update applies it again only when auto-repositioning is on and the resolution
 * differs from the one last stored.
 */
using Advent.Core;
using UnityEngine;

public class AdjustPositionByAspectRatio : MonoBehaviour {

	public float aspectRatioThreshold = 1.5f;

	public Vector3 defaultPosition, adjustedPosition;
	public bool useRectTransformAnchoredPosition;
	public bool useLocalPosition;
	public bool autoRepositionIfScreenResolutionChanges;

	Vector2Int storedResolution;

	void Start()
	{
		AdjustScale();
	}

	void Update()
	{
		if (autoRepositionIfScreenResolutionChanges)
		{
			if (storedResolution.x != Screen.width || storedResolution.y != Screen.height)
			{
				AdjustScale();
			}
		}
	}

	void AdjustScale()
	{
		float aspectRatio = (float)Screen.width / (float)Screen.height;

		// The comparison is strict. Example: 1920x1080 gives 1.78, above 1.5, so defaultPosition
		// is used; 1024x768 gives 1.33, so adjustedPosition is used.
		Vector3 position = aspectRatio > aspectRatioThreshold ? defaultPosition : adjustedPosition;

		if (useRectTransformAnchoredPosition)
		{
			(this.transform as RectTransform).anchoredPosition = position;
		}
		else
		{
			if (useLocalPosition)
			{
				transform.localPosition = position;
			}
			else
			{
				transform.position = position;
			}
		}

		storedResolution = new Vector2Int(Screen.width, Screen.height);
	}
}
