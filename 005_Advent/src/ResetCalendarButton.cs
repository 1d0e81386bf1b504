/*
 * Dispatches the ResetCalendarFlow event with no payload when clicked.
 */
using Advent.Core;
using UnityEngine;

public class ResetCalendarButton : MonoBehaviour
{
	public void onResetCalendarClicked()
	{
		EventManager.instance.DispatchEvent("ResetCalendarFlow", null);
	}
}
