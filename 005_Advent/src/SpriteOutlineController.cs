/*
 * Sets an outline shader's colour, thickness and disable flag through a MaterialPropertyBlock, so
 * only this renderer changes and the shared material is left as it is. UpdateGlow runs on Start,
 * on inspector edits and after SetGlow.
 */
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteOutlineController : MonoBehaviour
{
    [SerializeField]
    private Color normalColor = new Color(0f, 0f, 0f, 0f);

    [SerializeField]
    private Color glowColor = new Color(0.98f, 0.80f, 0.20f, 1f);

    [SerializeField, Range(-0.45f, 2f)]
    private float thickness = 0.1f;

    public bool Outlined = false;

    private SpriteRenderer spriteRenderer;
    private MaterialPropertyBlock mpb;
    private static readonly int GlowColorID = Shader.PropertyToID("_Color");
    private static readonly int GlowSizeID = Shader.PropertyToID("_Thickness");
    private static readonly int DisableOutline = Shader.PropertyToID("_DisableOutline");

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        mpb = new MaterialPropertyBlock();
    }

    private void Start()
    {
        UpdateGlow();
    }

    private void OnValidate()
    {
        UpdateGlow();
    }

    public void UpdateGlow()
    {
        // OnValidate can run before Awake has cached the renderer, and this guard skips that case.
        if (spriteRenderer == null) return;

        // Reading the block first keeps any other per-renderer properties already set on it.
        spriteRenderer.GetPropertyBlock(mpb);
        if (Outlined)
        {
            mpb.SetColor(GlowColorID, glowColor);
            mpb.SetFloat(GlowSizeID, thickness);
            mpb.SetInt(DisableOutline, 0);
        }
        else
        {
            mpb.SetColor(GlowColorID, normalColor);
            mpb.SetFloat(GlowSizeID, 0);
            mpb.SetInt(DisableOutline, 1);
        }

        spriteRenderer.SetPropertyBlock(mpb);
    }

    /// <summary>
    /// Optional runtime control
    /// </summary>
    public void SetGlow(Color color, float size)
    {
        glowColor = color;
        thickness = size;
        // Outlined is not changed here, so the new colour and size show only while it is true.
        UpdateGlow();
    }
}
