/*
 * On Start, sets InAppReview's flag to 1 so the next review check passes.
 */
using UnityEngine;

public class Day2GameAccessedTracker : MonoBehaviour
{
    void Start()
    {
        PlayerPrefs.SetInt(InAppReview.InAppReviewFlag, 1);
    }
}
