/*
 * Represents one mahjong tile: its type, grid position and matched flag, drawn by three sprite
 * renderers whose draw order comes from that position. Highlight states are shown through a child
 * tint component found in Awake, so SetHighlight works only after Awake has run. SetPicture also
 * applies the sorting order, so the position should be set before it is called.
 */
using DG.Tweening;
using UnityEngine;

public class MahjongTile : MonoBehaviour
{
    public MahjongTileType id;
    public Vector3Int position;
    public bool isMatched;
    public GameObject Model;
    public Color originalColor;

    [SerializeField] private SpriteRenderer picture;
    [SerializeField] private SpriteRenderer shadow;
    [SerializeField] private SpriteRenderer border;

    private TileHighlightState currentState;

    private Color WHITE = new Color(1f, 1f, 1f, 0.7f);
    private Color GREY = new Color(0f, 0.2f, 0f, 0.4f);
    private Color RED = new Color(0.8f, 0f, 0f, 0.5f);
    private Color HINT = new Color(0.9764f, 0.7323f, 0f, 0.5019f);
    private Color GREEN = new Color(0f, 0.75f, 0f, 0.4f);
    private Color YELLOW = new Color(0.8f, 0.6f, 0.3f, 0.7f);

    public bool GuideOn = false;
    public TileHighlightState GetCurrentState { get { return currentState; } }

    private ApplyColorTint tint;

    private void Awake()
    {
        // The tint is looked up among the children. SetHighlight calls it for every state, so each
        // tile needs one.
        tint = GetComponentInChildren<ApplyColorTint>();
    }

    public void SetPicture(Sprite sprite)
    {

        // Records the model material's color before any tint is applied.
        originalColor = Model.GetComponent<Renderer>().material.color;

        if (sprite != null) picture.sprite = sprite;
        SetSortingOrder();
    }

    public void SetSortingOrder()
    {
        // The y layer outweighs everything else as long as (100 - z*10) + x stays below 1000.
        // Within a layer, a lower z draws on top and x breaks ties. For example, position (2,1,3)
        // gives 1000 + 70 + 2 = 1072.
        int order = position.y * 1000 + (100 - position.z * 10) + position.x;
        picture.sortingOrder = order;
        // The shadow takes the bare layer base, so it sits under every picture in that layer whose
        // (100 - z*10) + x is above zero.
        shadow.sortingOrder = position.y * 1000;
        border.sortingOrder = order;
    }

    public void SetHighlight(TileHighlightState state)
    {
        currentState = state;

        switch (currentState)
        {

            case TileHighlightState.Normal:
                
                // Normal removes the tint instead of applying a color.
                tint.HideColor();
                break;

            case TileHighlightState.Selected:
                
                tint.ApplyColor(YELLOW);
                break;

            case TileHighlightState.Hint:
                
                tint.ApplyColor(HINT);
                break;

            case TileHighlightState.Incorrect:
                
                tint.ApplyColor(RED);

                break;

            case TileHighlightState.Correct:
                
                tint.ApplyColor(GREEN);

                break;

            case TileHighlightState.Hidden:
                
                tint.ApplyColor(GREY);
                break;



        }

    }


    private void Update()
    {

    }

    
}
