/*
 * Shows either the on-display marker or the display button for one gallery item, depending on
 * whether the saved PlayerPrefs key holds this item's filename. Choosing the item writes its
 * filename under that key.
 */
using UnityEngine;

public class GalleryDisplayButtonBuilder : MonoBehaviour
{
    [SerializeField] private GameObject OnDisplayButton;
    [SerializeField] private GameObject DisplayButton;

    [SerializeField] private string filename;

    public string OnDisplayPlayerPrefKey = "SnowflakeOnDisplay";

    private void Start()
    {
        // With no key saved yet, neither button is touched, so both keep their scene state.
        if (PlayerPrefs.HasKey(OnDisplayPlayerPrefKey))
        {
            if (PlayerPrefs.GetString(OnDisplayPlayerPrefKey) == filename)
            {
                // Passes false because the key already holds this filename, so writing it again is
                // skipped.
                OnDisplayActive(false);
            }
            else
            {
                OnDisplayInactive();
            }
        }
    }

    public void OnDisplayActive(bool setValue)
    {
        OnDisplayButton.SetActive(true);
        DisplayButton.SetActive(false);

        if (setValue)
        {
            PlayerPrefs.SetString(OnDisplayPlayerPrefKey, filename);
        }
    }

    public void OnDisplayInactive()
    {
        OnDisplayButton.SetActive(false);
        DisplayButton.SetActive(true);
    }
}
