using Advent.Core;
using UnityEngine;

/// <summary>
/// A script for switching the user's target SmashUp environment
/// </summary>
public class SmashUpSwitcher : MonoBehaviour
{

    [SerializeField] private TMPro.TMP_Dropdown smashupDropdown;
    public void Start()
    {
        // The index order is the reverse of the environment picker: 0 is production and 1 is test.
        // Unlike the auth picker, this one is shown.
        if (smashupDropdown != null)
        {
            smashupDropdown.gameObject.SetActive(true);
            //select index 0 for prod index 1 for test
            smashupDropdown.value = LoginConfig.useTestSmashUp ? 1 : 0;
        }
    }

    public void OnDropdownChanged(TMPro.TMP_Dropdown dropdown)
    {
        // Any index other than 0 selects test.
        switch (dropdown.value)
        {
            //prod
            case 0:
                {
                    LoginConfig.SetSmashUpToTest(false);
                    break;
                }
            //test
            case 1:
            default:
                {
                    LoginConfig.SetSmashUpToTest(true);
                    break;
                }
        }
    }
}
