/*
 * Translates the home screen's dashboard button, play button and catchphrase when the screen
 * starts; setTexts can be called again to re-translate them.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeController : MonoBehaviour
{
    public Text playToBecome;
    public Text dashboardButtonText;
    public Text playButtonText;

    void Start()
    {
        setTexts();
    }

    public void setTexts()
    {
        dashboardButtonText.text = GameManager.instance.getTranslation("home.dashboard-btn");
        playButtonText.text = GameManager.instance.getTranslation("home.play-btn");
        playToBecome.text = GameManager.instance.getTranslation("home.catchphrase");
    }

    public void showed()
    {
    }
}
