/*
 * Holds serialized data only: a button prefab, entries of name, page and image, and a sprite
 * array.
 */
using UnityEngine;

public class ModalFillerInstance : MonoBehaviour
{
    [System.Serializable]
    public class MTGEntry
    {
        public string name;

        public int page;

        public Sprite image;
    }

    public MTGModalButton buttonPrefab;

    public MTGEntry[] entries;

    public Sprite[] sprites;
}
