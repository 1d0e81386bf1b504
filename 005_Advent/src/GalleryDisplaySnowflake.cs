using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class GalleryDisplaySnowflake : MonoBehaviour
{
    public string snowflakeFilename;

    void Start()
    {
        ReloadSnowflakeSprite();
    }

    /// <summary>
    /// A missing file leaves the current sprite in place.
    /// </summary>
    public void ReloadSnowflakeSprite()
    {
        string persistentSnowflakePath = Application.persistentDataPath + "/" + snowflakeFilename + ".png";
        if (File.Exists(persistentSnowflakePath))
        {
            this.GetComponent<SpriteRenderer>().sprite = LoadNewSprite(persistentSnowflakePath);
        }
    }

    /// <summary>
    /// At 400 pixels per unit, an 800-pixel-wide image is two units wide, centred on its pivot.
    /// </summary>
    public Sprite LoadNewSprite(string FilePath, float PixelsPerUnit = 400.0f)
    {
        // Load a PNG or JPG image from disk to a Texture2D
        // Returns null if load fails
        Texture2D SpriteTexture = LoadTexture(FilePath);
        if (SpriteTexture == null)
            return null;
        Sprite NewSprite = Sprite.Create(SpriteTexture, new Rect(0, 0, SpriteTexture.width, SpriteTexture.height), new Vector2(0.5f, 0.5f), PixelsPerUnit);

        return NewSprite;
    }

    public Texture2D LoadTexture(string FilePath)
    {
        // Load a PNG or JPG file from disk to a Texture2D
        // Returns null if load fails

        if (File.Exists(FilePath))
        {
            var FileData = File.ReadAllBytes(FilePath);
            // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded image.
            var Tex2D = new Texture2D(2, 2);
            if (Tex2D.LoadImage(FileData))
                return Tex2D; // If data = readable -> return texture
        }
        return null; // Return null if load failed
    }
}
