// Stand-in for the Unity player: the one example that does the engine player's part and no more.
// It builds the scenes that shared/scenes.md lays out (objects, components, prefabs, placeholder
// sprites and each button's OnClick list), registers them with the SceneManager stand-in, loads
// MainMenu, then reads the commands click, drag, wait and show from standard input and runs a frame
// after each. Cash, prices, orders, patience and days are the scripts' own.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Main passes each input line to Command. Command sends it to Click, Drag or Show, which find
/// their objects with Find, and then moves the engine on by some frames. The Build methods are the
/// scene builders that Register gives to SceneManager.
/// </summary>
public static class Player
{
    /// <summary>The length of one frame in seconds, before Time.timeScale.</summary>
    public const float FrameTime = 0.05f;

    public static void Main()
    {
        // This must come first, because the load queued below looks up its builder by name only
        // when the frame ends.
        Register();
        SceneManager.LoadScene("MainMenu");
        // LoadScene only records the name. This zero-length frame does the load and the first
        // Starts without moving game time on.
        Engine.Frame(0);
        string line;
        // The loop runs until standard input ends and ReadLine returns null. Scene state carries
        // over from one command to the next.
        while ((line = Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    public static void Register()
    {
        SceneManager.builders["MainMenu"] = BuildMainMenu;
        SceneManager.builders["LevelSelection"] = BuildLevelSelection;
        SceneManager.builders["GamePlay"] = BuildGamePlay;
    }

    /// <summary>Runs one command of scenes.md, then its frames.</summary>
    public static void Command(string line)
    {
        // RemoveEmptyEntries makes runs of spaces harmless and turns a blank line into no words at
        // all, so FirstOrDefault gives null.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every command but a blank line is followed by one frame unless wait sets another count.
        // An unknown command, or one whose arguments throw, still gets its frame, because frames
        // stays at 1 when the exception is caught.
        int frames = 1;
        // A missing argument, such as click with no path, throws IndexOutOfRangeException inside
        // here. Catch prints it and input goes on.
        Engine.Catch(() =>
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    frames = 0;
                    break;
                case "click":
                    Click(words[1]);
                    break;
                case "drag":
                    Drag(words[1], words[2]);
                    break;
                case "wait":
                    // Seconds become whole frames. wait 1 gives 1 / 0.05 = 20 frames, wait 0.12
                    // gives 2.4 rounded to 2, and wait 0 gives none.
                    frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime);
                    break;
                case "show":
                    // With a path, only that object and its subtree are printed; a missing one is
                    // reported by Found and then prints nothing. Without a path, every root is
                    // printed in scene order.
                    foreach (GameObject g in words.Length > 1 ? new[] { Found(words[1]) } : Engine.roots.ToArray())
                    {
                        Show(g);
                    }
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        });
        // Frames run outside Catch. Each frame passes FrameTime scaled by Time.timeScale, so with
        // timeScale 0 a wait moves no game time, though Starts, destroys and scene loads still
        // happen.
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(FrameTime);
        }
    }

    /// <summary>Names from a root object joined by "/"; a part "#N" is the child at index N.</summary>
    public static GameObject Find(string path)
    {
        // While found is null the search is still at the roots of the scene.
        GameObject found = null;
        foreach (string part in path.Split('/'))
        {
            // Inactive objects are candidates too. Prefabs are not, because Engine.Prefab takes
            // them out of the roots.
            GameObject[] candidates = found == null
                ? Engine.roots.ToArray()
                : Enumerable.Range(0, found.transform.childCount).Select(i => found.transform.GetChild(i).gameObject).ToArray();
            // A name part takes the first child with that name, and #N picks by position. For
            // example, GamePlay's Canvas/Dashboard/#0 is the Day text. An index past the end gives
            // null, and a non-numeric part such as #x throws FormatException.
            found = part.StartsWith("#")
                ? candidates.ElementAtOrDefault(int.Parse(part.Substring(1)))
                : candidates.FirstOrDefault(g => g.name == part);
            // The search stops at the first part that matches nothing, so it never falls back to
            // another branch with the same name.
            if (found == null)
            {
                return null;
            }
        }
        return found;
    }

    /// <summary>
    /// This works like Find but prints a miss, so callers can return quietly on null without
    /// reporting it again.
    /// </summary>
    static GameObject Found(string path)
    {
        GameObject g = Find(path);
        if (g == null)
        {
            Console.WriteLine("no " + path);
        }
        return g;
    }

    static void Click(string path)
    {
        GameObject g = Found(path);
        Button button = g?.GetComponent<Button>();
        // All four conditions must hold: the object exists, it and its parents are active, the
        // button is enabled, and the button is interactable. The listeners then run at once in the
        // order they were added, and any scene load they ask for waits for the frame Command runs
        // next.
        if (button != null && g.activeInHierarchy && button.enabled && button.interactable)
        {
            button.onClick.Invoke();
        }
        else if (g != null)
        {
            // A missing object was already reported by Found, so this prints only for an existing
            // object whose button is unusable or absent.
            Console.WriteLine(path + " can't be pressed");
        }
    }

    /// <summary>Begin drag, drag to the target's position, the contact (OnCollisionEnter2D), end drag.</summary>
    static void Drag(string path, string targetPath)
    {
        // Both paths are looked up before either is checked, so both misses get reported.
        GameObject g = Found(path), target = Found(targetPath);
        if (g == null || target == null)
        {
            return;
        }
        // The first IDragHandler on the object must be an enabled Behaviour. If a BoxCollider2D is
        // present it must be enabled, but an object with no collider passes, since null == false
        // is false.
        if (!g.activeInHierarchy || !(g.GetComponent<IDragHandler>() is Behaviour { enabled: true }) || g.GetComponent<BoxCollider2D>()?.enabled == false)
        {
            Console.WriteLine(path + " can't be dragged");
            return;
        }
        // One event object goes through every handler call, and the whole gesture happens inside
        // one command with no frame in between.
        PointerEventData data = new PointerEventData();
        g.GetComponent<IBeginDragHandler>()?.OnBeginDrag(data);
        // This is set before OnDrag, so a handler that reads Input.mousePosition sees the target's
        // position.
        Input.mousePosition = target.transform.position;
        g.GetComponent<IDragHandler>().OnDrag(data);
        // The contact goes to every MonoBehaviour on the dragged object, after OnDrag and before
        // OnEndDrag, with the target as the other object.
        Engine.Send(g, "OnCollisionEnter2D", new Collision2D { gameObject = target });
        g.GetComponent<IEndDragHandler>()?.OnEndDrag(data);
    }

    static void Show(GameObject g)
    {
        // An inactive object is skipped together with its whole subtree, so hidden dialogs print
        // nothing.
        if (g == null || !g.activeInHierarchy)
        {
            return;
        }
        string line = Engine.Path(g);
        Text text = g.GetComponent<Text>();
        if (text != null && text.enabled)
        {
            // Newlines are escaped to keep one object per line. A null text prints as empty
            // quotes.
            line += " \"" + text.text?.Replace("\n", "\\n") + "\"";
        }
        Image image = g.GetComponent<Image>();
        if (image != null)
        {
            // An enabled image shows its override sprite ahead of its own sprite, or none. Fill
            // appears only below 1, with two decimals, so 0.5 prints as fill=0.50.
            line += !image.enabled ? " image off"
                : " image=" + ((image.overrideSprite ?? image.sprite)?.name ?? "none") + (image.fillAmount < 1 ? " fill=" + Number(image.fillAmount, "0.00") : "");
        }
        Button button = g.GetComponent<Button>();
        if (button != null)
        {
            // Disabled is reported ahead of not interactable when both hold.
            line += " button" + (!button.enabled ? " (disabled)" : !button.interactable ? " (not interactable)" : "");
        }
        Animator animator = g.GetComponent<Animator>();
        // An animator is listed only after some state has been played on it.
        if (animator?.state != null)
        {
            line += " animator=" + animator.state;
        }
        Transform t = g.transform;
        // Zero coordinates and an x scale of 1 are left out, so the Start marker prints as
        // Canvas/Start x=-600.
        line += (t.position.x != 0 ? " x=" + Number(t.position.x) : "") + (t.position.y != 0 ? " y=" + Number(t.position.y) : "")
            + (t.localScale.x != 1 ? " scale=" + Number(t.localScale.x) : "");
        Console.WriteLine(line);
        // Children print after their parent, in child order, so the output is depth first.
        for (int i = 0; i < t.childCount; i++)
        {
            Show(t.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// The format 0.## drops trailing zeros and always uses a dot. So 600 gives 600, 0.5 gives 0.5
    /// and 1.236 gives 1.24.
    /// </summary>
    static string Number(float value, string format = "0.##")
    {
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    static GameObject New(string name, GameObject parent = null, bool active = true)
    {
        // The constructor registers the object as a root, and SetParent then moves it under the
        // parent.
        GameObject g = new GameObject(name);
        if (parent != null)
        {
            g.transform.SetParent(parent.transform);
        }
        // This runs after parenting. While a scene builder runs, the engine sends no activation
        // messages, so false here only marks the object.
        g.SetActive(active);
        return g;
    }

    static Text Txt(GameObject g, string text = null)
    {
        Text t = g.AddComponent<Text>();
        // The text may stay null, which show prints as empty quotes.
        t.text = text;
        return t;
    }

    static Image Img(GameObject g, float fill = 1)
    {
        Image image = g.AddComponent<Image>();
        image.fillAmount = fill;
        return image;
    }

    /// <summary>A button whose OnClick list, as the inspector holds it, is the given action.</summary>
    static Button Btn(GameObject g, Action<Button> onClick = null)
    {
        Button button = g.AddComponent<Button>();
        if (onClick != null)
        {
            // The listener passes this button. Instantiate copies the listener list, so clicking a
            // copy still passes the original button.
            button.onClick.AddListener(() => onClick(button));
        }
        return button;
    }

    static Transform At(string name, GameObject parent, float x)
    {
        Transform t = New(name, parent).transform;
        // Only x is set; y and z stay 0.
        t.position = new Vector3(x, 0, 0);
        return t;
    }

    static Sprite[] Sprites(params string[] names)
    {
        // Each sprite is only a name, which show prints.
        return names.Select(n => new Sprite(n)).ToArray();
    }

    static void BuildMainMenu()
    {
        // Components added while a builder runs get no Awake or OnEnable until the builder
        // returns. So the fields assigned below are already set when the scripts wake.
        MainMenu menu = New("MainMenu").AddComponent<MainMenu>();
        MusicHandler music = New("Music").AddComponent<MusicHandler>();
        music.click = new AudioClip("click");
        New("Source", music.gameObject).AddComponent<AudioSource>();
        // Play sits under a Canvas root, so its path is Canvas/Play.
        GameObject play = New("Play", New("Canvas"));
        Img(play);
        Btn(play, b =>
        {
            // The menu handler runs before the click sound.
            menu.MainMenuEventHandler(b);
            // The inspector's call is skipped once its target is destroyed (a duplicate Music).
            if (music.gameObject.activeInHierarchy)
            {
                music.Click();
            }
        });
    }

    static void BuildLevelSelection()
    {
        LevelSelection selection = New("LevelSelection").AddComponent<LevelSelection>();
        GameObject canvas = New("Canvas");
        selection.levelsHolder = New("Levels", canvas).transform;
        // The method group receives the pressed Back button as its argument.
        Btn(New("Back", canvas), selection.LevelSelectionEventHandler);
        // The prefab stays out of the scene: Find and show cannot reach it until it is copied, and
        // its Button gets no listener here.
        GameObject level = selection.level = Engine.Prefab("Level");
        Img(level);
        Btn(level);
        Txt(New("Label", level));
        Img(New("Lock", level));
        // Star1 to Star3 each hold an On image that starts inactive.
        for (int i = 1; i <= 3; i++)
        {
            Img(New("On", New("Star" + i, level), false));
        }
        selection.levelCount = 30;
    }

    static void BuildGamePlay()
    {
        // The order of creation sets the order of the roots, which show and Find follow.
        GameMaster master = New("GameMaster").AddComponent<GameMaster>();
        UIHandler ui = New("UI").AddComponent<UIHandler>();
        InventoryHandler inventory = New("Inventory").AddComponent<InventoryHandler>();
        OrderMachineHandler machine = New("Machine").AddComponent<OrderMachineHandler>();
        OrderManager orders = New("Orders").AddComponent<OrderManager>();
        TableManager tables = New("Tables").AddComponent<TableManager>();
        Purchaser store = New("Store").AddComponent<Purchaser>();
        GameTutorial tutorial = New("Tutorial").AddComponent<GameTutorial>();
        GameObject canvas = New("Canvas");
        master.objUIHandler = ui;

        // The inventory panel and its footer start hidden. The root created above is also named
        // Inventory, and Find takes the first match, so the panel is reached as Canvas/Inventory.
        GameObject inventoryLoader = ui.inventoryLoader = New("Inventory", canvas, false);
        GameObject scroll = New("Scroll", inventoryLoader);
        ui.inventoryScrollView = scroll.AddComponent<ScrollRect>();
        // One transform serves both as the UI's inventory content and as the inventory's holder.
        ui.inventoryContent = inventory.inventoryHolder = New("Content", scroll).transform;
        ui.inventoryTotalCash = Txt(New("Cash", inventoryLoader), "0");
        ui.footerLoader = New("Footer", inventoryLoader, false);
        // GoToGamePlay runs first, and then the inventory and the footer overlay are hidden.
        Btn(New("Play", ui.footerLoader), b =>
        {
            ui.GoToGamePlay();
            inventoryLoader.SetActive(false);
            ui.footerOverlayLoader.SetActive(false);
        });
        Btn(New("Tables", inventoryLoader), b => ui.LoadTablesShowCase(true));
        ui.footerOverlayLoader = New("FooterOverlay", canvas, false);
        ui.helpLoader = New("Help", canvas, false);
        Btn(New("Close", ui.helpLoader), b => ui.CloseHelp());

        GameObject showcase = ui.tableShowcaseLoader = New("Showcase", canvas, false);
        TableShowCase tableShowCase = showcase.AddComponent<TableShowCase>();
        tableShowCase.totalCashText = ui.tableShowcaseTotalCash = Txt(New("Cash", showcase), "0");
        Btn(New("Close", showcase), b => ui.LoadTablesShowCase(false));
        Txt(New("Title", showcase), "Tables");
        // The prices are display text only, and nothing here parses them.
        string[] tablePrices = { "100", "200", "900" };
        for (int i = 1; i <= 3; i++)
        {
            // Each pass gets its own copy, because a lambda capturing the for variable i would see
            // its final value, 4, in every listener.
            int tableID = i;
            GameObject showcaseTable = New("Table" + i, showcase);
            Btn(showcaseTable, b => tableShowCase.SelectedTable(tableID));
            Txt(New("Price", showcaseTable), tablePrices[i - 1]);
        }

        GameObject dashboard = ui.dashboardLoader = New("Dashboard", canvas, false);
        ui.dashboardSelectedDayText = Txt(New("Day", dashboard));
        ui.dashboardTotalCashText = Txt(New("Cash", dashboard));
        ui.dashboardTotalCustomersText = Txt(New("Customers", dashboard));
        ui.dashboardCustomersServedText = Txt(New("Served", dashboard), "0");
        ui.dashboardPRValueText = Txt(New("PR", dashboard));
        // The clock starts at 3 and 00.
        ui.dashboardMinCounterText = Txt(New("Min", dashboard), "3");
        ui.dashboardSecCounterText = Txt(New("Sec", dashboard), "00");
        ui.addItemsBtn = Btn(New("AddItems", dashboard), b => ui.SetupInventory());
        // AddItems and Pause start not interactable. Clicking them prints can't be pressed until
        // something sets interactable again.
        ui.addItemsBtn.interactable = false;
        ui.pauseBtn = Btn(New("Pause", dashboard), b => ui.Pause());
        ui.pauseBtn.interactable = false;
        Btn(New("Help", dashboard), b => ui.ShowHelp());
        ui.machineHelpLoader = New("MachineHelp", dashboard, false);
        machine.machineItemsHolder = New("Machine", dashboard).transform;
        // The patience bar and emoji images sit under the dashboard but are handed to the customer
        // handler below.
        Image patience = Img(New("Patience", dashboard));
        Image emoji = Img(New("Emoji", dashboard));

        GameObject customer = New("Customer", canvas);
        Img(customer);
        CustomerHandler customerHandler = customer.AddComponent<CustomerHandler>();
        customerHandler.allCustomers = Sprites("Customer-1", "Customer-2", "Customer-3");
        customerHandler.patenceBar = patience;
        customerHandler.emoji = emoji;
        customerHandler.emojis = Sprites("Happy", "Worried", "Angry");
        orders.orderHolder = New("OrderHolder", customer);
        // Three markers on the canvas sit at x = -600, 0 and 600.
        customerHandler.startPoint = At("Start", canvas, -600);
        customerHandler.stayPoint = At("Stay", canvas, 0);
        customerHandler.endPoint = At("End", canvas, 600);
        // The Vector3 is copied, not linked, so moving the Start marker later does not move the
        // customer.
        customer.transform.position = customerHandler.startPoint.position;

        GameObject objective = ui.objectiveLoader = New("Objective", canvas, false);
        objective.AddComponent<ObjectiveHandler>();
        ui.objectiveDayNoText = Txt(New("Day", objective));
        ui.objectiveCashText = Txt(New("Goal", objective));
        // StartDay runs before the objective dialog is hidden.
        Btn(New("Start", objective), b =>
        {
            ui.StartDay();
            objective.SetActive(false);
        });

        // The same dining area object goes to both scripts.
        master.diningArea = tables.diningArea = New("DiningArea", canvas);
        tables.leftDoor = New("LeftDoor", canvas);
        // The doors get animators so that show prints the last state played on them.
        tables.leftDoor.AddComponent<Animator>();
        tables.rightDoor = New("RightDoor", canvas);
        tables.rightDoor.AddComponent<Animator>();
        tables.tableSprites = Sprites("Table-A", "Table-B", "Table-C");
        GameObject allOrders = New("AllOrders", canvas);
        // This creates Order-1 to Order-6, each with a drag handler, an order processor and a
        // collider. Each also gets a Fill image and a Table text that start disabled, and show
        // prints them as image off and with no text.
        for (int i = 1; i <= 6; i++)
        {
            GameObject order = New("Order-" + i, allOrders);
            Img(order);
            order.AddComponent<DragHandler>();
            order.AddComponent<OrderProcessor>();
            order.AddComponent<BoxCollider2D>();
            Img(New("Fill", order)).enabled = false;
            Txt(New("Table", order)).enabled = false;
        }

        GameObject points = New("Tutorial", canvas);
        tutorial.tutorialPoints = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // last and point are declared inside the loop, so each listener keeps the values of
            // its own pass.
            bool last = i == 2;
            GameObject point = tutorial.tutorialPoints[i] = New("Point" + (i + 1), points, false);
            Btn(point, b =>
            {
                // Only the first two points load a further point, and every point hides itself
                // when clicked.
                if (!last)
                {
                    tutorial.LoadTutorialPoint();
                }
                point.SetActive(false);
            });
        }

        GameObject pauseDialog = ui.levelPauseDialog = New("PauseDialog", canvas, false);
        Btn(New("Resume", pauseDialog), b => ui.Resume());
        Btn(New("Home", pauseDialog), b => ui.MainMenu());
        GameObject failedDialog = ui.levelFailedDialog = New("FailedDialog", canvas, false);
        Btn(New("Replay", failedDialog), b => ui.Replay());
        Btn(New("Levels", failedDialog), b => ui.LoadLevels());
        GameObject completedDialog = ui.levelCompletedDialog = New("CompletedDialog", canvas, false);
        GameObject stars = New("Stars", completedDialog);
        ui.dailyStars = stars.transform;
        for (int i = 1; i <= 3; i++)
        {
            // Star1 to Star3 start inactive.
            Img(New("Star" + i, stars, false));
        }
        ui.previousCash = Txt(New("Previous", completedDialog));
        ui.bonus = Txt(New("Bonus", completedDialog));
        ui.totalCash = Txt(New("Total", completedDialog));
        Btn(New("Next", completedDialog), b => ui.Next());
        Btn(New("Levels", completedDialog), b => ui.LoadLevels());
        Btn(New("Replay", completedDialog), b => ui.Replay());
        ui.inventoryPRDialog = New("PRDialog", canvas, false);
        Btn(New("GetPR", ui.inventoryPRDialog), b => ui.GetPR());
        GameObject getCashDialog = ui.inventoryGetCashDialog = New("GetCashDialog", canvas, false);
        Btn(New("Video", getCashDialog), b => ui.GetCash(0));
        Btn(New("Buy", getCashDialog), b => store.Buy500Cash());
        Btn(New("Close", getCashDialog), b => getCashDialog.SetActive(false));
        GameObject addItemsDialog = ui.addItemsDialog = New("AddItemsDialog", canvas, false);
        Btn(New("Yes", addItemsDialog), b =>
        {
            ui.SetupInventory();
            addItemsDialog.SetActive(false);
        });
        Btn(New("No", addItemsDialog), b => addItemsDialog.SetActive(false));
        GameObject rateUsDialog = ui.rateUsDialog = New("RateUsDialog", canvas, false);
        // Rate, Never and Later pass 1, 2 and 0.
        Btn(New("Rate", rateUsDialog), b => ui.RateUsMenu(1));
        Btn(New("Never", rateUsDialog), b => ui.RateUsMenu(2));
        Btn(New("Later", rateUsDialog), b => ui.RateUsMenu(0));

        // The prefabs from here on are templates kept out of the scene, and none of their buttons
        // gets a listener here.
        GameObject inventoryItem = inventory.inventoryItem = Engine.Prefab("InventoryItem");
        GameObject add = New("Add", inventoryItem);
        Btn(add);
        Txt(New("Label", add), "Unlock");
        Txt(New("Price", add), "100");
        GameObject icon = New("Icon", inventoryItem);
        Img(icon);
        Img(New("Lock", icon));
        Txt(New("Count", inventoryItem), "0");
        Txt(New("Cost", inventoryItem), "5");
        Txt(New("Label", inventoryItem), "Price");
        Txt(New("Price", inventoryItem), "6");
        Btn(New("Up", inventoryItem));
        Btn(New("Down", inventoryItem));
        Btn(New("Buy", inventoryItem));
        inventory.allItems = Sprites("Item-1", "Item-2", "Item-3", "Item-4", "Item-5", "Item-6");
        GameObject machineItem = machine.machineItem = Engine.Prefab("MachineItem");
        Img(machineItem);
        Btn(machineItem);
        Txt(New("Count", machineItem), "0");
        GameObject orderItem = orders.orderItem = Engine.Prefab("OrderItem");
        Img(orderItem);
        Img(New("Tick", orderItem, false));
        // One table prefab is shared by the game master and the table manager.
        GameObject table = master.table = tables.table = Engine.Prefab("Table");
        Img(table);
        Btn(table);
        // The Clean image starts at fill 0, which show prints as fill=0.00 once a copy of it is
        // active.
        Img(New("Clean", table, false), 0);
        Img(New("Fill", New("Patience", table, false)));
    }
}
