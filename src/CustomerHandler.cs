/*
 * Shows one customer at a time on a UI image and drains a patience bar every second until the
 * customer is served or gives up. HideCustomer ends both paths. While
 * GameMaster.Instance.isGamePlayStarted is true, it records the leftover patience and brings in
 * the next customer. Once the flag is false, it turns the recorded patience into a star rating for
 * UIHandler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomerHandler : MonoBehaviour
{

    public static CustomerHandler Instance = null;
    /// <summary>
    /// One leftover fill value per customer who left during play, summed by HideCustomer.
    /// </summary>
    List<float> customersPatence;
    public Sprite[] allCustomers;

    [Header("Customer Movement")]
    public Transform startPoint;
    public Transform stayPoint;
    public Transform endPoint;
    public Image patenceBar;
    public Image emoji;
    public Sprite[] emojis;
    /// <summary>
    /// Counts every SetupCustomer call, including the customer now on screen, and is the divisor of
    /// the star average.
    /// </summary>
    int customersCount;

    private void Start()
    {
        Instance = this;
        customersPatence = new List<float>();
        SetupCustomer();
    }

    void SetupCustomer() {
        customersCount++;
        var index = Random.Range(0, allCustomers.Length);
        GetComponent<Image>().overrideSprite = allCustomers[index];
        emoji.overrideSprite = emojis[0];
    }

    public void ShowCustomer() {
        transform.position = startPoint.position;
        iTween.MoveTo(gameObject, iTween.Hash("x", stayPoint.position.x, "time", 1));
        patenceBar.fillAmount = 1;
        // The first drain tick waits 2 seconds, one second longer than the slide in.
        Invoke("StartPatenceBar", 2f);
    }

    void StartPatenceBar() {

        if(patenceBar.fillAmount <= 0)
        {
            GameMaster.Instance.isGamePlayStarted = false;
            HideCustomer();
            UIHandler.Instance.LevelFailed();
        }
        else
        {
            // Each tick removes 0.0332 divided by the first child's child count: with 2 children
            // that is 0.0166, so a full bar empties in about 61 one-second ticks.
            var temp = patenceBar.fillAmount - 0.0332f / transform.GetChild(0).childCount;
            patenceBar.fillAmount = temp;
            if (temp < 0.5f && temp > 0.25f)
            {
                emoji.overrideSprite = emojis[1];
            }
            if (temp < 0.25f)
            { 
                emoji.overrideSprite = emojis[2];
            }
            Invoke("StartPatenceBar", 1f);
        }

    }

    public void HideCustomer() {
        iTween.MoveTo(gameObject, iTween.Hash("x", endPoint.position.x, "time", 1));
        // Stops the drain loop so the bar of a customer who has left stops falling.
        CancelInvoke("StartPatenceBar");
        if (GameMaster.Instance.isGamePlayStarted)
        {
            customersPatence.Add(patenceBar.fillAmount);
            OrderManager.Instance.CleanTable();
            OrderManager.Instance.ReceiveOrder(1);
            SetupCustomer();
            Invoke("ShowCustomer", 1.5f);
        }
        else {
            float totalPatence = 0;
            for (int i = 0; i < customersPatence.Count; i++)
            {
                totalPatence += customersPatence[i];
            }
            var avg = totalPatence / customersCount;
            // For example, stored values 0.8 and 0.6 with a count of 2 average 0.7 and give 3
            // stars, while an average of 0.55 gives 2.
            int stars = avg > 0.65f ? 3 : avg > 0.5f && avg < 0.65f ? 2 : 1;
            UIHandler.Instance.dayStars = stars;
        }
    }

}
