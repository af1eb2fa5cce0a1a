/*
 * Loads game parameters and interface text at startup, switches between the UI panels, and records
 * scores and rank promotions after each answered question. Awake keeps the first instance in the
 * static field and destroys any later copy. It reads params.json before it builds the question and
 * interface managers, and every later call relies on that setup. Panel switches and language
 * changes reach the panels through SendMessage, so each panel needs a component with the named
 * method. addScore reads counters from PlayerPrefs, compares tiers before and after this answer,
 * writes the counters back, and returns an event listing any promotions.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
	[HideInInspector]
	public static GameManager instance = null;

	// Panels
	public GameObject HomePanel;
	public GameObject DashboardPanel;
	public GameObject PlayPanel;
	public GameObject FakeSplashScreenPanel;
    public GameObject rulesPanel;

	// Gestion des questions
	[HideInInspector]
	public QuestionsManager questionsManager;

	private TextInterfaceManager interfaceManager;

    /// <summary>
    /// The "params" object of params.json, with "continent" and "category" sections that hold tier
    /// thresholds; it stays null until readParams runs in Awake.
    /// </summary>
    LitJson.JsonData Params;

    /**
     * Récupérer le texte traduit pour une clef
     */
    public string getTranslation(string key)
    {
        // interfaceManager exists only after Awake, so this call fails if made before then.
        return interfaceManager.getTranslation(key);
    }

    private void readParams()
    {
        string json;
        // Reads Resources/json/params, which must have a top-level "params" object.
        TextAsset JsonFile = Resources.Load<TextAsset>("json/params");
        json = JsonFile.text;

        Params = LitJson.JsonMapper.ToObject(json)["params"];
    }

    public int getContinentParam(string key)
    {
        LitJson.JsonData continent = Params["continent"];
        if (continent.Keys.Contains(key))
        {
            // The value goes through ToString, so a JSON number and a numeric string both parse;
            // for example "secondtier": 10 returns 10.
            return int.Parse(continent[key].ToString());
        }
        else
        {
            // A missing key gives -1, and because counters start at 0 any counter already meets a
            // -1 threshold.
            return -1; // bad params.json
        }
    }

    public int getCategoryParam(string key)
    {
        LitJson.JsonData category = Params["category"];
        if (category.Keys.Contains(key))
        {
            return int.Parse(category[key].ToString());
        }
        else
        {
            return -1; // bad params.json
        }
    }
	
	void Awake ()
    {
		//Check if instance already exists
		if (instance == null)
		{
			//if not, set instance to this
			instance = this;
		}
		
		//If instance already exists and it's not this:
		else if (instance != this)
		{
			//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a GameManager.
			Destroy(gameObject);
			// Returning here keeps the duplicate from rebuilding the managers and resetting the
			// panels.
			return;
		}
		
		// Keeps this object, its managers and its panels alive across scene loads.
		DontDestroyOnLoad(gameObject);

		
		//Random
		Random.InitState(System.DateTime.Now.Second);

        // The parameters must be loaded before addScore compares any tiers.
        this.readParams();

        // Langue a utiliser
        string prefLang = PlayerPrefs.GetString("language", Application.systemLanguage.ToString());
        
		//Managers
		questionsManager = new QuestionsManager(prefLang);
        // Both managers take the same language; the interface manager saves to PlayerPrefs the
        // language it actually loaded.
        interfaceManager = new TextInterfaceManager(prefLang);

        Debug.Log("VERSION: "+Application.version);

		// Panels
		FakeSplashScreenPanel.transform.SetAsLastSibling();
		// In Unity UI the last sibling draws on top, and Home is moved last after the splash, so
		// Home ends up above the splash screen.
		FakeSplashScreenPanel.SetActive(true);
		
		HomePanel.transform.SetAsLastSibling();
		HomePanel.SetActive(true);

		DashboardPanel.SetActive(true);
		PlayPanel.SetActive(true);
	}
	
	public void MakeTransitionTo(string to)
	{
		// A name that matches no case does nothing.
		switch(to)
		{
			case "HomePanel":
				HomePanel.transform.SetAsLastSibling();
				HomePanel.GetComponent<Animator>().SetTrigger("show");
				break;
				
			case "DashboardPanel":
				DashboardPanel.transform.SetAsLastSibling();
				DashboardPanel.GetComponent<Animator>().SetTrigger("show");
				// SendMessage needs a receiver on the panel; Unity logs an error when no component
				// has a method with this name.
				DashboardPanel.SendMessage("refresh");
				break;
				
			case "PlayPanel":
				PlayPanel.transform.SetAsLastSibling();
				PlayPanel.GetComponent<Animator>().SetTrigger("show");
                // Construire le set de questions jouables
                questionsManager.makePlayableQuestionsSet(false);
                // The header and question are shown only after the playable set is rebuilt without
                // already-asked questions, so they reflect the current selection.
                PlayPanel.SendMessage("updateHeader");
				PlayPanel.SendMessage("displayQuestion");
				break;
		}
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			// Writes pending preferences to disk when the app goes to the background.
			PlayerPrefs.Save();
		}
	}
	
	void OnApplicationQuit()
	{
		PlayerPrefs.Save();
	}

    /**
     * Changer de langue a chaud
     */
    public void changeLanguage(string lang)
    {
        // Interface text is reloaded first, so each panel's setTexts reads the new strings.
        interfaceManager.changeLanguage(lang);

        HomePanel.SendMessage("setTexts");
        DashboardPanel.SendMessage("setTexts");
        PlayPanel.SendMessage("setTexts");

        questionsManager.changeLanguage(lang);
    }

    /**
     * Enregistrer le score apres une game
     */
    public MBEvent addScore(Question question, float yeast)
    {
        // Only indices 0 to 5 are scored, matching the six-slot arrays stored in PlayerPrefs.
        int categoryIndex = question.getCategoryIndex();
        int continentIndex = question.getContinentIndex();

        // Taken before the question is removed, so the victory check further down fires only on
        // the answer that uses up the last question.
        bool isNoMoreQuestion = !questionsManager.isRemainingQuestions();

        // Missing arrays come back as six zeros.
        int[] categoriesCounter = PlayerPrefsX.GetIntArray("categoriesCounter", 0, 6);
        float[] scores = PlayerPrefsX.GetFloatArray("scores", 0, 6);
        int continentNew = 0;

        var mbEvent = new MBEvent(yeast);

        // tester la montée en grade dans la categorie
        int categoryTier = 0;
        // Finds the tier the category held before this answer, so the next block can report only a
        // newly reached tier.
        if (categoryIndex >= 0 && categoryIndex <= 5)
        {
            if (categoriesCounter[categoryIndex] >= this.getCategoryParam("thirdtier"))
            {
                categoryTier = 3;
            }
            else if (categoriesCounter[categoryIndex] >= this.getCategoryParam("secondtier"))
            {
                categoryTier = 2;
            }
            else if (categoriesCounter[categoryIndex] >= this.getCategoryParam("firsttier"))
            {
                categoryTier = 1;
            }
        }

        // Tester la montée en grade dans le continent
        int continentTier = 0;
        if (continentIndex >= 0 && continentIndex <= 5)
        {
            // The per-continent counter is stored under a key such as "Continent2Counter".
            continentNew = PlayerPrefs.GetInt("Continent" + continentIndex + "Counter", 0);

            // Faut avoir joué au moins 3 categories dans le même continent pour gagner le continent
            bool[] categoriesFlag = PlayerPrefsX.GetBoolArray("Continent" + continentIndex + "categoriesFlag", false, 6);
            int sumFlag = 0;
            // Counts how many different categories have been answered on this continent; a
            // continent ranks up only when there are at least three.
            for (int i = 0; i < 6; i++) sumFlag += categoriesFlag[i] ? 1 : 0;
            if (sumFlag >= 3)
            {
                if (continentNew >= this.getContinentParam("thirdtier"))
                {
                    continentTier = 3;
                }
                else if (continentNew >= this.getContinentParam("secondtier"))
                {
                    continentTier = 2;
                }
                else if (continentNew >= this.getContinentParam("firsttier"))
                {
                    continentTier = 1;
                }
            }
        }
       
        // The continent counter and flags are updated only inside this block, so a question with a
        // valid continent but an invalid category changes nothing.
        if (categoryIndex >= 0 && categoryIndex <= 5)
        {
            scores[categoryIndex] += yeast;
            categoriesCounter[categoryIndex]++;
            PlayerPrefsX.SetFloatArray("scores", scores);
            PlayerPrefsX.SetIntArray("categoriesCounter", categoriesCounter);

            Debug.Log("categoriesCounter(" + categoryIndex + ")=" + categoriesCounter[categoryIndex] + " oldCategoryTier:" + categoryTier);
            // tester la montée en grade dans la categorie            
            if (categoriesCounter[categoryIndex] >= this.getCategoryParam("thirdtier") && categoryTier <= 2)
            {
                // With thresholds 5, 10 and 20, a counter of 9 gives old tier 1, and after it
                // rises to 10 this reports tier 2 for the category.
                mbEvent.addCategoryUp(categoryIndex, 3);
            }
            else if (categoriesCounter[categoryIndex] >= this.getCategoryParam("secondtier") && categoryTier <= 1)
            {
                mbEvent.addCategoryUp(categoryIndex, 2);
            }
            else if (categoriesCounter[categoryIndex] >= this.getCategoryParam("firsttier") && categoryTier == 0)
            {
                mbEvent.addCategoryUp(categoryIndex, 1);
            }

            // règle les promotions continent
            if (continentIndex >= 0 && continentIndex <= 5)
            {
                continentNew += 1;
                PlayerPrefs.SetInt("Continent" + continentIndex + "Counter", continentNew);
                bool[] categoriesFlag = PlayerPrefsX.GetBoolArray("Continent" + continentIndex + "categoriesFlag", false, 6);
                // categoryIndex is known to be 0 to 5 here because of the enclosing check.
                categoriesFlag[categoryIndex] = true;
                PlayerPrefsX.SetBoolArray("Continent" + continentIndex + "categoriesFlag", categoriesFlag);

                // Faut avoir joué au moins 3 categories dans le même continent pour gagner le continent
                int sumFlag = 0;
                for (int i = 0; i < 6; i++) sumFlag += categoriesFlag[i] ? 1 : 0;
                if (sumFlag >= 3)
                {
                    if (continentNew >= this.getContinentParam("thirdtier") && continentTier <= 2)
                    {
                        // Continent promotions carry an MBTypeEvent value, while category
                        // promotions carry the tier number.
                        mbEvent.addContinentUp(continentIndex, (int)MBTypeEvent.MB_EVENT_CONTINENT_METALLURGIST);
                    }
                    else if (continentNew >= this.getContinentParam("secondtier") && continentTier <= 1)
                    {
                        mbEvent.addContinentUp(continentIndex, (int)MBTypeEvent.MB_EVENT_CONTINENT_MASTERBAKER);
                    }
                    else if (continentNew >= this.getContinentParam("firsttier") && continentTier == 0)
                    {
                        mbEvent.addContinentUp(continentIndex, (int)MBTypeEvent.MB_EVENT_CONTINENT_APPRENTICE);
                    }
                }
            }
        }

        // Enlever la question du set des questions jouables
        questionsManager.removeInPlayableQuestionsSet(question.id);

        // Test de victoire, tout les questions du jeu ont été répondues
        if (!questionsManager.isRemainingQuestions() && !isNoMoreQuestion)
        {
            // This needs remaining questions before this answer and none after it.
            mbEvent.addMasterBaker();
        }

        return mbEvent;
    }
}
