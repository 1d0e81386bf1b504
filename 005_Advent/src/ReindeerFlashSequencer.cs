/*
 * A click-to-play object that, on its first play, swaps the idle reindeer for the takeoff clip.
 * When that clip raises its rewind event, it hides both and shows the sleigh, and TakeOff blocks
 * any repeat play.
 */
using Advent.Core;
using FTRuntime;
using UnityEngine;
using UnityEngine.Events;

public class ReindeerFlashSequencer : MonoBehaviour, IAdventEEClickToPlay,InteractiveObject {

    public GameObject ReindeerIdle;
    public GameObject ReindeerTakeoff;
    public bool TakeOff = false;
    public GameObject SantaSleigh;
    SwfClipController TakeoffSWF;

    void Start() {
        ReindeerIdle.SetActive(true);
        ReindeerTakeoff.SetActive(false);
        SantaSleigh.SetActive(false);
    }
    public void playEE() {
        if (!TakeOff) {
            TakeOff = true;
            ReindeerIdle.SetActive(false);
            ReindeerTakeoff.SetActive(true);

            // The clip starts from frame 0, and the sound plays only if the clip is not already
            // running.
            if (TakeoffSWF.isPlaying == false) {
                TakeoffSWF.GotoAndPlay(0);
                AudioSource SFXPlayer = GetComponent<AudioSource>();
                if(SFXPlayer != null) {
                    SFXPlayer.Play();
                }
            }

            // A ScavengerHuntFound on the same object counts the takeoff as a find.
            if(GetComponent<ScavengerHuntFound>()) {
                GetComponent<ScavengerHuntFound>().FoundScavengerItem();
            }
        }
    }

    void detectRepeat(SwfClipController e) {
        Debug.Log("Reindeer Reign End");
        if (e.isPlaying == true) {
            e.Stop(true);
        }
        ReindeerIdle.SetActive(false);
        ReindeerTakeoff.SetActive(false);
        SantaSleigh.SetActive(true);
    }

    void OnEnable() {
        // This is fetched in OnEnable, which runs before Start and before any playEE.
        TakeoffSWF = ReindeerTakeoff.GetComponent<SwfClipController>();
        TakeoffSWF.OnRewindPlayingEvent += detectRepeat;
    }

    void OnDisable() {
        TakeoffSWF.OnRewindPlayingEvent -= detectRepeat;
    }
}
