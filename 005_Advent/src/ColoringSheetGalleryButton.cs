/*
 * Drives one gallery tile. It shows the sheet's sprite from storage, marks whether this sheet is
 * the one on display, and passes its two button clicks to the screen manager. A sprite that
 * storage reports as user-made is owned by this tile, and it is destroyed along with its texture
 * on refresh or destroy. Other sprites are left alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColoringSheetGalleryButton : MonoBehaviour
{
    public Button workshopButton;
    public Button displayButton;
    public ColoringSheetScreenManager screenManager;
    public Image galleryImage;
    public int sheetIndex;
    public string sheetFileName;

    public Image displayButtonImage;
    public Sprite onDisplaySprite;
    public Sprite notOnDisplaySprite;

    /// <summary>
    /// Set by GetGallerySprite; tells ReleasePreviousDisplay whether the current sprite and texture
    /// must be destroyed here.
    /// </summary>
    bool hasLoadedUserMadeSprite = false;

    private void Start()
    {
        RefreshDisplay();
        workshopButton.onClick.AddListener(() =>
        {
            screenManager.GoToWorkshopScreen(sheetIndex);
        });

        displayButton.onClick.AddListener(() =>
        {
            ClickOnDisplayButton();
        });
    }

    void OnDestroy()
    {
        ReleasePreviousDisplay();
    }

    void ReleasePreviousDisplay()
    {
        if(galleryImage.sprite != null && hasLoadedUserMadeSprite)
        {
            Destroy(galleryImage.sprite.texture);
            Destroy(galleryImage.sprite);
        }
    }

    public void RefreshDisplay()
    {
        // Frees the previous user-made sprite before replacing it, so repeated refreshes do not
        // leave textures behind.
        ReleasePreviousDisplay();
        galleryImage.sprite = ColoringSheetStorageManager.GetGallerySprite(sheetFileName, out hasLoadedUserMadeSprite);

        string coloringSheetOnDisplayGalleryFileName = ColoringSheetStorageManager.GetColoringSheetOnDisplayGalleryFileName();
        ToggleDisplayButton(coloringSheetOnDisplayGalleryFileName == sheetFileName);
    }

    public void ClickOnDisplayButton()
    {
        screenManager.SelectOnDisplayColoringSheet(sheetFileName);
    }

    public void ToggleDisplayButton(bool toggle)
    {
        this.displayButtonImage.sprite = toggle ? onDisplaySprite : notOnDisplaySprite;
    }
}
