/*
 * The flag is false, so the button deactivates itself whenever enabled; Restore forwards to
 * IAP.Instance.RestorePurchases.
 */
using UnityEngine;

using Advent.IAP;

public class RestoreButton : MonoBehaviour
{

    private void OnEnable()
    {
        bool restorePurchaseSettingTemporarilyDisabled = false;

        gameObject.SetActive(restorePurchaseSettingTemporarilyDisabled); 
    }
 
    public void Restore()
    {
      IAP.Instance.RestorePurchases();
    }
}
