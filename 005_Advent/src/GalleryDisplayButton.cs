/*
 * Shows whether one gallery entry is the one on display. It compares the PlayerPrefs string stored
 * under the builder's display key with this entry's filename, and can store that filename as the
 * new value.
 */
using UnityEngine;
using UnityEngine.UI;

public class GalleryDisplayButton : MonoBehaviour
{
    [SerializeField]
    private GameObject OnDisplayButton;
    [SerializeField]
    private GameObject NotOnDisplayButton;
    [SerializeField]
    private string filename;
    [SerializeField]
    private BuilderSpecificInfo builderInfo;

    private void Start()
    {
        // When the key is missing, neither branch runs, so both button objects keep whatever
        // active state the scene gave them.
        if (PlayerPrefs.HasKey(builderInfo.builderDisplayKey) && PlayerPrefs.GetString(builderInfo.builderDisplayKey) == filename)
        {
            // The stored value already equals filename here, so nothing is written back.
            OnDisplayActive(false);
        }
        else if (PlayerPrefs.HasKey(builderInfo.builderDisplayKey) && PlayerPrefs.GetString(builderInfo.builderDisplayKey) != filename)
        { 
            OnDisplayInactive();
        }
    }


    public void OnDisplayActive(bool setValue)
    {
        OnDisplayButton.SetActive(true);
        NotOnDisplayButton.SetActive(false);

        if (setValue)
        {
            PlayerPrefs.SetString(builderInfo.builderDisplayKey, filename);

        }
    }

    public void OnDisplayInactive()
    {
        OnDisplayButton.SetActive(false);
        NotOnDisplayButton.SetActive(true);
    }
}
