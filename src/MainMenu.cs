/*
 * Sets up the main menu: keeps the screen awake, shows an ad, seeds 400 cash on the first run, and
 * moves to level selection when the "Play" button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    private int startupCash = 400;

    // Start is called before the first frame update
    private void Start()
    {
        Time.timeScale = 1;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        ConsoliAds.Instance.ShowInterstitial(0);
        // The check keeps any existing cash from being reset on later launches.
        if (!PlayerPrefs.HasKey("TotalCash")) {
            PlayerPrefs.SetInt("TotalCash", startupCash);
        }
    }


    public void MainMenuEventHandler(Button button)
    {
        var _id = button.name;
        // Buttons with names other than "Play" do nothing.
        switch (_id)
        {
            case "Play":
                SceneManager.LoadScene("LevelSelection");
                break;
        }
    }
}
