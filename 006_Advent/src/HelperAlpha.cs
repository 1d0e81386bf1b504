using UnityEngine;
using UnityEngine.UI;




public static class HelperAlpha
{
	//for changing colors in Style Guide
	public static Color SetAlphaValue(this Color c, float a)
	{
		// Returns a new Color; Color is a struct, so the caller must assign the result.
		return new Color(c.r, c.g, c.b, a);
	}
}
