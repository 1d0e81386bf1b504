/*
 * Plays the click sound through the shared SFXPlayer when this object is clicked and whenever the
 * TMP_Dropdown on the same GameObject reports a new value; the value listener added in Start is
 * removed in OnDestroy.
 */
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DropdownSFX : MonoBehaviour, IPointerClickHandler
{
	private TMP_Dropdown dropdown;

	[SerializeField] private AudioClip onClickSFX;

	private void Awake()
	{
		dropdown = GetComponent<TMP_Dropdown>();
	}

	private void Start()
	{
		dropdown.onValueChanged.AddListener(OnValueChanged);
	}

	/// <summary>
	/// Trigger the SFX on click
	/// </summary>
	/// <param name="eventData"></param>
	public void OnPointerClick(PointerEventData eventData)
	{
		// Skips the sound when Awake found no TMP_Dropdown on this GameObject.
		if (dropdown == null)
		{
			return;
		}

		SFXPlayer.instance.PlaySFXInterruptable(onClickSFX);
	}

	private void OnValueChanged(int value)
	{
		SFXPlayer.instance.PlaySFXInterruptable(onClickSFX);
	}

	private void OnDestroy()
	{
		dropdown.onValueChanged.RemoveListener(OnValueChanged);
	}
}
