/*
 * A palette swatch that highlights within its group when clicked and passes its color to the
 * coloring-sheet interaction manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwatchButton : HighlightButton
{
    public Color color;
    public Image fillCircle;
    public Sprite[] optionalRandomSprites;
    public bool isRecentlyUsedColorButton;

    protected virtual void Start()
    {
        fillCircle.color = color;
        button.onClick.AddListener(OnClick);

        if (optionalRandomSprites != null && optionalRandomSprites.Length > 0)
        {
            fillCircle.sprite = optionalRandomSprites[UnityEngine.Random.Range(0, optionalRandomSprites.Length)];
        }
    }

    protected void Update()
    {
        // Checked every frame: a swatch holding exact white cannot be clicked.
        button.interactable = !color.Equals(Color.white);
    }

    public override void OnClick()
    {
        // Captured before base.OnClick highlights this button, so the select sound plays only when
        // the highlight is newly turned on.
        bool previouslyHighlighted = isHighlighted;
        base.OnClick();
        ColoringSheetInteractionManager.instance.SetColor(color);
        ColoringSheetInteractionManager.instance.LastSwatchButtonClickedWasOfRecentlyUsedType = isRecentlyUsedColorButton;
        
        if(isRecentlyUsedColorButton)
        {
            ColoringSheetInteractionManager.instance.RecenterBrightnessSlider();
        }

        if(previouslyHighlighted == false && isHighlighted)
        {
            ColoringSheetSoundEffects.PlaySound( ColoringSheetSoundEffects.SoundEffect.SelectColor );
        }
    }

    public void SetColor(Color color)
    {
        // Keeps the field and the visible fill in step.
        this.color = fillCircle.color = color;
    }
}
