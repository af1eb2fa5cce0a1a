/*
 * Shows the rules screen with translated title, rules and brand texts plus the application
 * version. Start fills them and hides the screen, and OnEnable translates again each time it is
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class RulesController : MonoBehaviour
{
    public Text titleText;
    public Text rulesText;
    public Text brandText;
    public Text versionText;
    public GameObject scrollContent;

    void Start()
    {
        setTexts();
        this.gameObject.SetActive(false);
        // Prefixes the application's version string with V.
        versionText.text = "V"+Application.version;
    }

    public void setTexts()
    {
        titleText.text = GameManager.instance.getTranslation("home.rules.title");
        rulesText.text = GameManager.instance.getTranslation("home.rules.rules");
        brandText.text = GameManager.instance.getTranslation("home.rules.brand");
    }

    void OnEnable()
    {
        setTexts();
    }

    public void fakeClick()
    {
        Debug.Log( "Fake Click" );

    }
}
