/*
 * Builds the dining-area tables and runs their per-table timers. On Start it rebuilds the saved
 * tables from PlayerPrefs, a count plus a comma-separated list of sprite ids, and AddNewTable
 * appends to that list before adding one more. Each added table gets a numbered name, a click
 * handler that passes its number to OrderManager, a door animation and a patience countdown.
 * CleanTable then repeats on a timer against servedTable, which must be set before the first call,
 * until the table can be clicked again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TableManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Start, so it stays null for other scripts until this component has started.
    /// </summary>
    public static TableManager Instance = null;

    public GameObject table;
    public GameObject diningArea;
    /// <summary>
    /// Table currently being cleaned; CleanTable reads it on every step and clears it when
    /// finished.
    /// </summary>
    [HideInInspector]
    public GameObject servedTable;

    public GameObject leftDoor;
    public GameObject rightDoor;

    public Sprite[] tableSprites;

    /// <summary>
    /// Number of the most recently added table; table names and the saved AddedTablesCount both
    /// come from it.
    /// </summary>
    int lastTableId;

    // Use this for initialization
    void Start ()
    {
        Instance = this;
        SetupTables(PlayerPrefs.GetInt("AddedTablesCount", 1));
    }

    public void RemoveTables()
    {
        for (int i = 0; i < diningArea.transform.childCount; i++)
        {
            Destroy(diningArea.transform.GetChild(i).gameObject);
        }

        lastTableId = 0;
    }

    public void SetupTables(int tableCount)
    {
        string spriteIds = PlayerPrefs.GetString("AddedTableSprites", "0");
        // Commas are stripped and each remaining character is read as one id, so ids must be
        // single digits: "0,2,1" yields sprites 0, 2 and 1. The list must hold at least tableCount
        // entries.
        spriteIds = spriteIds.Replace(",", string.Empty);

        for (int i = 0; i < tableCount; i++)
        {
            // Incremented before AddTable, so names start at Table-1.
            lastTableId++;
            AddTable(int.Parse(spriteIds[i].ToString()));
        }
    }

    void AddTable(int tableID)
    {
        GameObject newTable = Instantiate(table, diningArea.transform.position, Quaternion.identity);
        newTable.name = "Table-" + lastTableId;
        newTable.transform.SetParent(diningArea.transform);
        newTable.transform.localScale = new Vector3(1, 1, 1);
        newTable.GetComponent<Image>().sprite = tableSprites[tableID];
        Button tableBtn = newTable.GetComponent<Button>();
        // The lambda captures this table's own button, so each click reports its own table.
        tableBtn.onClick.AddListener(() => TableEngaged(tableBtn));
        // Saving on every add keeps the stored count equal to the number of tables built so far.
        PlayerPrefs.SetInt("AddedTablesCount", lastTableId);
        PlayerPrefs.Save();
        OpenDoor(lastTableId);
        // Child 1 is the patience bar, shown as the table is added.
        newTable.transform.GetChild(1).gameObject.SetActive(true);
        StartCoroutine(StartCustomerWaitBar(newTable));
    }

    IEnumerator StartCustomerWaitBar(GameObject customer)
    {
        // Uses scaled time, so the countdown freezes while Time.timeScale is 0. Each half-second
        // tick lowers the fill by 0.01, so a full bar takes about 100 ticks, roughly 50 seconds,
        // before it reads 0 and the chain stops.
        yield return new WaitForSeconds(0.5f);
        float patenceValue = customer.transform.GetChild(1).GetChild(0).GetComponent<Image>().fillAmount;
        if (patenceValue == 0)
        {
            Debug.Log("time's up for customer patence");
        }
        else
        {
            patenceValue -= 0.01f;
            customer.transform.GetChild(1).GetChild(0).GetComponent<Image>().fillAmount = patenceValue;
            StartCoroutine(StartCustomerWaitBar(customer));
        }
    }

    public void AddNewTable(int tableID)
    {
        lastTableId++;
        string newStr = PlayerPrefs.GetString("AddedTableSprites", "0") + "," + tableID;
        PlayerPrefs.SetString("AddedTableSprites", newStr);
        PlayerPrefs.Save();
        AddTable(tableID);
    }

    void TableEngaged(Button table)
    {
        // Disabling the button blocks a second order from this table until CleanTable re-enables
        // it.
        table.enabled = false;
        // Relies on the "Table-N" name set in AddTable.
        int tableId = int.Parse(table.name.Replace("Table-", string.Empty));
        OrderManager.Instance.ReceiveOrder(tableId);
    }

    public void CleanTable()
    {
        servedTable.transform.GetChild(0).gameObject.SetActive(true);
        // Each call raises the cleaning bar (child 0) by 0.2 and schedules itself half a second
        // later; once the bar reads full it is reset and hidden, the table is clickable again, a
        // door opens and servedTable is cleared.
        if (servedTable.transform.GetChild(0).GetComponent<Image>().fillAmount == 1)
        {
            servedTable.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
            servedTable.transform.GetChild(0).gameObject.SetActive(false);
            servedTable.GetComponent<Button>().enabled = true;
            int tableId = int.Parse(servedTable.GetComponent<Button>().name.Replace("Table-", string.Empty));
            OpenDoor(tableId);
            servedTable = null;
            // Drops any other CleanTable call still pending.
            CancelInvoke("CleanTable");
        }
        else
        {
            servedTable.transform.GetChild(0).GetComponent<Image>().fillAmount += 0.2f;
            Invoke("CleanTable", 0.5f);
        }
    }

    private void OpenDoor(int _tableID)
    {
        // Tables 1 and 4 use the left door and 3 and 6 the right; any other number chooses at
        // random. Integer Random.Range excludes its upper bound, so r is 1 or 2 with equal chance.
        if (_tableID == 1 || _tableID == 4)
        {
            // The Animator is enabled before Play so the clip actually runs.
            leftDoor.GetComponent<Animator>().enabled = true;
            leftDoor.GetComponent<Animator>().Play("LeftDoorOpen");
        }
        else if (_tableID == 3 || _tableID == 6)
        {
            rightDoor.GetComponent<Animator>().enabled = true;
            rightDoor.GetComponent<Animator>().Play("RightDoorOpen");
        }
        else
        {
            int r = Random.Range(1, 3);
            if (r == 1)
            {
                leftDoor.GetComponent<Animator>().enabled = true;
                leftDoor.GetComponent<Animator>().Play("LeftDoorOpen");
            }
            else
            {
                rightDoor.GetComponent<Animator>().enabled = true;
                rightDoor.GetComponent<Animator>().Play("RightDoorOpen");
            }
        }
    }

    private void CloseDoor()
    {

    }

}
