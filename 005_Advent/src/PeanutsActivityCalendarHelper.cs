/*
 * On click, dispatches the video transition modal event for the linked calendar item's day, with
 * false as the event's flag.
 */
using Advent.Core;
using UnityEngine;

public class PeanutsActivityCalendarHelper : MonoBehaviour
{	
	[SerializeField] private ActivityCalendarItem item;

	public void OnClick()
	{
		EventManager.instance.DispatchEvent(VideoTransitionCanvas.SHOW_VIDEO_TRANSITION_MODAL_EVENT, 
			new ShowVideoTransitionModalEvent(item.day, false));
	}
}
