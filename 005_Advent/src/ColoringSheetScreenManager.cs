/*
 * Switches between the gallery and workshop screens. Start opens the gallery, which releases any
 * fetched sheet texture and refreshes the gallery buttons. Opening the workshop loads the chosen
 * sheet before the screen is shown. SelectOnDisplayColoringSheet switches on only the display
 * toggle of the button matching the file name and stores that name.
 */
using UnityEngine;

public class ColoringSheetScreenManager : MonoBehaviour
{
	public GameObject galleryScreen;
	public GameObject workshopScreen;
	public ColoringSheetInteractionManager coloringSheetInteractionManager;

	public ColoringSheetGalleryButton[] galleryButtons;

	// Start is called before the first frame update
	void Start()
	{
		GoToGalleryScreen();
	}

	public void GoToGalleryScreen()
	{
		coloringSheetInteractionManager.ReleaseFetchedTexture();

		foreach (var button in galleryButtons)
			button.RefreshDisplay();

		galleryScreen.SetActive(true);
		workshopScreen.SetActive(false);
	}

	public void GoToWorkshopScreen(int sheetIndex)
	{
		coloringSheetInteractionManager.LoadColoringSheet(sheetIndex);

		galleryScreen.SetActive(false);
		workshopScreen.SetActive(true);
	}

	public void SelectOnDisplayColoringSheet(string fileName)
	{
		foreach (var galleryButton in galleryButtons)
			galleryButton.ToggleDisplayButton(galleryButton.sheetFileName == fileName);

		ColoringSheetStorageManager.SetColoringSheetOnDisplayGalleryFileName(fileName);
	}
}
