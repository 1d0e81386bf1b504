/*
 * Tracks an abstract difficulty from 0 to maxDifficultyLevel and maps its normalized form through
 * animation curves into scroll speed, player speed and jump duration. Difficulty rises over time,
 * on item pickups and on jumps. A floor, minimumDifficultyLevel, only grows until reset. Obstacle
 * hits lower current difficulty, but never below that floor. Pickups are also counted, storing one
 * replacement item every itemsCollectionInterval pickups, to be handed out from itemTable.
 */
using UnityEngine;

public class SkiGameDifficultyManager : MonoBehaviour {

    public float currentDifficultyLevel;
    public float minimumDifficultyLevel;
    public float maxDifficultyLevel = 100f;
    [Header("Update")]
    public float currentDifficultyLevelIncreaseOverTime;
    public float minimumDifficultyLevelIncreaseOverTime; 

    // Decrease Difficulty on Obstacle Collision 
    public float[] decreaseDifficultyByHealthTable;

	public float runTime;
	public float timeBasedRateIncrease;
	public float runTimeInterval;
	public float timeBasedRateIncreaseAmount;

    public float currentDifficultyIncreaseOnJump;
    public float minimumDifficultyIncreaseOnJump;

	// Difficuly Increase Based on Collected Items
	[Header("Items")]
	public bool advanceItemCounterWhileInvincible;

	public int itemsCollected;
	public int itemsCollectionInterval;
	public int currentItemReplacement;
	public int storedItemReplacements;

	public string[] itemTable;

    // Translation between abstract system and Actual/ Practical/ User  Experience Speed 
    [Header("Effects")]
    public AnimationCurve scrollSpeedCurve;
    public AnimationCurve playerSpeedCurve;
    public AnimationCurve jumpDurationCurve;

	public void ResetDifficulty() {
		currentDifficultyLevel = minimumDifficultyLevel = 0;
		itemsCollected = currentItemReplacement = storedItemReplacements = 0;
		runTime = timeBasedRateIncrease = 0;
	}

	public void UpdateDifficultySystem() {
		// Both increases scale with frame time and a multiplier that grows by
		// timeBasedRateIncreaseAmount every runTimeInterval seconds; e.g. with interval 10 and
		// amount 0.5, after 20 s the multiplier is 2.
		IncreaseDifficulty(currentDifficultyLevelIncreaseOverTime * (Time.deltaTime * GetTimeBasedDifficultyMultiplier()),
		minimumDifficultyLevelIncreaseOverTime * (Time.deltaTime * GetTimeBasedDifficultyMultiplier()));

		// Track the rate at which difficulty is to be applied: Time multiplier
		runTime += Time.deltaTime;

		// The loop keeps the remainder, so one long frame can add several steps.
		while(runTime > runTimeInterval) {
			timeBasedRateIncrease += timeBasedRateIncreaseAmount;
			runTime -= runTimeInterval;
		}
	}

    // Difficulty Level Parameter Conversions
	public void IncreaseDifficulty(float currentLevelIncrease, float minimumLevelIncrease) {
		// Negative amounts are ignored. The floor rises first and current is then clamped up to
		// it, so current 10 with floor 8 raised by 5 becomes 13.
		currentLevelIncrease = Mathf.Max(currentLevelIncrease, 0);
		minimumLevelIncrease = Mathf.Max(minimumLevelIncrease, 0);

		minimumDifficultyLevel = Mathf.Clamp(
			minimumDifficultyLevel + minimumLevelIncrease,
			0f, maxDifficultyLevel);

		currentDifficultyLevel = Mathf.Clamp(
			currentDifficultyLevel + currentLevelIncrease, 
			minimumDifficultyLevel, maxDifficultyLevel);
	}

	public float GetTimeBasedDifficultyMultiplier() {
		return Mathf.Max(1, 1 + timeBasedRateIncrease); 
	}

    // Decrease Difficulty Level
	public void DecreaseCurrentDifficultyByHealth(int remainingHealth) {
		// Remaining health indexes the table and is clamped into range; e.g. with a three-entry
		// table, health 5 uses the last entry.
		if(decreaseDifficultyByHealthTable == null || decreaseDifficultyByHealthTable.Length == 0) {
			return;
		}
		if(remainingHealth < 0) {
			remainingHealth = 0;
		}
		if(remainingHealth >= decreaseDifficultyByHealthTable.Length) {
			remainingHealth = decreaseDifficultyByHealthTable.Length - 1;
		}

		DecreaseCurrentDifficulty(decreaseDifficultyByHealthTable[remainingHealth]);
	}

	public void DecreaseCurrentDifficulty(float amount) {
		amount = Mathf.Max(amount, 0);
		currentDifficultyLevel = Mathf.Max(currentDifficultyLevel - amount, minimumDifficultyLevel);
	}

    /// Increase Difficulty Level Based on Items.
	public void CollectItem() {
		if(itemsCollectionInterval <= 0) {
			return;
		}
		// While the Santa hat is worn, pickups are not counted unless
		// advanceItemCounterWhileInvincible is set.
		if(!advanceItemCounterWhileInvincible && SkiGameController.instance.player.IsWearingSantaHat) {
			return;
		}
		itemsCollected++;
        // Each full interval stores one replacement; e.g. with interval 5, the fifth pickup stores
        // one and resets the counter to 0.
        while (itemsCollected >= itemsCollectionInterval) {
            storedItemReplacements++;
            itemsCollected -= itemsCollectionInterval;
        }
	}

	/// <summary>
	/// Returns null when nothing is stored; otherwise hands out itemTable entries in order,
	/// wrapping back to the first after the last.
	/// </summary>
	public string GetNextItemReplacement() {
		if(storedItemReplacements <= 0) {
			return null;
		}

		string ret = itemTable[currentItemReplacement];
		storedItemReplacements--;
		currentItemReplacement = (currentItemReplacement + 1) % itemTable.Length;
		return ret;
	}

	public float GetNormalizedDifficultyLevel() {
		return Mathf.Clamp01(currentDifficultyLevel / maxDifficultyLevel);
	}

	public float GetScrollSpeed() {
		return scrollSpeedCurve.Evaluate(GetNormalizedDifficultyLevel());
	}

	public float GetMoveSpeedAdjustment() {
		return playerSpeedCurve.Evaluate(GetNormalizedDifficultyLevel());
	}

	public float GetJumpDurationIncrease() {
		return jumpDurationCurve.Evaluate(GetNormalizedDifficultyLevel());
	}

	public void DifficultyIncreaseOnJump(){
		IncreaseDifficulty(currentDifficultyIncreaseOnJump, minimumDifficultyIncreaseOnJump);
	}
}
