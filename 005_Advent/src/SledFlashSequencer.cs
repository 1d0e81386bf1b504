/*
 * Plays one randomly chosen active child clip at a time, with a random pause between clips.
 * OnEnable collects the children, stops every child that has a clip controller, subscribes
 * detectRepeat to its rewind event and schedules delayCall. delayCall refreshes the list of active
 * children and starts one at random. When that clip rewinds, detectRepeat stops it and schedules
 * the next pick, and OnDisable cancels any pending call and unsubscribes.
 */
using System.Collections.Generic;
using FTRuntime;

using UnityEngine;
using DG.Tweening;

public class SledFlashSequencer : MonoBehaviour
{
    private List<GameObject> childArray = new List<GameObject>();
	private List<GameObject> activeArray = new List<GameObject>();
    private SwfClipController chosenChildController;

	/// <summary>
	/// The pause between clips is in seconds, chosen with an inclusive float Random.Range. The
	/// default of zero starts the next clip at once.
	/// </summary>
	public Vector2 loopPauseRange = new Vector2(0.0f, 0.0f);

	/// <summary>
	/// Needs at least one active child. The integer Random.Range excludes its upper bound, so the
	/// index stays within 0..Count-1, and every other child is rewound and stopped.
	/// </summary>
	public void PlayRandomChild()
	{
		int randomIndex = Random.Range(0, activeArray.Count);
		int i = 0;

		foreach (GameObject myChild in activeArray)
		{
			if (i != randomIndex)
			{
				SwfClipController myChildController = myChild.GetComponent<SwfClipController>();
				myChildController.GotoAndStop(0);
				myChildController.Stop(true);
			}

			++i;
		}

		chosenChildController = activeArray[randomIndex].GetComponent<SwfClipController>();
		chosenChildController.GotoAndPlay(0);
	}

	void detectRepeat(SwfClipController e)
	{
		chosenChildController.Stop(true);
		// SetTarget(this) ties the delayed call to this component, so DOTween.Kill(this) in
		// OnDisable cancels a call that is still waiting.
		DOVirtual.DelayedCall(Random.Range(loopPauseRange.x, loopPauseRange.y), delayCall).SetAutoKill().SetTarget(this);
	}

	public void delayCall()
	{
		UpdateList();
		// With no active child there is nothing to play; OnEnable schedules a pick again.
		if (activeArray.Count == 0) return;
		PlayRandomChild();
	}

    private void OnEnable()
    {
        int i = 0;
        childArray = HelperChildren.GetChildren(gameObject);

		foreach (GameObject myChild in childArray)
		{
			SwfClipController myChildController = myChild.GetComponent<SwfClipController>();
			
			if(myChildController != null) {
				myChildController.Stop(true);
				// Handlers are added on every enable and removed in OnDisable, so each child holds
				// a single subscription at a time.
				myChildController.OnRewindPlayingEvent += detectRepeat;
				++i;
			}
		}

        DOVirtual.DelayedCall(Random.Range(loopPauseRange.x, loopPauseRange.y), delayCall).SetAutoKill().SetTarget(this);
	}

	private void UpdateList()
	{
		// Rebuilt on every pick, so children shown or hidden since the last pick are taken into
		// account.
		activeArray = new List<GameObject>();

		foreach (GameObject myChild in childArray)
		{
			if (myChild.activeInHierarchy)
			{
				activeArray.Add(myChild);
			}
		}
	}

    private void OnDisable()
    {
        DOTween.Kill(this);

        foreach (GameObject myChild in childArray)
        {
            SwfClipController myChildController = myChild.GetComponent<SwfClipController>();

            if(myChildController != null) {
                myChildController.OnRewindPlayingEvent -= detectRepeat;
            }
        }
    }
}
