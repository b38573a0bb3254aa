/*
 * Table purchase panel: shows the saved cash each time it is enabled, and on a selection compares
 * the price under the chosen entry with saved cash before asking TableManager to add the table.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableShowCase : MonoBehaviour {

    public Text totalCashText;

    private void OnEnable()
    {
        totalCashText.text = PlayerPrefs.GetInt("TotalCash").ToString();
    }

    public void SelectedTable(int tableID)
    {
        int totalCash = PlayerPrefs.GetInt("TotalCash");
        // The entry for tableID sits at child tableID + 2; tableID is 1-based, so selecting 1 adds
        // sprite 0.
        int tablePrice = int.Parse(transform.GetChild(tableID + 2).GetChild(0).GetComponent<Text>().text);
        if (tablePrice > totalCash)
        {
            Debug.Log("Get Some cash");
        }
        else
        {
            TableManager.Instance.AddNewTable(tableID - 1);
        }
    }
}
