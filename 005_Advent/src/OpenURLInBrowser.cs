/*
 * Opens the inspector-set URL whenever the object is interacted with.
 */
using Advent.Core;
using UnityEngine;

public class OpenURLInBrowser : MonoBehaviour, IAdventClickable, InteractiveObject
{
    [SerializeField]
    private string url;

    public void Interact()
    {
        Application.OpenURL(url);
    }
}
