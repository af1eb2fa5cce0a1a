/*
 * Runs one quiz question at a time. updateHeader shows which categories and continents are
 * selected. displayQuestion takes the next question from the questions manager, fills the answer
 * buttons and starts a 31-second clock. Update counts down while questionPending is true and
 * lowers the stake in steps. A right click calls goodAnswer, while a wrong click or the clock
 * running out calls gameOver. goodAnswer passes the question and current stake to
 * GameManager.addScore and opens the congratulation popup when the returned event has any flag
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayController : MonoBehaviour
{
    public Text dashboardButtonText;

    // -- Questions
    public Text questionTitle;
    public Text questionText;
    public Text timerText;
    public Text atStakeText;
    public Button[] answerButton;
    public Image progressImage;
    public Text progressText;
    public GameObject GamePanel;

    // -- Wrong
    public GameObject WrongPanel;
    public Text WrongTitle;
    public Text WrongHeader;
    public Text WrongCorrectAnswer;
    public Text AnswerDetails;
    public Text WrongResume;

    // -- Good
    public GameObject GoodPanel;
    public Text GoodTitle;
    public Text Congrats;
    public Text GoodHeader;
    public Text GoodCorrectAnswer;
    public Text Prize;
    public Text GoodResume;

    // -- Header
    public GameObject NoSelectionPanel;
    public GameObject SelectedCategoryPanel;
    public Image SelectedCategoryImage;
    public Text SelectedCategoryText;
    public Sprite[] categorySprites;
    public Sprite multiCategorySprites;
    public GameObject SelectedContinentPanel;
    public Image SelectedContinentImage;
    public Text SelectedContinentText;
    public Sprite[] continentSprites;
    public Sprite multiContinentSprites;

    public GameObject popupPanel;

    /// <summary>
    /// answerClick, gameOver and goodAnswer all read this, so they must only run after
    /// displayQuestion has set it.
    /// </summary>
    private Question question;
    private float timerValue;
    /// <summary>
    /// Reward for a correct answer, recomputed every frame from timerValue.
    /// </summary>
    private float atstake;
    private string unitString;
    /// <summary>
    /// True from displayQuestion until the question ends; gates the countdown in Update.
    /// </summary>
    private bool questionPending;

    // Use this for initialization
    void Start()
    {
        questionPending = false;
        setTexts();
    }

    /// <summary>
    /// Translates the fixed labels and caches the unit string used in progressText and the prize
    /// text.
    /// </summary>
    public void setTexts()
    {
        dashboardButtonText.text = GameManager.instance.getTranslation("home.dashboard-btn");

        questionTitle.text = GameManager.instance.getTranslation("play.question.title");
        atStakeText.text = GameManager.instance.getTranslation("play.question.atstake");
        unitString = GameManager.instance.getTranslation("commons.unit");

        WrongTitle.text = GameManager.instance.getTranslation("play.answer.wrong.title");
        WrongHeader.text = GameManager.instance.getTranslation("play.answer.wrong.header");
        WrongResume.text = GoodResume.text = GameManager.instance.getTranslation("play.answer.resume");

        Congrats.text = GameManager.instance.getTranslation("play.answer.correct.congrats");
        GoodTitle.text = GameManager.instance.getTranslation("play.answer.correct.title");
        GoodHeader.text = GameManager.instance.getTranslation("play.answer.correct.header");
    }

    /// <summary>
    /// Hides the popup and both result panels, then sets up the next question.
    /// </summary>
    public void displayQuestion()
    {
        popupPanel.SetActive(false);

        GoodPanel.SetActive(false);
        WrongPanel.SetActive(false);
        GamePanel.SetActive(true);

        // All four buttons are hidden first so that a question with fewer answers leaves no old
        // buttons showing; answers.Count must not exceed the number of buttons.
        for (int i = 0; i < 4; i++)
        {
            answerButton [i].gameObject.SetActive(false);
        }
        question = GameManager.instance.questionsManager.getNextQuestion ();
        if (question == null)
        {
            // No question fits the chosen categories and continents: nothing to answer, no clock.
            questionPending = false;
            GamePanel.SetActive(false);
            return;
        }
        questionText.text = question.question;

        for (int i = 0; i < question.answers.Count; i++)
        {
            answerButton [i].GetComponentInChildren<Text> ().text = question.answers [i];
            answerButton [i].gameObject.SetActive(true);
        }



        // From 31, the truncated timer display reads 30 once the first frame's time is subtracted;
        // the stake starts at the full 3.
        timerValue = 31;
        atstake = 3f;

        questionPending = true;

        Debug.Log("------------------------------");
        Debug.Log("Question id:" + question.id);
        Debug.Log("Categorie:" + question.category);
        Debug.Log("Continent:" + question.continent);
        Debug.Log("Reponse:" + question.correct);
    }

    /// <summary>
    /// answersIndex is the button's position, compared with the question's stored correct index.
    /// </summary>
    public void answerClick(int answersIndex)
    {
        if (question.correct == answersIndex)
        {
            goodAnswer();
        }
        else
        {
            gameOver();
        }
    }

    /// <summary>
    /// Reads the saved selection and shows one of three headers: no selection, a single category or
    /// continent with its own sprite and name, or a multi sprite with the count.
    /// </summary>
    public void updateHeader()
    {
        bool[] cats = PlayerPrefsX.GetBoolArray("categoriesSelected", false, 6);
        bool[] conts = PlayerPrefsX.GetBoolArray("continentsSelected", false, 6);

        int catCounter = 0;
        int contCounter = 0;
        for (int i = 0; i < 6; i++)
        {
            catCounter += cats[i] ? 1 : 0;
            contCounter += conts[i] ? 1 : 0;
        }

        // All six selected is displayed the same way as none selected.
        if (catCounter == 6)
        {
            catCounter = 0;
        }

        if (contCounter == 6)
        {
            contCounter = 0;
        }

        NoSelectionPanel.SetActive(false);
        SelectedCategoryPanel.SetActive(false);
        SelectedContinentPanel.SetActive(false);

        if (catCounter == 0 && contCounter == 0)
        {
            NoSelectionPanel.SetActive(true);
        }
        else
        {
            // With catCounter 0 the category panel stays hidden, though the else branch below
            // still sets its multi sprite and text.
            if (catCounter > 0)
            {
                SelectedCategoryPanel.SetActive(true);
            }
            if (catCounter == 1)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (cats[i])
                    {
                        SelectedCategoryImage.sprite = categorySprites[i];
                        string value = "dashboard.categories.name" + (i + 1);
                        SelectedCategoryText.text = GameManager.instance.getTranslation(value);
                        break;
                    }
                }
            } else {
                SelectedCategoryImage.sprite = multiCategorySprites;
                // Two selected categories, for example, format the multicategories pattern with 2.
                SelectedCategoryText.text = string.Format(GameManager.instance.getTranslation("play.header.multicategories"), catCounter);
            }

            if (contCounter > 0)
            {
                SelectedContinentPanel.SetActive(true);
            }
            if (contCounter == 1)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (conts[i])
                    {
                        SelectedContinentImage.sprite = continentSprites[i];
                        string value = "dashboard.continents.name" + (i + 1);
                        SelectedContinentText.text = GameManager.instance.getTranslation(value);
                        break;
                    }
                }
            } else {
                SelectedContinentImage.sprite = multiContinentSprites;
                SelectedContinentText.text = string.Format(GameManager.instance.getTranslation("play.header.multicontinents"), contCounter);
            }
        }
    }

    /// <summary>
    /// Counts down only while a question is pending.
    /// </summary>
    void Update()
    {
        if (questionPending)
        {
            timerValue -= Time.deltaTime;


            // Stake bands: 25 seconds and above give 3, 20 to 25 give 2.5, then 2 and 1.5, and
            // under 10 seconds 0.5. A timerValue of 12.4 gives 1.5, shown as a 0.5 fill of the
            // progress bar.
            if (timerValue >= 25)
            {
                atstake = 3f;
            }
            else if (timerValue >= 20)
            {
                atstake = 2.5f;
            }
            else if (timerValue >= 15)
            {
                atstake = 2f;
            } 
            else if (timerValue >= 10)
            {
                atstake = 1.5f;
            } 
            else
            {
                atstake = 0.5f;
            }

            progressText.text = "" + atstake + " " + unitString;
            progressImage.fillAmount = (atstake / 3);

            // Running out of time counts as a wrong answer, and gameOver clears questionPending so
            // this fires once.
            if (timerValue < 0)
            {
                gameOver();
            }
            else
            {
                timerText.text = "" + (int)timerValue;
            }
        }
    }

    /// <summary>
    /// Stops the clock and shows the wrong panel with the correct answer; the details text is shown
    /// only when the question has a non-empty explanation.
    /// </summary>
    public void gameOver()
    {
        questionPending = false;
        AnswerDetails.gameObject.SetActive(false);

        GamePanel.SetActive(false);
        WrongPanel.SetActive(true);

        WrongCorrectAnswer.text = question.getGoodAnswer();

        if (question.details != string.Empty)
        {
            AnswerDetails.gameObject.SetActive(true);
            AnswerDetails.text = question.details;
        }
    }

    /// <summary>
    /// Stops the clock first, so the prize uses the stake at the moment of the click.
    /// </summary>
    public void goodAnswer()
    {
        questionPending = false;
        GamePanel.SetActive(false);
        GoodPanel.SetActive(true);

        GoodCorrectAnswer.text = question.getGoodAnswer();
        Prize.text = string.Format(GameManager.instance.getTranslation("play.answer.correct.prize"), atstake, unitString);

        // The score is added with the stake frozen when questionPending was cleared.
        MBEvent anEvent = GameManager.instance.addScore( question, atstake);
        Debug.Log (anEvent.ToString());
        if (anEvent.isEvent ()) {
            // Uses the first CongratPopupController on popupPanel; setEvent activates the popup
            // itself.
            CongratPopupController cpc = this.popupPanel.GetComponents<CongratPopupController> () [0];
            cpc.setEvent (anEvent);
        }
    }
}
