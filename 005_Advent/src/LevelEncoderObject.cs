/*
 * Marks a placed authoring object and turns its local position and per-tier frequencies into a
 * level object notation, negating y because notation y grows downward.
 */
using UnityEngine;

public class LevelEncoderObject : MonoBehaviour
{
    public bool parent;
    public float easyFreq = 1.0f;
    public float mediumFreq = 1.0f;
    public float hardFreq = 1.0f;

    public string type;

    public string GetObjectData()
    {
        // Objects outside x 0..50, or above y 0, yield an empty string; inside that range,
        // coordinates are written to one decimal place.
        if(this.transform.localPosition.x < 0 || this.transform.localPosition.x > 50 || this.transform.localPosition.y > 0)
        {
            return "";
        }
        return "["+type+"|"+this.transform.localPosition.x.ToString("F1")+","+ (-1f * this.transform.localPosition.y).ToString("F1") + "|" + easyFreq + ","+ mediumFreq + ","+hardFreq +"]";
    }

    public LevelDataManager.LevelObjectNotation GetLONData()
    {
        LevelDataManager.LevelObjectNotation lon = new LevelDataManager.LevelObjectNotation();
        lon.objectKey = type;
        lon.position = new Vector2(transform.localPosition.x, transform.localPosition.y * -1f);
        lon.frequencyEasy = easyFreq; 
        lon.frequencyMedium = mediumFreq;
        lon.frequencyHard = hardFreq;
        return lon;
    }
}
