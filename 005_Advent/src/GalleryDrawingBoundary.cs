/*
 * Hides this object at start when a saved JSON file for its filename exists in persistent data;
 * otherwise it stays as set in the scene.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class GalleryDrawingBoundary : MonoBehaviour
{
    public string filename;

    void Start()
    {
        string persistentSnowflakeDataPath = Application.persistentDataPath + "/" + filename + ".json";
        if (File.Exists(persistentSnowflakeDataPath))
        {
            this.gameObject.SetActive(false);
        }
    }
}
