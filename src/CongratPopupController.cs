/*
 * Fills in and shows a congratulation popup from an MBEvent that describes a rank gain. setEvent
 * first hides every sub-panel. It then shows either the single one-event panel or the category-up
 * and continent-up panels. The single panel is used for master baker, for a category reaching tier
 * 3 alone, or for a continent reaching its top tier alone. Texts come from GameManager
 * translations, and the yeast amount is read from the saved scores array when the popup is filled.
 * Start translates the fixed labels and hides the popup, and OnEnable translates them again so a
 * language change is picked up.
 */
using UnityEngine;
using UnityEngine.UI;

public class CongratPopupController : MonoBehaviour
{
    public GameObject popup;
    public Text titleText;
    public Text playText;
    public Text winsText;

    public GameObject categoryUpPanel;
    public GameObject continentUpPanel;
    public GameObject yeastPanel;

    /// <summary>
    /// Indexed by categoryIndex (0 to 5) when a category alone reaches tier 3.
    /// </summary>
    public Sprite[] OnlyOneEventCategoriesPicto;

    public Sprite OnlyOneEventMasterBaker;

    public GameObject OnlyOneEventPanel;
    public Text OnlyOneEventFirstText;
    public Text OnlyOneEventSecondText;
    public Image OnlyOneEventImage;

    /// <summary>
    /// Six per-continent sprite arrays indexed by continentTierIndex; setEvent picks the array with
    /// a switch on continentIndex 0 to 5.
    /// </summary>
    public Sprite[] continent1Persos;
    public Sprite[] continent2Persos;
    public Sprite[] continent3Persos;
    public Sprite[] continent4Persos;
    public Sprite[] continent5Persos;
    public Sprite[] continent6Persos;

    public Image continentTierImage;
    public Text continentText;
    public Text continentDetailText;

    public Sprite[] categoryLogo;
    public Image categoryImage;
    public Text categoryText;
    public Text categoryDetailText;
    /// <summary>
    /// Three hat images; setEvent activates the first categoryTierIndex of them.
    /// </summary>
    public Image[] Hats;

    public Text yeastText;
    public Text yeastQtyText;

    public Text winText;
    public Text winDetailText;

    /// <summary>
    /// Translated unit label, cached by setTexts and placed after every yeast amount.
    /// </summary>
    private string unitString;

    /// <summary>
    /// Translates first, then hides the popup so it appears only once setEvent activates it.
    /// </summary>
    void Start()
    {
        setTexts();
        popup.SetActive(false);
    }

    /// <summary>
    /// Refreshes the three labels that do not depend on the event; called from both Start and
    /// OnEnable.
    /// </summary>
    public void setTexts()
    {
        titleText.text = GameManager.instance.getTranslation("events.congrats");
        playText.text = GameManager.instance.getTranslation("events.play");
        unitString = GameManager.instance.getTranslation("commons.unit");
    }

    void OnEnable()
    {
        setTexts();
    }


    /// <summary>
    /// Resets the popup to an empty state, rebuilds it for anEvent, then shows it. The event's
    /// indices go straight into sprite and hat arrays, so categoryIndex and continentIndex must be
    /// 0 to 5 and continentTierIndex must lie inside the chosen continent array.
    /// </summary>
    public void setEvent(MBEvent anEvent)
    {
        // Hide all four sub-panels first so nothing from a previous event stays visible.
        yeastPanel.SetActive(false);
        continentUpPanel.SetActive(false);
        categoryUpPanel.SetActive(false);
        OnlyOneEventPanel.SetActive(false);

        // Cleared here and filled in only for a tier-3 category or a master baker event.
        winsText.text = string.Empty;

        // A master baker event ignores the category and continent flags entirely and goes to the
        // else branch.
        if (!anEvent.masterBaker)
        {
            if (anEvent.categoryUp)
            {
                if (anEvent.categoryTierIndex == 3)
                {
                    winsText.text = GameManager.instance.getTranslation("events.wins");
                }



                // A tier-3 category with no continent change gets the single large panel. If a
                // continent also changed, the regular category panel is used so the continent
                // panel can sit beside it.
                if (anEvent.categoryTierIndex == 3 && !anEvent.continentUp)
                {
                    // ############################################################
                    // One Event
                    OnlyOneEventImage.sprite = OnlyOneEventCategoriesPicto [anEvent.categoryIndex];
                    // Translation keys are numbered from 1, so categoryIndex 0 reads
                    // dashboard.categories.name1.
                    string text1 = "dashboard.categories.name" + (anEvent.categoryIndex + 1);
                    OnlyOneEventFirstText.text = GameManager.instance.getTranslation (text1);
                    OnlyOneEventSecondText.text = GameManager.instance.getTranslation ("events.masterbaker");
                    OnlyOneEventPanel.SetActive (true);
                } else {
                    yeastText.text = GameManager.instance.getTranslation ("dashboard.yeast");
                    // Reads six saved float totals, each defaulting to 0, and shows the one for
                    // this category.
                    float[] yeasts = PlayerPrefsX.GetFloatArray ("scores", 0f, 6);
                    yeastQtyText.text = yeasts [anEvent.categoryIndex] + " " + unitString;

                    categoryImage.sprite = categoryLogo [anEvent.categoryIndex];
                    winText.text = GameManager.instance.getTranslation ("events.wintitle");
                    // The translated events.winyeast pattern gets the amount as argument 0 and the
                    // unit as argument 1.
                    winDetailText.text = string.Format (GameManager.instance.getTranslation ("events.winyeast"), yeasts [anEvent.categoryIndex], unitString);


                    // Shows one hat per reached tier: tier 2 activates Hats[0] and Hats[1] and
                    // hides Hats[2], and tier 3 shows all three.
                    for (int i = 0; i < 3; i++) {
                        Hats [i].gameObject.SetActive (anEvent.categoryTierIndex > i);
                    }

                    string text = "dashboard.categories.name" + (anEvent.categoryIndex + 1);
                    // Line breaks in the category name become spaces for this one-line label.
                    categoryText.text = GameManager.instance.getTranslation (text).Replace ("\n", " ");
                    if (anEvent.categoryTierIndex == 3) {
                        categoryDetailText.text = GameManager.instance.getTranslation ("events.masterbaker");
                    } else {
                        // Tiers below 3 pick a key by number, so tier 1 reads
                        // events.categoryup.hat1.
                        categoryDetailText.text = GameManager.instance.getTranslation ("events.categoryup.hat" + anEvent.categoryTierIndex);
                    }

                    categoryUpPanel.SetActive (true);
                }
            }

            // Checked separately from the category block, so an event with both flags fills both
            // categoryUpPanel and continentUpPanel.
            if (anEvent.continentUp)
            {
                // Stays 0 when the tier matches neither case in the switch below.
                int questionCount = 0;

                string text = "dashboard.continents.name" + (anEvent.continentIndex + 1);

                // Same rule as for categories: the top continent tier alone gets the single panel,
                // and together with a category change it uses the regular continent panel.
                if (anEvent.continentTierIndex == (int)MBTypeEvent.MB_EVENT_CONTINENT_METALLURGIST && !anEvent.categoryUp) {
                    // ############################################################
                    // One Event

                    switch (anEvent.continentIndex)
                    {
                    case 0:
                        OnlyOneEventImage.sprite = continent1Persos [anEvent.continentTierIndex];
                        break;
                    case 1:
                        OnlyOneEventImage.sprite = continent2Persos [anEvent.continentTierIndex];
                        break;
                    case 2:
                        OnlyOneEventImage.sprite = continent3Persos [anEvent.continentTierIndex];
                        break;
                    case 3:
                        OnlyOneEventImage.sprite = continent4Persos [anEvent.continentTierIndex];
                        break;
                    case 4:
                        OnlyOneEventImage.sprite = continent5Persos [anEvent.continentTierIndex];
                        break;
                    case 5:
                        OnlyOneEventImage.sprite = continent6Persos [anEvent.continentTierIndex];
                        break;
                    }

                    OnlyOneEventFirstText.text = GameManager.instance.getTranslation(text).Replace ("\n", " ");
                    OnlyOneEventSecondText.text = GameManager.instance.getTranslation ("events.masterbaker");
                    OnlyOneEventPanel.SetActive (true);
                } else {
                    switch (anEvent.continentIndex)
                    {
                    case 0:
                        continentTierImage.sprite = continent1Persos[anEvent.continentTierIndex];
                        break;
                    case 1:
                        continentTierImage.sprite = continent2Persos[anEvent.continentTierIndex];
                        break;
                    case 2:
                        continentTierImage.sprite = continent3Persos[anEvent.continentTierIndex];
                        break;
                    case 3:
                        continentTierImage.sprite = continent4Persos[anEvent.continentTierIndex];
                        break;
                    case 4:
                        continentTierImage.sprite = continent5Persos[anEvent.continentTierIndex];
                        break;
                    case 5:
                        continentTierImage.sprite = continent6Persos[anEvent.continentTierIndex];
                        break;
                    }

                    continentText.text = GameManager.instance.getTranslation(text).Replace ("\n", " ");
                    if (anEvent.continentTierIndex == (int)MBTypeEvent.MB_EVENT_CONTINENT_METALLURGIST)
                    {
                        continentDetailText.text = GameManager.instance.getTranslation("events.masterbaker");
                    }
                    else
                    {
                        string tierText = string.Empty;
                        // Apprentice and master baker tiers get their ordinal word and the
                        // question-count threshold from the continent parameters; any other tier
                        // leaves an empty word and 0.
                        switch (anEvent.continentTierIndex)
                        {
                        case (int)MBTypeEvent.MB_EVENT_CONTINENT_APPRENTICE:
                            questionCount = GameManager.instance.getContinentParam("firsttier");
                            tierText = GameManager.instance.getTranslation("commons.first");
                            break;
                        case (int)MBTypeEvent.MB_EVENT_CONTINENT_MASTERBAKER:
                            questionCount = GameManager.instance.getContinentParam("secondtier");
                            tierText = GameManager.instance.getTranslation("commons.second");
                            break;
                        }

                        // The pattern gets the ordinal as argument 0 and the threshold as argument
                        // 1.
                        continentDetailText.text = string.Format(GameManager.instance.getTranslation("events.continentup"), tierText, questionCount);
                    }

                    continentUpPanel.SetActive(true);
                }
            }
        }
        else
        {
            // Master baker uses a fixed sprite with the all-questions message and the wins label.
            OnlyOneEventImage.sprite = OnlyOneEventMasterBaker;
            OnlyOneEventFirstText.text = GameManager.instance.getTranslation("events.allquestions");
            OnlyOneEventSecondText.text = GameManager.instance.getTranslation("events.masterbaker");
            winsText.text = GameManager.instance.getTranslation("events.wins");
            OnlyOneEventPanel.SetActive(true);
        }

        // Shown last, after every panel and text for this event has been set.
        popup.SetActive(true);
    }
}
