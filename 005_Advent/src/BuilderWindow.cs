/*
 * Picks the day or night sprite once at Start from DateModel.instance.isNight().
 */
using UnityEngine;
using Advent.Core;

public class BuilderWindow : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    public Sprite daySprite;
    public Sprite nightSprite;

    // Start is called before the first frame update
    void Start()
    {
        if (!DateModel.instance.isNight())
        {
            spriteRenderer.sprite = daySprite;
        }
        else
        {
            spriteRenderer.sprite = nightSprite;
        }
    }
}
