/*
 * Builds a button for every level in the game manager's data and destroys itself when the hide
 * event is dispatched or HideModal is called. SetGameManager must be called before ShowModal,
 * because building the buttons reads the game manager.
 */
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectModal : MonoBehaviour
{
    public static string HIDE_LEVEL_MODAL_EVENT = "HideLevelSelectModal";

    [SerializeField] private GameObject modalButtonPrefab;
    [SerializeField] private GameObject modalLinePrefab;
    [SerializeField] private GameObject modalButtonParent;

    public Button closeButton;

    BiscuitDecoratorGameManager gameManager;

    bool isMobile;

    private void Awake()
    {
        // Read once in Awake; it decides whether divider lines are added between buttons.
        isMobile = DeviceUtils.isMobile();

        EventManager.instance.AddEventListener(HIDE_LEVEL_MODAL_EVENT, onHideModal);
    }

    private void Prepare()
    {
        // Existing children are cleared first, so repeated ShowModal calls do not duplicate the
        // buttons.
        HelperChildren.DestroyAllChildren(modalButtonParent.transform);

        for (int i = 0; i < gameManager.gameInfo.gameLevels.Length; i++)
        {
            GameObject btnObj = Instantiate(modalButtonPrefab, modalButtonParent.transform);
            btnObj.GetComponent<LevelSelectModalButton>().Setup(i, gameManager);

            // if mobile add a line inbetween each button
            if (isMobile)
            {
                AddModalLine(i);
            }
        }
    }

    // Only used for the mobile modal, shows a line between each button
    private void AddModalLine(int level)
    {
        if (modalLinePrefab == null)
        {
            return;
        }

        // No line follows the last button; e.g. with 5 levels, lines follow buttons 0 to 3 only.
        if (level != gameManager.gameInfo.gameLevels.Length - 1)
        {
            Instantiate(modalLinePrefab, modalButtonParent.transform);
        }
    }

    public void ShowModal()
    {
        Prepare();
        gameObject.SetActive(true);
    }

    void onHideModal(object e)
    {
        HideModal();
    }

    public void HideModal()
    {
        // Destroying the object runs OnDestroy, which unregisters the hide listener.
        Destroy(this.gameObject);
    }

    public void SetGameManager(BiscuitDecoratorGameManager gm)
    {
        gameManager = gm;
    }

    public void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(HIDE_LEVEL_MODAL_EVENT, onHideModal);
    }
}
