/*
 * Stand-in for the in-app billing service (IAPTools, Purchasable). No store can be had, so every
 * purchase answers unpaid and says so in the log; restoring restores nothing. Only the tests may
 * make it answer paid (s_AnswerPaid, internal, visible to the Tests assembly); Host.Reset clears it.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

[Serializable]
public class Purchasable
{
    public string id;
    public string price;
}

public static class IAPTools
{
    internal static bool s_AnswerPaid;

    static IAPTools()
    {
        Host.Resetting += () => s_AnswerPaid = false;
    }

    public static void Register(Purchasable product) { }

    public static void Register(Purchasable[] products) { }

    public static void Initialize() { }

    public static void Purchase(Purchasable product, Action<bool> callback)
    {
        Debug.Log(string.Format("Purchase {0}: {1}", product.id, s_AnswerPaid ? "paid (tests)" : "not paid (billing stand-in)"));
        if (callback != null)
        {
            callback(s_AnswerPaid);
        }
    }

    public static void RestorePurchases()
    {
        Debug.Log("Restore purchases: nothing restored (billing stand-in)");
    }
}
