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
        for (int i = 0; i < machineItemsHolder.childCount; i++)
        {
            Destroy(machineItemsHolder.GetChild(i).gameObject);
        }

        for (int i = 0; i < InventoryHandler.Instance.allItems.Length; i++)
        {
            if (PlayerPrefs.GetInt("Unlocked-Item-" + (i + 1)) == 1)
            {
                GameObject MachineItem = Instantiate(machineItem, machineItemsHolder.position, Quaternion.identity);
                MachineItem.name = "Item-" + (i + 1);
                MachineItem.GetComponent<Image>().overrideSprite = InventoryHandler.Instance.allItems[i];
                MachineItem.transform.SetParent(machineItemsHolder);
                MachineItem.transform.localScale = new Vector3(1, 1, 1);
                var itemCount = PlayerPrefs.GetInt("Item-" + (i + 1));
                MachineItem.transform.GetChild(0).GetComponent<Text>().text = itemCount.ToString();
                Button machineItemBtn = MachineItem.GetComponent<Button>();
                machineItemBtn.name = "Item-" + (i + 1);
                machineItemBtn.onClick.AddListener(() =>
                {
                    OrderManager.Instance.OrderChecker(machineItemBtn);
                });
            }
        }
    }

}
