using UnityEngine;
using SolitaireEngine;

/// <summary>
/// Determines the bank of card art from different game modes to pass to the solitaire game component.
/// </summary>
public class SolitaireCardDesignSelector : MonoBehaviour {

    /// <summary>
    /// Card art.
    /// </summary>
    [Tooltip("Contains all of the card sprites. There should be 56 sprites in this order: 52 cards(Club,Diamond,Heart,Spade: Ace to King for each), [Sprite 52], Placeholder, Card Back Art, [Sprite 55]).")]
    public Sprite[] cardSprites;

    /// <summary>
    /// Card mobile art.
    /// </summary>
    public Sprite[] cardSpritesMobile;

    /// <summary>
    /// The Card back art.
    /// </summary>
    public Sprite cardBackArt; // applied to both the [Sprite 53] and [Sprite 54] texture

    /// <summary>
    /// Placeholder for the  card art.
    /// </summary>
    public Sprite cardShadowPlaceholder;

    /// <summary>
    /// Loads the card designs for usage.
    /// </summary>
    /// <param name="sprites">List of card sprites.</param>
    /// <param name="spriteIndices">Sprite indices.</param>
    public void LoadCardDesigns(SolitaireComponent solitaireComponent, out Sprite[] sprites, out Cardset spriteIndices) {

        // set based on device
        if(Advent.Core.DeviceUtils.isMobile()) {
            sprites = cardSpritesMobile;
        } else {
            sprites = cardSprites;
        }
        
        // This writes into the serialized array itself, so the change stays on that array for
        // later calls.
        sprites[53] = cardBackArt;
        sprites[54] = cardBackArt;

        // optional override of the placeholder shadow
        if(cardShadowPlaceholder != null)
            sprites[53] = cardShadowPlaceholder;

        spriteIndices = new Cardset();
        spriteIndices.LoadIndices("cardset1");
    }
}
