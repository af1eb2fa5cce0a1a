using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class QuestionsManager 
{
	private List<Question> QuestionsSet;

	public List<Question> PlayableQuestionsSet;

    public QuestionsManager(string language)
    {
        changeLanguage(language);
    }

    public void changeLanguage(string lang)
    {
        readQuestions(lang);
    }

	/// <summary>
	/// Falls back to the English file when no file matches the locale; the whole question list is
	/// replaced, but the playable set stays as it was until it is rebuilt.
	/// </summary>
	public void readQuestions(string locale)
	{
		string json;

        TextAsset JsonFile = Resources.Load<TextAsset>("json/Questions/" + locale);
        if (JsonFile != null)
        {
            json = JsonFile.text;
        }
        else
        {
            JsonFile = Resources.Load<TextAsset>("json/Questions/English");
            json = JsonFile.text;
        }
		
		// Transformation du json
		JsonData QuestionsSetDecode = JsonMapper.ToObject(json)["questions"];
		
		// Transformation des Json en classe de Question
		QuestionsSet = new List<Question>();

        for (int i = 0; i < QuestionsSetDecode.Count; i++)
        {
            Question question = new Question(QuestionsSetDecode[i]);
            QuestionsSet.Add(question);
		}
	}

    /**
	 * Constuire la liste des questions jouables en prenant en compte la
     * liste des questions éjà posées
	 */
	public void makePlayableQuestionsSet(bool withAlreadyAsked)
	{
        Debug.Log("------------- makePlayableQuestionsSet --------------"+withAlreadyAsked);

        // Récupérer la liste des catégories choisies
        bool[] categoriesSelected = PlayerPrefsX.GetBoolArray("categoriesSelected", false, 6);

        // Récupérer la liste des continents choisis
        bool[] continentsSelected = PlayerPrefsX.GetBoolArray("continentsSelected", false, 6);

        // les questions déja posées
        List<string> alreadyAsked = PlayerPrefsX.GetStringList("alreadyAsked");

        // Récupérer la totalité des questions en local
        PlayableQuestionsSet = new List<Question>(QuestionsSet);

        // Compter les categories et continents selectionnées
        int sumCategoriesSelected = 0;
        int sumContinentsSelected = 0;
        for (int i = 0; i < 6; i++)
        {
            sumCategoriesSelected += categoriesSelected[i] ? 1 : 0;
            sumContinentsSelected += continentsSelected[i] ? 1 : 0;
        }

        // Filtrer en foction des categories selectionnées
        for (int i = PlayableQuestionsSet.Count - 1; i >= 0; i--)
        {
            // certaines questions ne sont pas répondables
            if (PlayableQuestionsSet[i].answers.Count < 2 || PlayableQuestionsSet[i].answers.Count > 4) // car il n'y aura pas de choix dans le layout
            {
                Debug.Log("Suppression id:" + PlayableQuestionsSet[i].id + " car elle possede "+ PlayableQuestionsSet[i].answers.Count + " réponses");
                PlayableQuestionsSet.RemoveAt(i);
                continue;
            }

            // question deja posée
            if (!withAlreadyAsked && alreadyAsked.Contains(PlayableQuestionsSet[i].id))
            {
                Debug.Log("Suppression id:" + PlayableQuestionsSet[i].id + " car elle a déja été posée");
                PlayableQuestionsSet.RemoveAt(i);
                continue;
            }

            // question qui n'est pas dans les categories selectionnées
            int categoryIndex = PlayableQuestionsSet[i].getCategoryIndex();
            if (categoryIndex == -1)
            {
                Debug.Log("Suppression id:" + PlayableQuestionsSet[i].id + " car catégorie inconnu");
                PlayableQuestionsSet.RemoveAt(i);
                continue;
            }
            if (sumCategoriesSelected > 0 && categoryIndex >= 0 && categoryIndex <= 5 && !categoriesSelected[categoryIndex])
            {
                Debug.Log("Suppression id:" + PlayableQuestionsSet[i].id + " car elle n'est pas dans une catégorie jouable");
                PlayableQuestionsSet.RemoveAt(i);
                continue;
            }

            // question qui n'est pas dans les continents selectionnées
            int continentIndex = PlayableQuestionsSet[i].getContinentIndex();
            if (continentIndex == -1)
            {
                Debug.Log("Suppression id:" + PlayableQuestionsSet[i].id + " car continent inconnu");
                PlayableQuestionsSet.RemoveAt(i);
                continue;
            }
            if (sumContinentsSelected > 0)
            {
                // Values below -1 are treated as international questions: they are dropped only
                // when some continent is selected and kept when none is.
                if (continentIndex < -1)
                {
                    Debug.Log("Suppression id:" + PlayableQuestionsSet[i].id + " car c'est une question internationale");
                    PlayableQuestionsSet.RemoveAt(i);
                    continue;
                }
                else if (continentIndex >= 0 && continentIndex <= 5 && !continentsSelected[continentIndex])
                {
                    Debug.Log("Suppression id:" + PlayableQuestionsSet[i].id + " car elle n'est pas dans un continent jouable");
                    PlayableQuestionsSet.RemoveAt(i);
                    continue;
                }
            }
        }

        Debug.Log("(makePlayableQuestionsSet) Nb question restante = "+PlayableQuestionsSet.Count);
	}

    /**
	 * Supprimer par id une question du set de questions jouables
     * Lors de la suppression la question est enregistrée dans alreadyAsked des préférences
	 */
    public void removeInPlayableQuestionsSet(string id)
    {
        // Only the first entry with that id is removed. The id is recorded as asked only if it is
        // found in the playable set.
        for (int i = PlayableQuestionsSet.Count - 1; i >= 0; i--)
        {
            if ( PlayableQuestionsSet[i].id == id)
            {
                List<string> alreadyAsked = PlayerPrefsX.GetStringList("alreadyAsked");
                if (!alreadyAsked.Contains(id))
                {
                    alreadyAsked.Add(id);
                }
                PlayerPrefsX.SetStringArray("alreadyAsked", alreadyAsked.ToArray());

                PlayableQuestionsSet.RemoveAt(i);
                break;
            }
        }
        Debug.Log("(removeInPlayableQuestionsSet) Nb question restante = " + PlayableQuestionsSet.Count);
    }

	public int remainingPlayableQuestions()
	{
		return PlayableQuestionsSet.Count;		
	}
	
	public bool isRemainingQuestions()
	{
		List<string> alreadyAsked = PlayerPrefsX.GetStringList("alreadyAsked");
        Debug.Log("@@@ Nb total questions:"+ QuestionsSet.Count +" repondus:"+ alreadyAsked.Count);
        // The check compares counts, not ids, so it relies on alreadyAsked only holding ids from
        // the current question set.
        return QuestionsSet.Count != alreadyAsked.Count;
	}

    public bool isNextQuestion()
    {
        if (PlayableQuestionsSet.Count > 0)
        {
            return true;
        }
        return false;
    }

	/**
	 * Retourne la prochaine question
     * Si plus de question, le set est reconstruit avec les questions déjà posées
     * Retourne null si aucune question ne correspond à la sélection
	 */
	public Question getNextQuestion()
	{
        int rid = 0;
        // When the set is empty it is rebuilt including asked questions, so play can go on after
        // everything has been seen; the result can still be empty if the filters reject every
        // question, and then there is no question to return.
        if (PlayableQuestionsSet.Count == 0) // toutes les questions de catégories jouables ont été posées
        {
            makePlayableQuestionsSet(true);
        }
        if (PlayableQuestionsSet.Count == 0)
        {
            return null;
        }

        // On affiche pas la question precedente
        if (PlayableQuestionsSet.Count > 1)
        {
            do
            {
                rid = Random.Range(0, PlayableQuestionsSet.Count);
            }
            while (oldId == PlayableQuestionsSet[rid].id);
        }

        oldId = PlayableQuestionsSet[rid].id;
        return PlayableQuestionsSet[rid];
    }

    /// <summary>
    /// Id of the question returned last, used to avoid showing the same question twice in a row.
    /// </summary>
    private string oldId = string.Empty;
}
