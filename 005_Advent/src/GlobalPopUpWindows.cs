/*
 * Provides a popup host that persists across scenes and a static queue of deferred popup requests.
 * Each queue helper captures its text and optional callbacks into an action that resets,
 * configures and opens the shared modal or two-option window when run. The instance resolves
 * lazily, by scene search or by loading a Resources prefab. The opened and closed handlers track
 * open windows and show the shared background while any remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;
using UnityEngine.EventSystems;
using TMPro;

public class GlobalPopupMessageQueue : MonoBehaviour
{
	/// <summary>
	/// Entries are only added here, and each queued action opens its window at the moment it is
	/// invoked.
	/// </summary>
	public static Queue<System.Action> messageQueue = new Queue<System.Action>();

	public static void ModalPopUpMessage(string messageText, string buttonText, System.Action buttonAction = null)
	{
		messageQueue.Enqueue(() =>
		{
			// Reset runs first so that label and action settings from an earlier use of the shared
			// window do not carry into this message.
			GlobalPopUpWindows.instance.modalPopup.Reset().SetButtonAction(() =>
			{
				// A null callback is wrapped, so the button still gets a listener and simply
				// closes the window.
				if (buttonAction != null) { buttonAction(); }
			})
			.SetButtonText(buttonText)
			.SetMessage(messageText)
			.Open();
		}
		);
	}

	public static void ModalTwoOptionPopUpMessage(string messageText, string leftButtonText, string rightButtonText, System.Action leftButtonAction = null, System.Action rightButtonAction = null)
	{
		messageQueue.Enqueue(() =>
		{
			GlobalPopUpWindows.instance.modalTwoOptionPopup.Reset().SetLeftButtonAction(() =>
			{
				if (leftButtonAction != null) { leftButtonAction(); }
			})
			.SetLeftButtonText(leftButtonText)
			.SetRightButtonAction(() =>
			{
				if (rightButtonAction != null) { rightButtonAction(); }
			})
			.SetRightButtonText(rightButtonText)
			.SetMessage(messageText)
			.Open();
		}
		);
	}
}



public class GlobalPopUpWindows : MonoBehaviour
{

	//Universal Background
	public RectTransform background;

	//Popup Windows
	public ModalPopupWindow modalPopup;
	public ModalTwoOptionPopupWindow modalTwoOptionPopup;
	public ProgressPopupWindow progressPopup;

	public HashSet<object> lockObjects = new HashSet<object>();

	//Singleton instance
	private static GlobalPopUpWindows popUpWindows;
	public static GlobalPopUpWindows instance
	{

		get
		{
			// Unity's bool test also treats a destroyed object as missing, so a destroyed instance
			// triggers a fresh lookup.
			if (!popUpWindows)
			{
				popUpWindows = FindObjectOfType(typeof(GlobalPopUpWindows)) as GlobalPopUpWindows;
				if (!popUpWindows)
				{
					Debug.LogWarning("No global pop-up windows detected in scene. Instantiating a new one.");
					GameObject globalPopUpWindows = Instantiate(Resources.Load("Prefabs/Pop-Up Windows")) as GameObject;
					globalPopUpWindows.name = "Pop-Up Windows";
					popUpWindows = globalPopUpWindows.GetComponent<GlobalPopUpWindows>();
				}
			}
			return popUpWindows;
		}
	}


	private void Awake()
	{
		// With no cached instance, this object is kept across scene loads only when it is the one
		// GlobalPopUpWindows found; otherwise it destroys itself.
		if (popUpWindows == null)
		{
			if (FindObjectsOfType<GlobalPopUpWindows>().Length != 1)
			{
				Destroy(gameObject);
				return;
			}
			DontDestroyOnLoad(gameObject);
		}
		else if (popUpWindows != this)
		{
			// A different instance is already cached, so this copy is removed.
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
		}
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Coroutine that advances a progress window by a random step of up to 1% every 0.05 seconds,
	/// then shows completion text and closes the window two seconds later.
	/// </summary>
	IEnumerator TestProgressBar(ProgressPopupWindow progressWindow)
	{

		float progress = 0f;
		float progressMax = 1f;
		while (progress < progressMax)
		{
			progress += progressMax * 0.01f * Random.value;
			progressWindow.SetProgress(progress / progressMax).SetStatusMessage("Update Status: " + (progress / progressMax * 100).ToString("F2") + "%");
			yield return new WaitForSeconds(0.05f);
		}

		progressWindow.SetProgress(1f)
					   .SetStatusMessage("All items updated! Wait a moment. Closing progress window.")
					   .SetMessage("Fake update complete!");

		yield return new WaitForSeconds(2f);
		progressWindow.Close();
	}

	public void PopUpWindowOpened(object e)
	{
		PopupWindow.GlobalPopupWindowEvent popupEvent = e as PopupWindow.GlobalPopupWindowEvent;
		// The set ignores a window that is added twice, so one close balances repeated opens of
		// the same window.
		lockObjects.Add(popupEvent.popupWindow);
		if (lockObjects.Count > 0)
		{
			background.gameObject.SetActive(true);
		}
	}

	public void PopUpWindowClosed(object e)
	{
		PopupWindow.GlobalPopupWindowEvent popupEvent = e as PopupWindow.GlobalPopupWindowEvent;
		lockObjects.Remove(popupEvent.popupWindow);
		// The background hides only after the last tracked window has closed.
		if (lockObjects.Count == 0)
		{
			background.gameObject.SetActive(false);
		}
	}
}
