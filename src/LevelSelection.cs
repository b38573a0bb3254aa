/*
 * Builds one button per day, unlocking the first "TotalUnlockedDays" days (1 if unset) and filling
 * in each unlocked day's saved stars. It then shows an interstitial ad. Choosing a day saves it as
 * "SelectedDay" and loads the gameplay scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelSelection : MonoBehaviour
{
    public GameObject level;
    public Transform levelsHolder;
    public int levelCount = 30;
    // Start is called before the first frame update
    private void Start()
    {
        // Resets the time scale in case the previous scene left the game paused.
        Time.timeScale = 1;
        var totalUnlockedLevels = PlayerPrefs.GetInt("TotalUnlockedDays", 1);
        for (int i = 0; i < levelCount; i++)
        {
            GameObject levelItem = Instantiate(level, levelsHolder.position, Quaternion.identity);
            var txt = (i + 1).ToString();
            // The day number is stored as the object name because the click handler parses it
            // back.
            levelItem.name = txt;
            levelItem.transform.GetChild(0).GetComponent<Text>().text = "Day\n" + txt;
            levelItem.transform.SetParent(levelsHolder);
            levelItem.transform.localScale = new Vector3(1, 1, 1);
            Button levelBtn = levelItem.GetComponent<Button>();
            levelBtn.interactable = false;
            if (i < totalUnlockedLevels)
            {
                levelItem.transform.GetChild(1).gameObject.SetActive(false);
                levelBtn.interactable = true;
                levelBtn.onClick.AddListener(() => {
                    LevelSelectionEventHandler(levelBtn);
                });
                // Stars use children from index 2; for example, a day with 2 stars lights children
                // 2 and 3.
                for (int j = 2; j < 2 + PlayerPrefs.GetInt("Day"+ (i + 1) + "Stars"); j++)
                {
                    levelItem.transform.GetChild(j).GetChild(0).gameObject.SetActive(true);
                }
            }
        }
        ConsoliAds.Instance.ShowInterstitial(1);
    }

    public void LevelSelectionEventHandler(Button button)
    {
        var _id = button.name;
        // A button named "Back" returns to the main menu; any other name must parse as a day
        // number.
        switch (_id)
        {
            case "Back":
                SceneManager.LoadScene("MainMenu");
                break;
            default:
                var selectedDay = int.Parse(_id);
                PlayerPrefs.SetInt("SelectedDay", selectedDay);
                PlayerPrefs.Save();
                SceneManager.LoadScene("GamePlay");
                break;
        }
    }
}
