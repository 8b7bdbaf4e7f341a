// Stand-in for the banner and full-screen ad service: no ads, each call prints what it would show.
using UnityEngine;

public class Ads
{
    public static Ads Instance { get; } = new Ads();

    public AdMob m_Amob = new AdMob();

    public class AdMob
    {
        public void Init() => Debug.Log("ads: ready");
        public void ShowBanner() => System.Console.WriteLine("[ad] banner");
        public void FullAd() => System.Console.WriteLine("[ad] full-screen ad");
    }
}
