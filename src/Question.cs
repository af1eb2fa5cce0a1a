/*
 * Holds one quiz question parsed from a LitJson object, with helpers that compare and map its
 * category and continent strings. The constructor reads id, question, the answers array, the
 * answer index, answer_detail, category, continent and difficulty. getCategoryIndex and
 * getContinentIndex turn the text labels into the 0 to 5 indices used by the dashboard arrays.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class Question
{
    public Question(JsonData data)
    {
        this.id = data["id"].ToString();
        this.question = data["question"].ToString();

        this.answers = new List<string>();

        for (int i = 0; i < data["answers"].Count; i++)
        {
            this.answers.Add(data["answers"][i].ToString());
        }

        // The answer field is converted through its string form, so it must hold non-negative
        // integer text; it later indexes answers in getGoodAnswer.
        this.correct = System.Convert.ToUInt32(data["answer"].ToString());
        this.details = data["answer_detail"].ToString();
        this.category = data["category"].ToString();
        this.continent = data["continent"].ToString();
        this.difficulty = data["difficulty"].ToString();
    }

    public string id { get; set; }

    public string question { get; set;}

    public List<string> answers{ get; set; }

    public uint correct { get; set; }

    public string details { get; set; }

    public string category { get; set; }

    public string continent { get; set; }

    public string difficulty { get; set; }

    public bool isContinentIs (string continentToCheck) {
        return continent == continentToCheck;
    }

    public bool isCategoryIs(string categoryToCheck){
        return category == categoryToCheck;
    }

    public bool isDifficultyIs(string difficultyToCheck){
        return difficulty == difficultyToCheck;
    }

    public string getGoodAnswer() {
        return this.answers[(int)this.correct];
    }

    /// <summary>
    /// Matches case-insensitively and returns -1 for any category not listed.
    /// </summary>
    public int getCategoryIndex() {
        int catIndex = -1;
        switch (category.ToLower()) {
        case "baked product":
            catIndex = 0;
            break;
        case "history & science":
            catIndex = 1;
            break; 
        case "local specificities":
            catIndex = 2;
            break;
        case "market & consumption":
            catIndex = 3;
            break;
        case "process":
            catIndex = 4;
            break;
        case "raw material":
            catIndex = 5;
            break;
        }
        return catIndex;
    }

    /// <summary>
    /// Returns 0 to 5 for the listed regions, -100 for international and -1 for anything else,
    /// which keeps the two non-regional cases apart.
    /// </summary>
    public int getContinentIndex() {
        int continentIndex = -1;
        switch (continent.ToLower()) {
        case "north america":
            continentIndex = 0;
            break;
        case "latam":
            continentIndex = 1;
            break; 
        case "west europe":
            continentIndex = 2;
            break;
        case "middle-east africa":
            continentIndex = 3;
            break;
        case "ocea":
            continentIndex = 4;
            break;
        case "asia pacific":
            continentIndex = 5;
            break;
        case "international":
            continentIndex = -100;
            break;
        }
        return continentIndex;
    }
}
