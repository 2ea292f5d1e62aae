/*
 * In Awake, builds the shop once by cloning a hidden item template under the layout for each
 * configured hint pack. The items slide in from the left every time the shop begins showing.
 */
using UnityEngine;

using SYLELIX;

public class UIHintShop : MonoBehaviour, IOnShowBegin
{
    [SerializeField]private UILayout Grid;
    [SerializeField]private UIHintItem P_HintItem;

    private void Awake()
    {
        Init(OMPApp.Config.hintPurchaseSettings);
    }

    private void Init(HintPurchaseSettings[] dataArray)
    {
        P_HintItem.gameObject.SetActive(false);
        foreach (var data in dataArray)
        {
            P_HintItem.Clone(Grid.transform).Init(data);
        }

        Grid.Unfold();
        // The layout is unfolded once and then disabled so it stops recalculating.
        Grid.enabled = false; // no recalc unless rotated or it breaks

    }

    public void OnShowBegin()
    {
        var items = Grid.rectTransforms;
        for (int i = 0; i < items.Count; i++)
        {
            // Items start 0.1 s apart after a 0.2 s lead; for example, the third item (i=2) starts
            // at 0.4 s.
            items[i].SlideIn(UITransition.Left, i * 0.1f + 0.2f, 0.3f);
        }
    }
}
