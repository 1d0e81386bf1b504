/*
 * Persists coloring sheets as PNG files in the app's persistent data folder and reads them back as
 * textures or sprites. Each sheet is saved as <name>.png, scaled to 1024×1024, beside
 * <name>_palette.png. The gallery lookup tries the saved file first and falls back to a built-in
 * Resources image of the same name. The name of the sheet on display is kept in PlayerPrefs,
 * defaulting to "pic1".
 */
using System.IO;
using UnityEngine;

public static class ColoringSheetStorageManager
{
    public const string COLORINGSHEET_ONDISPLAY_FILENAME = "COLORINGSHEET_ONDISPLAY_FILENAME";

    public static void SaveColoringSheetToDisk(RenderTexture rt, Texture2D palette, string fileName)
    {
        Texture2D toBeScaled = ScaleTexture2D(rt, 1024, 1024);
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName + ".png"), toBeScaled.EncodeToPNG());
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName + "_palette.png"), palette.EncodeToPNG());
    }

    static Texture2D ScaleTexture2D(Texture textureToScale, int width, int height)
    {
        // Blitting into a temporary render texture of the target size does the resampling.
        RenderTexture rt = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
        Graphics.Blit(textureToScale, rt);

        // ReadPixels reads from the active render texture, so the temporary one is swapped in,
        // then the previous one is restored and the temporary one released.
        RenderTexture preRT = RenderTexture.active;
        RenderTexture.active = rt;
        Texture2D scaledTexture = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        scaledTexture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        scaledTexture.Apply();
        RenderTexture.active = preRT;
        RenderTexture.ReleaseTemporary(rt);

        return scaledTexture;
    }

    public static bool LoadSavedPaletteIfAvailable(string fileName, ref Texture2D tempPalette)
    {
        // The palette is loaded into the caller's texture; when false is returned, that texture is
        // left untouched.
        var p = Path.Combine(Application.persistentDataPath, fileName + "_palette.png");

        if (File.Exists(p))
        {
            byte[] bytes = File.ReadAllBytes(p);
            tempPalette.LoadImage(bytes);
            return true;
        }
        return false;
    }

    public static Texture2D GetColoringSheetTexture(string fileName)
    {
        var p = Path.Combine(Application.persistentDataPath, fileName + ".png");

        if (File.Exists(p))
        {
            byte[] bytes = File.ReadAllBytes(p);
            // The 2×2 size is only a starting size; LoadImage resizes the texture to the PNG's
            // dimensions.
            Texture2D tempTexture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            tempTexture.filterMode = FilterMode.Bilinear;
            tempTexture.wrapMode = TextureWrapMode.Clamp;
            tempTexture.LoadImage(bytes);
            return tempTexture;
        }
        return null;
    }

    /// <summary>
    /// Unless both width and height are above zero, the texture keeps its file size; the pivot
    /// defaults to the top-left corner (0, 1).
    /// </summary>
    static Sprite GetColoringSheetSprite(string fileName, int width = 0, int height = 0, Vector2? pivot = default)
    {
        Texture2D tex = GetColoringSheetTexture(fileName);
        if (tex != null)
        {
            if (width > 0 && height > 0)
            {
                tex = ScaleTexture2D(tex, width, height);
            }
            return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), (pivot == null) ? new Vector2(0, 1f) : (Vector2)pivot);
        }
        return null;
    }

    public static void SetColoringSheetOnDisplayGalleryFileName(string fileName)
    {
        PlayerPrefs.SetString(COLORINGSHEET_ONDISPLAY_FILENAME, fileName);
    }

    public static string GetColoringSheetOnDisplayGalleryFileName()
    {
        return PlayerPrefs.GetString(COLORINGSHEET_ONDISPLAY_FILENAME, "pic1");
    }

    public static Sprite GetOnDisplaySprite(out bool isUserMadeSprite, int width = 0, int height = 0, Vector2? pivot = default)
    {
        Sprite sprite = GetGallerySprite(GetColoringSheetOnDisplayGalleryFileName(), out bool userSprite, width, height, pivot);
        isUserMadeSprite = userSprite;
        return sprite;
    }

    /// <summary>
    /// isUserMadeSprite is true only when a saved file was found. Built-in images are matched by
    /// exact name, and null is returned when neither exists.
    /// </summary>
    public static Sprite GetGallerySprite(string fileName, out bool isUserMadeSprite, int width = 0, int height = 0, Vector2? pivot = default)
    {
        Sprite sprite = GetColoringSheetSprite(fileName, width, height, pivot);

        if (sprite != null)
        {
            isUserMadeSprite = true;
            return sprite;
        }
        else 
        {
            isUserMadeSprite = false;
            foreach (var sp in Resources.LoadAll<Sprite>("Coloring Sheets/defaultGalleryImages"))
            {
                if (sp.name == fileName)
                {
                    return sp;
                }
            }
        }

        return null;
    }
}
