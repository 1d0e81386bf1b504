/*
 * Emits sparkle particles by hand into one particle system. EmitSparkles starts one coroutine per
 * stream, and each waits a random delay before emitting. The emit point comes from the stream's
 * share of the emitter's shape radius, and one particle is emitted per entry of sparkleStreamData.
 */
using System.Collections;
using UnityEngine;

public class CardFlipSparkleParticles : MonoBehaviour {
    public float startDelay = 0.66f;
    public ParticleSystem sparkleParticles;
    [System.Serializable]
    public struct SparkleStreamData {
        public Vector3 velocity;
        public float size;
        public float lifeTime;
    }

    public Vector2 heightOffset = new Vector2(0, 0.25f);
    public Vector2 sparkleStreamLifeTimeAddedRandomOffset = new Vector2(-0.15f, 0.15f);
    public int sparkleStreams = 6;

    public SparkleStreamData[] sparkleStreamData;

    public Color initColor;

    public void EmitSparkles() {
        for (int i = 0; i < sparkleStreams; i++) {
            // xFactor is i/sparkleStreams, so the default 6 streams get factors 0, 0.17, 0.33,
            // 0.5, 0.67 and 0.83.
            StartCoroutine(DelayEmitSparkleStream(Random.Range(0, startDelay), (float)i/ (float)sparkleStreams));
        }
    }

    IEnumerator DelayEmitSparkleStream(float delay, float xFactor) {
        yield return new WaitForSeconds(delay);
        EmitSparkleStream(xFactor);
    }

    void EmitSparkleStream(float xFactor) {
        float main_radius = sparkleParticles.shape.radius;

        float x;
        // With 6 streams, factors 0 and 0.17 pin x to the left edge. 2/6 (just above 0.33f as a
        // float) and 0.5 pick a random x within the radius. 0.67 and 0.83 pin x to the right edge.
        if (xFactor < 0.33f) {
            x = -main_radius;
        } else if (xFactor < 0.66f) {
            x = Random.Range(-main_radius, main_radius);
        } else {
            x = main_radius;
        }

        float y;
        // Middle streams start at the lower height, radius * heightOffset.x. Edge streams pick a
        // random height between radius * heightOffset.x and radius * heightOffset.y.
        if (xFactor > 0.33f && xFactor < 0.66f) {
            y = sparkleParticles.shape.radius * heightOffset.x;
        } else {
            y = Random.Range(sparkleParticles.shape.radius * heightOffset.x, sparkleParticles.shape.radius * heightOffset.y);
        }

        for (int i = 0; i < sparkleStreamData.Length; i++) {
            SparkleStreamData stream = sparkleStreamData[i];
            // Each data entry gives one particle at this stream's position, with its own velocity
            // and size and a lifetime jittered within sparkleStreamLifeTimeAddedRandomOffset.
            sparkleParticles.Emit(new ParticleSystem.EmitParams {
                particle = new ParticleSystem.Particle {
                    position = new Vector3(x, y, 0),
                    velocity = stream.velocity,
                    startSize = stream.size,
                    startLifetime = stream.lifeTime + Random.Range(sparkleStreamLifeTimeAddedRandomOffset.x, sparkleStreamLifeTimeAddedRandomOffset.y),
                    startColor = initColor
                }
            }, 1);
        }
    }
}
