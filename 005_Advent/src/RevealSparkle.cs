/*
 * Aims the sparkle particle shape at a revealed sprite and plays it. Sparkling counts overlapping
 * reveals, and when that count reaches zero the shape falls back to Blank.
 */
using UnityEngine;

public class RevealSparkle : MonoBehaviour
{
	public ParticleSystem SparkleParticles;
	public SpriteRenderer Blank;
	private int Sparkling;

	void Start() {
		SparkleParticles.Stop();
	}

	public void playEE(SpriteRenderer mySprite) {
		var sh = SparkleParticles.shape;
		sh.spriteRenderer = mySprite;


		SparkleParticles.Play();
		Sparkling++;
	}

	public void EEdone() {
		Sparkling--;
		if (Sparkling <= 0) {
			var sh = SparkleParticles.shape;
			sh.spriteRenderer = Blank;
		}
	}
}
