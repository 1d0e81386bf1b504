/*
 * Randomizes every cycling decoration listed by the data manager and records each new state there.
 * The first shuffle asks for confirmation through a modal; once that is confirmed, later shuffles
 * apply straight away.
 */
using Advent;
using Advent.Core;
using UnityEngine;

/// <summary>
/// Randomizes the chosen easter eggs that exist on the current scene
/// </summary>
public class RandomDecor : MonoBehaviour
{
    [SerializeField]
    protected InteractiveObjectDataManager dataManager;

    [SerializeField]
    private ConfirmModal confirmModal;

    [SerializeField]
    private bool skipModal;

    public void ConfirmShuffle()
    {
        if (!skipModal)
        {
            // Cancelling passes an empty action, so the decorations and skipModal stay as they
            // were.
            this.confirmModal.SetupModal(UpdateEEs, () => { });
            this.confirmModal.showModal();
            if (this.defaultClickSound != null)
            {
                Advent.Core.MusicPlayer.instance.sfxPlayer.PlayOneShot(this.defaultClickSound);
            }
        }
        else
        {
            UpdateEEs();
        }
    }

    public void ApplyRandomDecorations()
    {
        foreach (var cycle in dataManager.Cycles)
        {
            // A cycle with both components uses only EasterEggCycle, and one with neither is
            // skipped without a state update.
            if (cycle.GetComponent<EasterEggCycle>())
            {
                dataManager.StateUpdate(cycle.name, cycle.GetComponent<EasterEggCycle>().applyRandom());
            }
            else if (cycle.GetComponent<EasterEggCycleMultiple>())
            {
                dataManager.StateUpdate(cycle.name, cycle.GetComponent<EasterEggCycleMultiple>().applyRandom());
            }
        }

        if (this.mySound != null)
        {
            Advent.Core.MusicPlayer.instance.sfxPlayer.PlayOneShot(this.mySound);
        }
    }

    /// <summary>
    /// Gets called when left, apply random
    /// </summary>
    private void UpdateEEs()
    {
        this.ApplyRandomDecorations();
        // Set only after a confirmed shuffle, so the modal keeps appearing until the first
        // confirmation.
        this.skipModal = true;
    }

    public AudioClip mySound;
    public AudioClip defaultClickSound;
}
