/*
 * Shows one photo-album page in one of three states, based on the current calendar day and the run
 * of consecutively found scavenger items. A page is locked, unlocked with a hidden image and hint,
 * or found with the image fully shown. The state is recomputed every time the page is enabled.
 * Hint briefly fades the hidden image in and out and plays an optional sound; repeat calls are
 * ignored while it runs.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core.Books
{
    /// <summary>
    /// Script used to control items that are page number conditional. This script is broken down into three states locked, unlocked but not found, and unlocked and found.
    /// </summary>
    public class SantaPhotoAlbumPage : BookPage
    {
        public int day = 0;

        [Header("UI")]
        public TMP_Text title;
        public Image santaImage;
        public Image lockImage;
        public TMP_Text hintText;

        private Sequence sequence;

        public AudioClip hintSound;

        private void OnEnable()
        {
            UpdateFoundStatus();
        }

        private void UpdateFoundStatus()
        {
            // A future day is locked whatever the found status.
            if (day > DateModel.instance.CurrentCalendarDay)
            {
                Lock();
                return;
            }

            // Counts found items from day 1 and stops at the first gap. Example: found flags
            // T,T,F,T give 2, so pages 1 and 2 are found, page 3 is open for searching, and page 4
            // stays locked.
            int lastFoundDayIndex = 0;
            bool[] foundStatus = ScavengerHuntTracker.getFoundItems();

            // Only the first 25 entries are checked.
            for (int i = 0; i < 25; i++)
            {
                if (!foundStatus[i]) { break; }
                lastFoundDayIndex = i + 1;
            }

            if (day <= lastFoundDayIndex)
            {
                UnlockFound();
                return;
            }

            // Only the single page right after the found run is open for searching.
            if(day -1 == lastFoundDayIndex)
            {
                UnlockNotFound();
                return;
            }

            Lock();
        }

        public string GetOrdinal(int day)
        {
            // Days 10 to 20 all take "th"; otherwise the last digit decides, so 22 gives "nd" and
            // 13 gives "th".
            if (10 <= day && day <= 20) { return "th"; }

            switch (day % 10)
            {
                case 1: return "st";
                case 2: return "nd";
                case 3: return "rd";
                default: return "th";
            }
        }

        public void Lock()
        {
            santaImage.gameObject.SetActive(false);
            lockImage.gameObject.SetActive(true);
            hintText.gameObject.SetActive(false);
        }

        public void UnlockNotFound()
        {
            santaImage.gameObject.SetActive(true);
            // Fully transparent but active, so that Hint can fade it in.
            santaImage.color = new Color(1, 1, 1, 0);
            lockImage.gameObject.SetActive(false);
            hintText.gameObject.SetActive(true);
        }

        public void UnlockFound()
        {
            santaImage.color = new Color(1, 1, 1, 1);
            santaImage.gameObject.SetActive(true);
            lockImage.gameObject.SetActive(false);
            hintText.gameObject.SetActive(false);
        }

        public void Hint()
        {
            // Non-null while a sequence plays; OnComplete clears it. The hint runs 0.5 s in to 0.3
            // alpha, holds 1 s, and fades out over 0.5 s.
            if (sequence != null) { return; }

            sequence = DOTween.Sequence();
            sequence.SetAutoKill(true)
                .Append(santaImage.DOFade(0.3f, 0.5f))
                .AppendInterval(1)
                .Append(santaImage.DOFade(0f, 0.5f))
                .OnComplete(() => { sequence = null; });

            sequence.Play();

            if (hintSound != null)
            {
                MusicPlayer.instance.sfxPlayer.PlayOneShot(hintSound);
            }
        }
    }
}
