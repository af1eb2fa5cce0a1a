// Does Unity's part for the scripts in src/: builds the scene's objects, runs Awake, OnEnable, Start and
// Update, turns typed commands into the scene's clicks and prints the screen.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fields stay null until Load has called Build. After that, the console host and the tests drive
/// the scene with Command and Frame and read it back with Screen, all on the same objects.
/// </summary>
public class Scene
{
    /// <summary>
    /// Each line names a sub-panel, then the fields of its controller that sit under it, so that a
    /// hidden panel's texts are not on screen.
    /// </summary>
    private static readonly string[] SubPanels =
    {
        "GamePanel questionTitle questionText timerText atStakeText answerButton progressImage progressText",
        "WrongPanel WrongTitle WrongHeader WrongCorrectAnswer AnswerDetails WrongResume",
        "GoodPanel GoodTitle Congrats GoodHeader GoodCorrectAnswer Prize GoodResume",
        "SelectedCategoryPanel SelectedCategoryImage SelectedCategoryText",
        "SelectedContinentPanel SelectedContinentImage SelectedContinentText",
        "parametersPanel parametersTitle paramertersLanguage frButton enButton parametersResetScores parametersResetConfirmPanel",
        "parametersResetConfirmPanel parametersResetConfirm parametersResetConfirmYes parametersResetConfirmNo",
        "categoryUpPanel categoryImage categoryText categoryDetailText Hats yeastText yeastQtyText winText winDetailText",
        "continentUpPanel continentTierImage continentText continentDetailText",
        "OnlyOneEventPanel OnlyOneEventImage OnlyOneEventFirstText OnlyOneEventSecondText",
    };

    /// <summary>
    /// Parent of the four top-level panels; Screen chooses the panel on top only among its direct
    /// children.
    /// </summary>
    public GameObject canvas;
    public GameObject gameManagerObject;
    public GameObject rulesPanel;
    public GameObject popupPanel;
    public GameManager gameManager;
    /// <summary>
    /// These controllers are the components that Build puts on the panels, and Command calls their
    /// click handlers directly rather than going through buttons.
    /// </summary>
    public HomeController home;
    public DashboardController dashboard;
    public PlayController play;
    public RulesController rules;
    public CongratPopupController popup;

    /// <summary>Builds the scene, then runs GameManager.Awake and the OnEnable and Start of every component.</summary>
    public static Scene Load()
    {
        Scene scene = new Scene();
        scene.Build();
        // Only GameManager is sent Awake, and it gets it before any OnEnable or Start, so whatever
        // its Awake prepares exists when the controllers start.
        scene.gameManagerObject.SendMessage("Awake");
        // The list is taken once, so an object created during OnEnable or Start gets neither
        // message from here; GameManager's own tree comes last in it.
        List<GameObject> objects = scene.Objects();
        // Every object gets OnEnable, inactive ones included, and all OnEnable calls finish before
        // the first Start.
        objects.ForEach(gameObject => gameObject.SendMessage("OnEnable"));
        objects.ForEach(gameObject => gameObject.SendMessage("Start"));
        return scene;
    }

    private void Build()
    {
        canvas = new GameObject("Canvas");
        // Creation order is drawing order: Screen takes the last active child of the canvas, so if
        // DashboardPanel and PlayPanel were both active, PlayPanel would be the one printed.
        GameObject splashPanel = Panel("FakeSplashScreenPanel");
        GameObject homePanel = Panel("HomePanel");
        GameObject dashboardPanel = Panel("DashboardPanel");
        GameObject playPanel = Panel("PlayPanel");
        // The rules and popup panels hang under their host panels, so Print shows them only while
        // that host is the panel on top.
        rulesPanel = Child("rulesPanel", homePanel);
        popupPanel = Child("popupPanel", playPanel);

        // Kept outside the canvas so Screen never picks it as a panel, while Objects still reaches
        // it for the start-up messages and for Update in Frame.
        gameManagerObject = new GameObject("GameManager");
        gameManager = gameManagerObject.AddComponent<GameManager>();
        gameManager.FakeSplashScreenPanel = splashPanel;
        gameManager.HomePanel = homePanel;
        gameManager.DashboardPanel = dashboardPanel;
        gameManager.PlayPanel = playPanel;
        gameManager.rulesPanel = rulesPanel;

        // The controllers live on the panels themselves, so deactivating a panel makes Frame skip
        // its controller's Update.
        home = homePanel.AddComponent<HomeController>();
        dashboard = dashboardPanel.AddComponent<DashboardController>();
        play = playPanel.AddComponent<PlayController>();
        // Assigned before Fill, which leaves fields that already hold a value alone, so these keep
        // pointing at the real popup panel and not at a fresh object.
        play.popupPanel = popupPanel;
        rules = rulesPanel.AddComponent<RulesController>();
        popup = popupPanel.AddComponent<CongratPopupController>();
        popup.popup = popupPanel;

        MonoBehaviour[] controllers = { home, dashboard, play, rules, popup };
        foreach (MonoBehaviour controller in controllers)
        {
            Fill(controller);
        }
        foreach (string line in SubPanels)
        {
            string[] names = line.Split(' ');
            foreach (MonoBehaviour controller in controllers)
            {
                // GetField gives null when this controller does not declare the sub-panel, so each
                // line only moves objects of the controller that has it.
                FieldInfo panel = controller.GetType().GetField(names[0]);
                for (int i = 1; panel != null && i < names.Length; i++)
                {
                    // Every further name on the line must be a public field of that controller,
                    // since GetField is not checked here.
                    object value = controller.GetType().GetField(names[i]).GetValue(controller);
                    // An array field moves each of its elements; a single value is wrapped in a
                    // one-item array so the same loop handles it.
                    foreach (object item in value as Array ?? new[] { value })
                    {
                        // Fill made each item either a GameObject or a component, and a component
                        // is moved by its object. The two parameter lines nest:
                        // parametersResetConfirmPanel first moves under parametersPanel, then its
                        // own buttons move under it.
                        GameObject gameObject = item as GameObject ?? ((Component)item).gameObject;
                        gameObject.transform.SetParent(((GameObject)panel.GetValue(controller)).transform);
                    }
                }
            }
        }
        // Both were added to their hosts before Fill made the field objects, so they were first
        // children; moving them last makes them print after, that is on top of, their host's other
        // contents.
        rulesPanel.transform.SetAsLastSibling();
        popupPanel.transform.SetAsLastSibling();

        // Make gives a Button only a label child, so the language buttons need an Image of their
        // own, whose enabled state marks the chosen language.
        dashboard.frButton.gameObject.AddComponent<Image>();
        dashboard.enButton.gameObject.AddComponent<Image>();
        // Fill made categoriesPanel and continentsPanel six objects each. Each one gets a Toggle
        // and an Image for Pick and Screen, plus an id component holding its index from 0 to 5 and
        // a link back to the dashboard.
        for (int i = 0; i < 6; i++)
        {
            CategorieId category = Selectable(dashboard.categoriesPanel[i]).AddComponent<CategorieId>();
            category.id = i;
            category.controller = dashboard;
            ContinentId continent = Selectable(dashboard.continentsPanel[i]).AddComponent<ContinentId>();
            continent.id = i;
            continent.controller = dashboard;
        }
    }

    private GameObject Panel(string name)
    {
        GameObject panel = Child(name, canvas);
        panel.AddComponent<Animator>();
        return panel;
    }

    private static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static GameObject Selectable(GameObject panel)
    {
        panel.AddComponent<Toggle>();
        panel.AddComponent<Image>();
        return panel;
    }

    /// <summary>Gives every empty public field of the controller a new object named after the field.</summary>
    private static void Fill(MonoBehaviour controller)
    {
        foreach (FieldInfo field in controller.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Fields already set, by Build or by the controller itself, are kept as they are.
            if (field.GetValue(controller) != null)
            {
                continue;
            }
            if (field.FieldType.IsArray)
            {
                // Array lengths follow the names: answerButton gets 4, Hats and any name ending in
                // Caps get 3, and every other array gets 6. So Cat1Caps becomes Cat1Caps0 to
                // Cat1Caps2, and categoriesScore becomes categoriesScore0 to categoriesScore5.
                int length = field.Name == "answerButton" ? 4 : field.Name == "Hats" || field.Name.EndsWith("Caps") ? 3 : 6;
                Array array = Array.CreateInstance(field.FieldType.GetElementType(), length);
                for (int i = 0; i < length; i++)
                {
                    // Each element is named after the field plus its index and is created under
                    // the controller's object.
                    array.SetValue(Make(field.FieldType.GetElementType(), field.Name + i, controller.gameObject), i);
                }
                field.SetValue(controller, array);
            }
            else
            {
                field.SetValue(controller, Make(field.FieldType, field.Name, controller.gameObject));
            }
        }
    }

    private static object Make(Type type, string name, GameObject parent)
    {
        if (type == typeof(Sprite))
        {
            // A sprite is not a game object; its name is what Screen prints between the brackets
            // of an Image line.
            return new Sprite { name = name };
        }
        GameObject gameObject = Child(name, parent);
        if (type == typeof(Text))
        {
            return gameObject.AddComponent<Text>();
        }
        if (type == typeof(Image))
        {
            return gameObject.AddComponent<Image>();
        }
        if (type == typeof(Button))
        {
            // A button gets a child text named after it plus Label, which
            // GetComponentInChildren<Text> on the button finds.
            Child(name + "Label", gameObject).AddComponent<Text>();
            return gameObject.AddComponent<Button>();
        }
        // Any other type, in practice a GameObject field, gets the bare object.
        return gameObject;
    }

    /// <summary>Every object of the scene, parents before their children.</summary>
    private List<GameObject> Objects()
    {
        List<GameObject> objects = new List<GameObject>();
        // The canvas tree comes first, then GameManager's, each in preorder; an object taken out
        // of its tree by Destroy is no longer reached.
        AddTree(canvas.transform, objects);
        AddTree(gameManagerObject.transform, objects);
        return objects;
    }

    private static void AddTree(Transform transform, List<GameObject> objects)
    {
        objects.Add(transform.gameObject);
        for (int i = 0; i < transform.childCount; i++)
        {
            AddTree(transform.GetChild(i), objects);
        }
    }

    /// <summary>One frame: Update on every active component.</summary>
    public void Frame(float deltaTime)
    {
        // Set before the Updates so that each script reads this frame's time. Program passes the
        // real seconds since its last frame, while the tests pass chosen numbers such as 12 or 32.
        Time.deltaTime = deltaTime;
        // The list is rebuilt every frame, so objects moved or added since the last frame are
        // included. Only objects that are active along with all their parents get Update.
        Objects().FindAll(gameObject => gameObject.activeInHierarchy).ForEach(gameObject => gameObject.SendMessage("Update"));
    }

    /// <summary>Runs one typed command as the click it stands for.</summary>
    public void Command(string line)
    {
        // Runs of spaces are dropped, so "  answer   2 " gives the two words answer and 2.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Without a second word the argument is null, which is not "off", so a bare rules or
        // settings shows its panel.
        string argument = words.Length > 1 ? words[1] : null;
        switch (words.Length == 0 ? string.Empty : words[0])
        {
            case "":
                break;
            case "home":
            case "dashboard":
            case "play":
                // Capitalises the command into the panel's name: play becomes PlayPanel.
                gameManager.MakeTransitionTo(char.ToUpper(words[0][0]) + words[0].Substring(1) + "Panel");
                break;
            case "rules":
                rulesPanel.SetActive(argument != "off");
                break;
            case "answer":
                // A missing or non-numeric argument throws here, and an index outside 0 to 3 fails
                // on answerButton; Program's Safely only logs either failure.
                int answer = int.Parse(argument);
                // A button hidden by its own state or by any parent panel cannot be clicked, so
                // answering it throws instead of reaching answerClick.
                if (!play.answerButton[answer].gameObject.activeInHierarchy)
                {
                    throw new InvalidOperationException("Answer " + answer + " is not on screen.");
                }
                play.answerClick(answer);
                break;
            case "next":
                play.displayQuestion();
                break;
            case "category":
                Pick(dashboard.categoriesPanel[int.Parse(argument)]);
                break;
            case "continent":
                Pick(dashboard.continentsPanel[int.Parse(argument)]);
                break;
            case "settings":
                dashboard.parametersPanel.SetActive(argument != "off");
                break;
            case "language":
                dashboard.changeLanguage(argument);
                break;
            case "reset":
                // Reset only opens the confirmation; yes runs resetScores, and no closes the
                // confirmation again.
                dashboard.parametersResetConfirmPanel.SetActive(true);
                break;
            case "yes":
                dashboard.resetScores();
                break;
            case "no":
                dashboard.parametersResetConfirmPanel.SetActive(false);
                break;
            default:
                throw new ArgumentException("Unknown command: " + line);
        }
    }

    /// <summary>The toggle's value-changed event.</summary>
    private static void Pick(GameObject panel)
    {
        Toggle toggle = panel.GetComponent<Toggle>();
        // Flipped before setId is sent, so the handler reads the new state: a first category 0
        // selects it, and a second clears it.
        toggle.isOn = !toggle.isOn;
        panel.SendMessage("setId");
    }

    /// <summary>The panel drawn on top, then its active texts and enabled images in order.</summary>
    public string Screen()
    {
        Transform top = null;
        for (int i = 0; i < canvas.transform.childCount; i++)
        {
            // The last active child wins; with none active, top stays null and reading its name
            // below throws.
            if (canvas.transform.GetChild(i).gameObject.activeSelf)
            {
                top = canvas.transform.GetChild(i);
            }
        }
        StringBuilder screen = new StringBuilder(top.name + Environment.NewLine);
        Print(top, screen);
        return screen.ToString();
    }

    private static void Print(Transform transform, StringBuilder screen)
    {
        // activeSelf is checked at each level, so a hidden sub-panel drops its whole subtree,
        // texts included.
        if (!transform.gameObject.activeSelf)
        {
            return;
        }
        foreach (Text text in transform.gameObject.GetComponents<Text>())
        {
            if (text.enabled)
            {
                // Component names copy the object name, so a line reads as questionText: followed
                // by the text.
                screen.AppendLine(text.name + ": " + text.text);
            }
        }
        foreach (Image image in transform.gameObject.GetComponents<Image>())
        {
            if (image.enabled)
            {
                // White is left out; other colours use Color.ToString, as in continentsPanel2: []
                // RGBA(0.718, 0.094, 0.502, 0.078).
                string color = image.color.Equals(Color.white) ? string.Empty : " " + image.color;
                // With no sprite the null-conditional gives null, which concatenates as nothing,
                // so the line shows empty brackets.
                screen.AppendLine(image.name + ": [" + image.sprite?.name + "]" + color);
            }
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            Print(transform.GetChild(i), screen);
        }
    }
}
