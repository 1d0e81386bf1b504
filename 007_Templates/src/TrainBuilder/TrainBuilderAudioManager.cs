/*
 * Central place for the train builder's sound effects: each Play method sends one serialized clip
 * to MusicPlayer.instance.sfxPlayer through PlayOneShot. Other code reaches it through the static
 * Instance, as TrainPieceController does for grab and return sounds, so one instance must have run
 * Awake before those calls.
 */
using Advent.Core;
using UnityEngine;

namespace TrainBuilder
{
    public class TrainBuilderAudioManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake with no check, so the last instance to wake is the one used.
        /// </summary>
        public static TrainBuilderAudioManager Instance;
        
        /// <summary>
        /// Clips are assigned in the Inspector, and each one is used by exactly one Play method.
        /// </summary>
        [SerializeField] private AudioClip trainBoxOpen;
        [SerializeField] private AudioClip trainGrab;
        [SerializeField] private AudioClip trainDrop;
        [SerializeField] private AudioClip trainReturn;
        [SerializeField] private AudioClip switchToTrainTrack;
        [SerializeField] private AudioClip trainToggleOff;
        [SerializeField] private AudioClip trainToggleForward;
        [SerializeField] private AudioClip trainToggleBackward;
        [SerializeField] private AudioClip switchToToyBox;

        private void Awake()
        {
            Instance = this;
        }

        public void PlayTrainBoxOpening()
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(this.trainBoxOpen);
        }
        
        public void PlayTrainGrab()
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(this.trainGrab);
        }
        
        public void PlayTrainDrop()
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(this.trainDrop);
        }
        
        public void PlayTrainReturn()
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(this.trainReturn);
        }
        
        public void PlaySwitchToTrainTrack()
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(this.switchToTrainTrack);
        }
        
        public void PlayTrainToggleOff()
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(this.trainToggleOff);
        }
        
        public void PlayTrainToggleForward()
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(this.trainToggleForward);
        }
        
        public void PlayTrainToggleBackward()
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(this.trainToggleBackward);
        }
        
        /// <summary>
        /// Plays the clip held in switchToToyBox.
        /// </summary>
        public void PlaySwitchToTrainBox()
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(this.switchToToyBox);
        }
    }
}
