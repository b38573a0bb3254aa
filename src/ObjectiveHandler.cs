/*
 * Each time the object is enabled, it fills the objective panel from the saved selected day.
 */
using UnityEngine;

public class ObjectiveHandler : MonoBehaviour
{
    void OnEnable()
    {
        var day = PlayerPrefs.GetInt("SelectedDay");
        UIHandler.Instance.objectiveDayNoText.text = "Day " + day;
        // A day N asks for N+2 customers, so day 3 shows "Serve 5 Customers".
        UIHandler.Instance.objectiveCashText.text = "Serve " + (day + 2) + " Customers";
    }
}
