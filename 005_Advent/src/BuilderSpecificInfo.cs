/*
 * Asset holding one builder's save-file names, PlayerPrefs keys, scene names, default toggles and
 * share text, read by BuilderManager and BuilderShare.
 */
using UnityEngine;

//This scriptable object defines a class used to contain necessary information for each gallery
//scene - including the filenames the tree is saved with, etc.

[System.Serializable]
[CreateAssetMenu(fileName ="BuilderInfo", menuName = "ScriptableObjects/Builders/Builder Specific Info")]
public class BuilderSpecificInfo : ScriptableObject
{
    /// <summary>
    /// When set, BuilderManager takes its builder index from the last character of the JSON file
    /// name if it is a digit, and uses that index to pick the background.
    /// </summary>
    [Header("Expanded Builder Data")]
    public bool extractBuilderIndexFromFileName;

    [System.Serializable]
    public struct DefaultToggle {
        public BuilderTrayHandler.ItemType type;
        public string category;
        public string item;
    }

    public string GetJSONFileName()
    {
        // Returns the PlayerPrefs value under builderEditKey only when a gallery scene name is set
        // and that value is non-empty; otherwise it falls back to builderFilename. Example: with
        // the defaults and no saved key, it returns TreeBuilderDataX.
        if(string.IsNullOrWhiteSpace(builderGallerySceneName) || PlayerPrefs.GetString(builderEditKey, "") == "")
        {
            return builderFilename;
        }
        else
        {
            return PlayerPrefs.GetString(builderEditKey);
        }
    }

    [Header("Builder Data")]
    public string builderDisplayKey = "TreeOnDisplay";
    public string builderEditKey = "TreeToEdit";
    public string builderFilename = "TreeBuilderDataX";
    public string builderDefaultOnDisplayValue = "TreeBuilderData2";

    public string builderSceneName = "TreeBuilder";
    public string builderGallerySceneName = "TreeBuilder_Gallery";

    [NonReorderable]
    public DefaultToggle[] defaultToggles = { };

    [Header("Share Data")]
    public string saveImageName = "saveimage_treebuilder";

    [Header("Native Share Information")]
    public string nativeShareSubject = "Snowdrift Digital Advent Calendar";
    public string nativeShareText = "I decorated this tree in the Snowdrift Digital Advent Calendar";
}
