/*
 * Controls the skier's snow particles. Ground spray and trail start and stop together around
 * jumps, two one-shot bursts emit a fixed 50 particles each, and the spray switches between normal
 * and stronger Santa-mode settings. SkiGameController pause events freeze spray and trail by
 * setting their simulation speed to 0 and restore it to 1 on unpause. Subscriptions are added in
 * Start and removed in OnDisable. Every method checks its particle references first, so unassigned
 * systems are skipped.
 */
using UnityEngine;

public class PlayerSnowEffects : MonoBehaviour
{
    public LineRenderer trail;

    [Header("Spray")]
    public ParticleSystem sprayParticles;

    [Header("Landing Burst")]
    public ParticleSystem landingBurstParticles;

    [Header("Snow Explode")]
    public ParticleSystem snowExplosionParticles;

    [Header("Trail")]
    public ParticleSystem trailParticles;

    void Start()
    {
        SkiGameController.OnPaused += Pause;
        SkiGameController.OnUnpaused += Unpause;
    }

    void OnDisable()
    {
        SkiGameController.OnPaused -= Pause;
        SkiGameController.OnUnpaused -= Unpause;
    }

    public void StopGroundEffects()
    {
        if (sprayParticles)
        {
            sprayParticles.Stop();
        }

        if (trailParticles)
        {
            trailParticles.Stop();
        }
    }

    public void ResumeGroundEffects()
    {
        if (sprayParticles)
        {
            sprayParticles.Play();
        }

        if (trailParticles)
        {
            trailParticles.Play();
        }
    }

    public void JumpLandingBurst()
    {
        if (landingBurstParticles)
        {
            // Emit spawns the 50 particles immediately, independent of the emission rate.
            landingBurstParticles.Emit(50);
        }
    }

    public void SnowExplosionBurst()
    {
        if (snowExplosionParticles)
        {
            snowExplosionParticles.Emit(50);
        }
    }

    public void Pause()
    {
        // Applies only when both systems are assigned; if either is missing, neither is frozen.
        if (sprayParticles && trailParticles)
        {
            // MainModule is a struct handle onto the particle system, so setting values through
            // this local copy changes the system itself.
            ParticleSystem.MainModule sprayParticlesModule = sprayParticles.main;
            ParticleSystem.MainModule trailParticlesModule = trailParticles.main;
            sprayParticlesModule.simulationSpeed = 0f;
            trailParticlesModule.simulationSpeed = 0f;
        }
    }

    public void Unpause()
    {
        if (sprayParticles && trailParticles)
        {
            ParticleSystem.MainModule sprayParticlesModule = sprayParticles.main;
            ParticleSystem.MainModule trailParticlesModule = trailParticles.main;
            sprayParticlesModule.simulationSpeed = 1f;
            trailParticlesModule.simulationSpeed = 1f;
        }
    }

    public void SetToNormalSprayParticles()
    {
        if (sprayParticles)
        {
            ParticleSystem.MainModule sprayParticlesModule = sprayParticles.main;
            ParticleSystem.EmissionModule particlesEmissionModule = sprayParticles.emission;
            particlesEmissionModule.rateOverTime = 200f;
            sprayParticlesModule.startSize = 1f;
            sprayParticlesModule.startSpeed = 14f;
            sprayParticlesModule.startLifetime = 1f;
            sprayParticlesModule.gravityModifierMultiplier = 1f;
        }
    }

    public void SetToSantaModeSprayParticles()
    {
        if (sprayParticles)
        {
            ParticleSystem.MainModule sprayParticlesModule = sprayParticles.main;
            ParticleSystem.EmissionModule particlesEmissionModule = sprayParticles.emission;
            // Compared with the normal settings, the rate doubles (200 to 400), size goes from 1
            // to 1.5, speed from 14 to 40, lifetime halves and gravity is multiplied by 4.
            particlesEmissionModule.rateOverTime = 400f;
            sprayParticlesModule.startSize = 1.5f;
            sprayParticlesModule.startSpeed = 40f;
            sprayParticlesModule.startLifetime = 0.5f;
            sprayParticlesModule.gravityModifierMultiplier = 4f;
        }
    }

}
