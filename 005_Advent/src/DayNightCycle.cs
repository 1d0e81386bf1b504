/*
 * Tints the scene's sprites, Flash clips and snow particles from a day fraction between 0 and 1,
 * and turns the sun and moon rig by a matching hour angle. A coroutine started in Start loops and
 * picks its source each pass. In manual mode it re-applies manualTime every 0.1 s; otherwise it
 * reads the DateModel clock every 15 s. Both paths end in applyCurrentState, which evaluates the
 * gradients. Isolation mode works through the shared MixedIsoColor: HomebaseToggleIsolation sets
 * it and recolours the home base objects, then re-applies the state so the background, sky and
 * snow pick up the new multiplier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FTRuntime;
using UnityEngine;

public class DayNightCycle : MonoBehaviour {

    [Header("Gradients")]
    
    [Tooltip("Color gradient over time for background group")]
    public Gradient backgroundGradient;

    [Tooltip("Color gradient over time for foreground group")]
    public Gradient foregroundGradient;

    [Tooltip("Alpha gradient over time for alpha group - black and white only")]
    public Gradient alphaGradient;

    [Tooltip("Alpha gradient over time for objects only appearing during dusk/sunrise")]
    public Gradient alphaSunsetGradient;

    [Tooltip("Alpha gradient specifically for the moon reflection")]
    public Gradient alphaMoonReflection;

    [Tooltip("Color gradient over time for snow particles")]
    public Gradient snowNightGradient;

    [Tooltip("Color gradient over time for easter eggs")]
    public Gradient easterEggGradient;

    [Tooltip("Color gradient over time for sky illuminated items")]
    public Gradient skyGradient;

    private Color currentColor;
    
    [Header("Object Groups")]

    [Tooltip("Objects further away, to tint with backgroundGradient")]
    public List<SpriteRenderer> backgroundArray;

    [Tooltip("Objects near to camera, to tint with foregroundGradient")]
    public List<SpriteRenderer> foregroundArray;

    [Tooltip("Secondary Array for above, to keep things from getting too long")]
    public List<SpriteRenderer> foregroundAnimation;

    [Tooltip("SWFClip stuff")]
    public List<SwfClip> foregroundFlash;

    [Tooltip("Objects hidden during the night")]
    public List<SpriteRenderer> ShowAtSunset;

    [Tooltip("Objects that appear at night")]
    public List<SpriteRenderer> alphaArray;

    [Tooltip("Just the Moon Reflection")]
    public List<SpriteRenderer> MoonReflectAlphaArray;

    [Tooltip("Easter Eggs that get a lighter tint")]
    public List<SpriteRenderer> easterEggArray;

    [Tooltip("sky-lit objects")]
    public List<SpriteRenderer> skyArray;

    [Tooltip("Homebase Objects that get faded during islation mode")]
    public List<SpriteRenderer> homebaseIsolationArray;

    [Tooltip("Homebase Objects that have an outline material")]
    public List<SpriteOutlineController> homebaseOutlineArray;

    [Tooltip("Reference to snow particle engine")]
    public List<ParticleSystem> snowParticles;

    [Header("Isolation Mode")]
    public bool IsolationEnabled;

    [Tooltip("Color Tint for 'show games' isolation mode")]
    public Color IsolationColor;

    [Header("Sun and Moon")]
    [Tooltip("Reference to Sun and Moon GameObject")]
    public GameObject SunMoon;

    [Tooltip("Reference to Moon in above object")]
    public GameObject Moon;

    [Tooltip("Reference to Sun in above object")]
    public GameObject Sun;

    [Tooltip("Reference to Moon reflection object in nearby pond")]
    public GameObject MoonReflection;

    public bool useRealTime;
    /// <summary>
    /// Multiplier applied only to background, sky-lit and snow colours. White leaves them
    /// unchanged, and isolation mode swaps in IsolationColor.
    /// </summary>
    private Color MixedIsoColor = Color.white;

    [HideInInspector]
    public float manualTime;

    private int currentAlpha;

    private bool runTimeUpdate = true;
    /// <summary>
    /// The enumerator is kept so ManualCurrentState and OnDestroy act on this same running loop.
    /// </summary>
    private IEnumerator coroutine;

    public AudioClip IsolationSFX;

    // Use this for initialization
    private void Start() {
        coroutine = timeUpdate();
        StartCoroutine(coroutine);
    }

    private IEnumerator timeUpdate() {
        while(runTimeUpdate) {  

            DateTime date = Advent.Core.DateModel.instance.getCurrentTime();
           
            // Manual mode refreshes every 0.1 s, so changes made through UIControl show almost at
            // once. Real time only needs a refresh every 15 s.
            if(!useRealTime) {
                applyCurrentStateDebug(manualTime);
                yield return new WaitForSeconds(0.1f);
            } else {
                applyCurrentStateRealTime(date.Hour, date.Minute, date.Second);
                yield return new WaitForSeconds(15f);
            }
        }
    }

    /// <summary>
    /// Stopping and restarting the same enumerator drops its pending wait. The iterator resumes
    /// right after its yield and loops back, so the state is applied again at once instead of after
    /// up to 15 s.
    /// </summary>
    private void ManualCurrentState() {
        StopCoroutine(coroutine);
        StartCoroutine(coroutine);
    }

    /// <summary>
    /// dayPercentage is the time passed to every gradient, and hourAngle is the Z rotation in
    /// degrees for the sun and moon rig.
    /// </summary>
    public void applyCurrentState(float dayPercentage, float hourAngle) {

        //background 
        currentColor = backgroundGradient.Evaluate(dayPercentage);

        foreach (SpriteRenderer thing in backgroundArray)
        {
            // Only background, sky and snow are multiplied by MixedIsoColor. The foreground groups
            // below take the plain gradient colour.
            thing.color = currentColor * MixedIsoColor;
        }

        // foreground
        currentColor = foregroundGradient.Evaluate(dayPercentage);

        foreach (SpriteRenderer thing in foregroundArray)
        {
            thing.color = currentColor;
        }

        foreach (SpriteRenderer thing in foregroundAnimation)
        {
            thing.color = currentColor;
        }

        foreach (SwfClip thing in foregroundFlash)
        {
            thing.tint = currentColor;
        }

        // objects that appear at sunset
        foreach (SpriteRenderer thing in ShowAtSunset)
        {
            currentColor = thing.color;
            // The sprite keeps its own RGB, and only alpha changes. Alpha is read from the
            // gradient's red channel, so the gradient is authored in black and white.
            currentColor.a = alphaSunsetGradient.Evaluate(dayPercentage).r; //alpha is two channel (white/opacity)
            thing.color = currentColor;
        }

        // objects that appear at night
        foreach (SpriteRenderer thing in alphaArray)
        {
            currentColor = thing.color;
            currentColor.a = alphaGradient.Evaluate(dayPercentage).r; //alpha is two channel (white/opacity)
            thing.color = currentColor; 
        }

        // easter eggs
        currentColor = easterEggGradient.Evaluate(dayPercentage);
        foreach (SpriteRenderer thing in easterEggArray)
        {
            // A sprite with TintUntilDay turns plain white once its day is reached. Sprites
            // without that component always follow the easter egg gradient.
            if (thing.gameObject.GetComponent<TintUntilDay>()) {
                if (thing.gameObject.GetComponent<TintUntilDay>().dayReached) {
                    thing.color = Color.white;
                }
                else {
                    thing.color = currentColor;
                }
            }
            else { 
                thing.color = currentColor; 
            }

            
        }

        // skyLit objects
        foreach (SpriteRenderer thing in skyArray)
        {
            // RGB comes from the sky gradient while the sprite's current alpha is kept. The result
            // is then multiplied by the isolation colour.
            currentColor = new Color(skyGradient.Evaluate(dayPercentage).r, skyGradient.Evaluate(dayPercentage).g, skyGradient.Evaluate(dayPercentage).b, thing.color.a);
            thing.color = currentColor * MixedIsoColor;
        }

        

        // snow
        if (snowParticles.Count != 0) {
            foreach (ParticleSystem particles in snowParticles) {
                ParticleSystem.ColorOverLifetimeModule colorOverLifetime = particles.colorOverLifetime;
                colorOverLifetime.enabled = true;

                Gradient grad = new Gradient();

                currentColor = snowNightGradient.Evaluate(dayPercentage);

                // A fresh gradient is built each pass with one constant colour. Alpha stays at 1
                // until 86% of a particle's lifetime, then fades to 0 at the end.
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(currentColor * MixedIsoColor, 0.0f), new GradientColorKey(currentColor * MixedIsoColor, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.86f), new GradientAlphaKey(0.0f, 1.0f) });

                colorOverLifetime.color = grad;
            }
        }

        // sun
        if (SunMoon) {
            // The whole rig turns once per day. For example, 18:00 gives 0.75 of the day, which is
            // a 270 degree rotation.
            SunMoon.transform.rotation = Quaternion.Euler(0, 0, hourAngle);
            MoonTilt();
        
            // This branch reads MoonReflectAlphaArray[0], so it needs at least one entry, and only
            // that first entry is faded.
            if (MoonReflection) {
                PositionMoonReflect();

                currentColor = MoonReflectAlphaArray[0].color;
                currentColor.a = alphaMoonReflection.Evaluate(dayPercentage).r; //alpha is two channel (white/opacity)
                MoonReflectAlphaArray[0].color = currentColor; 
            }
        }
    }

    private void HomebaseIsolationColors() {
        // The isolation sound plays on every toggle, both on and off.
        playSound(IsolationSFX);

        if (IsolationEnabled) {
            MixedIsoColor = IsolationColor;
            currentColor = IsolationColor;

            foreach (SpriteRenderer thing in homebaseIsolationArray)
            {
                // The RGB is replaced with the isolation colour while each sprite's alpha is kept,
                // so faded objects stay faded.
                thing.color = new Color(currentColor.r, currentColor.g, currentColor.b, thing.color.a);
            }

            foreach (SpriteOutlineController thing in homebaseOutlineArray) {
                thing.Outlined = true;
                thing.UpdateGlow();
            }
        } else {
            // White resets the multiplier, so the next applyCurrentState restores normal
            // background, sky and snow colours.
            MixedIsoColor = Color.white;

            foreach (SpriteRenderer thing in homebaseIsolationArray) {
                thing.color = new Color(1f, 1f, 1f, thing.color.a);
            }

            foreach (SpriteOutlineController thing in homebaseOutlineArray) {
                thing.Outlined = false;
                thing.UpdateGlow();
            }
        }
    }

    /// <summary>
    /// Only active sprites that have an ApplyColorTint are touched. Each one shows or hides its
    /// tint and records the new state in TintActive.
    /// </summary>
    private void BlizzardTint(List<SpriteRenderer> myList, bool turnOn) {
        foreach (SpriteRenderer thing in myList) {
            if (thing.gameObject.activeSelf) {
                if (turnOn) {
                    if (thing.GetComponent<ApplyColorTint>()) {
                        thing.GetComponent<ApplyColorTint>().ApplyColor();
                    }
                } else  {
                    if (thing.GetComponent<ApplyColorTint>()) {
                        thing.GetComponent<ApplyColorTint>().HideColor();
                    }
                }

                if (thing.GetComponent<ApplyColorTint>()) {
                    thing.GetComponent<ApplyColorTint>().TintActive = turnOn;
                }
            }
        }
    }

    public void applyCurrentStateRealTime(int newHour, int newMinute, int newSecond) {
        // Seconds are ignored. For example, 18:30 gives (18 + 0.5) / 24 = 0.7708 of the day and an
        // angle of 277.5 degrees.
        float dayPercentage = (newHour + (newMinute / 60f)) / 24f;
        float hourAngle = ((newHour + (newMinute / 60f)) / 24f) * 360f;
        // Keeping manualTime in step means CheckTime, the debug path and isolation toggles agree
        // with the real time last applied.
        manualTime = dayPercentage;
        
        applyCurrentState(dayPercentage, hourAngle);
    }

    public void applyCurrentStateDebug(float dayPercentage) {
        // The same angle formula as real time: a day fraction of 0.5 gives 180 degrees.
        float hourAngle = dayPercentage * 360f;
        applyCurrentState(dayPercentage, hourAngle);
    }

    public void MoonTilt() {
        // World rotation is set back to zero after the parent rig turns, so the sun and moon
        // sprites stay upright.
        Sun.transform.eulerAngles = new Vector3(0, 0, 0);
        Moon.transform.eulerAngles = new Vector3(0, 0, 0);
    }

    public void PositionMoonReflect() {
        // The reflection follows the moon only horizontally and keeps its own height and depth in
        // the pond.
        MoonReflection.transform.position = new Vector3(Moon.transform.position.x, MoonReflection.transform.position.y, MoonReflection.transform.position.z);
    }
    
    public void UIControl(float f) {
        // Turning off real time here means the coroutine keeps re-applying this slider value
        // instead of the clock.
        useRealTime = false;
        manualTime = f;
        applyCurrentStateDebug(manualTime);
    }
    /// <summary>
    /// The order matters. The flag is set first, then HomebaseIsolationColors sets MixedIsoColor
    /// before the state is re-applied, and the coroutine restart forces an immediate refresh.
    /// </summary>
    public void HomebaseToggleIsolation(bool value) {
        IsolationEnabled = value;
        HomebaseIsolationColors();
        applyCurrentStateDebug(manualTime);
        ManualCurrentState();
    }

    private void OnDestroy() {
        StopCoroutine(coroutine);
    }

    public bool CheckTime(Vector2 ShowBetweenHours) {

        int currentHour;

        if (useRealTime) {
            System.DateTime date = Advent.Core.DateModel.instance.getCurrentTime();
            currentHour = date.Hour;
        } else {
            currentHour = GetHourFromPercentage(manualTime);
        }

        // The check is inclusive on whole hours. For example, ShowBetweenHours (18, 23) is true
        // from 18:00 through 23:59, and a manual time of 0.76 gives hour 18.
        if (currentHour >= ShowBetweenHours.x && currentHour <= ShowBetweenHours.y) {
            return true;
        } else {
            return false;
        }
    }

    private int GetHourFromPercentage(float percentElapsed) {

        // The hour is the floor of 24 times the fraction, so 0.999 gives 23 and exactly 1.0 gives
        // 24.
        return (int)System.MathF.Floor(24 * percentElapsed);
    }

    private void playSound(AudioClip mySound) {
        // A missing clip is skipped silently.
        if (mySound != null) {
            Advent.Core.MusicPlayer.instance.sfxPlayer.PlayOneShot(mySound);
        }
    }
}
