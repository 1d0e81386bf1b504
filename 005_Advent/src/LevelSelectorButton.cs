/*
 * Shows one level entry: Lock and Unlock toggle the lock image, labels and stars, and Unlock also
 * shows the stars saved for this level. goToLevel stores the level as current and has the
 * BoardManager found in Start load the matching stage.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LevelSelectorButton : MonoBehaviour {

	public int levelNum;
	public Button myButton;
	public GameObject starContainer;
	public GameObject lockImage;
	public GameObject[] stars;
	public TextMeshProUGUI levelUnlocked;
		public TextMeshProUGUI levelLocked;
	
	private BoardManager boardManager;

	// Use this for initialization
	void Start () {
		boardManager = FindObjectOfType(typeof(BoardManager)) as BoardManager;
		levelLocked.text = levelNum.ToString();
		levelUnlocked.text = levelNum.ToString();
	}
	
	public void Lock() {
		myButton.interactable = false;
		lockImage.SetActive(true);
		levelLocked.gameObject.SetActive(true);
		starContainer.SetActive(false);
		levelUnlocked.gameObject.SetActive(false);
	}
	
	public void Unlock() {
		myButton.interactable = true;
		lockImage.SetActive(false);
		levelLocked.gameObject.SetActive(false);
		starContainer.SetActive(true);

		levelUnlocked.gameObject.SetActive(true);
		ShowStars(PlayerPrefs.GetInt("match3_stars_" + levelNum.ToString(), 0));
	}
	
	private void ShowStars(int score) {
		for (int i = 0; i < stars.Length; i++)
		{
			// With a saved score of 2, stars 0 and 1 show and every later star hides.
			stars[i].SetActive(i + 1 <= score);
		}
	}
	
	public void goToLevel() {
		PlayerPrefs.SetInt("match3_current_level", levelNum);
		// For levelNum 3 this requests "Stage 3".
		boardManager.LoadStage("Stage " + levelNum.ToString());
	}
}
