using UnityEngine;

public class ApplyColorTint : MonoBehaviour
{
    public Color myTintColor = new Color(1f, 1f, 1f, 0f); // fully transparent.
    public Material myMaterial;
    public bool monochromeMode;

    private SpriteRenderer rend;

    public bool AlwaysApply = false;
    public bool TintActive = false;

    // Use this for initialization
    public void Awake()
    {
        rend = GetComponent<SpriteRenderer>();

        if (rend)
        {
            // Copies myMaterial so tint changes affect only this renderer, not the shared asset.
            // myMaterial must be assigned.
            rend.material = new Material(myMaterial);

            // AlwaysApply or TintActive shows the tint from the start; otherwise it starts
            // cleared.
            if (AlwaysApply || TintActive)
            {
                ApplyColor();
            }
            else
            {
                HideColor();
            }
        }
    }

    //Only call if the object is enabled, since this script only modifies the sprite material
    //This is due to how the properties are stores internally does not allow a serialized Color parameter
    //See http://answers.unity3d.com/questions/191009/on-main-thread-error-in-editor-script-once-per-sec.html
    public void ApplyColor()
    {
        if (rend)
        {
            rend.material.SetColor("_TintColor", myTintColor);
            // The shader flag is an int: 1 turns monochrome on, 0 off.
            int isEnabled = monochromeMode ? 1 : 0;
            rend.material.SetInt("_Monochrome", isEnabled);
        }
    }

    public void HideColor()
    {
        if (rend)
        {
            // Transparent black plus monochrome 0 removes the tint entirely.
            rend.material.SetColor("_TintColor", new Color(0f, 0f, 0f, 0f));
            rend.material.SetInt("_Monochrome", 0);
        }
    }
}
