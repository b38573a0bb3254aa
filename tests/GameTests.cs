/*
 * Tests drive the game the way a player would, through scene loads and text commands to Player
 * ("click", "wait", "drag"), then check UI text, which objects are active, PlayerPrefs values and
 * the captured console output. The constructor resets the shared static state before each test,
 * and Dispose restores the console and scans everything the test printed. Play and StartDay
 * prepare and begin a stocked day; Order reads the current customer's items from OrderHolder's
 * child names, which match the machine buttons that ServeDay and the tests click. Tests run one at
 * a time because of the static state they share.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in, PlayerPrefs and the scripts' Instance fields are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts clean (no objects, PlayerPrefs emptied, time scale 1) and drives the game
/// through the player's scenes and commands. Nothing the game runs may throw.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Collects everything the game writes during one test; tests search it for sound, store and
    /// browser messages, and Dispose searches it for exceptions.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// A field initializer runs before the constructor body, so this holds the real console from
    /// before the redirect.
    /// </summary>
    readonly TextWriter console = Console.Out;

    public GameTests()
    {
        Console.SetOut(output);
        // Loops over a copy, so destroying roots doesn't change the collection being iterated.
        foreach (GameObject root in Engine.roots.ToArray())
        {
            UnityEngine.Object.Destroy(root);
        }
        // A zero step lets the engine process the destruction without advancing any timer or
        // tween.
        Engine.Frame(0);
        PlayerPrefs.DeleteAll();
        // Needed because a test can leave the scale at 0 (opening the inventory mid-day does
        // this); later "wait" commands would then pass no game time.
        Time.timeScale = 1;
        Player.Register();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // Runs after the test body, so a test whose asserts all passed still fails if any captured
        // line contains the word.
        Assert.DoesNotContain("Exception", output.ToString());
    }

    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // One zero-length frame lets the new scene's objects start before the test looks them up,
        // without using up game time.
        Engine.Frame(0);
    }

    /// <summary>GamePlay on the given day, past the tutorial, with the first items unlocked and stocked.</summary>
    static void Play(int day, int unlocked, int stock = 5, int cash = 400)
    {
        // The default of 400 matches the cash the main menu hands out to a new player.
        PlayerPrefs.SetInt("TotalCash", cash);
        PlayerPrefs.SetInt("SelectedDay", day);
        PlayerPrefs.SetInt("TutorialDone", 1);
        // Items 1 to unlocked get the stock each; with unlocked 0 nothing is unlocked, and Play(1,
        // 3, 2) gives items 1 to 3 two apiece.
        for (int i = 1; i <= unlocked; i++)
        {
            PlayerPrefs.SetInt("Unlocked-Item-" + i, 1);
            PlayerPrefs.SetInt("Item-" + i, stock);
        }
        Load("GamePlay");
    }

    static void StartDay()
    {
        // Footer/Play opens the objective panel, and its Start button begins the day.
        Do("click Canvas/Inventory/Footer/Play", "click Canvas/Objective/Start");
    }

    static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            // Commands run in the given order, each finishing before the next starts.
            Player.Command(command);
        }
    }

    static string Text(string path)
    {
        return Player.Find(path).GetComponent<Text>().text;
    }

    static bool Active(string path)
    {
        return Player.Find(path).activeInHierarchy;
    }

    static Button Button(string path)
    {
        return Player.Find(path).GetComponent<Button>();
    }

    static string[] Order()
    {
        Transform holder = Player.Find("Canvas/Customer/OrderHolder").transform;
        // Child names such as "Item-2" double as the names of the machine buttons under
        // Canvas/Dashboard/Machine.
        return Enumerable.Range(0, holder.childCount).Select(i => holder.GetChild(i).name).ToArray();
    }

    /// <summary>Serves each customer's whole order, then waits for the next customer.</summary>
    static void ServeDay(int customers)
    {
        for (int i = 0; i < customers; i++)
        {
            // Order is read again each time round, because each new customer brings a new order.
            foreach (string item in Order())
            {
                Do("click Canvas/Dashboard/Machine/" + item);
            }
            // Three seconds give the next customer time to arrive.
            Do("wait 3");
        }
    }

    [Fact]
    public void MainMenuGivesStartupCashAndPlayOpensDaySelection()
    {
        Load("MainMenu");
        // With PlayerPrefs emptied, the menu sets the startup cash.
        Assert.Equal(400, PlayerPrefs.GetInt("TotalCash"));
        Do("click Canvas/Play");
        Assert.Contains("sound: click", output.ToString());
        Assert.NotNull(Player.Find("LevelSelection"));
    }

    [Fact]
    public void DaySelectionShowsUnlockedDaysAndStarsAndOpensTheDay()
    {
        PlayerPrefs.SetInt("TotalUnlockedDays", 2);
        PlayerPrefs.SetInt("Day1Stars", 2);
        Load("LevelSelection");
        // All 30 day buttons exist however many days are unlocked.
        Assert.Equal(30, Player.Find("Canvas/Levels").transform.childCount);
        Assert.Equal("Day\n1", Text("Canvas/Levels/1/#0"));
        // TotalUnlockedDays 2 makes days 1 and 2 clickable and day 3 not.
        Assert.True(Button("Canvas/Levels/2").interactable);
        Assert.False(Button("Canvas/Levels/3").interactable);
        // Day1Stars 2 lights the second star but not the third.
        Assert.True(Active("Canvas/Levels/1/Star2/On"));
        Assert.False(Active("Canvas/Levels/1/Star3/On"));
        Do("click Canvas/Back");
        Assert.NotNull(Player.Find("MainMenu"));
        Do("click Canvas/Play", "click Canvas/Levels/2");
        Assert.Equal(2, PlayerPrefs.GetInt("SelectedDay"));
        Assert.Equal("2", Text("Canvas/Dashboard/Day"));
    }

    [Fact]
    public void UnlockingAnItemTakesItsPrice()
    {
        PlayerPrefs.SetInt("TotalCash", 250);
        Load("GamePlay");
        Do("click Canvas/Inventory/Scroll/Content/Item1/#0");
        // Item 1 costs 100: 250 becomes 150.
        Assert.Equal("150", Text("Canvas/Inventory/Cash"));
        Assert.False(Active("Canvas/Inventory/Scroll/Content/Item1/Icon/Lock"));
        Assert.True(Button("Canvas/Inventory/Scroll/Content/Item1/Up").interactable);
        // The footer stays hidden until a second item is unlocked.
        Assert.False(Active("Canvas/Inventory/Footer"));
        Do("click Canvas/Inventory/Scroll/Content/Item2/#0");
        Assert.True(Active("Canvas/Inventory/Footer"));
        Do("click Canvas/Inventory/Scroll/Content/Item3/#0");
        Assert.True(Active("Canvas/GetCashDialog"));
        // Item 2 also cost 100 (150 to 50), so Item 3 is unaffordable; the cash dialog opens and
        // cash stays at 50.
        Assert.Equal(50, PlayerPrefs.GetInt("TotalCash"));
    }

    [Fact]
    public void SellPriceStaysWithinOneToSixPlusPR()
    {
        PlayerPrefs.SetInt("PRValue", 1);
        Play(1, 2);
        Do("click Canvas/Inventory/Scroll/Content/Item1/Up");
        // With PRValue 1 the cap is 6 + 1 = 7, and one Up from the starting 6 reaches it.
        Assert.Equal(7, PlayerPrefs.GetInt("Item-1-Price"));
        Assert.False(Active("Canvas/PRDialog"));
        Do("click Canvas/Inventory/Scroll/Content/Item1/Up");
        // Going past the cap opens the PR dialog and leaves the price at 7.
        Assert.True(Active("Canvas/PRDialog"));
        Assert.Equal("7", Text("Canvas/Inventory/Scroll/Content/Item1/#5"));
        for (int i = 0; i < 7; i++)
        {
            // Seven Downs from 7 would reach 0, but the price stops at 1.
            Do("click Canvas/Inventory/Scroll/Content/Item1/Down");
        }
        Assert.Equal("1", Text("Canvas/Inventory/Scroll/Content/Item1/#5"));
        Assert.Equal(1, PlayerPrefs.GetInt("Item-1-Price"));
    }

    [Fact]
    public void RestockAddsOneAndTakesItsCost()
    {
        // No stock and 7 cash: one restock costs 5 (7 to 2), so a second can't be paid for.
        Play(1, 2, 0, 7);
        Do("click Canvas/Inventory/Scroll/Content/Item1/#8");
        Assert.Equal("1", Text("Canvas/Inventory/Scroll/Content/Item1/Count"));
        Assert.Equal(1, PlayerPrefs.GetInt("Item-1"));
        Assert.Equal("2", Text("Canvas/Inventory/Cash"));
        Do("click Canvas/Inventory/Scroll/Content/Item1/#8");
        Assert.True(Active("Canvas/GetCashDialog"));
        Assert.Equal("1", Text("Canvas/Inventory/Scroll/Content/Item1/Count"));
    }

    [Fact]
    public void ObjectiveStartsTheDay()
    {
        Play(3, 2);
        Do("click Canvas/Inventory/Footer/Play");
        Assert.Equal("Day 3", Text("Canvas/Objective/Day"));
        Assert.Equal("Serve 5 Customers", Text("Canvas/Objective/Goal"));
        Do("click Canvas/Objective/Start");
        Assert.True(Active("Canvas/Dashboard"));
        Assert.False(Active("Canvas/Inventory"));
        Assert.Equal("5", Text("Canvas/Dashboard/Customers"));
        // With two items unlocked an order has one or two items.
        Assert.InRange(Order().Length, 1, 2);
        Assert.Equal("5", Text("Canvas/Dashboard/Machine/Item-2/Count"));
        // The clock starts at 2:59, so two seconds later it reads 2:57.
        Assert.Equal("59", Text("Canvas/Dashboard/Sec"));
        Do("wait 2");
        Assert.Equal("2", Text("Canvas/Dashboard/Min"));
        Assert.Equal("57", Text("Canvas/Dashboard/Sec"));
    }

    [Fact]
    public void ServingTicksTheOrderAndAFullOrderPays()
    {
        // Three items at two each, so one serve drops a count from 2 to 1.
        Play(1, 3, 2);
        StartDay();
        string[] order = Order();
        Do("click Canvas/Dashboard/Machine/" + order[0]);
        Assert.True(Active("Canvas/Customer/OrderHolder/#0/Tick"));
        Assert.Equal("1", Text("Canvas/Dashboard/Machine/" + order[0] + "/Count"));
        Do("click Canvas/Dashboard/Machine/" + order[0], "wait 2");
        // Clicking an item already ticked takes no stock, and a partial order pays nothing.
        Assert.Equal("1", Text("Canvas/Dashboard/Machine/" + order[0] + "/Count"));
        Assert.Equal("0", Text("Canvas/Dashboard/Served"));
        foreach (string item in order.Skip(1))
        {
            Do("click Canvas/Dashboard/Machine/" + item);
        }
        // The rest of the order was served just above; the repeat click takes no stock, and the
        // wait lets the payment of 10 (400 to 410) and the next customer come through.
        Do("click Canvas/Dashboard/Machine/" + order[0], "wait 2");
        Assert.Equal("410", Text("Canvas/Dashboard/Cash"));
        Assert.Equal("1", Text("Canvas/Dashboard/Served"));
        Assert.InRange(Order().Length, 2, 3);
        Assert.False(Active("Canvas/Customer/OrderHolder/#0/Tick"));

        // Play reloads GamePlay in the same test with empty stock; clicking an empty machine opens
        // the inventory and freezes game time.
        Play(1, 2, 0);
        StartDay();
        Do("click Canvas/Dashboard/Machine/Item-1");
        Assert.True(Active("Canvas/Inventory"));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void UnservedCustomerLosesPatienceAndTheDayFails()
    {
        Play(1, 2);
        StartDay();
        // Patience falls 0.0332 a second, divided by the number of items ordered.
        int items = Order().Length;
        // Taking the full bar as 1, after 18 × items seconds about 1 − 0.0332 × 18 ≈ 0.40 remains,
        // shown as worried.
        Do("wait " + 18 * items);
        Assert.Equal("Worried", Player.Find("Canvas/Dashboard/Emoji").GetComponent<Image>().overrideSprite.name);
        // At 25 × items seconds about 0.17 remains: angry, but not yet failed.
        Do("wait " + 7 * items);
        Assert.Equal("Angry", Player.Find("Canvas/Dashboard/Emoji").GetComponent<Image>().overrideSprite.name);
        Assert.False(Active("Canvas/FailedDialog"));
        // At 34 × items seconds the loss, 1.13, exceeds the bar, which stops at 0 and fails the
        // day.
        Do("wait " + 9 * items);
        Assert.Equal(0, Player.Find("Canvas/Dashboard/Patience").GetComponent<Image>().fillAmount);
        Assert.True(Active("Canvas/FailedDialog"));
    }

    [Fact]
    public void ServingTheTargetCompletesTheDayAndUnlocksTheNext()
    {
        // Two days of three orders, each item at most once an order: six of each is enough.
        Play(1, 2, 6);
        StartDay();
        ServeDay(3);
        Assert.True(Active("Canvas/CompletedDialog"));
        // Day 1 needs three customers at 10 each: 400 becomes 430, plus a bonus of 15, giving 445.
        Assert.Equal("430", Text("Canvas/CompletedDialog/Previous"));
        Assert.Equal("15", Text("Canvas/CompletedDialog/Bonus"));
        Assert.Equal("445", Text("Canvas/CompletedDialog/Total"));
        Assert.True(Active("Canvas/CompletedDialog/Stars/Star3"));
        Assert.Equal(3, PlayerPrefs.GetInt("Day1Stars"));
        Assert.Equal(2, PlayerPrefs.GetInt("TotalUnlockedDays"));

        // Raised to 3 so that the replay below checks that finishing day 1 doesn't lower it back
        // to 2.
        PlayerPrefs.SetInt("TotalUnlockedDays", 3);
        Do("click Canvas/CompletedDialog/Replay");
        StartDay();
        ServeDay(3);
        Assert.True(Active("Canvas/CompletedDialog"));
        Assert.Equal(3, PlayerPrefs.GetInt("TotalUnlockedDays"));
    }

    [Fact]
    public void NextAsksToRateEveryThirdTimeUntilDismissed()
    {
        Play(1, 2);
        string[] dialogs = new string[8];
        for (int i = 0; i < dialogs.Length; i++)
        {
            // The dialog is shown directly, without playing the day, so only the Next button's
            // handling is tested.
            Player.Find("Canvas/CompletedDialog").SetActive(true);
            Do("click Canvas/CompletedDialog/Next");
            // "Later" answers the first prompt and "Never" any prompt on the fourth Next; "Rate"
            // is used only if a prompt appears elsewhere, which would break the expected array.
            dialogs[i] = Active("Canvas/RateUsDialog") ? (i == 0 ? "Later" : i == 3 ? "Never" : "Rate") : null;
            if (dialogs[i] != null)
            {
                Do("click Canvas/RateUsDialog/" + dialogs[i]);
            }
            // Each Next moves on one day, so after the i-th click the dashboard shows day i + 2.
            Assert.Equal((i + 2).ToString(), Text("Canvas/Dashboard/Day"));
        }
        // The prompt appears on the first and fourth Next, then never again after "Never", not
        // even on the seventh.
        Assert.Equal(new[] { "Later", null, null, "Never", null, null, null, null }, dialogs);

        // Clearing both counters makes the very next Next prompt again, and "Rate" opens the store
        // page.
        PlayerPrefs.SetInt("ShowRateUS", 0);
        PlayerPrefs.SetInt("RateUSCount", 0);
        Player.Find("Canvas/CompletedDialog").SetActive(true);
        Do("click Canvas/CompletedDialog/Next", "click Canvas/RateUsDialog/Rate");
        Assert.Contains("open url: https://example.com/store-page", output.ToString());
        Assert.Equal("10", Text("Canvas/Dashboard/Day"));
    }

    [Fact]
    public void PauseStopsGameTimeAndHomeKeepsOneMusic()
    {
        PlayerPrefs.SetInt("TutorialDone", 1);
        PlayerPrefs.SetInt("Unlocked-Item-1", 1);
        PlayerPrefs.SetInt("Unlocked-Item-2", 1);
        // Starting from the menu makes the music object exist before the round trip back to it.
        Load("MainMenu");
        Do("click Canvas/Play", "click Canvas/Levels/1");
        StartDay();
        Do("click Canvas/Dashboard/Pause", "wait 3");
        Assert.True(Active("Canvas/PauseDialog"));
        // Three seconds pass while paused, yet the clock still reads 59.
        Assert.Equal("59", Text("Canvas/Dashboard/Sec"));
        Do("click Canvas/PauseDialog/Resume", "wait 2");
        Assert.Equal("57", Text("Canvas/Dashboard/Sec"));
        Do("click Canvas/Dashboard/Pause", "click Canvas/PauseDialog/Home");
        Assert.NotNull(Player.Find("MainMenu"));
        // Returning home must not leave a second music object alongside the first.
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(MusicHandler)));
    }

    [Fact]
    public void CashComesFromTheVideoAndOnlyFromAPaidPurchase()
    {
        // Nothing unlocked and only 50 cash, so unlocking Item 1 opens the cash dialog.
        Play(1, 0, 0, 50);
        Do("click Canvas/Inventory/Scroll/Content/Item1/#0", "click Canvas/GetCashDialog/Video");
        // The video adds 20: 50 becomes 70.
        Assert.Equal("70", Text("Canvas/Inventory/Cash"));
        Do("click Canvas/GetCashDialog/Buy");
        Assert.Contains("store: purchase of cash_500 declined", output.ToString());
        Assert.Equal(70, PlayerPrefs.GetInt("TotalCash"));
        // Calling ProcessPurchase directly, as a completed payment would, adds the 500 (70 to
        // 570).
        Player.Find("Store").GetComponent<Purchaser>().ProcessPurchase(new PurchaseEventArgs(new Product("cash_500")));
        Assert.Equal("570", Text("Canvas/Inventory/Cash"));
    }

    [Fact]
    public void TablesBoughtStayAndAreServedAndCleaned()
    {
        Play(1, 2);
        Do("click Canvas/Inventory/Tables");
        Assert.Equal("400", Text("Canvas/Showcase/Cash"));
        Do("click Canvas/Showcase/Table1", "click Canvas/Showcase/Table2", "click Canvas/Showcase/Table3");
        // Each table bought adds one child to the dining area.
        Assert.Equal(3, Player.Find("Canvas/DiningArea").transform.childCount);
        Assert.Equal("RightDoorOpen", Player.Find("Canvas/RightDoor").GetComponent<Animator>().state);
        Do("click Canvas/Showcase/Close");
        StartDay();

        Load("GamePlay");
        // Reloading the scene keeps the bought tables, with the third shown in its B sprite.
        Assert.Equal("Table-B", Player.Find("Canvas/DiningArea/Table-3").GetComponent<Image>().sprite.name);
        StartDay();
        Do("click Canvas/DiningArea/Table-1");
        Assert.InRange(Order().Length, 1, 2);
        // A table that has ordered stops taking clicks until it has been served and cleaned.
        Assert.False(Button("Canvas/DiningArea/Table-1").enabled);
        Do("drag Canvas/AllOrders/Order-1 Canvas/DiningArea/Table-1");
        Assert.False(Player.Find("Canvas/AllOrders/Order-1").GetComponent<Image>().enabled);
        Assert.True(Active("Canvas/DiningArea/Table-1/Clean"));
        Do("wait 3");
        // Cleaning takes up to three seconds, after which the table takes clicks again.
        Assert.False(Active("Canvas/DiningArea/Table-1/Clean"));
        Assert.True(Button("Canvas/DiningArea/Table-1").enabled);
    }

    [Fact]
    public void ProcessedOrderShowsItsTableThenCanBeDragged()
    {
        Play(1, 2);
        StartDay();
        GameObject order = Player.Find("Canvas/AllOrders/Order-2");
        // Drag is switched off first, so the test can see that processing turns it back on.
        order.GetComponent<DragHandler>().enabled = false;
        order.GetComponent<OrderProcessor>().ProcessOrder(4);
        Assert.Equal("4", Text("Canvas/AllOrders/Order-2/Table"));
        Do("wait 5");
        // Partway through processing the fill lies between 0.5 and 0.9.
        Assert.InRange(Player.Find("Canvas/AllOrders/Order-2/Fill").GetComponent<Image>().fillAmount, 0.5f, 0.9f);
        Assert.False(order.GetComponent<DragHandler>().enabled);
        Do("wait 10");
        // Fifteen seconds in all are enough for processing to finish and re-enable dragging.
        Assert.True(order.GetComponent<DragHandler>().enabled);
        Do("drag Canvas/AllOrders/Order-2 Canvas/DiningArea/Table-1");
        Assert.DoesNotContain("can't be dragged", output.ToString());
    }

    [Fact]
    public void HelpClosesAndTheTutorialMovesOn()
    {
        Load("GamePlay");
        // Emptied prefs mean the tutorial isn't done, so help opens on load.
        Assert.True(Active("Canvas/Help"));
        Do("click Canvas/Help/Close");
        Assert.False(Active("Canvas/Help"));
        Do("click Canvas/Tutorial/Point1");
        Assert.False(Active("Canvas/Tutorial/Point1"));
        Assert.True(Active("Canvas/Tutorial/Point2"));
        Do("click Canvas/Tutorial/Point2");
        Assert.True(Active("Canvas/Tutorial/Point3"));
    }

    [Theory]
    [InlineData(2, 1)]
    [InlineData(6, 5)]
    public void OrderSizeFollowsTheUnlockedItems(int unlocked, int least)
    {
        Play(1, unlocked);
        int[] sizes = new int[40];
        for (int i = 0; i < sizes.Length; i++)
        {
            // A zero-length frame after each order lets OrderHolder show the new items before they
            // are counted.
            OrderManager.Instance.ReceiveOrder(1);
            Engine.Frame(0);
            sizes[i] = Order().Length;
            // No item may appear twice in one order.
            Assert.Equal(sizes[i], Order().Distinct().Count());
        }
        // In 40 orders both sizes must turn up and no other: 1 or 2 items with two unlocked, 5 or
        // 6 with six.
        Assert.Equal(new[] { least, least + 1 }, sizes.Distinct().OrderBy(n => n));
    }

    [Theory]
    [InlineData(1f, 3)]
    [InlineData(0.9f, 2)]
    [InlineData(0.6f, 1)]
    public void StarsFollowTheAveragePatience(float patience, int stars)
    {
        Play(1, 2);
        StartDay();
        for (int i = 0; i < 2; i++)
        {
            // Each hidden customer leaves with the patience set here.
            Player.Find("Canvas/Dashboard/Patience").GetComponent<Image>().fillAmount = patience;
            CustomerHandler.Instance.HideCustomer();
        }
        // With gameplay marked as stopped, the last hide ends the day and sets dayStars: full
        // patience gives 3 stars, 0.9 gives 2 and 0.6 gives 1.
        GameMaster.Instance.isGamePlayStarted = false;
        CustomerHandler.Instance.HideCustomer();
        Assert.Equal(stars, UIHandler.Instance.dayStars);
    }
}
