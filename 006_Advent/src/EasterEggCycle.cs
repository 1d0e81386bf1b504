/*
 * Cycles a SpriteRenderer through a list of decor sprites, either stepping to the next one with an
 * optional sound, setting a given index, or picking a random index; each call returns the index it
 * applied.
 */
using Advent.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EasterEggCycle : MonoBehaviour, IAdventEECycle
{

    private SpriteRenderer mySpriteRenderer;
    public List<Sprite> decorOptions;

    public AudioClip mySound;

    [HideInInspector]
    public int currentSelectedOption = 0;

    void Awake()
    {
        mySpriteRenderer = GetComponent<SpriteRenderer>();
    }

    public int cycleDecor()
    {
        // The index wraps to 0 after the last sprite: with three sprites, a call at index 2 moves
        // to 3, which is past Count - 1, so it becomes 0.
        currentSelectedOption++;
        if (mySound != null)
        {
            SFXPlayer.instance.PlaySFXInterruptable(mySound, null);
        }
        if (currentSelectedOption > decorOptions.Count - 1)
        {
            currentSelectedOption = 0;
        }
        mySpriteRenderer.sprite = decorOptions[currentSelectedOption];
        return currentSelectedOption;
    }

    public void applyCurrentState(int apply)
    {
        // Expects an index within decorOptions; the index is stored so the next cycleDecor call
        // continues from it.
        currentSelectedOption = apply;
        mySpriteRenderer.sprite = decorOptions[apply];
    }

    public int applyRandom()
    {
        // The integer Range excludes its upper bound, so the result lies in 0 to Count - 1.
        int randomNumber = UnityEngine.Random.Range(0, decorOptions.Count);
        applyCurrentState(randomNumber);
        return randomNumber;
    }

}
