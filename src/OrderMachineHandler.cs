/*
 * Rebuilds the order machine's buttons, one for each unlocked item, showing its saved count. Each
 * button's click goes to OrderManager.OrderChecker.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderMachineHandler : MonoBehaviour
{
    public static OrderMachineHandler Instance = null;
    public GameObject machineItem;
    public Transform machineItemsHolder;

    private void Start()
    {
        Instance = this;
    }

    public void LoadMachineItems()
    {
        // Clears the old buttons before rebuilding; Destroy runs at the end of the frame, so the
        // loop count does not shrink.
        for (int i = 0; i < machineItemsHolder.childCount; i++)
        {
            Destroy(machineItemsHolder.GetChild(i).gameObject);
        }

        for (int i = 0; i < InventoryHandler.Instance.allItems.Length; i++)
        {
            // Uses the same unlock key as InventoryHandler, so locked items get no button.
            if (PlayerPrefs.GetInt("Unlocked-Item-" + (i + 1)) == 1)
            {
                GameObject newMachineItem = Instantiate(machineItem, machineItemsHolder.position, Quaternion.identity);
                newMachineItem.name = "Item-" + (i + 1);
                newMachineItem.GetComponent<Image>().overrideSprite = InventoryHandler.Instance.allItems[i];
                newMachineItem.transform.SetParent(machineItemsHolder);
                newMachineItem.transform.localScale = new Vector3(1, 1, 1);
                var itemCount = PlayerPrefs.GetInt("Item-" + (i + 1));
                newMachineItem.transform.GetChild(0).GetComponent<Text>().text = itemCount.ToString();
                Button machineItemBtn = newMachineItem.GetComponent<Button>();
                // OrderChecker identifies the item by this "Item-N" name.
                machineItemBtn.name = "Item-" + (i + 1);
                machineItemBtn.onClick.AddListener(() =>
                {
                    OrderManager.Instance.OrderChecker(machineItemBtn);
                });
            }
        }
    }

}
