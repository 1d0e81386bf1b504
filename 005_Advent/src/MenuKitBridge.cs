/*
 * Exposes hooks for a win screen with a star score, a lose screen, score updates and sound clips;
 * Start forwards to the public StartMe, so other callers can run the same setup.
 */
using UnityEngine;
using menukit;

public class MenuKitBridge : MonoBehaviour
{
    public GameObject Stage_uGUI_obj;
    private BoardManager myBoardManager;
    

    // Use this for initialization
    void Start()
    {
        StartMe();
    }

    public void StartMe()
    {
        
    }

    // Update is called once per frame
    void LateUpdate()
    {
    }

    

    void LoadStage()
    {

    }
    
    public void WinScreen_menuKit(int finalStarScore)
    {

    }

    public void UpdateScore(int playerScore)
    {
       
    }

    public void LoseScreen_menuKit()
    {
       
    }
    
    public void SfxMenuKit(AudioClip my_clip)
    {
    }
}
