// Stand-in for the app store: no real store. It answers unpaid, so nothing is granted; only a test's own
// call to SetPaidForTest makes a purchase succeed.
using UnityEngine;

public class Purchaser
{
    public static Purchaser Instance { get; internal set; } = new Purchaser();

    private bool paid;

    public void SetPaidForTest(bool value) => paid = value;

    public void BuyConsumable(int product)
    {
        if (!paid)
        {
            Debug.Log("store: purchase of product " + product + " not paid");
            return;
        }
        MyObject.myChar.InAppCheck = true;
        if (product == 1000) Manager.Instance.InApp(-1, false, true);
        else Manager.Instance.InApp(product - 2, true);
    }
}
