/*
 * Sets each level button locked or unlocked from the saved highest unlocked level whenever this
 * selector is enabled; a confirm modal can reopen it.
 */
using UnityEngine;
using Advent.Core;

public class LevelSelector : MonoBehaviour
{
    public LevelSelectorButton[] buttons;
    public ConfirmModal confirmModal;

    
    void OnEnable()
    {
    	int currentLevel = PlayerPrefs.GetInt("match3_max_unlocked_level", 1);
    	
    	for (int i = 0; i < buttons.Length; i++)
    	{
    	    // Button i stands for level i+1; with the default of 1, only the first button unlocks.
    	    if (i + 1 <= currentLevel)
    		{
    		    buttons[i].Unlock();
    		}
    		else
    		{
    		    buttons[i].Lock();
    		}
    	}
    }
    
    public void UnlockAll()
    {
	    for (int i = 0; i < buttons.Length; i++)
    	{
    		buttons[i].Unlock();
    	}
    }

public void goBackToLevelSelect() {
	confirmModal.SetupModal(
		()=>{
				gameObject.SetActive(true);
			},
		() =>{

		}
	);
	
	confirmModal.showModal();
}


}
