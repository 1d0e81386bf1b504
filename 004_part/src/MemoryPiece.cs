using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base card: holds the pair index and the matched flag and fades the cover image; FancyMemoryPiece
/// overrides the visuals.
/// </summary>
public class MemoryPiece : MonoBehaviour
{
    public int MemoryPieceIndex { get; set; }   // this variable determines what 2 pictures can match. ANY two MemoryPieces that are created with the same MemoryPieceIndex can be used for one matched pair
    public Image coverImage;
    public Image pieceImage;
    public Button button;
    public bool Matched { get; set; }

    [SerializeField]
    float fadeTime;
    [SerializeField]
    float earlyEndFadeTime;
    GameControl gameControl;

    public GridPosition gridPosition;

    [System.Serializable]
    public struct GridPosition
    {
        public int gridWidth;
        public int gridHeight;
        public int position;
    }

    /// <summary>
    /// Taken in Start, so a click arriving before Start would hit a null gameControl.
    /// </summary>
    public virtual void Start() => gameControl = GameControl.instance;

    public virtual void DestroyPiece() {
        if (gameObject) {
            Destroy(gameObject);
        }
    }
    public void OnClicked()
    {
        // The same card can be sent twice; GameControl treats a repeated card as a reselection.
        if (!Matched && gameControl.AmountSelected < 2)  // if object has NOT been matched and amount selected = 1 (to avoid clicking thrid object)
        {
            // GameControl is told about the click before the reveal starts, so its AmountSelected
            // already counts this card.
            gameControl.setMemoryPieces(this);  // sending gameControl "this" memoryPiece
            RevealPiece();
        }
    }

    public void ResetPiece()
    {
        ResetPieceVisuals();
        Matched = false;
    }

    public virtual void RevealPiece() {
        FadeOut();
    }

    public virtual void HidePiece() {
        FadeIn();
    }

    public virtual void ResetPieceVisuals() {
        ResetPieceAlpha();
    }
    
    public virtual void RevealPieceEarly()
    {
        UnHideMemoryPieceEarly(earlyEndFadeTime);
    }

    private void FadeOut()
	{
        coverImage.CrossFadeAlpha(0, fadeTime, false);
    }

    private void FadeIn()
	{
        coverImage.CrossFadeAlpha(1, fadeTime, false);
    }

    private void ResetPieceAlpha()
    {
        coverImage.CrossFadeAlpha(1, 0, false);
    }

    private void UnHideMemoryPieceEarly(float endFade)
	{
        if (!Matched) // if we didn't get the memory match yet (why bother UNHIDING it if it's already been SEEN)
        {
            // Snaps the cover to opaque first so the fade always starts from fully hidden.
            coverImage.CrossFadeAlpha(1, 0, false); // immediately change alpha to 1
            coverImage.CrossFadeAlpha(0, endFade, false);
        }
    }

    /// <summary>
    /// No-op by default; subclasses add match effects.
    /// </summary>
    public virtual void PlayMatchedAnimation(MemoryPiece piece1, MemoryPiece piece2) {

    }
}
