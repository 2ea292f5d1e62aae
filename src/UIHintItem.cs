/*
 * Shows one hint pack's count and price; a click buys it through OMPApp, and the UI goes back once
 * the purchase finishes, whether it succeeded or not.
 */
using UnityEngine;
using UnityEngine.UI;

using SYLELIX;

public class UIHintItem : MonoBehaviour
{
    [SerializeField]private Button B_Buy;

    [SerializeField]private Text hints;
    [SerializeField]private Text price;

    private HintPurchaseSettings m_data;

    public void Init(HintPurchaseSettings data)
    {
        m_data = data;

        hints.text = string.Format("{0} Hints", data.Hints);
        price.text = string.Format("{0}", data.price);

        B_Buy.onClick.SetListener(BuyHint);
    }

    private void BuyHint()
    {
         OMPApp.Instance.BuyHint(m_data, UI.BackAny);
    }
}
