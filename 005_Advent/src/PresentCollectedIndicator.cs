/*
 * Colors an Image opaque or hidden depending on whether the saved present at presentIndex has been
 * collected. The Image is cached on the first call. It refreshes only when UpdateState is called,
 * which subclasses may override.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

public class PresentCollectedIndicator : MonoBehaviour
{
    public Color hiddenColor;
    public Color opaqueColor;
    

    protected Image sprite;

    [SerializeField]
    private int presentIndex = 0;

    public virtual void UpdateState()
    {
        if (sprite == null)
        {
            sprite = GetComponent<Image>();
        }
        // presentIndex must lie within uniquePresentsCollected.
        sprite.color = SkiGameSaveDataController.saveData.uniquePresentsCollected[presentIndex] ? opaqueColor : hiddenColor;
    }

    
}
