/*
 * Shows one quiz calendar cell. Days after CurrentDay are tinted as locked; other days show the
 * stars saved in PlayerPrefs and add them to the ranking total. Clicking an unlocked cell starts
 * that day's quiz.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QuizGameCalendarDay : MonoBehaviour
{
    public int TriviaDay;
    public TextMeshProUGUI UIText;
    public Image MyImage;
    public Color Locked;

    public GameObject StarRankGroup;
    public List<Image> Stars;
    public Sprite EmptyStar;
    public Sprite FullStar;


    public GameObject Bow;

    public bool isLocked;
    public int MyStarRanking;

    public QuizGame QuizGame;
    public QuizGameRanking RankingScript;


    public void UpdateDay(int CurrentDay)
    {
        // Days past 25 show TriviaDay minus 25, so 27 reads "2", and they skip the lock check.
        if (TriviaDay > 25)
        {
            UIText.text = (TriviaDay - 25).ToString();
        }
        else
        {
            UIText.text = TriviaDay.ToString();

            //we're still locked
            if (TriviaDay > CurrentDay)
            {
                isLocked = true;
            }
        }


        if (isLocked)
        {
            MyImage.color = Locked;
            StarRankGroup.SetActive(false);

            if (TriviaDay == 25)
            {
                Bow.SetActive(true);
            }
        }
        else
        {
            //we have a star ranking
            //this is how many stars we got
            MyStarRanking = PlayerPrefs.GetInt("quiz_stars" + TriviaDay.ToString(), 0);
            // A day with no saved key gives 0 stars.
            MakeStars(MyStarRanking);
        }
    }

    /// <summary>
    /// Lights the first StarRanking stars, so 3 fills Stars[0] to Stars[2], then adds that count to
    /// the ranking points.
    /// </summary>
    public void MakeStars(int StarRanking)
    {
        //make star appearance happen
        for (int i = 0; i < StarRanking; i++)
        {
            Stars[i].sprite = FullStar;
        }

        //send this over and update rank
        RankingScript.AddPoints(StarRanking);

    }

    public void NavigateToQuizDay()
    {

        // Clicks on locked days do nothing.
        if (!isLocked)
        {
            QuizGame.PlayQuizDay(TriviaDay);
        }
    }

}
