/*
 * Stores one charge bonus as an editor-created asset: its icon, sound, cost rule, granted bonus,
 * strength and charge targets.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "3Match/AdvancedChargeBonus")]
public class AdvancedChargeBonus : ScriptableObject
{
        public Sprite icon;
        public AudioClip sfx;
        public AdvancedChargeBonusCostRule AdvancedChargeBonus_costRule;
	    public Bonus myBonus;
        public int strength;
        public int targetTotal;
        /// <summary>
        /// Both per-color arrays start with seven slots.
        /// </summary>
        public int[] targetCostByGemColor = new int[7];
        public bool[] allowedGemColors = new bool[7];
	
	public enum AdvancedChargeBonusCostRule{and, or};
}
