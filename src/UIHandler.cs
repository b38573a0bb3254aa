/*
 * Drives the gameplay scene's interface and the flow of a day, keeping progress in PlayerPrefs
 * (TotalCash, PRValue, SelectedDay, TutorialDone, per-item counts and prices). SetupInventory
 * pauses time and opens the inventory for buying stock and setting prices; StartDay resumes time,
 * sets the customer target, starts the countdown and places the first order. Each served customer
 * passes through UpdateDayCash until the target is met, and LevelCompleted then pays a bonus and
 * unlocks the next day. Time.timeScale serves as the pause state, and cash changes reach all three
 * cash labels through UpdateCashUI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIHandler : MonoBehaviour {

    /// <summary>
    /// Set on each OnEnable and not cleared on disable.
    /// </summary>
    public static UIHandler Instance = null;

    [Header("Inventory")]
    public GameObject inventoryLoader;
    public GameObject footerLoader;
    public GameObject helpLoader;
    public ScrollRect inventoryScrollView;
    public Transform inventoryContent;
    public Text inventoryTotalCash;

    [Header("Table Show Case")]
    public GameObject tableShowcaseLoader;
    public Text tableShowcaseTotalCash;

    [Header("Dashboard")]
    public GameObject dashboardLoader;
    public GameObject machineHelpLoader;
    public Text dashboardSelectedDayText;
    public Text dashboardTotalCashText;
    public Text dashboardTotalCustomersText;
    public Text dashboardCustomersServedText;
    public Text dashboardPRValueText;
    public Text dashboardMinCounterText;
    public Text dashboardSecCounterText;
    public Button addItemsBtn;
    public Button pauseBtn;

    [Header("Day Objective")]
    public GameObject objectiveLoader;
    public Text objectiveDayNoText;
    public Text objectiveCashText;

    [Header("Footer Overlay")]
    public GameObject footerOverlayLoader;

    [Header("Dialogs")]
    public GameObject levelPauseDialog;
    public GameObject levelFailedDialog;

    [Header("")]
    public GameObject levelCompletedDialog;
    public Transform dailyStars;
    public Text previousCash;
    public Text bonus;
    public Text totalCash;
    /// <summary>
    /// Not set in this class; LevelCompleted lights this many children of dailyStars, so it must
    /// not exceed their count.
    /// </summary>
    [HideInInspector]
    public int dayStars = 0;

    [Header("")]
    public GameObject inventoryPRDialog;
    public GameObject inventoryGetCashDialog;

    [Header("")]
    public GameObject addItemsDialog;
    public GameObject rateUsDialog;

    /// <summary>
    /// The countdown starts at 2:59.
    /// </summary>
    int minCounter = 2;
    int secCounter = 59;

    /// <summary>
    /// Cash level above which the add-items dialog is offered between customers.
    /// </summary>
    int itemPrice = 100;

    #region Unity Methods

    void OnEnable()
    {
        Instance=this;
        // Paired with the removal in OnDisable so a disabled handler receives no reward.
        ConsoliAds.onRewardedVideoAdCompletedEvent += ConsoliAds_onRewardedVideoAdCompletedEvent;
    }

    void OnDisable()
    {
        ConsoliAds.onRewardedVideoAdCompletedEvent -= ConsoliAds_onRewardedVideoAdCompletedEvent;
    }

    void ConsoliAds_onRewardedVideoAdCompletedEvent()
    {
        int totalCash = PlayerPrefs.GetInt("TotalCash");
        // Each completed rewarded video adds 20 cash, saved before the labels update.
        int cash = 20;
        totalCash = totalCash + cash;
        PlayerPrefs.SetInt("TotalCash", totalCash);
        PlayerPrefs.Save();
        UpdateCashUI(totalCash);
    }

    private void Start()
    {
        int cash=PlayerPrefs.GetInt("TotalCash");
        UpdateCashUI(cash);
        dashboardPRValueText.text = PlayerPrefs.GetInt("PRValue", 0).ToString();
        dashboardSelectedDayText.text = PlayerPrefs.GetInt("SelectedDay").ToString();
        // With the tutorial done the full inventory opens; otherwise the help overlay comes first.
        if (PlayerPrefs.GetInt("TutorialDone") == 1)
        {
            EnableInventory();
        }
        else
        {
            helpLoader.SetActive(true);
        }
    }
    #endregion


    #region Methods

    public void SetupInventory()
    {
        // Acts only while time runs, so calling it again while paused (timeScale 0) does nothing.
        if(Time.timeScale!=0)
        {
            Time.timeScale = 0;
            inventoryLoader.SetActive(true);
            InventoryHandler.Instance.LoadInventory();
            footerOverlayLoader.SetActive(true);
            // During the tutorial the footer stays hidden.
            if (PlayerPrefs.GetInt("TutorialDone") == 0)
            {
                footerLoader.SetActive(false);
            }
            else
            {
                EnableInventory();
            }
        }
    }

    public void EnableInventory()
    {
        footerLoader.SetActive(true);
        helpLoader.SetActive(false);
        inventoryScrollView.vertical = true;
    }

    public void LoadTablesShowCase(bool show)
    {
        tableShowcaseLoader.SetActive(show);
    }

    public void UpdatePrice(Button button)
    {
        // Siblings are read by index: child 8's button name is the item key and child 5 is the
        // price label.
        string item = button.transform.parent.GetChild(8).GetComponent<Button>().name;
        Text priceText = button.transform.parent.GetChild(5).GetComponent<Text>();
        int prValue= PlayerPrefs.GetInt("PRValue", 0);
        // The price ceiling rises with PR: PRValue 2 allows up to 8. Up at the ceiling opens the
        // PR dialog instead, and Down never goes below 1.
        int maxPrice = 6 + prValue;
        if (button.name == "Up")
        {
            if (int.Parse(priceText.text) < maxPrice)
            {
                int displayPrice = int.Parse(priceText.text) + 1;
                priceText.text = displayPrice.ToString();
                // Each price is saved under "<item>-Price".
                PlayerPrefs.SetInt(item + "-Price", displayPrice);
                PlayerPrefs.Save();
            }
            else
            {
                inventoryPRDialog.SetActive(true);
            }
        }
        if (button.name == "Down")
        {
            if (int.Parse(priceText.text) > 1)
            {
                int displayPrice = int.Parse(priceText.text) - 1;
                priceText.text = displayPrice.ToString();
                PlayerPrefs.SetInt(item+"-Price", displayPrice);
                PlayerPrefs.Save();
            }
        }
    }

    public void UpdateItemCount(Button _item)
    {
        int price = int.Parse(_item.transform.parent.GetChild(3).GetComponent<Text>().text);
        // Cost comes from sibling 3 and is checked against the inventory cash label; the count
        // lives in sibling 2 and is saved under the button's name.
        if (int.Parse(inventoryTotalCash.text) >= price)
        {
            int currentItemCount = int.Parse(_item.transform.parent.GetChild(2).GetComponent<Text>().text);
            currentItemCount++;
            _item.transform.parent.GetChild(2).GetComponent<Text>().text = currentItemCount.ToString();
            int totalCash = PlayerPrefs.GetInt("TotalCash") - price;
            UpdateCashUI(totalCash);
            PlayerPrefs.SetInt(_item.name, currentItemCount);
            PlayerPrefs.SetInt("TotalCash", totalCash);
            PlayerPrefs.Save();
        }
        else
        {
            inventoryGetCashDialog.SetActive(true);
        }
    }

    public void UpdateCashUI(int updatedcash)
    {
        // Only refreshes the labels; callers save TotalCash themselves.
        inventoryTotalCash.text = updatedcash.ToString();
        tableShowcaseTotalCash.text = updatedcash.ToString();
        dashboardTotalCashText.text = updatedcash.ToString();
    }

    public void UpdateDayCash()
    {
        int totalCash = PlayerPrefs.GetInt("TotalCash");
        // Each served customer earns 10 cash and raises the served count.
        int price = 10;
        totalCash = totalCash + price;
        PlayerPrefs.SetInt("TotalCash", totalCash);
        PlayerPrefs.Save();
        UpdateCashUI(totalCash);
        int customerServedCount = int.Parse(dashboardCustomersServedText.text);
        customerServedCount++;
        dashboardCustomersServedText.text = customerServedCount.ToString();
        // When the served count reaches the day's target, gameplay is marked stopped and the
        // completion dialog opens one second of scaled time later.
        if (int.Parse(dashboardTotalCustomersText.text) == int.Parse(dashboardCustomersServedText.text))
        {
            GameMaster.Instance.isGamePlayStarted = false;
            Invoke("LevelCompleted", 1);
        }
        else
        {
            // Otherwise the add-items dialog appears when cash is strictly above itemPrice (100)
            // and InventoryHandler reports items available.
            if (PlayerPrefs.GetInt("TotalCash") > itemPrice && InventoryHandler.Instance.ItemsAvailable())
            {
                addItemsDialog.SetActive(true);
            }
        }
    }

    public void GoToGamePlay()
    {
        // Before a day starts this shows the objective; during a day it reloads machine items and
        // resumes time.
        if (!GameMaster.Instance.isGamePlayStarted)
        {
            LoadObjective();
        }
        else
        {
            OrderMachineHandler.Instance.LoadMachineItems();
            Time.timeScale = 1;
        }
    }

    public void LoadObjective()
    {
        objectiveLoader.SetActive(true);
    }

    public void LoadLevels()
    {
        SceneManager.LoadScene("LevelSelection");
    }

    public void StartDay()
    {
        Time.timeScale = 1;
        inventoryLoader.SetActive(false);
        dashboardLoader.SetActive(true);
        pauseBtn.interactable = true;
        addItemsBtn.interactable = true;
        int currentDay = PlayerPrefs.GetInt("SelectedDay");
        // The customer target is the selected day plus 2, so day 3 needs 5 customers.
        dashboardTotalCustomersText.text = (currentDay + 2).ToString();
        // The first StartDay shows the machine help and marks the tutorial done.
        if (PlayerPrefs.GetInt("TutorialDone") == 0)
        {
            machineHelpLoader.SetActive(true);
            PlayerPrefs.SetInt("TutorialDone", 1);
            PlayerPrefs.Save();
        }
        GameMaster.Instance.isGamePlayStarted = true;
        // The first order is placed for table 1.
        OrderManager.Instance.ReceiveOrder(1);
        CustomerHandler.Instance.ShowCustomer();
        OrderMachineHandler.Instance.LoadMachineItems();
        StartTimer();
    }

    void StartTimer()
    {
        // Repeats once per second of scaled time through Invoke, so pausing stops it. The values
        // are shown before stepping, so 2:0 becomes 1:59 on the next call; at 0:0 it stops
        // rescheduling.
        if(minCounter==0 && secCounter == 0)
        {
            Debug.Log("Day Ended");
        }
        else
        {
            dashboardMinCounterText.text = minCounter.ToString();
            dashboardSecCounterText.text = secCounter.ToString();
            if (secCounter == 0)
            {
                minCounter--;
                secCounter = 59;
            }
            else
            {
                secCounter--;
            }
            Invoke("StartTimer", 1);
        }

    }

    public void LevelFailed()
    {
        levelFailedDialog.SetActive(true);
        ConsoliAds.Instance.ShowInterstitial(3);
    }

    public void LevelCompleted()
    {
        levelCompletedDialog.SetActive(true);
        int pCash = PlayerPrefs.GetInt("TotalCash");
        previousCash.text = pCash.ToString();
        // The bonus is 5 per customer in the day's target, so 5 customers give 25, added to saved
        // cash.
        int bonusCash = 5 * int.Parse(dashboardTotalCustomersText.text);
        bonus.text = bonusCash.ToString();
        int totalCashVal = pCash + bonusCash;
        totalCash.text = totalCashVal.ToString();
        PlayerPrefs.SetInt("TotalCash", totalCashVal);
        for (int i = 0; i < dayStars; i++)
        {
            dailyStars.GetChild(i).gameObject.SetActive(true);
        }
        int currentDay = PlayerPrefs.GetInt("SelectedDay");
        // Stars are stored per day under "Day<n>Stars".
        PlayerPrefs.SetInt("Day" + currentDay + "Stars", dayStars);
        int prValue = PlayerPrefs.GetInt("PRValue", 0);
        prValue++;
        // Unlocks the day after the selected one; replaying an earlier day never lowers the saved
        // unlock count.
        int totalUnlockedDays = PlayerPrefs.GetInt("SelectedDay");
        totalUnlockedDays++;
        PlayerPrefs.SetInt("PRValue", prValue);
        PlayerPrefs.SetInt("TotalUnlockedDays", Mathf.Max(totalUnlockedDays, PlayerPrefs.GetInt("TotalUnlockedDays", 1)));
        PlayerPrefs.Save();
        ConsoliAds.Instance.ShowInterstitial(2);
    }

    public void Pause()
    {
        // A timeScale of 0 also freezes the countdown here and the table timers in TableManager.
        Time.timeScale = 0;
        levelPauseDialog.SetActive(true);
        ConsoliAds.Instance.ShowInterstitial(4);
    }

    public void Resume()
    {
        Time.timeScale = 1;
        levelPauseDialog.SetActive(false);
    }

    public void Replay()
    {
        SceneManager.LoadScene("GamePlay");
    }

    public void MainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void Next()
    {
        int currentDay = PlayerPrefs.GetInt("SelectedDay");
        // Advances SelectedDay; the scene reloads here, or from RateUsMenu when the rate dialog is
        // shown.
        currentDay++;
        PlayerPrefs.SetInt("SelectedDay", currentDay);
        int rateDialogStatus=PlayerPrefs.GetInt("ShowRateUS");
        int rateDialogCount = PlayerPrefs.GetInt("RateUSCount");
        Debug.Log("rateDialogStatus-" + rateDialogStatus + " rateDialogCount-" + rateDialogCount);
        // The prompt appears only while ShowRateUS is 0 and the counter is 0.
        if (rateDialogStatus == 0 && rateDialogCount == 0)
        {
            rateUsDialog.SetActive(true);
        }
        else
        {
            SceneManager.LoadScene("GamePlay");
        }
        // The counter cycles 0, 1, 2, 0, so while ShowRateUS stays 0 the prompt returns on every
        // third Next.
        if (rateDialogCount==2)
        {
            rateDialogCount = 0;
        }
        else
        {
            rateDialogCount++;
        }
        PlayerPrefs.SetInt("RateUSCount", rateDialogCount);
        PlayerPrefs.Save();
    }

    public void GetPR()
    {
        // Keeps time stopped while closing the PR dialog.
        Time.timeScale = 0;
        inventoryPRDialog.SetActive(false);
    }

    public void GetCash(int type)
    {
        // type is unused; the cash arrives later through the rewarded-video completion handler
        // (+20).
        ConsoliAds.Instance.ShowRewardedVideo(5);
        
    }

    public void CashReceivedByIAP(int cash)
    {
        // Adds the given amount to saved cash, then refreshes the labels.
        int totalCash = PlayerPrefs.GetInt("TotalCash");
        totalCash = totalCash + cash;
        PlayerPrefs.SetInt("TotalCash", totalCash);
        PlayerPrefs.Save();
        UpdateCashUI(totalCash);
    }

    public void RateUsMenu(int menuID)
    {
        // Choice 1 opens the rate URL; any nonzero choice stored in ShowRateUS stops later prompts
        // from Next.
        if(menuID==1)
        {
            Application.OpenURL(ConsoliAds.Instance.RateUsURL());
        }
        PlayerPrefs.SetInt("ShowRateUS", menuID);
        PlayerPrefs.Save();
        SceneManager.LoadScene("GamePlay");
    }

    public void ShowHelp()
    {
        helpLoader.SetActive(true);
    }

    public void CloseHelp()
    {
        helpLoader.SetActive(false);
    }
    #endregion

}
