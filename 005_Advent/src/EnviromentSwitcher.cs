using Advent.Core;
using UnityEngine;

/// <summary>
/// A script for switching services fram staging to production and back without a restart
/// </summary>
public class EnviromentSwitcher : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Dropdown envDropdown;
    public void Start()
    {
        // Index 0 is staging and 1 is production. Assigning value raises the dropdown's
        // onValueChanged when the index changes, unlike SetValueWithoutNotify.
        if (envDropdown != null)
        {
            // set the dropdown based on use_stage value
            envDropdown.value = LoginConfig.useStaging ? 0 : 1;
        }
    }

    public void OnDropdownChanged(TMPro.TMP_Dropdown dropdown)
    {
        // Any index other than 0 selects production.
        switch (dropdown.value)
        {
            //stage
            case 0:
                {
                    LoginConfig.SetEnviromentToStage(true);
                    break;
                }
            //production
            case 1:
            default:
                {
                    LoginConfig.SetEnviromentToStage(false);
                    break;
                }
        }
    }
}
