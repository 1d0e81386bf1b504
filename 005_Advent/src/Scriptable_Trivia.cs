/*
 * Defines the trivia data assets: a menu holds days, each day holds question assets, and each
 * question has one right answer and three wrong ones, each with text and an optional sprite.
 */
using System.Collections.Generic;
using UnityEngine;


// inherits from the ScriptableObject parent class
[CreateAssetMenu(fileName = "TriviaMenu", menuName = "TriviaGame/TriviaMenu")]
public class TriviaMenu : ScriptableObject
{
    public List<TriviaDay> Days;
}

[System.Serializable]
[CreateAssetMenu(fileName = "TriviaDay", menuName = "TriviaGame/TriviaDay")]
public class TriviaDay : ScriptableObject
{
    public int Day;
    public List<TriviaQuestion> Questions;
}



[System.Serializable]
[CreateAssetMenu(fileName = "Question", menuName = "TriviaGame/TriviaQuestion")]
public class TriviaQuestion : ScriptableObject
{
    public string question;
    public TriviaQuestionAnswer rightAnswer;

    public Sprite questionImage;

    public TriviaQuestionAnswer[] wrongAnswers;

    /// <summary>
    /// Fills every answer slot at construction, so a new asset starts with three empty wrong
    /// answers that the quiz reads at indexes 0 to 2.
    /// </summary>
    public TriviaQuestion()
    {
        rightAnswer = new TriviaQuestionAnswer();
        wrongAnswers = new TriviaQuestionAnswer[3];

        for (int i = 0; i < 3; i++)
        {
            wrongAnswers[i] = new TriviaQuestionAnswer();
        }

    }
}

[System.Serializable]
public class TriviaQuestionAnswer
{
    public string answer;
    public Sprite answerImage;
}
