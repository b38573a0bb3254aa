/*
 * Shows a table number on an order, counts a fill timer down once a second, and when it empties
 * makes the order draggable through DragHandler, with a brief scale pulse.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderProcessor : MonoBehaviour
{
    public static OrderProcessor Instance = null;

    // Start is called before the first frame update
    private void Start()
    {
        Instance = this;
    }

    public void ProcessOrder(int tableId) {
        transform.GetChild(1).GetComponent<Text>().enabled = true;
        transform.GetChild(1).GetComponent<Text>().text = tableId.ToString();
        // The countdown starts 1.5 seconds after the table number appears.
        Invoke("StartProcessing", 1.5f);
    }

    void StartProcessing() {
        // Image.fillAmount is clamped to the range 0 to 1, so repeated subtraction lands exactly
        // on 0.
        if (transform.GetChild(0).GetComponent<Image>().fillAmount == 0)
        {
            GetComponent<BoxCollider2D>().enabled = true;
            GetComponent<DragHandler>().enabled = true;
            transform.GetChild(0).GetComponent<Image>().fillAmount = 1;
            transform.GetChild(0).GetComponent<Image>().enabled = false;
            // ScaleBy multiplies the current scale by 1.3, and OrderCompleted then scales back to
            // 1.
            iTween.ScaleBy(gameObject, iTween.Hash("x", 1.3f, "y", 1.3f, "oncomplete", "OrderCompleted", "oncompletetarget", gameObject));
        }
        else {
            // The step is 0.1 divided by the number of children minus one: with 3 children it is
            // 0.05, so a full timer needs 20 ticks.
            transform.GetChild(0).GetComponent<Image>().fillAmount -= 0.1f / (transform.childCount - 1);
            Invoke("StartProcessing", 1f);
        }
    }
    void OrderCompleted() {
        iTween.ScaleTo(gameObject, iTween.Hash("x", 1f, "y", 1f));
    }
}
