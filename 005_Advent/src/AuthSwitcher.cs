using Advent.Core;
using UnityEngine;

/// <summary>
/// A script for switching between web and native sign in
/// </summary>
public class AuthSwitcher : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Dropdown authDropdown;

    /// <summary>
    /// Set up the start view
    /// </summary>
    public void Start()
    {
        if (authDropdown != null)
        {
            // The picker starts hidden.
            authDropdown.gameObject.SetActive(false);
        }
    }
    public void OnDropdownChanged(TMPro.TMP_Dropdown dropdown)
    {
        // Index 0 selects web sign-in. Index 1 and any unexpected index fall back to native.
        switch (dropdown.value)
        {
            //web auth
            case 0:
                {
                    LoginConfig.SetAuthToNative(false);
                    break;
                }
            //native sign in
            case 1:
            default:
                {
                    LoginConfig.SetAuthToNative(true);
                    break;
                }
        }
    }
}
