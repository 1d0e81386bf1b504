/*
 * Designer asset that holds the level JSON files, the level images paired with them by index, the
 * chef saying texts, and the grading weights and star thresholds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BiscuitDecoratorGameInfo", 
    menuName = "ScriptableObjects/Games/Biscuit Decorator Game Info")]
public class BiscuitDecoratorGameInfo : ScriptableObject
{
    
    public string userBiscuitsPath;
    /// <summary>
    /// The length of this array also caps how many levels can be unlocked.
    /// </summary>
    public TextAsset[] gameLevels;
    public Sprite[] gameLevelImages;
    
    [Header("Chef Sayings")]
    public string NO_HINT_USED;
    public string PERFECT_FROSTING, INCORRECT_FROSTING;
    public string PERFECT_ICING, INCORRECT_ICING, FORGOT_ICING_OUTLINE;
    public string PERFECT_SPRINKLES, NO_SPRINKLES, LESS_SPRINKLES, MORE_SPRINKLES;
    public string TIME_SAYING;
    
    [Header("Game Config")]
    public int initiallyUnlockedLevels = 1;
    public float minPlaceableDistance = 1;
    public float pointsPerCloseSprinkle = 0.5f;
    public float pointsPerCorrectSprinkleType = 0.5f;
    public float pointsPerMissingSprinkle = -0.25f;
    public float pointsPerToggle = 1;
    /// <summary>
    /// Thresholds are fractions of the maximum possible score; a level must reach at least each
    /// value to earn that many stars.
    /// </summary>
    [Range(0, 1)] public float minPointForOneStar = 0.1f;
    [Range(0, 1)] public float minPointForTwoStar = 0.5f;
    [Range(0, 1)] public float minPointForThreeStar = 0.8f;
}
