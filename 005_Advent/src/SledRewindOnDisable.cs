/*
 * Rewinds the clip controller on this object to frame 0 and stops it whenever the object is
 * disabled, so it starts from the beginning when shown again.
 */
using FTRuntime;
using UnityEngine;

public class SledRewindOnDisable : MonoBehaviour
{
	private SwfClipController myController;

	private void OnEnable()
    {
        myController = GetComponent<SwfClipController>();
    }
    
    private void OnDisable()
    {
        myController.GotoAndStop(0);
    }
}
