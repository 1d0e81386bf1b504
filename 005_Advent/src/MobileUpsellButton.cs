/*
 * Hides itself unless running on mobile with the full calendar still locked; a click instantiates
 * the upsell prefab if one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

using Advent.Core;

public class MobileUpsellButton : MonoBehaviour
{
   public GameObject UpsellPrefab;
   void Start()
   {
      if (!DeviceUtils.isMobileDevice() || AccessControl.FullCalendarExperienceUnlocked())
      {
         gameObject.SetActive(false);
      }

   }

   public void onClick()
   {
      if (UpsellPrefab != null)
      {
         Instantiate(UpsellPrefab);
      }
   }
}
