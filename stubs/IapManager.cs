// Stand-in for the maker's store billing SDK (IapManager); not its code. It answers every purchase
// unpaid unless a test has set a paid answer with SetTestAnswer.
using System;
using UnityEngine;

public static class IapManager
{
    public enum IapResult
    {
        Success,
        RepeatedPurchase,
        IOSSandboxSuccess,
        UserCancelled,
        Failed,
    }

    public class SkuInfo
    {
        public string numericPrice;
        public string currency;
    }

    public static Action<string, IapResult> purchaseFinishDelegate;

    private static IapResult m_Answer = IapResult.Failed;
    private static string m_Price = "0";
    private static string m_Currency = "";

    /// <summary>
    /// Test use only: the answer and price the store gives from now on.
    /// </summary>
    public static void SetTestAnswer(IapResult result, string numericPrice, string currency)
    {
        m_Answer = result;
        m_Price = numericPrice;
        m_Currency = currency;
    }

    public static SkuInfo GetSkuInfo(string id)
    {
        return new SkuInfo { numericPrice = m_Price, currency = m_Currency };
    }

    public static void InAppPurchase(string id)
    {
        Debug.Log("[IapManager] purchase " + id + " " + m_Answer);
        purchaseFinishDelegate?.Invoke(id, m_Answer);
    }
}
