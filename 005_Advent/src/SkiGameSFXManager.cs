/*
 * Plays the game's one-shot sound effects. At Start it adds one AudioSource per assigned clip to
 * this GameObject, routes it to the optional mixer group and stores it under a string key. Each
 * public Play method looks up its key and restarts that source, so replaying an effect cuts off
 * the same effect if it is still sounding, while different effects can overlap. An unassigned clip
 * gets no source, and its Play call does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SkiGameSFXManager : MonoBehaviour
{
    [System.Serializable]
    public class SoundEffectCollection
    {
        public AudioClip heartCollect;
        public AudioClip santaHat;
        public AudioClip itemCollect;
        public AudioClip playerHit;
        public AudioClip[] playerHitMulti;
        public AudioClip jump;
        public AudioClip presentCollect;
        public AudioClip bonusItemCollect;
        public AudioClip playerFinished;
    }

    public SoundEffectCollection sfxCollection;

    public AudioMixerGroup sfxMixerGroup;

    Dictionary<string, AudioSource> audioSources;

    void Start()
    {
        audioSources = new Dictionary<string, AudioSource>();

        // Heart
        if (sfxCollection.heartCollect != null) { AddAudioSourceToDictionary("HEART", sfxCollection.heartCollect); }
        if (sfxCollection.santaHat != null) { AddAudioSourceToDictionary("SANTA", sfxCollection.santaHat); }
        if (sfxCollection.itemCollect != null) { AddAudioSourceToDictionary("ITEM", sfxCollection.itemCollect); }
        if (sfxCollection.playerHit != null) { AddAudioSourceToDictionary("HIT", sfxCollection.playerHit); }
        // MULTIHIT gets its own source, created with the single hit clip and guarded by it.
        // PlayHitSound swaps in a random clip from playerHitMulti on each call.
        if (sfxCollection.playerHit != null) { AddAudioSourceToDictionary("MULTIHIT", sfxCollection.playerHit); }
        if (sfxCollection.jump != null) { AddAudioSourceToDictionary("JUMP", sfxCollection.jump); }
        if (sfxCollection.presentCollect != null) { AddAudioSourceToDictionary("PRESENT", sfxCollection.presentCollect); }
        if (sfxCollection.bonusItemCollect != null) { AddAudioSourceToDictionary("BONUSITEM", sfxCollection.bonusItemCollect); }
        if (sfxCollection.playerFinished != null) { AddAudioSourceToDictionary("PLAYERFINISHED", sfxCollection.playerFinished); }
    }

    AudioSource AddAudioSourceToDictionary(string key, AudioClip clip)
    {
        var audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        audioSource.clip = clip;

        if (sfxMixerGroup) { audioSource.outputAudioMixerGroup = sfxMixerGroup; }

        // Assigning through the indexer replaces an existing key instead of throwing.
        audioSources[key] = audioSource;
        return audioSource;
    }

    void PlaySoundEffect(string key, bool reverse = false)
    {
        AudioSource source;
        if (audioSources.TryGetValue(key, out source))
        {
            source.Stop();
            // Reverse play sets pitch to -1 and starts 0.05 seconds before the clip's end, since a
            // negative pitch plays backward from the current time toward the start.
            source.pitch = reverse ? -1 : 1;
            source.time = reverse ? source.clip.length - 0.05f : 0;
            source.Play();
        }
    }

    void PlayMultiSoundEffect(string key, AudioClip[] clips)
    {
        AudioSource source;
        if (audioSources.TryGetValue(key, out source))
        {
            // An empty array keeps whatever clip the source last had, starting with playerHit.
            if (clips.Length > 0) { source.clip = clips[Random.Range(0, clips.Length)]; }
            source.Stop();
            source.Play();
        }
    }
    public void PlayHeartCollectSound()
    {
        PlaySoundEffect("HEART");
    }

    public void PlaySantaHatSound()
    {
        PlaySoundEffect("SANTA");
    }
    public void PlaySantaHatSoundReverse()
    {
        PlaySoundEffect("SANTA", true);
    }

    public void PlayItemCollectSound()
    {
        PlaySoundEffect("ITEM");
    }

    public void PlayPresentCollectSound()
    {
        PlaySoundEffect("PRESENT");
    }

    public void PlayHitSound()
    {
        PlayMultiSoundEffect("MULTIHIT", sfxCollection.playerHitMulti);
    }

    public void PlayJumpSound()
    {
        PlaySoundEffect("JUMP");
    }

    public void PlayBonusItemSound()
    {
        PlaySoundEffect("BONUSITEM");
    }
    public void PlayPlayerFinishedSound()
    {
        PlaySoundEffect("PLAYERFINISHED");
    }
}
