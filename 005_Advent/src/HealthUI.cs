using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws one box per point of max health, filled up to the current health.
/// </summary>
public class HealthUI : MonoBehaviour
{
    #region Variables
    Player player;
    public Color filledBoxColor;
    public Color emptyBoxColor;
    public RectTransform healthBarGroupParent;
    public Image healthboxTemplate;
    #endregion

    #region Variables
    readonly List<Image> healthboxes = new List<Image>();
    #endregion

    #region Unity Lifecylce Methods
    // Awake is called on object instantiation
    void Awake()
    {
        player = FindObjectOfType<Player>();

        // Spawn n healthboxes so that there are enough to display the player's health
        for (int i = 0; i < player.maxHealth; i++)
        {
            // Spawn a health box
            Image box = Instantiate(healthboxTemplate, healthBarGroupParent); // Spawn a healthbox (inactive)
            box.gameObject.SetActive(true);
            healthboxes.Add(box); // Add it to the list
        }
        healthboxTemplate.gameObject.SetActive(false); // Deactivate the template
    }

    // Update is called once per frame
    void Update()
    {
        // For each healthbox, show the filled or empty color based on whether or not it's below the player's current health
        for (int i = 0; i < healthboxes.Count; i++)
        {
            // With health 2 of 3, boxes 0 and 1 are filled and box 2 is empty.
            healthboxes[i].color = (i < player.health) ? filledBoxColor : emptyBoxColor;
        }
    }
    #endregion
}
