/*
 * Highlights a menu button on hover by recolouring its background, icon and label and making the
 * label bold, and toggles the ButtonGroupLine siblings directly before and after it as well. The
 * neighbouring lines are looked up and the normal colours captured each time the object is
 * enabled; pointer exit and disable both restore the normal look and turn the lines off.
 */
using Advent.Core;
using Advent.Scavenger;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PeanutsMenuButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField] private Color buttonHighlightColor = Color.red;
	[SerializeField] private Image background;
	[SerializeField] private Image icon;
	[SerializeField] private TextMeshProUGUI text;

	/// <summary>
	/// Slot 0 holds the line just before this button among its siblings and slot 1 the line just
	/// after; either can stay null.
	/// </summary>
	private ButtonGroupLine[] buttonGroupLines = new ButtonGroupLine[2];

	private Color buttonNormalColor;
	private Color textNormalColor;

	private void OnEnable()
	{
		GetAdjacentButtonGroupLines();

		if (background)
		{
			buttonNormalColor = background.color;
		}

		textNormalColor = text.color;

		ResetButton();
	}

	public void ResetButton()
	{
		if (background)
		{
			background.color = buttonNormalColor;
		}

		if (icon)
		{
			// The icon rests at black and turns white on hover, whatever colour it has in the
			// editor.
			icon.color = Color.black;
		}

		if (text)
		{
			text.fontStyle = FontStyles.UpperCase;
			text.color = textNormalColor;
		}
	}

	// pointer interface


	public void OnPointerEnter(PointerEventData pointerEventData)
	{
		if (background)
		{
			background.color = buttonHighlightColor;
		}

		if (icon)
		{
			icon.color = Color.white;
		}

		if (text)
		{
			text.fontStyle = FontStyles.UpperCase | FontStyles.Bold;
			text.color = Color.white;
		}

		UpdateAdjacentButtonGroupLines(true);
	}

	public void OnPointerExit(PointerEventData pointerEventData)
	{
		ResetButton();
		UpdateAdjacentButtonGroupLines(false);
	}

	public void OnDisable()
	{
		ResetButton();
		UpdateAdjacentButtonGroupLines(false);
	}

	/// <summary>
	/// Passes true as the second argument for the preceding line and false for the following one.
	/// </summary>
	private void UpdateAdjacentButtonGroupLines(bool highlighted)
	{
		if (buttonGroupLines[0] != null)
		{
			buttonGroupLines[0].Toggle(highlighted, true);
		}

		if (buttonGroupLines[1] != null)
		{
			buttonGroupLines[1].Toggle(highlighted, false);
		}
	}

	/// <summary>
	/// Example: as child 2 of 5, checks children 1 and 3; child 0 checks only child 1, and the last
	/// child checks only the one before it. Without a parent, neither slot is set.
	/// </summary>
	private void GetAdjacentButtonGroupLines()
	{
		int siblingIndex = transform.GetSiblingIndex();

		if (transform.parent == null)
		{
			return;
		}

		if (siblingIndex != 0)
		{
			ButtonGroupLine previousButtonGroupLine = transform.parent.GetChild(siblingIndex - 1).GetComponent<ButtonGroupLine>();

			if (previousButtonGroupLine != null)
			{
				buttonGroupLines[0] = previousButtonGroupLine;
			}
		}

		if (transform.parent.childCount > siblingIndex + 1)
		{
			ButtonGroupLine nextButtonGroupLine = transform.parent.GetChild(siblingIndex + 1).GetComponent<ButtonGroupLine>();

			if (nextButtonGroupLine != null)
			{
				buttonGroupLines[1] = nextButtonGroupLine;
			}
		}
	}
}
