using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//////////////////////////////////
// Handles card set selection
//////////////////////////////////
public class SolitaireCardsetSelector : MonoBehaviour
{
    public Dropdown dropDown;
    public SolitaireComponent solitairegame;

    void Start()
    {
        ///////////////////////////////////
        // Connect up to the drop down
        ///////////////////////////////////
        if (dropDown != null && solitairegame != null)
        {
            ///////////////////////////
            // Set default dropdown index to the value we've saved
            ///////////////////////////
            dropDown.value = PlayerPrefs.GetInt("cardset", 0);

            ///////////////////////////
            // Set which method is called when the dropdown value changes.
            ///////////////////////////
            dropDown.onValueChanged.AddListener(ChangeCardSet);
        }
    }

    /// <summary>
    /// Saves the board first so the layout outlives the reload that applies the new card set.
    /// </summary>
    public void ChangeCardSet(int cardsetIndex = 0)
    {
        solitairegame.SaveGameState();

        ///////////////////////////
        // Set the result as a player pref
        ///////////////////////////
        PlayerPrefs.SetInt("cardset", cardsetIndex);

        ///////////////////////////
        // Reload the scene.
        ///////////////////////////
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
