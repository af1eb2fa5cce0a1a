/*
 * Drives the dashboard screen: per-category score and three hats, per-continent character images,
 * the category and continent selection used for play, the language choice and the score reset.
 * Start loads the saved selection into the Toggles, then setTexts translates the labels and ends
 * with refresh, which rebuilds all progress visuals from PlayerPrefs. The toggle handlers flip one
 * selection entry, save it and call refresh, and resetScores deletes the progress keys and calls
 * refresh too. Everything is laid out for six categories and six continents, so each per-index
 * array needs six entries and each Cat*Caps array three.
 */
using UnityEngine;
using UnityEngine.UI;

public class DashboardController : MonoBehaviour
{
    public Text myDashBoardText;
    public Text categoriesText;
    public Text[] categoriesName;
    public Text[] categoriesScore;
    /// <summary>
    /// Each panel carries a Toggle, set from the saved selection in Start, and an Image whose
    /// sprite refresh swaps to show selection.
    /// </summary>
    public GameObject[] categoriesPanel;
    public Sprite normalSeparator;
    public Sprite selectedSeparator;

    public Text[] bakingPowderText;

    public Text continentsText;
    public Text[] continentsNameText;
    /// <summary>
    /// Each panel carries a Toggle and an Image that refresh tints when the continent is selected.
    /// </summary>
    public GameObject[] continentsPanel;

    public Text playText;

    public GameObject parametersPanel;
    public Button frButton;
    public Button enButton;

    public Text parametersTitle;
    public Text paramertersLanguage;
    public Text parametersResetScores;

    public GameObject parametersResetConfirmPanel;
    public Text parametersResetConfirm;
    public Text parametersResetConfirmYes;
    public Text parametersResetConfirmNo;

    /// <summary>
    /// Three hat images per category; setHat switches their sprite between hat and hatGold.
    /// </summary>
    public Image[] Cat1Caps;
    public Image[] Cat2Caps;
    public Image[] Cat3Caps;
    public Image[] Cat4Caps;
    public Image[] Cat5Caps;
    public Image[] Cat6Caps;
    public Sprite hat;
    public Sprite hatGold;

    public Image[] continentsPersoImage;
    /// <summary>
    /// Indexed by tier 0 to 3 in setPerso, so each array needs at least four sprites.
    /// </summary>
    public Sprite[] continent1Persos;
    public Sprite[] continent2Persos;
    public Sprite[] continent3Persos;
    public Sprite[] continent4Persos;
    public Sprite[] continent5Persos;
    public Sprite[] continent6Persos;

    /// <summary>
    /// Six flags each, written to PlayerPrefs under categoriesSelected and continentsSelected after
    /// every toggle.
    /// </summary>
    private bool[] categoriesSelected;
    private bool[] continentsSelected;
    /// <summary>
    /// True only while Start runs, so toggle callbacks raised while the saved state is applied are
    /// ignored.
    /// </summary>
    private bool init;

    void Start()
    {
        // Set before touching the Toggles, because assigning isOn can raise their value-changed
        // events, and a toogle call in that window must not flip the flags just loaded.
        init = true;
        parametersPanel.SetActive(false);
        parametersResetConfirmPanel.SetActive(false);

        // Missing keys give six false flags.
        categoriesSelected = PlayerPrefsX.GetBoolArray("categoriesSelected", false, 6);
        continentsSelected = PlayerPrefsX.GetBoolArray("continentsSelected", false, 6);

        for (int i = 0; i < 6; i++)
        {
            Toggle cPanel = categoriesPanel[i].GetComponent<Toggle>();
            cPanel.isOn = categoriesSelected[i];

            Toggle coPanel = continentsPanel[i].GetComponent<Toggle>();
            coPanel.isOn = continentsSelected[i];
        }

        setSelectedLanguage();
        setTexts();

        init = false;
    }

    public void setSelectedLanguage()
    {
        // Falls back to the system language name. Only French and English change the buttons; any
        // other value leaves both images as they were.
        string language = PlayerPrefs.GetString("language", Application.systemLanguage.ToString());

        if (language == "French")
        {
            frButton.GetComponent<Image>().enabled = true;
            enButton.GetComponent<Image>().enabled = false;
        }
        else if (language == "English")
        {

            frButton.GetComponent<Image>().enabled = false;
            enButton.GetComponent<Image>().enabled = true;
        }
    }


    /// <summary>
    /// Translates all fixed labels and the six category and continent names (keys numbered from 1),
    /// then calls refresh so the score labels use the current unit text.
    /// </summary>
    public void setTexts()
    {
        myDashBoardText.text = GameManager.instance.getTranslation("dashboard.title");
        categoriesText.text = GameManager.instance.getTranslation("dashboard.categories.header");
        continentsText.text = GameManager.instance.getTranslation("dashboard.continents.header");
        playText.text = GameManager.instance.getTranslation("home.play-btn");

        parametersTitle.text = GameManager.instance.getTranslation("dashboard.parameters.title");
        paramertersLanguage.text = GameManager.instance.getTranslation("dashboard.parameters.language");
        parametersResetScores.text = GameManager.instance.getTranslation("dashboard.parameters.reset");
        parametersResetConfirm.text = GameManager.instance.getTranslation("dashboard.parameters.confirmreset");
        parametersResetConfirmYes.text = GameManager.instance.getTranslation("dashboard.parameters.yes");
        parametersResetConfirmNo.text = GameManager.instance.getTranslation("dashboard.parameters.no");

        string yeast = GameManager.instance.getTranslation("dashboard.yeast");

        for (int i = 0; i < 6; i++)
        {
            string text = "dashboard.categories.name" + (i + 1);
            categoriesName[i].text = GameManager.instance.getTranslation(text);
            bakingPowderText[i].text = yeast;

            text = "dashboard.continents.name" + (i + 1);
            continentsNameText[i].text = GameManager.instance.getTranslation(text);
        }

        refresh();
    }

    /// <summary>
    /// Ignores indices outside 0 to 5 for the category and 0 to 2 for the hat.
    /// </summary>
    private void setHat(int catIndex, int hatIndex, bool isGold)
    {
        if (catIndex >= 0 && catIndex <= 5 && hatIndex >= 0 && hatIndex <= 2)
        {
            switch (catIndex)
            {
            case 0:
                Cat1Caps[hatIndex].sprite = isGold ? hatGold : hat;
                break;
            case 1:
                Cat2Caps[hatIndex].sprite = isGold ? hatGold : hat;
                break;
            case 2:
                Cat3Caps[hatIndex].sprite = isGold ? hatGold : hat;
                break;
            case 3:
                Cat4Caps[hatIndex].sprite = isGold ? hatGold : hat;
                break;
            case 4:
                Cat5Caps[hatIndex].sprite = isGold ? hatGold : hat;
                break;
            case 5:
                Cat6Caps[hatIndex].sprite = isGold ? hatGold : hat;
                break;
            }
        }
    }

    /// <summary>
    /// Unlike setHat there is no range check: a continentIndex outside 0 to 5 does nothing, but
    /// tier must be a valid index into the chosen sprite array.
    /// </summary>
    private void setPerso(int continentIndex, int tier)
    {
        switch (continentIndex)
        {
        case 0:
            continentsPersoImage[continentIndex].sprite = continent1Persos[tier];
            break;
        case 1:
            continentsPersoImage[continentIndex].sprite = continent2Persos[tier];
            break;
        case 2:
            continentsPersoImage[continentIndex].sprite = continent3Persos[tier];
            break;
        case 3:
            continentsPersoImage[continentIndex].sprite = continent4Persos[tier];
            break;
        case 4:
            continentsPersoImage[continentIndex].sprite = continent5Persos[tier];
            break;
        case 5:
            continentsPersoImage[continentIndex].sprite = continent6Persos[tier];
            break;
        }
    }

    /// <summary>
    /// Rebuilds every progress visual from saved data. It only writes sprites, colours and texts,
    /// so it can be called after any change.
    /// </summary>
    public void refresh()
    {
        int[] categoryCounter = PlayerPrefsX.GetIntArray("categoriesCounter", 0, 6);
        float[] scores = PlayerPrefsX.GetFloatArray("scores", 0f, 6);

        for (int i = 0; i < 6; i++)
        {
            // A hat turns gold once the category counter reaches the matching category threshold.
            // A counter at or above secondtier but below thirdtier gives two gold hats and one
            // plain one.
            setHat(i, 0, categoryCounter[i] >= GameManager.instance.getCategoryParam("firsttier"));
            setHat(i, 1, categoryCounter[i] >= GameManager.instance.getCategoryParam("secondtier"));
            setHat(i, 2, categoryCounter[i] >= GameManager.instance.getCategoryParam("thirdtier"));
            categoriesScore[i].text = scores[i] + GameManager.instance.getTranslation("commons.unit");

            Image img = categoriesPanel [i].GetComponent<Image> ();
            img.sprite = categoriesSelected[i] ? selectedSeparator : normalSeparator;

            Image img2 = continentsPanel[i].GetComponent<Image>();
            // Selected continents get a tinted, mostly transparent colour (alpha 20 of 255); the
            // others stay opaque white.
            img2.color = continentsSelected[i] ? new Color32(183, 24, 128, 20) : new Color32(255, 255, 255, 255);

            int contCounter = PlayerPrefs.GetInt("Continent" + i + "Counter", 0);
            // Six flags marking which categories count for this continent; they are added up just
            // below.
            bool[] cats = PlayerPrefsX.GetBoolArray("Continent" + i + "categoriesFlag", false, 6);

            Debug.Log("#########################");
            Debug.Log("continent " + i + " Counter: " + contCounter);

            int contCatCounter = 0;
            for (int k = 0; k < 6; k++)
            {
                contCatCounter += cats[k] ? 1 : 0;
            }

            Debug.Log("continent " + i + " CategoryCounter: " + contCatCounter);
            Debug.Log("#########################");

            // The character stays at tier 0 until at least three categories are flagged. After
            // that, each continent threshold the counter reaches raises the tier, checked in
            // rising order so the highest one reached wins.
            int tier = 0;
            if (contCatCounter >= 3)
            {
                if (contCounter >= GameManager.instance.getContinentParam("firsttier"))
                {
                    tier = 1;
                }
                if (contCounter >= GameManager.instance.getContinentParam("secondtier"))
                {
                    tier = 2;
                }
                if (contCounter >= GameManager.instance.getContinentParam("thirdtier"))
                {
                    tier = 3;
                }
            }
            setPerso(i, tier);
        }
    }

    /// <summary>
    /// Reached through CategorieId; flips one flag, saves the whole array and redraws. index must
    /// be 0 to 5.
    /// </summary>
    public void toogleCategorie(int index)
    {
        if (!init)
        {
            this.categoriesSelected[index] = !this.categoriesSelected[index];
            PlayerPrefsX.SetBoolArray("categoriesSelected", this.categoriesSelected);
            refresh();
        }
    }

    public void toogleContinent(int index)
    {
        if (!init)
        {
            this.continentsSelected[index] = !this.continentsSelected[index];
            PlayerPrefsX.SetBoolArray("continentsSelected", this.continentsSelected);
            refresh();
        }
    }

    /// <summary>
    /// GameManager switches the language; only the button highlight is updated here.
    /// </summary>
    public void changeLanguage(string lang)
    {
        GameManager.instance.changeLanguage (lang);
        setSelectedLanguage ();
    }

    /// <summary>
    /// Removes the scores, asked-questions and category-counter keys and each continent's counter
    /// and flags. The saved selection and language are kept, and refresh then reads defaults of 0
    /// and false.
    /// </summary>
    public void resetScores()
    {
        PlayerPrefs.DeleteKey ("scores");
        PlayerPrefs.DeleteKey ("alreadyAsked");
        PlayerPrefs.DeleteKey ("categoriesCounter");

        for(int i = 0; i < 6; i++)
        {
            PlayerPrefs.DeleteKey ("Continent"+i+"Counter");
            PlayerPrefs.DeleteKey ("Continent"+i+"categoriesFlag");
        }
        parametersResetConfirmPanel.SetActive (false);
        refresh ();
    }
}
