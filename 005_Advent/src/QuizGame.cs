using Advent.Core;
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


// Main classs.
// Handles:
//  Populating the UI.
//  Json parsing / loading.
public class QuizGame : MonoBehaviour
{
    //set in the inspector
    public TextAsset jsonFilename;
    public TriviaMenu ScriptableMenu;
    private Dictionary<string, int> SceneDataItems;

    /// <summary>
    /// Per-sprite pick record; currentPick is hidden in the inspector because it is runtime state.
    /// </summary>
    [Serializable]
    public class UIQuizSprite
    {
        public string spriteName;
        public Sprite imageSprite;
        [HideInInspector]
        public int currentPick;
    }

    // json object, which is composed an array of trivia objects
    [Serializable]
    public class TriviaObject
    {
        public TriviaQuestion[] Trivia;
    }

    // each trivia object has question, possible answers, and picture if applicable
    [Serializable]
    public class TriviaQuestion
    {
        public string question;
        public List<string> correct;
        public List<string> b;
        public List<string> c;
        public List<string> d;
        public string pic_question;

    }

    public GameObject MainMenu;
    public GameObject InGame;
    public GameObject BackButton;
    public TMP_Text QuestionText;
    public TMP_Text ScoreText;
    public TMP_Text QuestionNumber;
    public CanvasGroup ChoicesGroup;
    public CanvasGroup AnswerGroup;
    public List<QuizGameButton> Buttons;
    public QuizGameButton Continue;
    public Image PicQuestion;

    public int QuizScore = 0;
    public int PickedDay = 0;
    public QuizGameRanking RankingScript;
    private int TotalQuestions;
    private int CurrentQuestion;
    private List<int> QuestionOrder = new List<int>();
    private TriviaObject loadedData;
    private string CorrectText;
    private bool IsGameOver;
    private Sequence QuestionReveal;
    private Sequence AnswerReveal;
    private Sequence QuestionOver;
    private Sequence GameOver;
    private Sequence StarReveal;
    public int CurrentDay;
    public List<QuizGameCalendarDay> Days;
    public QuizGameMenuNav QuizGameMenuNav;
    public int DebugPlayQuizFromThisDay = 5;
    public Sprite DefaultPic;
    public GameObject DefaultAnimation;
    public CanvasGroup RankingStars;
    public List<Image> StarGraphics;
    public Sprite EmptyStar;
    public Sprite FullStar;
    private int StarCounter = 0;


    public ConfirmModal myConfirmModal;

    public AudioClip SFXCorrect;
    public AudioClip SFXWrong;
    public AudioClip SFXButton;
    public AudioClip SFXQuestionReveal;
    public AudioClip SFXNewRank;
    public AudioClip SFX1Star;
    public AudioClip SFX2Star;
    public AudioClip SFX3Star;
    public AudioClip SFX4Star;
    public AudioClip SFX5Star;
    public AudioClip SFXClick;
    public AudioClip SFXConfirm;
    public AudioClip SFXUIClick;




    void Awake()
    {

        InitAnimations();

        //main menu
        //set listeners for our 4 possible answers
        for (int i = 0; i < 4; i++)
        {
            // Copy the loop variable so each listener keeps its own index rather than sharing the
            // final value of i.
            int index = i;
            // Clearing first keeps a second Awake or inspector-wired listeners from firing
            // HandleButtonClick twice.
            Buttons[i].myButton.onClick.RemoveAllListeners();
            Buttons[i].myButton.onClick.AddListener(() =>
            {
                HandleButtonClick(index);
            });
        }

        Continue.myButton.onClick.RemoveAllListeners();
        Continue.myButton.onClick.AddListener(() =>
        {
            ContinueQuiz();
        });

        //start out with answer group hidden since we start with that screen active
        AnswerGroup.gameObject.SetActive(false);

        //here's the redux bit
        //today is december 1st, + how far we want to set the function forward
        CurrentDay = DateModel.instance.CurrentCalendarDay + DebugPlayQuizFromThisDay;

        //depending on the month, nav will want to start at november or december
        if (CurrentDay > 0)
        {
            QuizGameMenuNav.GoToDecember();
        }
        else
        {
            QuizGameMenuNav.GoToNovember();
        }

        //start our main menu
        ShowMainMenu();

        //hide the second l01S that serves as the game
        InGame.SetActive(false);
    }

    //because the main menu is just the same L01S revealed and hidden
    //we want to recalculate rankings / days done every time
    public void ShowMainMenu()
    {
        MainMenu.SetActive(true);

        // Must run before the day loop: it stores the old total and zeroes it so UpdateDay can add
        // each day's stars afresh.
        RankingScript.RecalculateRank();

        //update each of the calendar days with their status
        //so if it's unlocked or not
        //if yes, how many stars?
        foreach (QuizGameCalendarDay CalendarDay in Days)
        {
            CalendarDay.UpdateDay(CurrentDay);
        }

        //update our ranking
        RankingScript.UpdateRank();

        //after a quiz is done, there will be a back button, but not on the main menu
        BackButton.SetActive(false);

        //hide the ranking stars animation just in case
        RankingStars.gameObject.SetActive(false);
        RankingStars.alpha = 0;
        // Keeps MakeStarGlow starting from the first star on the next game.
        StarCounter = 0;


    }

    // load the quiz json.
    public void LoadJsonQuestions(TextAsset myJSON)
    {
        string goodJSON = "";

        if (!myJSON)
        {
            loadedData = null;
            return;
        }

        string dataAsJson = myJSON.ToString();

        if (dataAsJson == null)
        {
            loadedData = null;
            return;
        }

        goodJSON = dataAsJson;

        // A missing asset leaves loadedData null instead of keeping a previous load.
        loadedData = JsonUtility.FromJson<TriviaObject>(goodJSON);
    }

    public void InitAnimations()
    {
        Debug.Log("Init");

        //how do we show a new question?
        //first, drop the question text itself into view
        //then bring in the choices
        QuestionReveal = DOTween.Sequence();

        //we want to be able to rewind on mobile after a quiz is over
        //so need to set to false, as we'll control any manual triggering
        QuestionReveal.SetAutoKill(false);

        QuestionReveal.Append(QuestionText.rectTransform.DOAnchorPos3DY(0, 0.8f, true).From(50, true));

        //how long to join the two together?
        QuestionReveal.Join(QuestionText.DOFade(1, 0.8f).From(0, true));

        // Zero duration makes the group visible instantly before the buttons fade in one after
        // another.
        QuestionReveal.Append(ChoicesGroup.DOFade(1, 0));

        //then we fade in the four buttons
        foreach (var item in Buttons)
        {
            QuestionReveal.Append(item.myButton.image.DOFade(1, 0.4f).From(0, true));
            QuestionReveal.Join(item.myText.DOFade(1, 0.4f).From(0, true));
            QuestionReveal.Join(item.myImage.DOFade(1, 0.4f).From(0, true));
        }

        //at the end, pause
        QuestionReveal.Pause();

        //step  #2
        //when we answer correctly or pick something wrong
        //a button itself calls this sequence because it's showing the answers
        //fade in UI element that says
        AnswerReveal = DOTween.Sequence();
        AnswerReveal.SetAutoKill(false);
        AnswerReveal.Join(AnswerGroup.DOFade(1, 0.4f).From(0, true));
        AnswerReveal.Pause();
        AnswerReveal.Rewind(true);

        //step #3
        //fade out answers, fade out question, restart
        QuestionOver = DOTween.Sequence();
        QuestionOver.SetAutoKill(false);
        QuestionOver.Join(AnswerGroup.DOFade(0, 0.4f).From(1, true))
            .Join(ChoicesGroup.DOFade(0, 0.4f).From(1, true))
            .Join(QuestionText.DOFade(0, 0.4f).From(1, true))
            .Join(QuestionText.rectTransform.DOAnchorPos3DY(-50, 0.4f).From(0, true))
            .OnComplete(CheckIfQuizOver);//dispatch event
        QuestionOver.Pause();
        QuestionOver.Rewind(true);

        //game over question animation
        GameOver = DOTween.Sequence();
        GameOver.SetAutoKill(false);
        GameOver.Append(AnswerGroup.DOFade(1, 0.4f).From(0, true)).Join(QuestionText.rectTransform.DOAnchorPos3DY(0, 0.8f, true).From(50, true)).Join(QuestionText.DOFade(1, 0.8f).From(0, true));
        GameOver.Pause();
    }

    public void LoadNextTriviaQuestion()
    {
        ChoicesGroup.gameObject.SetActive(true);

        //it says currentquestion, but when we start out it's 0
        global::TriviaQuestion myQ = ScriptableMenu.Days[PickedDay-1].Questions[QuestionOrder[CurrentQuestion]];
        CurrentQuestion++;
        // The count label always says "of 5" whatever TotalQuestions holds.
        QuestionNumber.text = CurrentQuestion.ToString() + " of 5";

        //reset state for the question dropping in
        //when this is called, we're starting from scene load or question complete
        QuestionText.text = myQ.question;

        //save the right answer so buttons can reference it
        CorrectText = myQ.rightAnswer.answer;

        //we need to separate the answers into a single array so we can shuffle them
        List<TriviaQuestionAnswer> myAnswers = new List<TriviaQuestionAnswer>() { myQ.rightAnswer, myQ.wrongAnswers[0], myQ.wrongAnswers[1], myQ.wrongAnswers[2] };
        HelperList.ShuffleList(myAnswers);
        HelperList.ShuffleList(myAnswers);

        //assign the button values
        for (int i = 0; i < 4; i++)
        {
            //button[i] = possible answer
            Buttons[i].myText.text = myAnswers[i].answer;
            //show text
            Buttons[i].myText.gameObject.SetActive(true);
            // Correctness is matched by answer text, so a wrong answer with the same text as the
            // right one would also count as correct.
            Buttons[i].Correct = myAnswers[i].answer == CorrectText;
            Buttons[i].myButton.interactable = true;

            //re-active checkmarks
            if (Buttons[i].Correct)
            {
                Buttons[i].Check.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
            else
            {
                Buttons[i].Check.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            }

            //make button image fully visible
            Buttons[i].myImage.color = new Color(1, 1, 1, 1);


            //set the wrong answer state to hidden
            Buttons[i].Augh.SetActive(false);
            Buttons[i].Check.SetActive(false);
        }

        //reveal the quewstion list if we find a picture
        //otherwise, play the floating balloons on repeat
        if (myQ.questionImage != null)
        {
            PicQuestion.sprite = myQ.questionImage;
            DefaultAnimation.SetActive(false);
        }
        //use default pic if we don't have one
        else
        {
            PicQuestion.sprite = DefaultPic;
            DefaultAnimation.SetActive(true);

        }



        // Only the right answer's image decides the mode, so either all four answers carry images
        // or none do.
        if (myQ.rightAnswer.answerImage != null)
        {
            //answers are images
            //show an image
            for (int i = 0; i < 4; i++)
            {
                Buttons[i].myImage.gameObject.SetActive(true);
                //assign the proper answer image
                Buttons[i].myImage.sprite = myAnswers[i].answerImage;

                //set invisible until it gets revealed
                Buttons[i].myImage.color = new Color(1, 1, 1, 0);
            }
        }
        //answers are text
        else
        {
            //hide answer image if the question has text answers
            for (int i = 0; i < 4; i++)
            {
                Buttons[i].myImage.gameObject.SetActive(false);
            }

        }

        AnswerGroup.alpha = 0;

        //run the sequence
        QuestionReveal.Restart();

        if (SFXQuestionReveal)
        {
            PlaySFX(SFXQuestionReveal);
        }

    }

    public void HandleButtonClick(int index)
    {
        //can't click when we're animating the answer reveal / not over yet
        if (!AnswerReveal.IsPlaying() && !QuestionReveal.IsPlaying())
        {
            AnswerGroup.gameObject.SetActive(true);
            AnswerReveal.Restart();

            Debug.Log("AnswerReveal");

            //show checkmarks and punish
            foreach (var item in Buttons)
            {
                // Disabling all buttons locks in the first pick for this question.
                item.myButton.interactable = false;
                item.Check.SetActive(true);

                if (item.Correct == false)
                {
                    item.myButtonBG.color = new Color(1, 1, 1, 0.25f);
                }
            }

            QuizGameButton SelectedButton = Buttons[index];

            if (SelectedButton.Correct)
            {
                QuizScore++;
                ScoreText.text = QuizScore.ToString() + "/5";

                //make button not have the outline
                SelectedButton.myButtonBG.color = new Color(1, 1, 1, 1);

                //make checkmarks animate
                SelectedButton.Check.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.4f, 10, 1.0f);

                //make the score animate
                ScoreText.transform.DOPunchPosition(new Vector3(0, 10, 0), 0.4f, 3, 1.0f);

                PlaySFX(SFXCorrect);
            }
            else
            {
                SelectedButton.Augh.SetActive(true);
                SelectedButton.Augh.transform.DOPunchRotation(new Vector3(0, 0, 10), 0.4f, 10, 1.0f);
                SelectedButton.myText.gameObject.SetActive(false);

                PlaySFX(SFXWrong);
            }

        }
    }

    public void ContinueQuiz()
    {
        //ithe quiz is over, back to menu
        if (IsGameOver)
        {
            PlaySFX(SFXClick);
            InGame.SetActive(false);
            ShowMainMenu();
        }
        //we're between questions, play clicky sound
        else
        {
            // The last question skips the click sound since the results screen plays its own star
            // sound.
            if (CurrentQuestion != TotalQuestions)
            {
                PlaySFX(SFXButton);
            }

            QuestionOver.Restart();

            Debug.Log("QuestionOver");
        }

    }

    public void CheckIfQuizOver()
    {
        //regardless of game over, the quiz has been answered by both
        //the question is no longer active
        AnswerGroup.gameObject.SetActive(false);

        // Reached from QuestionOver's OnComplete after every question; CurrentQuestion was already
        // advanced on load.
        if (CurrentQuestion == TotalQuestions)
        {
            Debug.Log("GameOver");

            //temporarily show answer layer again
            AnswerGroup.gameObject.SetActive(true);

            if (QuizScore == 0)
            {
                QuestionText.text = "Good Grief! 0 out of 5. Better luck next time.";

            }
            else
            {
                // With 3 of 5 correct this reads "You answered 3 out of 5 correctly!".
                QuestionText.text = "You answered " + QuizScore.ToString() + " out of " + TotalQuestions.ToString() + " correctly!";

                switch (QuizScore)
                {
                    case 1:
                        PlaySFX(SFX1Star);
                        break;
                    case 2:
                        PlaySFX(SFX2Star);
                        break;
                    case 3:
                        PlaySFX(SFX3Star);
                        break;
                    case 4:
                        PlaySFX(SFX4Star);
                        break;
                    case 5:
                        PlaySFX(SFX5Star);
                        break;
                    default:
                        break;
                }
                
            }



            //setup star animation
            StarCounter = 0;
            AnimateStars();

            //punch the score animation
            ScoreText.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.4f, 10, 1.0f);


            IsGameOver = true;

            // Saving after the score is final; StarRanking keeps only a better result.
            StarRanking();

            // Stops the fade-out so GameOver can bring the answer layer and result text back into
            // view.
            QuestionOver.Pause();
            GameOver.Restart();

        }
        else 
        {
            LoadNextTriviaQuestion();
        }

        
    }

    public void AnimateStars()
    {
        RankingStars.gameObject.SetActive(true);
        RankingStars.alpha = 0;

        StarReveal = DOTween.Sequence();
        StarReveal.SetAutoKill(false);

        StarReveal.Append(RankingStars.DOFade(1, 0.4f));

        //first up, our score summary at -5 stars
        foreach (var item in StarGraphics)
        {
            item.sprite = EmptyStar;
        }

        //now light up what we want visually
        for (int i = 0; i < QuizScore; i++)
        {
            // Each callback fills the next star through StarCounter, so StarCounter must be 0
            // before this sequence plays.
            StarReveal.AppendCallback(MakeStarGlow);
            StarReveal.Append(StarGraphics[i].transform.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.3f, 10, 1.0f));
        }


        StarReveal.Play();
    }

    private void MakeStarGlow()
    {
        StarGraphics[StarCounter].sprite = FullStar;
        StarCounter++;
    }

    public void PlayQuizDay(int Day)
    {
        PlaySFX(SFXButton);

        MainMenu.SetActive(false);
        InGame.SetActive(true);

        BackButton.SetActive(true);

        //this is the day we clicked on
        //used as an offset in multiple places, etc
        PickedDay = Day;

        //get total question length
        TotalQuestions = ScriptableMenu.Days[PickedDay - 1].Questions.Count;

        //clear old stuff out
        QuestionOrder = new List<int>();
        
        //fill in questions w/ index
        for (int i = 0; i < TotalQuestions; i++)
        {
            QuestionOrder.Add(i);
        }

        //scramble questions departly
        HelperList.ShuffleList(QuestionOrder);

        //show question 1
        CurrentQuestion = 0;

       

        //reset score
        QuizScore = 0;
        ScoreText.text = "0/5";

        //reset animations if we played them already
        QuestionOver.Pause();
        QuestionOver.Rewind(true);

        AnswerReveal.Pause();
        AnswerReveal.Rewind(true);

        AnswerGroup.gameObject.SetActive(false);
        ChoicesGroup.gameObject.SetActive(true);

        LoadNextTriviaQuestion();

        // Set after the first question loads so a click during setup cannot end the game.
        IsGameOver = false;

        //reset ranking star graphic status
        RankingStars.gameObject.SetActive(false);
        RankingStars.alpha = 0;
        StarCounter = 0;



    }

    public void StarRanking()
    {
        //getting passed out of bound stuff, so we clamp
        int Stars = QuizScore;

        if (Stars > 5)
        {
            Stars = 5;
        }

        if (Stars < 0)
        {
            Stars = 0;
        }
        // Keys are "quiz_stars" plus the day, e.g. "quiz_stars7"; only a higher score overwrites
        // the saved best.
        if (PlayerPrefs.GetInt("quiz_stars" + PickedDay.ToString()) < Stars)
        {
            PlayerPrefs.SetInt("quiz_stars" + PickedDay.ToString(), Stars);
        }
    }

    public void QuitQuiz()
    {
        //erase
        CurrentQuestion = 0;
        QuizScore = 0;
        ScoreText.text = "0/5";

        InGame.SetActive(false);
        ShowMainMenu();
    }

    public void CallConfirmModal()
    {
        // The second delegate is the cancel action and does nothing.
        myConfirmModal.SetupModal(delegate ()
        {
            PlaySFX(SFXConfirm);
            QuitQuiz();
        },
        delegate ()
        {
        });

        myConfirmModal.showModal();

    }

    public void CallExitConfrimModal()
    {
        //exit the game directly if we're on the main menu
        if (MainMenu.activeSelf)
        {
            SceneNavigator.GoToLastHub();
        }
        else
        {
            if(SFXUIClick)
            {
                PlaySFX(SFXUIClick);
            }
            myConfirmModal.SetupModal(delegate ()
            {
                SceneNavigator.GoToLastHub();
            },
            delegate ()
            {
            });

            myConfirmModal.showModal();
        }



        

    }

    public void PlaySFX(AudioClip clip)
    {
        SFXPlayer.instance.PlayOneShot(clip);
    }

    public void PlayVictorySFX()
    {
        PlaySFX(SFXNewRank);
    }
}
