/*
 * Plays its clip through the shared SFX player whenever "onPrenavigation" is dispatched. The
 * listener is registered in Awake and removed in OnDestroy, so a destroyed object is no longer
 * called.
 */
using Advent.Core;
using UnityEngine;

public class LoadingSFX : MonoBehaviour
{
    [SerializeField] private AudioClip sfx;

    // Use this for initialization
    void Awake()
    {
        EventManager.instance.AddEventListener("onPrenavigation", PlaySFX);
    }

    private void PlaySFX(object e)
    {
        SFXPlayer.instance.PlayOneShot(sfx);
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener("onPrenavigation", PlaySFX);
    }
}
