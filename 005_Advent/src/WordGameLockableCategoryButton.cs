/*
 * Locks a category button by greying its thumbnail and disabling it, then shows either a lock
 * message or a lock sprite depending on which lock method is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordGameLockableCategoryButton : MonoBehaviour
{
    public Image thumb;
    public Material greyscaleMaterial;
    public Button button;
    public GameObject lockSprite;
    public GameObject lockMessage;
    public GameObject buttonSprite;


    private void Start()
    {
        int currentDay = Advent.Core.DateModel.instance.CurrentCalendarDay;
        bool lockedDueToIAP = Advent.Core.AccessControl.FullCalendarExperienceUnlocked();
    }

    public void LockButton()
    {
        thumb.material = greyscaleMaterial;
        // Dims the thumbnail to 70% brightness at full opacity on top of the greyscale material.
        thumb.color = new Color(0.7f, 0.7f, 0.7f, 1);
        button.interactable = false;
        buttonSprite.SetActive(false);
    }

    public void LockButtonForPaidUsers()
    {
        LockButton();
        lockMessage.SetActive(true);
    }

    public void LockButtonForFreeUsers()
    {
        LockButton();
        lockSprite.SetActive(true);
    }
}
