/*
 * Shows a numbered TriPeaks background sprite on a SpriteRenderer and keeps the chosen index in
 * PlayerPrefs under backgroundKey. Awake applies the stored choice before the first frame. Start
 * applies it again with defaultBackground as the fallback and connects the optional dropdown,
 * whose changes are saved and applied through ChangeBackground.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//////////////////////////////////
// Handles background selection
//////////////////////////////////
public class SolitaireBackgroundSelector : MonoBehaviour
{
    public SpriteRenderer background;
    public Dropdown dropDown;
    public int defaultBackground = 0;
    public string backgroundKey = "solitaireBackground";
    void Awake()
    {
        SetBackground(0);
    }

    void Start()
    {
        ///////////////////////////
        // Get current background
        ///////////////////////////
        int backgroundIndex = PlayerPrefs.GetInt(backgroundKey, defaultBackground);
        
        ///////////////////////////
        // Set the background
        ///////////////////////////
        SetBackground(backgroundIndex);

        /////////////////////////////////
        // Connect to the drop down
        /////////////////////////////////
        if (dropDown != null)
        {
            dropDown.onValueChanged.AddListener(ChangeBackground) ;
            // Unity's Dropdown raises onValueChanged when its value changes, so setting it after
            // the listener is added can call ChangeBackground and re-save the same stored index.
            dropDown.value = PlayerPrefs.GetInt(backgroundKey, defaultBackground);
        }
    }

    public void ChangeBackground(int backgroundIndex = 0)
    {
        PlayerPrefs.SetInt(backgroundKey, backgroundIndex);
        SetBackground(backgroundIndex);
    }

    public void SetBackground(int backgroundIndexOverride = 0)
    {
        ///////////////////////////
        // Get current background
        ///////////////////////////
        int backgroundIndex = backgroundIndexOverride;

        // Zero doubles as "use the stored value", so a request for the first background reads
        // PlayerPrefs instead, with 0 (not defaultBackground) as the fallback; after
        // ChangeBackground(0) has stored 0, this still loads bg1.
        if (backgroundIndexOverride == 0)
        {
            backgroundIndex = PlayerPrefs.GetInt(backgroundKey, 0);
        }
        
        // Indices are zero-based but resource names start at 1: index 2 loads Images/TriPeaks/bg3.
        Sprite backgroundSprite = Resources.Load<Sprite>(string.Format("Images/TriPeaks/bg{0}", backgroundIndex+1));
        
        // A missing resource leaves the current sprite in place.
        if (backgroundSprite != null)
        {
            background.sprite = backgroundSprite;
        }
    }
}
