/*
 * Holds the editor's data and UI manager references.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelicopterEditorController : MonoBehaviour
{

	public HelicopterEditorDataManager dataManager;
	public HelicopterEditorUIManager uiManager;
	
}
