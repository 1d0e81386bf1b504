/*
 * Randomises which characters and groups appear by running applyRandom on every picker at Start,
 * then starts the sled sequencer's delayed call. DebugShuffle clears them all, tweens timeout from
 * 1 to 0 over one second, and reshuffles after half a second.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class CharacterLogic : MonoBehaviour {

    public List<PickGameObjectAtRandom> PeanutsCharacters;
    public PickMSGroupAtRandom PeanutsGroups;
    public SledFlashSequencer sleds;
    public float timeout;
    bool UIToggle;

    DOTween timeoutCounter;

    void Start () {
        PickRandomCharacters();
    }

    public void PickRandomCharacters()
    {
        int calendarDay = Advent.Core.DateModel.instance.CurrentCalendarDay;

        foreach (PickGameObjectAtRandom characters in PeanutsCharacters) {
            characters.applyRandom();
        }

        PeanutsGroups.applyRandom();
        sleds.delayCall();
    }

    public void DebugShuffle()
    {
        // Only an exact zero allows a shuffle, and the tween ends on 0, so accepted calls are
        // spaced at least a second apart.
        if (timeout == 0f)
        {
            forceDisableAll();
            timeout = 1f;
            DOTween.To(() => timeout, x => timeout = x, 0f, 1f);
            DOVirtual.DelayedCall(0.5f, PickRandomCharacters);
        }
    }

    void forceDisableAll()
    {
        foreach (PickGameObjectAtRandom characters in PeanutsCharacters)
        {
            characters.Lockout = false;
            characters.DisableAll();
            characters.Lockout = false;
        }
        PeanutsGroups.DisableAll();
    }
}
