/*
 * Lets an order icon be dragged with the pointer and snapped back on release. If it touches the
 * table whose number matches its own while being dragged, the icon is hidden and TableManager
 * clears that table.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragHandler : MonoBehaviour , IBeginDragHandler, IEndDragHandler, IDragHandler
{
    Vector3 startPosition;

    public void OnBeginDrag(PointerEventData eventData)
    {
        startPosition = transform.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // The icon follows the raw pointer position in screen pixels.
        transform.position = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        transform.position = startPosition;
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        GameObject table = coll.gameObject;
        // Object names carry the id, so "Order-3" and "Table-3" give 3 and 3; a name that does not
        // reduce to a number makes int.Parse throw.
        int orderId = int.Parse(name.Replace("Order-", string.Empty));
        int tableId = int.Parse(table.name.Replace("Table-", string.Empty));
        if (orderId == tableId)
        {
            GetComponent<Image>().enabled = false;
            transform.GetChild(0).GetComponent<Image>().enabled = false;
            transform.GetChild(1).GetComponent<Text>().enabled = false;
            // servedTable must be set before CleanTable, which works on that table.
            TableManager.Instance.servedTable = table;
            TableManager.Instance.CleanTable();
        }
    }
}
