/*
 * Builds the scavenger hunt UI in Start by instantiating either the mobile or the desktop modal
 * prefab, plus a comic modal, under this transform, and then starts hidden. The hunt modal opens
 * and closes from the toggle button, its exit button, and the OpenScavengerHunt and
 * CloseScavengerHunt events. Opening with animation while every item is found dispatches
 * VictoryAnimationTriggered, and closing the comic modal reopens the hunt modal without it.
 */
using Advent.Core;
using Advent.Scavenger;
using UnityEngine;
using UnityEngine.UI;

public class ScavengerHuntCanvas : MonoBehaviour
{
	[SerializeField] private GameObject desktopModal;
	[SerializeField] private GameObject mobileModal;
	[SerializeField] private GameObject comicModal;
	[SerializeField] private GameObject overlay;

	private ScavengerHuntModal scavengerHuntModal;
	private ScavengerHuntComicModal scavengerHuntComicModal;

	private bool isVisible;

	public static string OPEN_SCAVENGER_HUNT_MODAL = "OpenScavengerHunt";
	public static string CLOSE_SCAVENGER_HUNT_MODAL = "CloseScavengerHunt";

	private void Start()
	{
		if (DeviceUtils.isMobile(DeviceUtils.OperationModes.All))
		{
			// From here on, scavengerHuntModal refers to the new copy, not the prefab field.
			GameObject mobileModalInstance = Instantiate(mobileModal, transform);
			scavengerHuntModal = mobileModalInstance.GetComponent<ScavengerHuntModal>();
		}
		else
		{
			GameObject desktopModalInstance = Instantiate(desktopModal, transform);
			scavengerHuntModal = desktopModalInstance.GetComponent<ScavengerHuntModal>();
		}

		scavengerHuntModal.exitButton.onClick.AddListener(HideScavengerHuntModal);

		GameObject scavengerHuntComicModalInstance = Instantiate(comicModal, transform);
		scavengerHuntComicModal = scavengerHuntComicModalInstance.GetComponent<ScavengerHuntComicModal>();

		EventManager.instance.AddEventListener(OPEN_SCAVENGER_HUNT_MODAL, OnOpenScavengerHuntModal);
		EventManager.instance.AddEventListener(CLOSE_SCAVENGER_HUNT_MODAL, OnCloseScavengerHuntModal);

		scavengerHuntComicModal.closeButton.onClick.AddListener(() =>
		{
			scavengerHuntComicModal.Close();
			// this will cause an infinite loop if we dont directly set modal to false
			ShowScavengerHuntModal(false);
		});

		// Hides the hunt modal and the overlay; the comic modal instance is left as it was
		// instantiated.
		HideScavengerHuntModal();
	}

	public void ShowScavengerHuntModal(bool showAnim = true)
	{
		scavengerHuntModal.gameObject.SetActive(true);
		overlay.SetActive(true);
		isVisible = true;

		// showAnim defaults to true, so the toggle button and the open event both dispatch the
		// victory event on every opening once all items are found.
		if (showAnim && ScavengerHuntTracker.getAllFound())
		{
			EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationArgs());
		}
	}

	public void HideScavengerHuntModal()
	{
		scavengerHuntModal.gameObject.SetActive(false);
		overlay.SetActive(false);
		isVisible = false;
	}

	public void onScavengerHuntModalButtonClick()
	{
		if (isVisible)
		{
			HideScavengerHuntModal();
		}
		else
		{
			ShowScavengerHuntModal();
		}
	}

	private void OnOpenScavengerHuntModal(object e)
	{
		ShowScavengerHuntModal();
	}

	private void OnCloseScavengerHuntModal(object e)
	{
		HideScavengerHuntModal();
		// Unlike a plain hide, this leaves the overlay on with the hunt modal off, and isVisible
		// false, so the next toggle click shows the modal again.
		overlay.SetActive(true);
	}

	/// <summary>
	/// The button listeners sit on the instantiated child modals and are not removed here.
	/// </summary>
	private void OnDestroy()
	{
		EventManager.instance.RemoveEventListener(OPEN_SCAVENGER_HUNT_MODAL, OnOpenScavengerHuntModal);
		EventManager.instance.RemoveEventListener(CLOSE_SCAVENGER_HUNT_MODAL, OnCloseScavengerHuntModal);
	}
}
