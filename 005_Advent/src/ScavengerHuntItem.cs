/*
 * A day tile in the hunt list that shows one of three states: locked, unlocked but not found, or
 * found. Each state method sets the sprite, the day and "find me" labels, and whether the button
 * can be clicked. ScavengerHuntModal collects tiles including inactive ones, so a state method can
 * run before Awake. That is why each state method fetches the Image and Button itself when they
 * are missing.
 */
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is attatched to the items in the Scavenger Hunt Modal
///
/// When the item is clicked the comic for its day is opened
/// </summary>
public class ScavengerHuntItem : MonoBehaviour
{
    [SerializeField]
    private int day;
    [SerializeField]
    private TextMeshProUGUI dayText;
    [SerializeField]
    private TextMeshProUGUI findMeText;
    
    [SerializeField]
    private Sprite lockedImage;
    [SerializeField]
    private Sprite unlockedImage;
    [SerializeField]
    private Sprite foundImage;

    private Image image;
    private Button button;

    /// <summary>
    /// Read by ScavengerHuntModal to pick the state: tiles beyond the current calendar day are
    /// locked, and day 1 maps to found index 0.
    /// </summary>
    public int Day => day;
    

    void Awake()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();

        button.onClick.AddListener(() =>
        {
            // The day is sent boxed as an int, which matches the type check in
            // ScavengerHuntComicModal.OnOpenComic.
            EventManager.instance.DispatchEvent(ScavengerHuntComicModal.OPEN_SCAVENGER_HUNT_COMIC, day);
        });

        dayText.text = day.ToString();
    }

    public void Locked()
    {
        // Fetched here as well because this can run before Awake on an inactive tile.
        if(!image)
        {
            image = GetComponent<Image>();
        }

        if(!button)
        {
            button = GetComponent<Button>();
        }

        image.sprite = lockedImage;
        dayText.gameObject.SetActive(true);
        findMeText.gameObject.SetActive(false);
        // A locked tile shows its number but cannot be clicked.
        button.interactable = false;
    }

    public void Unlocked()
    {
        if(!image)
        {
            image = GetComponent<Image>();
        }

        if(!button)
        {
            button = GetComponent<Button>();
        }

        image.sprite = unlockedImage;
        dayText.gameObject.SetActive(true);
        // The "find me" hint appears only on days that are open but not yet found.
        findMeText.gameObject.SetActive(true);
        button.interactable = true;
    }

    public void Found()
    {
        if(!image)
        {
            image = GetComponent<Image>();
        }

        if(!button)
        {
            button = GetComponent<Button>();
        }

        image.sprite = foundImage;
        // A found tile hides both labels but stays clickable so the comic can be reopened.
        dayText.gameObject.SetActive(false);
        findMeText.gameObject.SetActive(false);
        button.interactable = true;
    }
}
