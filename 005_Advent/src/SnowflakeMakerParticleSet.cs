/*
 * On Awake, puts SnowflakeLineDrawer.grabTexture on the particle material as _MainTex, or
 * defaultSprite when no texture has been generated.
 */
using UnityEngine;

public class SnowflakeMakerParticleSet : MonoBehaviour
{
	public ParticleSystemRenderer myParticles;
	public Texture2D defaultSprite;

	private void Awake()
	{
		Texture2D myTexture = SnowflakeLineDrawer.grabTexture;

		if (myTexture != null)
		{
			myParticles.material.SetTexture("_MainTex", myTexture);
		}
		else
		{
			Debug.Log("Did not find generated texture2D");
			myParticles.material.SetTexture("_MainTex", defaultSprite);
		}
	}
}
