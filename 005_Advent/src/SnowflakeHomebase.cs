/*
 * Shows the snowflake texture last captured by SnowflakeLineDrawer, falling back to a default
 * sprite, and shifts the snowflake sideways to display one face of a horizontal strip.
 */
using System.IO;
using UnityEngine;

public class SnowflakeHomebase : MonoBehaviour
{
    public int TotalFlakes = 5;
    private SpriteRenderer mySpriteRenderer;
    public GameObject Snowflake;
    public int CurrentFace;

    public Sprite defaultSprite;

    private int TotalWidth;
    private float TileWidth;

    public bool flipped;
    public GameObject SnowflakeString;
    public string SnowflakeFilename;


    void Awake()
    {
        mySpriteRenderer = Snowflake.GetComponent<SpriteRenderer>();
        Texture2D myTexture = SnowflakeLineDrawer.grabTexture;
        Debug.Log("TEX " + myTexture);
        if (myTexture != null)
        {
            Sprite mySprite = Sprite.Create(myTexture,
                new Rect(0, 0, myTexture.width, myTexture.height), new Vector2(0f, 1f));
            mySpriteRenderer.sprite = mySprite;
            // The captured texture is replaced by the default when the named save file is missing
            // or is 20 bytes or smaller.
            string myFile = Application.persistentDataPath + "/" + SnowflakeFilename + ".json";
            if (!File.Exists(myFile))
            {
                mySpriteRenderer.sprite = defaultSprite;
            }
            else
            {
                FileInfo info = new FileInfo(myFile);
                if (info.Length <= 20)
                {
                    mySpriteRenderer.sprite = defaultSprite;
                }
            }
        }
        else
        {
            mySpriteRenderer.sprite = defaultSprite;
        }

        SetToFace(CurrentFace);
    }

    public void SetToFace(int NewFace)
    {
        TotalWidth = (int) mySpriteRenderer.sprite.texture.width;
        // Integer division gives one tile's pixel width, and dividing by 100 treats 100 pixels as
        // one unit; a 1000-pixel texture with 5 flakes at scale 1 gives 2 units, so face 3 moves
        // -3.
        TileWidth = (TotalWidth / TotalFlakes) / 100f * transform.localScale.x;
        // Translate is relative, so each call adds to the offset left by earlier calls.
        Snowflake.transform.Translate(-(NewFace) * TileWidth / 2, 0f, 0f);
    }
}
