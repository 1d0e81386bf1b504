/*
 * Steps a set of decorative lights through off, on and twinkling, showing exactly one of three
 * child objects per state and playing a sound on each click.
 */
using UnityEngine;
using Advent.Core;

public class HomebaseTwinkleLights : MonoBehaviour, IAdventEEToggle, InteractiveObject
{
    // cycle back and forth between no lights, lights on, and lights twinkling

    public enum LightStates { Off = 0, On = 1, Twinkle = 2};
    public LightStates myState;

    public GameObject staticLightsOff;
    public GameObject staticLightsOn;
    public GameObject animatedLights;

    public AudioClip TurnOn;

    public int playEE()
    {
        // Incrementing past Twinkle wraps to Off, so clicks run Off, On, Twinkle, Off; the
        // returned int is the new state.
        myState = myState + 1;
        if ((int)myState > 2)
            myState = LightStates.Off;
        applyCurrentState((int)myState);
        
        if (TurnOn != null)
        {
            Advent.Core.MusicPlayer.instance.sfxPlayer.PlayOneShot(TurnOn);
        }

        return ((int)myState);
    }

    public void applyCurrentState(int apply)
    {
        // Any value outside 0 to 2 is stored as is but matches no case, leaving the objects
        // unchanged; the next playEE then wraps it to Off.
        myState = (LightStates)apply;
        switch (myState)
        {
            case LightStates.Off:
                staticLightsOff.SetActive(true);
                staticLightsOn.SetActive(false);
                animatedLights.SetActive(false);
                break;
            case LightStates.On:
                staticLightsOff.SetActive(false);
                staticLightsOn.SetActive(true);
                animatedLights.SetActive(false);
                break;
            case LightStates.Twinkle:
                staticLightsOff.SetActive(false);
                staticLightsOn.SetActive(false);
                animatedLights.SetActive(true);
                break;
            default:
                break;
        }
    }
}
