/*
 * Plays named sound clips on request. Awake registers a PlaySoundClip listener on the shared
 * EventManager, and OnDestroy removes it. The event payload is the clip name: the first entry in
 * _audioClips with that name is loaded into the audio source and the sfx player is triggered, and
 * an unknown name plays nothing.
 */
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public class SoundManager : BaseMonoBehaviorManager
    {
        [SerializeField] List<AudioClipDTO> _audioClips;
        [SerializeField] private PlaySfx _sfxPlayer;
        [SerializeField] private AudioSource _audioSource;

        private EventManager _eventManager;
        
        public override void Initialize()
        {
            _eventManager = EventManager.instance;
            _eventManager.AddEventListener(TemplatePuzzleEvents.PlaySoundClip, OnPlaySoundClip);
        }

        public override void Dispose()
        {
            base.Dispose();
            _eventManager.RemoveEventListener(TemplatePuzzleEvents.PlaySoundClip, OnPlaySoundClip);
        }

        private void OnPlaySoundClip(object data)
        {
            foreach (var audioClip in _audioClips)
            {
                // The payload must be a string or null, because any other type makes the cast
                // throw.
                if (audioClip.ClipName == (string)data)
                {
                    _audioSource.clip = audioClip.Clip;
                    _sfxPlayer.Play();
                    return;
                }
            }
        }

        [System.Serializable]
        public class AudioClipDTO
        {
            public string ClipName;
            public  AudioClip Clip;
        }
    }
}
