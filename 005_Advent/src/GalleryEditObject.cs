/*
 * Component that holds only a string naming the object to edit.
 */
using UnityEngine;

public class GalleryEditObject : MonoBehaviour
{
    public string objectToEdit;
}
