// Stand-in for UnityEngine.Analytics (Unity Analytics): every transaction is printed.
using System.Globalization;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            return Transaction(productId, amount, currency, null, null, false);
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature, bool usingIAPService)
        {
            Debug.Log("Analytics transaction: " + productId + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency
                + (string.IsNullOrEmpty(receiptPurchaseData) ? string.Empty : " receipt " + receiptPurchaseData));
            return AnalyticsResult.Ok;
        }
    }
}
