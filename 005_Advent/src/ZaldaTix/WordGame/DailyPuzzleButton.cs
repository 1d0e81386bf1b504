/*
 * Drives the daily puzzle button, which can be used only once the current time reaches
 * GameManager's NextDailyPuzzleAt. Start caches the Button and wires its click to start the daily
 * puzzle and show the "game" screen. It then calls Update at once, so the right state shows
 * immediately. Each frame Update switches between an available look and a locked look, which has a
 * greyscale thumbnail and a countdown.
 */
using ZaldaTix.WordGame;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZaldaTix.WordGame
{
    [RequireComponent(typeof(Button))]
    public class DailyPuzzleButton : MonoBehaviour
    {
        [SerializeField]
        private TMPro.TMP_Text timeText;

        [SerializeField]
        private GameObject fakeButton;

        [SerializeField]
        private Image thumbnail;

        [SerializeField]
        private Material thumbnailGreyscaleMaterial;

        private Button button;

        private void Start()
        {
            button = gameObject.GetComponent<Button>();
            button.onClick.AddListener(() =>
            {
                GameManager.Instance.StartDailyPuzzle();
                UIScreenController.Instance.Show("game");
            });

            Update();
        }

        private void Update()
        {
            if (DateTime.Now >= GameManager.Instance.NextDailyPuzzleAt)
            {
                // Show as available for use
                timeText.gameObject.SetActive(false);
                button.interactable = true;
                fakeButton.SetActive(true);
                if (thumbnail != null) thumbnail.material = null;
            }
            else
            {
                // Show as unavailable for use 
                timeText.gameObject.SetActive(true);
                button.interactable = false;
                fakeButton.SetActive(false);
                if (thumbnail != null) thumbnail.material = thumbnailGreyscaleMaterial;

                TimeSpan timeSpan = GameManager.Instance.NextDailyPuzzleAt - DateTime.Now;
                // Each part is padded to two digits, so 1 h 5 min 9 s left gives 01:05:09.
                // TimeSpan.Hours runs 0–23, so waits of a day or more omit whole days.
                string hours = string.Format("{0}{1}", timeSpan.Hours < 10 ? "0" : "", timeSpan.Hours);
                string minutes = string.Format("{0}{1}", timeSpan.Minutes < 10 ? "0" : "", timeSpan.Minutes);
                string seconds = string.Format("{0}{1}", timeSpan.Seconds < 10 ? "0" : "", timeSpan.Seconds);

                timeText.text = string.Format("Next challenge in {0}:{1}:{2}", hours, minutes, seconds);
            }
        }
    }
}
