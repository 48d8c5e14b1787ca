public enum PurchaseResult
{
    Succes = 0,
    Failed,
    Deferred
}

public delegate void OnPurchaseResultHandler(PurchaseResult result, string resultDescription);
