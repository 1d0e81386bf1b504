/*
 * Gives each sprite its own copy of a tint material and switches a tint color and a monochrome
 * flag on that copy. Awake copies the material, then applies the stored tint or clears it, and
 * ApplyColor and HideColor do nothing unless Awake found a SpriteRenderer.
 */
using UnityEngine;


public class ApplyColorTint : MonoBehaviour
{
    public Material myMaterial;
    public Color myTintColor = new Color(1, 1, 1, 0);
    public bool monochromeMode;

    SpriteRenderer rend;

    public bool AlwaysApply;
    public bool TintActive;

    public void Awake()
    {
        rend = GetComponent<SpriteRenderer>();

        if (rend)
        {
            // The copy lets property changes below affect only this renderer, not other users of
            // myMaterial.
            rend.material = new Material(myMaterial);
            
            if(AlwaysApply || TintActive)
            {
                ApplyColor();
            }
            else
            {
                HideColor();
            }
        }
    }

    public void ApplyColor(Color clr)
    {
        if (rend)
        {
            rend.material.SetColor("_TintColor", clr);
            int c = monochromeMode ? 1 : 0;
            rend.material.SetInt("_Monochrome", c);
        }
    }

    public void ApplyColor()
    {
        if (rend)
        {
            rend.material.SetColor("_TintColor", myTintColor);
            int c = monochromeMode ? 1 : 0;
            rend.material.SetInt("_Monochrome", c);
        }
    }

    public void HideColor()
    {
        if (rend)
        {
            // Transparent black with monochrome off clears the tint.
            rend.material.SetColor("_TintColor", new Color(0, 0, 0, 0));
            rend.material.SetInt("_Monochrome", 0);
        }
    }
}
