/*
 * Tab moves the UI selection through selectableUIObjects, wrapping to the first after the last,
 * and Return presses enterButton when allowed and interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class MenuTabbingSelect : MonoBehaviour
{
	public bool allowEnterButton = false;
	public List<GameObject> selectableUIObjects;
	public Button enterButton;
	/// <summary>
	/// Starts at -1 so the first Tab selects element 0.
	/// </summary>
	private int currentlySelectedIndex = -1;

	private void Start()
	{
		_ = selectableUIObjects.Count;
	}


	// Update is called once per frame
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Tab))
		{
			currentlySelectedIndex++;
			if (currentlySelectedIndex >= selectableUIObjects.Count)
			{
				currentlySelectedIndex = 0;
			}

			EventSystem.current.SetSelectedGameObject(selectableUIObjects[currentlySelectedIndex]);
		}

		if (Input.GetKeyDown(KeyCode.Return) && enterButton.interactable && allowEnterButton)
		{
			enterButton.onClick.Invoke();
		}
	}
	
	public void SetTabViaSelection(GameObject invokingObject)
	{
		// IndexOf gives -1 for an object not in the list, so the next Tab selects the first
		// element.
		currentlySelectedIndex = selectableUIObjects.IndexOf(invokingObject);
	}
}
