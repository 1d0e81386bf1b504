/*
 * A debug readout that rebuilds its text every frame from
 * SkiGameController.instance.difficultyManager. It shows current and minimum rank as percentages
 * of the maximum, the time-based multiplier, the item counters and the speed adjustments. Start
 * deactivates the object, so it only updates once something else activates it.
 */
using TMPro;
using UnityEngine;

public class DynamicDifficultyUI : MonoBehaviour
{
    #region Variables
    TMP_Text text;
    #endregion
    #region Unity Lifecycle Methods
    private void Awake()
    {
        // Initialize components
        text = GetComponent<TMP_Text>();
    }
    /// <summary>
    /// Awake has already cached the text component by the time the object hides itself.
    /// </summary>
    void Start()
    {
        // Start all toggled off
        gameObject.SetActive(false);
    }
    void Update()
    {
        // Define difficulty manager for easier typing
        SkiGameDifficultyManager m = SkiGameController.instance.difficultyManager;

        // Update the text elements
        text.text =
            string.Format("CurRank: {0:F2}% (Tier {1}/3)\n", (m.currentDifficultyLevel / m.maxDifficultyLevel) * 100, SkiGameController.instance.GetDifficultyTier() + 1) +
            string.Format("MinRank: {0:F2}%\n", (m.minimumDifficultyLevel / m.maxDifficultyLevel) * 100) +
            string.Format("Rank Up: {0:F2}x (+{1}x in {2:F2})\n", m.GetTimeBasedDifficultyMultiplier(), m.timeBasedRateIncreaseAmount, m.runTimeInterval - m.runTime) +
            string.Format("Items Collected: {0} / {1}\n", m.itemsCollected, m.itemsCollectionInterval) +
            ((m.advanceItemCounterWhileInvincible || (!SkiGameController.instance.player.IsWearingSantaHat)) ?
                string.Format("Next Item: {0} ({1})", m.itemTable[(m.currentItemReplacement + m.storedItemReplacements) % m.itemTable.Length], m.storedItemReplacements) :
                "Item Counter DISABLED") + "\n" +
            string.Format("Scroll Speed: {0:F2}\n", m.GetScrollSpeed()) +
            string.Format("Player Speed: +{0:F2}\n", m.GetMoveSpeedAdjustment()) +
            string.Format("Jump Extension: +{0:F2}\n", m.GetJumpDurationIncrease()
        );
    }
    #endregion
}
