// Stand-in for the rewarded-ad service: no ad, the rewarded ad plays to its end at once.
using UnityEngine;

public class UnityAds : MonoBehaviour
{
    public void ShowRewardedAd()
    {
        System.Console.WriteLine("[ad] rewarded ad played to its end");
        Manager.Instance.EndAd();
    }
}
