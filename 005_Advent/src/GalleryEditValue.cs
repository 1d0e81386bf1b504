/*
 * Holds one string that GalleryManager saves under the builder edit key.
 */
using UnityEngine;

public class GalleryEditValue : MonoBehaviour
{
    public string builderEditValue;
}
