/*
 * Sends both the manager's finish and fail events to the popup's ShowGameResults. Subscribing on
 * enable and unsubscribing on disable keeps the handlers from being added twice.
 */
using DTT.BubbleShooter;
using UnityEngine;

namespace Advent.Games.BubbleShooter
{
	public class AdventPopupManager : MonoBehaviour
	{
		[SerializeField]
		private BubbleShooterManager _manager;

		[SerializeField]
		private AdventPopup _popup;

		private void OnEnable()
		{
			_manager.Finish += _popup.ShowGameResults;
			_manager.Fail += _popup.ShowGameResults;
		}

		private void OnDisable()
		{
			_manager.Finish -= _popup.ShowGameResults;
			_manager.Fail -= _popup.ShowGameResults;
		}
	}
}
