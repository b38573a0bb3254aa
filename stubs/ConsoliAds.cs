// Stand-in for the ConsoliAds ad SDK: it shows no ads. It prints what the device would have shown,
// a rewarded video always counts as watched, and the rate-us address is a placeholder.
using System;

public class ConsoliAds
{
    public static readonly ConsoliAds Instance = new ConsoliAds();

    public static event Action onRewardedVideoAdCompletedEvent;

    public void ShowInterstitial(int sceneIndex)
    {
        Console.WriteLine("ad: interstitial " + sceneIndex);
    }

    public void ShowRewardedVideo(int sceneIndex)
    {
        Console.WriteLine("ad: rewarded video " + sceneIndex + " watched");
        onRewardedVideoAdCompletedEvent?.Invoke();
    }

    public string RateUsURL()
    {
        return "https://example.com/store-page";
    }
}
