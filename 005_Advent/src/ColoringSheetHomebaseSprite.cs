/*
 * Shows the on-display coloring sheet sprite from storage, or activates a default object when none
 * is returned. On destroy it frees the sprite and its texture only when storage flagged the sprite
 * as user-made.
 */
using UnityEngine;

public class ColoringSheetHomebaseSprite : MonoBehaviour
{
    public SpriteRenderer coloringSheetRenderer;

    public GameObject defaultSpriteGameObject;
    public GameObject coloringSheetGameObject;

    bool isUserMadeSprite;

    Sprite displaySprite;
    public void Start()
    {
        // isUserMadeSprite is filled here, and OnDestroy relies on it to decide whether this
        // component owns the sprite.
        displaySprite = ColoringSheetStorageManager.GetOnDisplaySprite(out isUserMadeSprite, 512, 512, new Vector2(0.5f, 0.5f));
        if(displaySprite != null)
        {           
            coloringSheetRenderer.sprite = displaySprite;
            coloringSheetGameObject.SetActive(true);
            defaultSpriteGameObject.SetActive(false);
        }
        else
        {
            coloringSheetGameObject.SetActive(false);
            defaultSpriteGameObject.SetActive(true);
        }
    }
    
    void OnDestroy()
    {
        if(isUserMadeSprite)
        {
            Destroy(displaySprite.texture);
            Destroy(displaySprite);
        }
    }
}
