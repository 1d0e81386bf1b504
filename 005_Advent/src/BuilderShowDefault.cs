/*
 * Picks which of two objects to show at start from a saved PlayerPrefs integer: the builder while
 * the flag is stored as 1, and the default object otherwise, including when the key was never
 * saved.
 */
using UnityEngine;

public class BuilderShowDefault : MonoBehaviour
{
    public GameObject defaultGameObject;
    public GameObject builderPrefab;
    public string PlayerPrefsFlag;


    void Start()
    {
        // With a null or empty flag name, neither object is touched.
        if ((PlayerPrefsFlag != null) &&  (PlayerPrefsFlag != ""))
        {
            if (checkFlag(PlayerPrefsFlag))
            {
                defaultGameObject.SetActive(true);
                builderPrefab.SetActive(false);
            }
            else
            {
                defaultGameObject.SetActive(false);
                builderPrefab.SetActive(true);
            }
        }

    
    }
    bool checkFlag(string myFlag)
    {
        if (PlayerPrefs.GetInt(myFlag, 0) == 1)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}
