using UnityEngine;

/// <summary>
/// The player on the course. A prize or menu character (gacha) and one standing (canMove) ignore
/// landings; after a jump it lands on a column's solid slot, which either carries on the round or ends it.
/// </summary>
public class Character : MonoBehaviour
{
    public bool canMove = true;
    public bool gacha;
    private bool ended;

    void OnCollisionEnter2D(Collision2D coll)
    {
        Block block = coll.gameObject.GetComponent<Block>();
        if (gacha || canMove || block == null)
            return;

        GetComponent<Animator>().SetBool("jump", false);
        Manager.Instance.JumpEnd();

        if (block.Type == Manager.Instance.startNum)
        {
            canMove = true;
            Transform coin = coll.transform.FindChild("coinPos");
            if (coin != null)
            {
                Destroy(coin.gameObject);
                Manager.Instance.nowCoin++;
                Manager.Instance.InCoinText.text = Manager.Instance.nowCoin.ToString();
                MyObject.myChar.Coin += 1;
                MyObject.myChar.SaveCoin();
            }
            Manager.Instance.TestGenBlock();
        }
        else
        {
            Manager.Instance.GamePlay = false;
            SetIcon();
        }
    }

    /// <summary>
    /// Ends the round for this character once (time out or wrong colour) and removes it.
    /// </summary>
    public void SetIcon()
    {
        if (ended)
            return;
        ended = true;
        Manager.Instance.GameEnd();
        Destroy(gameObject);
    }
}
