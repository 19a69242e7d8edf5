// Stand-in of the Ultimate Mobile Asset Store package (in-app billing): it connects, lists the store's small
// catalogue and answers every purchase unpaid. Only a test's own call (payNextPurchase) makes one purchase pay.
using System;
using System.Collections.Generic;

public class UM_InAppPurchaseManager
{
    public static readonly UM_InAppPurchaseManager Client = new UM_InAppPurchaseManager();

    public static readonly List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>
    {
        new UM_InAppProduct("wood_1000", "1000 Wood", "0.99"),
        new UM_InAppProduct("stone_1000", "1000 Stone", "0.99"),
        new UM_InAppProduct("gold_500", "500 Gold", "1.99"),
        new UM_InAppProduct("bundle_1000", "1000 of each", "2.99")
    };

    public event Action<UM_BillingConnectionResult> OnServiceConnected;
    public event Action<UM_PurchaseResult> OnPurchaseFinished;
    public bool payNextPurchase;

    public void Connect()
    {
        OnServiceConnected?.Invoke(new UM_BillingConnectionResult { isSuccess = true });
    }

    /// <summary>
    /// Unlike the package, which goes through the device's store, this stub answers at once. A
    /// purchase is paid only when payNextPurchase is set, and the flag is cleared after each
    /// purchase, so one setting pays one purchase.
    /// </summary>
    public void Purchase(UM_InAppProduct product)
    {
        UM_PurchaseResult result = new UM_PurchaseResult { isSuccess = payNextPurchase, product = product };
        if (payNextPurchase)
        {
            result.Google_PurchaseInfo = new UM_GooglePurchaseInfo { Token = Guid.NewGuid().ToString() };
            result.TransactionId = "GPA." + Guid.NewGuid();
        }
        payNextPurchase = false;
        OnPurchaseFinished?.Invoke(result);
    }
}

public class UM_InAppProduct
{
    public string id;
    public UM_AndroidTemplate AndroidTemplate;
    public string ActualPrice;
    public string CurrencyCode = "EUR";

    public UM_InAppProduct(string id, string title, string price)
    {
        this.id = id;
        AndroidTemplate = new UM_AndroidTemplate { Title = title };
        ActualPrice = price;
    }
}

public class UM_AndroidTemplate
{
    public string Title;
}

public class UM_BillingConnectionResult
{
    public bool isSuccess;
}

public class UM_GooglePurchaseInfo
{
    public string Token;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public UM_InAppProduct product;
    public UM_GooglePurchaseInfo Google_PurchaseInfo;
    public string TransactionId;
}
