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
        transform.position = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        transform.position = startPosition;
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        GameObject obj1 = this.gameObject;
        GameObject obj2 = coll.gameObject;
        int obj1_num = int.Parse(obj1.name.Replace("Order-", string.Empty));
        int obj2_num = int.Parse(obj2.name.Replace("Table-", string.Empty));
        if (obj1_num == obj2_num)
        {
            obj1.GetComponent<Image>().enabled = false;
            obj1.transform.GetChild(0).GetComponent<Image>().enabled = false;
            obj1.transform.GetChild(1).GetComponent<Text>().enabled = false;
            TableManager.Instance.servedTable = obj2;
            TableManager.Instance.CleanTable();
        }
    }
}
