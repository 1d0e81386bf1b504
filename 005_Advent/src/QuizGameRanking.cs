using Advent.Core;
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class QuizGameRanking : MonoBehaviour
{
    public List<string> Ranks;
    public string MaxRank;
    public int TotalStars;
    public int AnsweredQuestions;
    public TMP_Text RankingText;
    public TMP_Text TotalPoints;

    public QuizGame QuizGame;

    public int YourRank;
    private bool FirstRun = true;
    private int OldScore = 0;
    private int OldRank = 0;

    public void UpdateRank()
    {
        //total point animation
        //not on initial loadup
        if (OldScore != 0)
        {
            if (OldScore < AnsweredQuestions)
            {
                TotalPoints.transform.DOPunchPosition(new Vector3(0, 10, 0), 0.4f, 3, 1.0f).SetDelay(0.1f);
            }

        }

        // The maximum is five stars per day through CurrentDay plus 20; with CurrentDay 4 it shows
        // "/40".
        TotalPoints.text = AnsweredQuestions.ToString() + "/" + ((QuizGame.CurrentDay * 5) + 20).ToString();

        //calculate current rank
        float Percentage = AnsweredQuestions / (float)TotalStars;
        YourRank = (int)Mathf.Floor(Percentage * Ranks.Count);

        //new rank earned, play animation
        if (OldRank < YourRank)
        {
            RankingText.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 1.2f, 10, 1.0f).SetDelay(0.4f);

            //dispatches event to scene canvas, can send args, and can be listened for by any script that's part of this simple
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationArgs());

            //play victory music
            QuizGame.PlayVictorySFX();
        }

        // A full score would floor to Ranks.Count, past the last index, so MaxRank is used
        // instead.
        if (Percentage == 1)
        {
            //max score, maxrank
            RankingText.text = MaxRank;
        }
        //min score, minrank
        //only one array item, don't subtract check to offset array
        else if (Percentage < (1 / Ranks.Count))
        {
            RankingText.text = Ranks[0];
        }
        else
        {
            //your rank is some value between highest and lowest
            RankingText.text = Ranks[YourRank];
        }

        if (!FirstRun)
        {
            if (YourRank == TotalStars)
            {
                //make the total score / total score value count up and down, lol
                DOTween.Kill(RankingText);
                DOTween.Kill(TotalPoints);

                TotalPoints.transform.DOPunchPosition(new Vector3(0, 10, 0), 0.4f, 3, 1.0f).SetDelay(0.1f);

                RankingText.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 1.2f, 10, 1.0f).SetDelay(0.4f);

                EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationArgs());

            }
        }


        FirstRun = false;

    }


    public void AddPoints(int Points)
    {
        //called by click function at initial start
        AnsweredQuestions += Points;
    }

    public void RecalculateRank()
    {
        //save values for refresh comparisons
        OldScore = AnsweredQuestions;
        OldRank = YourRank;

        //erase points balance, but not the highest rank
        AnsweredQuestions = 0;
    }
}
