using UnityEngine;

public class BuilderLeftTrayFiller : MonoBehaviour
{
	public BuilderInteractionManager interactionManager;

	[Header("Left Menu")]
	public RectTransform layoutParent;
	public BuilderCategoryButton categoryButtonPrefab;

	[NonReorderable] public BuilderTrayHandler.CategoryButtonInfo[] categoryButtonInfos;

	[Header("Item Menus")]
	public RectTransform itemMenuParent;
	public GameObject itemMenuPrefab;

	// The interaction manager raises its initialization event on Start, before it fills the trays.
	void Awake()
	{
		interactionManager.OnInitializationEvent.AddListener(CreateLeftMenus);
	}

	public virtual void CreateLeftMenus()
	{
		//Destroy all existing children so we can easily backtrack if tileset is changed before saving off changes.
		HelperChildren.DestroyAllChildren(layoutParent.transform);

		//Create the category (left column) radio buttons and groups
		interactionManager.trayHandler.menuTrays = new BuilderTrayHandler.BuilderMenuTray[categoryButtonInfos.Length];
		// Each listener captures its own info, because foreach variables are scoped to each
		// iteration in C# 5 and later.
		foreach (var info in categoryButtonInfos)
		{
			BuilderCategoryButton categButton = Instantiate(categoryButtonPrefab, layoutParent);
			categButton.icon.sprite = info.iconSprite;
			categButton.gameObject.name = "CAT_" + info.categoryName;
			categButton.frame.onClick.RemoveAllListeners();
			categButton.frame.onClick.AddListener(() => interactionManager.ChangeTray(info.categoryName));
			info.categoryButtonInstance = categButton;
		}

		//Create item scrolling menus
		for (int i = 0; i < categoryButtonInfos.Length; ++i)
		{
			var currCatInfo = categoryButtonInfos[i];

			//Create menu object for specified tray with proper size and name
			GameObject newItemsMenu = Instantiate(itemMenuPrefab, itemMenuParent);

			//Register created menu with interaction manager
			interactionManager.trayHandler.menuTrays[i] = new BuilderTrayHandler.BuilderMenuTray
			{
				name = currCatInfo.categoryName,
				menuObject = newItemsMenu,
				categoryInfo = currCatInfo,
			};

			newItemsMenu.transform.localScale = layoutParent.localScale;
			// Each menu gets the layout's scale and an anchor chosen per platform, so it lines up
			// with the category column.
			newItemsMenu.GetComponent<RectTransform>().anchoredPosition = BuilderMenuScalePerPlatform.GetItemMenuAnchorPosition();
			newItemsMenu.name = currCatInfo.categoryName + "Menu";

			// Disable current menu objects
			newItemsMenu.SetActive(false);
		}
	}

	/// <summary>
	/// Called by the onboard manager, when an event has triggered
	/// and we need to manage the onboard process
	/// </summary>
	/// <param name="show"></param>
	public void DisplayOnboardDemo(bool show)
	{
		// Throws if CreateLeftMenus has not run or no categories are configured.
		interactionManager.trayHandler.menuTrays[0].menuObject.SetActive(show);
	}
}
