/*
 * Asset holding one modal entry per day, which GameTransitionModal reads at index day minus one;
 * each entry gives the texts, image, target scene name and button layout.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "GameTransitionModalData", menuName = "ScriptableObjects/Game Transition Modal Data")]
public class GameTransitionModalData : ScriptableObject
{
	public GameTransitionModalInfo[] gameTransitionData;
}

[System.Serializable]
public class GameTransitionModalInfo
{
	public string headerText;
	[TextArea(3, 6)]
	public string bodyText;
	public Sprite image;
	public string sceneName;
	public GameTransitionButtonOption buttonOption;
}
