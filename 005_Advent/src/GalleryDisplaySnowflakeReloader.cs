/*
 * Calls ReloadSnowflakeSprite on every listed gallery snowflake, so each one re-reads its saved
 * PNG from persistent data.
 */
using System.Collections.Generic;
using UnityEngine;

public class GalleryDisplaySnowflakeReloader : MonoBehaviour
{
    public List<GalleryDisplaySnowflake> snowflakes;

    public void Reload()
    {
        foreach (GalleryDisplaySnowflake item in snowflakes)
        {
            item.ReloadSnowflakeSprite();
        }
    }
}
