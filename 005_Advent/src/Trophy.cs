/*
 * Shows the trophy image opaque, with its optional sparkles on, once the ski game achievement
 * count reaches the threshold, and otherwise uses the hidden color with the sparkles off.
 */
using UnityEngine;
using UnityEngine.UI;

public class Trophy : PresentCollectedIndicator
{
    public ParticleSystem sparkles;
    public int achievementCountThreshold;

    public override void UpdateState()
    {
        if (sprite == null)
        {
            sprite = GetComponent<Image>();
        }

        bool hasAchievementCount = SkiGameAchievementAnalyzer.GetNumberOfAchievements() >= achievementCountThreshold;

        sprite.color = hasAchievementCount ? opaqueColor : hiddenColor;

        if (sparkles)
        {
            sparkles.gameObject.SetActive(hasAchievementCount);
        }
    }
}
