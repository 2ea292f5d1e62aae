/*
 * At startup, registers a promotion with a fixed date window whose action removes ads for free.
 */
using System;
using UnityEngine;

public class PromotionsImpl: MonoBehaviour
{
    private void Start()
    {
        Promotions.Add("BETA", () => OMPApp.Instance.RemoveAdsFree(), new DateTime(2017, 12, 1), new DateTime(2018, 1, 31));
    }
}
