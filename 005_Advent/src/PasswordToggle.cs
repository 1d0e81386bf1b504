/*
 * Switches a TMP input field between masked and plain text; the label names what the next press
 * will do. OnEnable resets the field to masked on every enable, and ForceLabelUpdate refreshes the
 * shown text after contentType changes.
 */
using UnityEngine;
using TMPro;

public class PasswordToggle : MonoBehaviour
{
	[SerializeField] private TMP_InputField inputField;
	[SerializeField] private TextMeshProUGUI label;

	public void OnEnable()
	{
		inputField.contentType = TMP_InputField.ContentType.Password;
		label.text = "Show";
		inputField.ForceLabelUpdate();
	}

	public void TogglePasswordVisibility()
	{
		if(inputField.contentType == TMP_InputField.ContentType.Password)
		{
			inputField.contentType = TMP_InputField.ContentType.Standard;
			label.text = "Hide";
		}
		else
		{
			inputField.contentType = TMP_InputField.ContentType.Password;
			label.text = "Show";
		}

		inputField.ForceLabelUpdate();
	}
}
