using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class OrderManager : MonoBehaviour
{
    public static OrderManager Instance = null;

    public GameObject orderItem, orderHolder;
    private List<Sprite> currentLevelItems;
    private List<List<Sprite>> tableOrder;
    private int orderLimit, tableID, addedItemsCount;

    private int leastOrderItems = 2;

    void Start()
    {
        Instance = this;

        currentLevelItems = new List<Sprite>();
        tableOrder = new List<List<Sprite>>();

        for (int i = 0; i < 6; i++)
        {
            tableOrder.Insert(i, null);
        }
    }

    public void CleanTable()
    {
        for (int i = 0; i < orderHolder.transform.childCount; i++)
        {
            Destroy(orderHolder.transform.GetChild(i).gameObject);
        }

        currentLevelItems.Clear();
    }

    //This method receives the responsibility of generating an order for the specific 'tableID' with a random amount of items depending on the progression y the player
    public void ReceiveOrder(int _tableID)
    {
        tableID = _tableID;
        currentLevelItems.Clear();

        int unlockedCount = 0;

        for (int i = 0; i < InventoryHandler.Instance.allItems.Length; i++)
        {
            if (PlayerPrefs.GetInt("Unlocked-Item-" + (i + 1)) == 1)
            {
                currentLevelItems.Add(InventoryHandler.Instance.allItems[i]);
                unlockedCount++;
            }
        }

        // With 6 or more unlocked items the minimum is 5. Otherwise it is one less than the
        // unlocked count, so 3 unlocked gives a minimum of 2.
        leastOrderItems = unlockedCount >= 6 ? 5 : unlockedCount - 1;

        // The int overload of Random.Range excludes the max, so 1 is added. With 6 or more unlocked
        // the order is 5 or 6 items. With 3 unlocked it is 2 or 3.
        orderLimit = Random.Range(leastOrderItems, (unlockedCount >= 6 ? 6 : unlockedCount) + 1);

        List<Sprite> tempOrder = new List<Sprite>();

        for (int i = 0; i < orderLimit; i++)
        {
            // Each picked sprite is removed from the pool, so an order never repeats an item.
            // orderLimit never exceeds the unlocked count, so the pool never runs out.
            int randomIndex = Random.Range(0, currentLevelItems.Count);

            tempOrder.Insert(i, currentLevelItems[randomIndex]);

            currentLevelItems.Remove(currentLevelItems[randomIndex]);
        }

        // Insert shifts later slots rather than replacing, so the list grows with each call. The
        // order just built is always at _tableID - 1, so the reads below still get it.
        tableOrder.Insert(_tableID - 1, tempOrder);

        // Destroy takes effect at frame end, so childCount stays stable while this loop runs.
        for (int i = 0; i < orderHolder.transform.childCount; i++)
        {
            Destroy(orderHolder.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < tableOrder[_tableID - 1].Count; i++)
        {
            GameObject orderObject = Instantiate(orderItem, orderHolder.transform.position, Quaternion.identity);
            orderObject.name = tableOrder[_tableID - 1][i].name;
            orderObject.GetComponent<Image>().overrideSprite = tableOrder[_tableID - 1][i];
            orderObject.transform.SetParent(orderHolder.transform);
            orderObject.transform.localScale = new Vector3(1, 1, 1);
            orderObject.GetComponent<Image>().SetNativeSize();
        }
    }

    public void OrderChecker(Button _item)
    {
        if (Time.timeScale != 0)
        {
            // The button's first child text holds the remaining stock count. At zero, tapping
            // opens the inventory instead of serving.
            if (int.Parse(_item.transform.GetChild(0).GetComponent<Text>().text) > 0)
            {
                if (orderHolder.transform.childCount > 0)
                {
                    for (int i = 0; i < orderHolder.transform.childCount; i++)
                    {
                        // Served buttons are matched to order entries by GameObject name. Each
                        // order entry was named after its sprite, so sprites and buttons must
                        // share names. An entry already ticked no longer matches.
                        if (_item.name == orderHolder.transform.GetChild(i).name && !orderHolder.transform.GetChild(i).GetChild(0).gameObject.activeSelf)
                        {
                            orderHolder.transform.GetChild(i).GetChild(0).gameObject.SetActive(true);

                            int remaining = int.Parse(_item.transform.GetChild(0).GetComponent<Text>().text);
                            remaining--;

                            _item.transform.GetChild(0).GetComponent<Text>().text = remaining.ToString();

                            // The number in the button name, such as "Item-3", is the saved stock
                            // key.
                            PlayerPrefs.SetInt("Item-" + int.Parse(_item.name.Replace("Item-", string.Empty)), remaining);
                            PlayerPrefs.Save();

                            addedItemsCount++;

                            if (UIHandler.Instance.machineHelpLoader.activeInHierarchy)
                                UIHandler.Instance.machineHelpLoader.SetActive(false);

                            break;
                        }
                    }

                    // The count is reset only in LoadNextCustomer, so a tap while it is pending
                    // does not schedule it again.
                    if (addedItemsCount == orderHolder.transform.childCount && !IsInvoking("LoadNextCustomer"))
                    {
                        Invoke("LoadNextCustomer", 1.5f);
                    }
                }
            }
            else
            {
                UIHandler.Instance.SetupInventory();
            }
        }
    }

    void LoadNextCustomer()
    {
        UIHandler.Instance.UpdateDayCash();
        CustomerHandler.Instance.HideCustomer();

        addedItemsCount = 0;
    }

    void UpdateOrder()
    {
        if (orderHolder.transform.childCount > 0)
        {
            Transform trans = GameObject.Find("AllOrders").transform.GetChild(tableID - 1);
            trans.GetComponent<Image>().enabled = true;
            GameObject item = GameObject.Find("OrderHolder").transform.GetChild(0).gameObject;
            item.transform.SetParent(trans);
            item.transform.GetChild(0).GetComponent<Image>().enabled = false;

            iTween.MoveTo(item, iTween.Hash("x", trans.position.x, "y", trans.position.y,
                                                    "speed", 500,
                                                    "oncomplete", "OrderUpdatedWithItem",
                                                    "oncompletetarget", gameObject,
                                                    "oncompleteparams", item));

            // This is checked after the first child has moved out, so invoking stops once the
            // holder is empty.
            if (GameObject.Find("OrderHolder").transform.childCount == 0)
                CancelInvoke("UpdateOrder");

            trans.GetComponent<DragHandler>().enabled = false;
            trans.GetChild(0).GetComponent<Image>().enabled = true;
            trans.GetComponent<OrderProcessor>().ProcessOrder(tableID);
        }
    }

    void OrderUpdatedWithItem(GameObject item)
    {
        item.GetComponent<Image>().enabled = false;
        item.transform.GetChild(0).GetComponent<Image>().enabled = false;
    }
}
