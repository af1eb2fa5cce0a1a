/*
 * xUnit tests that drive the whole game through Scene the way the console does, with typed
 * commands, frames and printed screen lines, and that check both the screen and what ends up in
 * PlayerPrefs. Each test starts with preferences cleared by the constructor, may seed preferences
 * with PlayerPrefsX, and then calls Load, which resets GameManager.instance before building a
 * fresh scene; seeding comes before Load so the scene starts from it. Other tests skip the scene
 * and exercise QuestionsManager, Question and TextInterfaceManager directly, sometimes writing
 * their own JSON into the Resources folder beside the test binaries. Expected strings come from
 * the shipped English and French resource files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

// The game's state is static (GameManager.instance, PlayerPrefs), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from empty preferences. Only
    /// the in-memory dictionary is cleared here.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
    }

    private static Scene Load()
    {
        // With the invariant culture, numbers print with a dot, as in 4.5g, and
        // Application.systemLanguage reads Unknown, so the start-up language does not depend on
        // the machine.
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        // The instance is static and would otherwise still hold the previous test's manager.
        GameManager.instance = null;
        return Scene.Load();
    }

    private static string[] Screen(Scene scene)
    {
        return scene.Screen().Split(Environment.NewLine);
    }

    private static Question Current(Scene scene)
    {
        // Finds the playable question whose text is on screen; this gives null if the text matches
        // none, and it relies on question texts being distinct.
        return scene.gameManager.questionsManager.PlayableQuestionsSet.Find(question => question.question == scene.play.questionText.text);
    }

    private static void AnswerRight(Scene scene)
    {
        scene.Command("answer " + Current(scene).correct);
    }

    /// <summary>The same promotion is not raised twice: the next right answer opens no popup.</summary>
    private static void AssertNoEventOnReplay(Scene scene)
    {
        // Moves on, answers right and expects the popup to stay closed.
        scene.Command("next");
        AnswerRight(scene);
        Assert.False(scene.popupPanel.activeSelf);
    }

    private static void Select(string key, int index)
    {
        // Six flags with only the given index, 0 to 5, set.
        bool[] selected = new bool[6];
        selected[index] = true;
        PlayerPrefsX.SetBoolArray(key, selected);
    }

    private static void AssertOnScreen(Scene scene, params string[] lines)
    {
        string[] screen = Screen(scene);
        foreach (string line in lines)
        {
            // On failure the message carries the whole screen.
            Assert.True(screen.Contains(line), line + " not in:\n" + string.Join("\n", screen));
        }
    }

    private static List<string> Ids(QuestionsManager manager, bool withAlreadyAsked)
    {
        // Rebuilds the pool first, so the ids reflect the preferences set just before; with true,
        // already asked questions are kept, as the filter test shows.
        manager.makePlayableQuestionsSet(withAlreadyAsked);
        return manager.PlayableQuestionsSet.Select(question => question.id).ToList();
    }

    private static string ResourceFile(string path)
    {
        // This is the folder Resources.Load reads, under its json subfolder, so a file written
        // here can be loaded by name.
        return Path.Combine(AppContext.BaseDirectory, "Resources", "json", path + ".json");
    }

    [Fact]
    public void Start_ShowsTheHomeScreenInTheSavedLanguage()
    {
        Scene scene = Load();

        // Screen ends every line with a newline, so the split leaves a final empty string; the
        // hidden rules panel adds no lines.
        Assert.Equal(new[] { "HomePanel", "playToBecome: Play to become a master baker!", "dashboardButtonText: Dashboard", "playButtonText: Play", "" }, Screen(scene));
        Assert.Equal("English", PlayerPrefs.GetString("language"));
        Assert.Equal(5, scene.gameManager.getContinentParam("thirdtier"));
        // With nothing selected and nothing asked, all 15 shipped English questions are playable.
        Assert.Equal(15, Ids(scene.gameManager.questionsManager, false).Count);

        // The language is read at start-up, so it is changed before a new Load.
        PlayerPrefs.SetString("language", "French");
        AssertOnScreen(Load(), "playButtonText: Jouer");
    }

    [Fact]
    public void Rules_ShowTheirTextsInTheCurrentLanguage()
    {
        Scene scene = Load();
        scene.Command("rules");
        // The version line uses Application.version, which the stub takes from the entry assembly
        // as three parts.
        AssertOnScreen(scene, "titleText: Rules", "brandText: A baking quiz", "versionText: V" + Application.version);

        scene.Command("rules off");
        Assert.DoesNotContain("titleText: Rules", Screen(scene));

        scene.Command("language French");
        scene.Command("rules");
        AssertOnScreen(scene, "titleText: Règles", "brandText: Un quiz de boulangerie");
    }

    [Fact]
    public void Dashboard_ShowsScoresHatsAndPortraits()
    {
        // Category 0 has 2 answers and category 5 has 3. The expected hats show one gold hat per
        // answer, up to three: Cat1Caps0 and Cat1Caps1 gold and Cat1Caps2 plain, all of Cat6 gold,
        // and Cat2 plain at 0. Sprite and cap names number from 1.
        PlayerPrefsX.SetIntArray("categoriesCounter", new[] { 2, 0, 0, 0, 0, 3 });
        PlayerPrefsX.SetFloatArray("scores", new[] { 4.5f, 0, 0, 0, 0, 7 });
        // Continent2 has a counter of 4 with three flagged categories and expects portrait
        // continent3Persos2, while Continent0 has a higher counter of 5 but only two flags and
        // expects continent1Persos0.
        PlayerPrefs.SetInt("Continent2Counter", 4);
        PlayerPrefsX.SetBoolArray("Continent2categoriesFlag", new[] { true, true, true, false, false, false });
        PlayerPrefs.SetInt("Continent0Counter", 5);
        PlayerPrefsX.SetBoolArray("Continent0categoriesFlag", new[] { true, true, false, false, false, false });
        Scene scene = Load();

        scene.Command("dashboard");

        Assert.Equal("DashboardPanel", Screen(scene)[0]);
        AssertOnScreen(scene, "categoriesScore0: 4.5g", "categoriesScore5: 7g",
            "Cat1Caps0: [hatGold]", "Cat1Caps1: [hatGold]", "Cat1Caps2: [hat]", "Cat6Caps2: [hatGold]", "Cat2Caps0: [hat]",
            "continentsPersoImage2: [continent3Persos2]", "continentsPersoImage0: [continent1Persos0]");
    }

    [Fact]
    public void Choosing_SavesTheSelectionAndNarrowsThePlay()
    {
        Scene scene = Load();
        scene.Command("dashboard");
        // The first click on each toggle turns it on.
        scene.Command("category 0");
        scene.Command("continent 2");

        Assert.Equal(new[] { true, false, false, false, false, false }, PlayerPrefsX.GetBoolArray("categoriesSelected", false, 6));
        Assert.True(PlayerPrefsX.GetBoolArray("continentsSelected", false, 6)[2]);
        // The selected category shows the selected separator sprite. The selected continent gets a
        // tint while continent 3 stays white, so no colour is printed for it, and neither has a
        // sprite, so both show [].
        AssertOnScreen(scene, "categoriesPanel0: [selectedSeparator]", "categoriesPanel1: [normalSeparator]",
            "continentsPanel2: [] RGBA(0.718, 0.094, 0.502, 0.078)", "continentsPanel3: []");

        scene.Command("play");
        // The test expects this question as the first one shown for Baked product in West Europe.
        Assert.Equal("Which country does the baguette come from?", scene.play.questionText.text);
        AssertOnScreen(scene, "SelectedCategoryText: Baked product", "SelectedContinentText: West Europe");

        scene.Command("dashboard");
        // Category 0 and continent 2 stay on, so each label turns into a count of two. The pool
        // keeps the file's order: q01, q03, q06.
        scene.Command("category 4");
        scene.Command("continent 0");
        scene.Command("play");
        AssertOnScreen(scene, "SelectedCategoryText: 2 categories", "SelectedContinentText: 2 continents");
        Assert.Equal(new[] { "q01", "q03", "q06" }, scene.gameManager.questionsManager.PlayableQuestionsSet.Select(question => question.id));
    }

    [Fact]
    public void Language_SwitchesLabelsAndQuestions()
    {
        Scene scene = Load();
        scene.Command("dashboard");
        scene.Command("category 0");
        scene.Command("continent 2");
        scene.Command("language French");

        Assert.Equal("French", PlayerPrefs.GetString("language"));
        Assert.Equal("Jouer", scene.home.playButtonText.text);
        Assert.Equal("Mon tableau de bord", scene.dashboard.myDashBoardText.text);
        Assert.Equal("Mauvaise réponse", scene.play.WrongTitle.text);
        // The flag images mark the chosen language: French on, English off.
        Assert.True(scene.dashboard.frButton.GetComponent<UnityEngine.UI.Image>().enabled);
        Assert.False(scene.dashboard.enButton.GetComponent<UnityEngine.UI.Image>().enabled);

        scene.Command("play");
        Assert.Equal("De quel pays vient la baguette ?", scene.play.questionText.text);
    }

    [Fact]
    public void Reset_ClearsProgressButKeepsSelectionsAndLanguage()
    {
        PlayerPrefsX.SetFloatArray("scores", new[] { 3f, 0, 0, 0, 0, 0 });
        PlayerPrefsX.SetIntArray("categoriesCounter", new[] { 1, 0, 0, 0, 0, 0 });
        PlayerPrefsX.SetStringArray("alreadyAsked", new[] { "q01" });
        PlayerPrefs.SetInt("Continent2Counter", 1);
        Select("Continent2categoriesFlag", 0);
        Select("categoriesSelected", 0);
        PlayerPrefs.SetString("language", "French");
        Scene scene = Load();
        scene.Command("dashboard");
        scene.Command("settings");
        scene.Command("reset");
        AssertOnScreen(scene, "parametersResetConfirmYes: Oui");

        scene.Command("yes");

        foreach (string key in new[] { "scores", "categoriesCounter", "alreadyAsked", "Continent2categoriesFlag" })
        {
            Assert.Null(PlayerPrefs.GetString(key, null));
        }
        Assert.Equal(-1, PlayerPrefs.GetInt("Continent2Counter", -1));
        Assert.True(PlayerPrefsX.GetBoolArray("categoriesSelected", false, 6)[0]);
        Assert.Equal("French", PlayerPrefs.GetString("language"));
        AssertOnScreen(scene, "categoriesScore0: 0g", "Cat1Caps0: [hat]", "categoriesPanel0: [selectedSeparator]");
        Assert.DoesNotContain("parametersResetConfirmYes: Oui", Screen(scene));
    }

    [Fact]
    public void Play_RewardsTheStakeAndShowsTheRightAnswer()
    {
        // Only category 0 is selected, and no continent, which leaves every continent open.
        Select("categoriesSelected", 0);
        Scene scene = Load();
        scene.Command("play");
        Question question = Current(scene);
        AnswerRight(scene);

        // Answered before any frame passes, the first question pays the full 3 g.
        AssertOnScreen(scene, "Prize: You win 3 g", "GoodCorrectAnswer: " + question.getGoodAnswer());
        Assert.Equal(3f, PlayerPrefsX.GetFloatArray("scores", 0, 6)[0]);

        scene.Command("next");
        // After 12 simulated seconds the timer reads 19 and the stake on offer has dropped from 3
        // g to 2 g.
        scene.Frame(12);
        AssertOnScreen(scene, "timerText: 19", "progressText: 2 g");
        question = Current(scene);
        // Picks the next index round the list, which differs from the right one whenever there are
        // at least two answers: with 4 answers and correct 3, it answers 0.
        scene.Command("answer " + (question.correct + 1) % question.answers.Count);
        AssertOnScreen(scene, "WrongCorrectAnswer: " + question.getGoodAnswer(), "AnswerDetails: " + question.details);
        // A wrong answer leaves the saved score at 3 g.
        Assert.Equal(3f, PlayerPrefsX.GetFloatArray("scores", 0, 6)[0]);

        // Time-out on the question that has no detail.
        scene.Command("dashboard");
        // Clears category 0, selects category 2 and adds continent 0.
        scene.Command("category 0");
        scene.Command("category 2");
        scene.Command("continent 0");
        scene.Command("play");
        // 32 seconds outruns the timer, so the question times out and shows the wrong-answer
        // panel. That question has no detail, so AnswerDetails is hidden, and questionText is gone
        // because the game panel is.
        scene.Frame(32);
        AssertOnScreen(scene, "WrongTitle: Wrong answer", "WrongCorrectAnswer: Sourdough");
        Assert.DoesNotContain(Screen(scene), line => line.StartsWith("AnswerDetails") || line.StartsWith("questionText"));

        // No question is of Local specificities in Oceania: no question shows, and the clock left running stops.
        scene.Command("next");
        scene.Command("dashboard");
        // Continent 0 is cleared and continent 4 selected, leaving Oceania alone with category 2.
        scene.Command("continent 0");
        scene.Command("continent 4");
        scene.Command("play");
        scene.Frame(32);
        AssertOnScreen(scene, "SelectedContinentText: Oceania");
        Assert.DoesNotContain(Screen(scene), line => line.StartsWith("questionText") || line.StartsWith("Wrong"));
    }

    [Fact]
    public void Promotions_RaiseTheirEventOnceAndShowItsPanel()
    {
        // Third answer in a category, alone.
        PlayerPrefsX.SetIntArray("categoriesCounter", new[] { 2, 0, 0, 0, 0, 0 });
        Select("categoriesSelected", 0);
        Select("continentsSelected", 1);
        Scene scene = Load();
        scene.Command("play");
        AnswerRight(scene);
        AssertOnScreen(scene, "OnlyOneEventImage: [OnlyOneEventCategoriesPicto0]", "OnlyOneEventFirstText: Baked product",
            "OnlyOneEventSecondText: Master baker", "winsText: You win");
        AssertNoEventOnReplay(scene);

        // Continent ranks, once three categories are played there.
        PlayerPrefs.DeleteAll();
        // Continent 2 starts with a counter of 2 and flags for categories 1 and 4. Each right
        // answer in category 0 adds one: at 3 the first rank shows, at 4 the second, and at 5, the
        // thirdtier value from the start test, the top rank shows.
        PlayerPrefsX.SetIntArray("categoriesCounter", new[] { 9, 0, 0, 0, 0, 0 });
        PlayerPrefs.SetInt("Continent2Counter", 2);
        PlayerPrefsX.SetBoolArray("Continent2categoriesFlag", new[] { false, true, false, false, true, false });
        Select("categoriesSelected", 0);
        Select("continentsSelected", 2);
        scene = Load();
        scene.Command("play");
        AnswerRight(scene);
        AssertOnScreen(scene, "continentTierImage: [continent3Persos0]", "continentText: West Europe", "continentDetailText: First rank: 3 questions answered");
        scene.Command("next");
        AnswerRight(scene);
        AssertOnScreen(scene, "continentTierImage: [continent3Persos1]", "continentDetailText: Second rank: 4 questions answered");
        scene.Command("next");
        AnswerRight(scene);
        AssertOnScreen(scene, "OnlyOneEventImage: [continent3Persos2]", "OnlyOneEventFirstText: West Europe", "OnlyOneEventSecondText: Master baker");
        // The top rank uses the one-event panel instead of the continent panel.
        Assert.DoesNotContain("continentText: West Europe", Screen(scene));
        AssertNoEventOnReplay(scene);

        // The last unasked question.
        PlayerPrefs.DeleteAll();
        // Marks q01 to q14 as asked, leaving one unasked question among the 15.
        PlayerPrefsX.SetStringArray("alreadyAsked", Enumerable.Range(1, 14).Select(i => "q" + i.ToString("00")).ToArray());
        PlayerPrefsX.SetIntArray("categoriesCounter", new[] { 0, 0, 0, 0, 9, 0 });
        Select("categoriesSelected", 4);
        scene = Load();
        scene.Command("play");
        AnswerRight(scene);
        AssertOnScreen(scene, "OnlyOneEventImage: [OnlyOneEventMasterBaker]", "OnlyOneEventFirstText: Every question answered", "winsText: You win");
        AssertNoEventOnReplay(scene);

        // A question of no known category raises nothing and still leaves the pool.
        Question pastry = new Question(JsonMapper.ToObject(QuestionJson("pastry", 2, "Pastry", "West Europe")));
        scene.gameManager.questionsManager.PlayableQuestionsSet.Add(pastry);
        Assert.False(scene.gameManager.addScore(pastry, 3f).isEvent());
        // Scoring takes the question out of the pool even though no event is raised.
        Assert.DoesNotContain(pastry, scene.gameManager.questionsManager.PlayableQuestionsSet);
    }

    /// <summary>
    /// Builds the smallest question JSON: answers a0 up to a(n-1), and the answer index inserted
    /// unquoted as a number. For example, QuestionJson("x", 2, ...) has answers a0 and a1 with
    /// answer 0.
    /// </summary>
    private static string QuestionJson(string id, int answers, string category, string continent, string answer = "0")
    {
        string list = string.Join(",", Enumerable.Range(0, answers).Select(i => "\"a" + i + "\""));
        return "{\"id\":\"" + id + "\",\"question\":\"" + id + "?\",\"answers\":[" + list + "],\"answer\":" + answer
            + ",\"answer_detail\":\"\",\"category\":\"" + category + "\",\"continent\":\"" + continent + "\",\"difficulty\":\"easy\"}";
    }

    [Fact]
    public void Question_ParsesItsAnswerAndMatchesCategoryAndContinent()
    {
        Assert.Throws<OverflowException>(() => new Question(JsonMapper.ToObject(QuestionJson("x", 2, "Process", "OCEA", "-1"))));

        // Category and continent names match regardless of case: RAW MATERIAL and asia pacific
        // both give index 5.
        Question question = new Question(JsonMapper.ToObject(QuestionJson("x", 3, "RAW MATERIAL", "asia pacific", "2")));
        Assert.Equal("a2", question.getGoodAnswer());
        Assert.Equal(5, question.getCategoryIndex());
        Assert.Equal(5, question.getContinentIndex());

        question = new Question(JsonMapper.ToObject(QuestionJson("x", 2, "Pastry", "Antarctica")));
        Assert.Equal(-1, question.getCategoryIndex());
        Assert.Equal(-1, question.getContinentIndex());
        // International gives -100, distinct from the -1 of an unknown continent.
        Assert.Equal(-100, new Question(JsonMapper.ToObject(QuestionJson("x", 2, "Process", "International"))).getContinentIndex());
    }

    [Fact]
    public void PlayableSet_KeepsOnlyAnswerableQuestionsOfTheSelection()
    {
        // Eight questions, each testing one filter: five and one answers, an unknown category, an
        // unknown continent, International, two plain ones and one already asked.
        File.WriteAllText(ResourceFile("Questions/Filter"), "{\"questions\":[" + string.Join(",",
            QuestionJson("five", 5, "Process", "West Europe"), QuestionJson("one", 1, "Process", "West Europe"),
            QuestionJson("unknownCategory", 2, "Pastry", "West Europe"), QuestionJson("unknownContinent", 2, "Process", "Antarctica"),
            QuestionJson("international", 2, "Process", "International"), QuestionJson("europe", 3, "Baked product", "West Europe"),
            QuestionJson("america", 4, "Process", "North America"), QuestionJson("asked", 2, "Process", "North America")) + "]}");
        PlayerPrefsX.SetStringArray("alreadyAsked", new[] { "asked" });
        QuestionsManager manager = new QuestionsManager("Filter");

        // Only international, europe and america survive; asked comes back only when asked
        // questions are allowed.
        Assert.Equal(new[] { "international", "europe", "america" }, Ids(manager, false));
        Assert.Equal(new[] { "international", "europe", "america", "asked" }, Ids(manager, true));
        Select("continentsSelected", 2);
        // Selecting continent 2 drops International along with North America.
        Assert.Equal(new[] { "europe" }, Ids(manager, false));
        PlayerPrefs.DeleteKey("continentsSelected");
        Select("categoriesSelected", 4);
        // With category 4 alone, only the Process questions stay, International included, since no
        // continent is selected.
        Assert.Equal(new[] { "international", "america" }, Ids(manager, false));
    }

    [Fact]
    public void NextQuestion_NeverRepeatsTheLastAndFallsBackToAskedQuestions()
    {
        QuestionsManager manager = new QuestionsManager("English");
        manager.makePlayableQuestionsSet(false);
        string last = null;
        // Thirty draws, each compared with the one before.
        for (int i = 0; i < 30; i++)
        {
            string id = manager.getNextQuestion().id;
            Assert.NotEqual(last, id);
            last = id;
        }

        // Once every question has been asked, the fresh pool is empty, yet getNextQuestion still
        // returns one and the pool is back to all 15.
        PlayerPrefsX.SetStringArray("alreadyAsked", manager.PlayableQuestionsSet.Select(question => question.id).ToArray());
        manager.makePlayableQuestionsSet(false);
        Assert.Empty(manager.PlayableQuestionsSet);
        Assert.NotNull(manager.getNextQuestion());
        Assert.Equal(15, manager.remainingPlayableQuestions());
    }

    [Fact]
    public void Translation_ReadsFlatKeysThenDottedPaths()
    {
        // A flat key that holds the whole dotted name wins over the nested path. A dotted path
        // walks nested objects, and a key found nowhere comes back unchanged.
        File.WriteAllText(ResourceFile("Interface/Flat"), "{\"translations\":{\"home.play-btn\":\"Flat\",\"home\":{\"play-btn\":\"Nested\",\"rules\":{\"title\":\"Deep\"}}}}");
        TextInterfaceManager texts = new TextInterfaceManager("Flat");

        Assert.Equal("Flat", texts.getTranslation("home.play-btn"));
        Assert.Equal("Deep", texts.getTranslation("home.rules.title"));
        Assert.Equal("home.rules.none", texts.getTranslation("home.rules.none"));
    }

    private static IEnumerable<string> Keys(JsonData data, string path)
    {
        // Each leaf becomes its dotted path from the root, starting with a dot, for example
        // .translations.home.play-btn; both files get the same prefix, so they compare equally.
        return data.IsObject ? data.Keys.SelectMany(key => Keys(data[key], path + "." + key)) : new[] { path };
    }

    private static JsonData ReadResource(string path)
    {
        return JsonMapper.ToObject(File.ReadAllText(ResourceFile(path)));
    }

    [Fact]
    public void ShippedFiles_HoldTheSameKeysAndQuestionsInBothLanguages()
    {
        // Both interface files must have the same set of leaf paths, and both question files the
        // same ids in the same order.
        Assert.Equal(Keys(ReadResource("Interface/English"), "").OrderBy(key => key), Keys(ReadResource("Interface/French"), "").OrderBy(key => key));
        Assert.Equal(Ids(new QuestionsManager("English"), false), Ids(new QuestionsManager("French"), false));
    }
}
