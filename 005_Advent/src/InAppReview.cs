/*
 * Checks a one-shot PlayerPrefs flag on Start and logs a review-prompt message when it is set;
 * Day2GameAccessedTracker sets the flag to 1.
 */
using System.Collections;
using UnityEngine;

using Unity.Services.Core;

public class InAppReview : MonoBehaviour
{
    public static string InAppReviewFlag = "TriviaSceneAccessed";

    // Start is called before the first frame update
    void Start()
    {
        if(ReviewPromptConditionsMet())
        {
            Debug.Log("Display in app review prompt.");
        }
    }

    private bool ReviewPromptConditionsMet()
    {
        var triviaAccessedFlag = PlayerPrefs.GetInt(InAppReviewFlag, 0);

        // The flag is reset before returning true, so each setting of it triggers the prompt log
        // only once.
        if(triviaAccessedFlag == 1)
        {
            PlayerPrefs.SetInt(InAppReviewFlag, 0);
            return true;
        }

        return false;
    }

    private void ShowAndroidReviewPrompt()
    {
        StartCoroutine(RequestReview());
    }

    private IEnumerator RequestReview()
    {
        yield return null;
    }

    private void ShowIOSReviewPrompt()
    {
    }    
}
