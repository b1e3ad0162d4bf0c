/*
 * A click passes id unchanged to InAppBillingManager.OnBuy.
 */
using UnityEngine;

//ストアポップアップのbt_iab_N: id(N-1)番の商品を購入する
public class IABButtonBuy : MonoBehaviour
{
    public int id;

    public void OnClick()
    {
        InAppBillingManager.instance.OnBuy(id);
    }
}
