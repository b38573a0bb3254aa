/*
 * Builds the shop list of items from PlayerPrefs and lets the player unlock items with saved cash.
 * Each entry's child order is fixed: 0 is the unlock button, 1 the item image with a lock overlay,
 * 2 the count text, 5 the price text, and 6 to 8 the price and count buttons. Unlock state lives
 * under "Unlocked-Item-N", where N is the 1-based item index, and the same keys are read by
 * UnlockedItems, ItemsAvailable and OrderMachineHandler.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryHandler : MonoBehaviour
{
    public static InventoryHandler Instance = null;
    public GameObject inventoryItem;
    public Transform inventoryHolder;
    public Sprite[] allItems;
    public int startupCash = 400;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    private void Start()
    {
        Debug.Log("UnlockedItems " + UnlockedItems());
        // The inventory UI is enabled once at least two items are unlocked, here at load and again
        // after each purchase.
        if (UnlockedItems() >= 2)
        {
            UIHandler.Instance.EnableInventory();
        }
    }

    public void LoadInventory() {

        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // runs.
        for (int i = 0; i < inventoryHolder.childCount; i++)
        {
            Destroy(inventoryHolder.GetChild(i).gameObject);
        }

        for (int i = 0; i < allItems.Length; i++)
        {
            var invenItem = Instantiate(inventoryItem, inventoryHolder.position, Quaternion.identity);
            invenItem.name = "Item" + (i + 1);
            invenItem.transform.GetChild(1).GetComponent<Image>().overrideSprite = allItems[i];
            invenItem.transform.SetParent(inventoryHolder);
            invenItem.transform.localScale = new Vector3(1, 1, 1);
            // A missing key reads as 0, so every item starts locked, with its lock shown and its
            // three buttons disabled.
            if (PlayerPrefs.GetInt("Unlocked-Item-" + (i + 1)) == 1)
            {
                invenItem.transform.GetChild(0).gameObject.SetActive(false);
                invenItem.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
                invenItem.transform.GetChild(6).GetComponent<Button>().interactable = true;
                invenItem.transform.GetChild(7).GetComponent<Button>().interactable = true;
                invenItem.transform.GetChild(8).GetComponent<Button>().interactable = true;
            }
            else {
                invenItem.transform.GetChild(0).gameObject.SetActive(true);
                invenItem.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                invenItem.transform.GetChild(6).GetComponent<Button>().interactable = false;
                invenItem.transform.GetChild(7).GetComponent<Button>().interactable = false;
                invenItem.transform.GetChild(8).GetComponent<Button>().interactable = false;
            }
            var itemCount = PlayerPrefs.GetInt("Item-" + (i + 1), 0);
            // Items with no saved price show 6.
            var itemPrice = PlayerPrefs.GetInt("Item-" + (i + 1) + "-Price", 6);
            invenItem.transform.GetChild(2).GetComponent<Text>().text = itemCount.ToString();
            invenItem.transform.GetChild(5).GetComponent<Text>().text = itemPrice.ToString();

            Button addItemBtn = invenItem.transform.GetChild(0).GetComponent<Button>();
            // The button name becomes part of the unlock key in AddNewInventoryItem, giving
            // "Unlocked-Item-N".
            addItemBtn.name = "Item-" + (i + 1);
            addItemBtn.onClick.AddListener(() => {
                AddNewInventoryItem(addItemBtn);
            });

            Button increasePriceBtn = invenItem.transform.GetChild(6).GetComponent<Button>();
            increasePriceBtn.onClick.AddListener(() => {
                UIHandler.Instance.UpdatePrice(increasePriceBtn);
            });

            Button decreasePriceBtn = invenItem.transform.GetChild(7).GetComponent<Button>();
            decreasePriceBtn.onClick.AddListener(() => {
                UIHandler.Instance.UpdatePrice(decreasePriceBtn);
            });

            Button itemCountBtn = invenItem.transform.GetChild(8).GetComponent<Button>();
            itemCountBtn.name = "Item-" + (i + 1);
            itemCountBtn.onClick.AddListener(() => {
                UIHandler.Instance.UpdateItemCount(itemCountBtn);
            });
        }
    }

    private void AddNewInventoryItem(Button _item) {

        var totalCash = PlayerPrefs.GetInt("TotalCash");
        // The price is read from the unlock button's own text child, not from the price text of
        // the entry.
        var itemPrice = int.Parse(_item.transform.GetChild(1).GetComponent<Text>().text);
        // For example, with 400 cash and a price of 150, the saved cash becomes 250 and the item
        // unlocks; with 100 cash, the get-cash dialog opens instead.
        if (itemPrice <= totalCash)
        {
            totalCash -= itemPrice;
            PlayerPrefs.SetInt("TotalCash", totalCash);
            PlayerPrefs.Save();
            UIHandler.Instance.UpdateCashUI(totalCash);
            PlayerPrefs.SetInt("Unlocked-" + _item.name, 1);
            PlayerPrefs.Save();
            _item.gameObject.SetActive(false);
            // Rebuilding the list redraws the new item without its lock and with its buttons
            // enabled.
            LoadInventory();
            if (UnlockedItems() >= 2)
            {
                UIHandler.Instance.EnableInventory();
            }
        }
        else {
            UIHandler.Instance.inventoryGetCashDialog.SetActive(true);
        }
    }

    /// <summary>
    /// Returns true if at least one item is still locked.
    /// </summary>
    public bool ItemsAvailable()
    {
        bool _value = false;
        for (int i = 0; i < allItems.Length; i++)
        {
            if (PlayerPrefs.GetInt("Unlocked-Item-" + (i + 1)) == 0)
            {
                _value = true;
            }
        }
        return _value;
    }

    public int UnlockedItems() {
        int count = 0;
        for (int i = 0; i < allItems.Length; i++)
        {
            if (PlayerPrefs.GetInt("Unlocked-Item-" + (i + 1)) == 1)
            {
                count++;
            }
        }
        return count;
    }
    
}
