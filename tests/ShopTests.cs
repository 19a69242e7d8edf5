/*
 * Opens the shop after login and checks how the store's products are sorted into the wood, stone,
 * gold and bundle tabs. It also checks the dialogs for a disabled shop and for failed, paid and
 * pending purchases, and which pending order keys in PlayerPrefs remain. A pending order is stored
 * under keys starting with PENDING_ORDER_ and is settled when ShopController.init runs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Suffixes of the pending order keys, the same keys that GameTest deletes before each test.
    /// </summary>
    private static readonly string[] pendingOrder = { "TRANSACTION_ID", "CURRENCY", "PRICE", "SKU", "TOKEN" };

    private static void openShop()
    {
        // init is called after the shop is activated, and it loads the products and settles any
        // pending order.
        run("call Canvas/Shop GameObject.SetActive True", "call Canvas/Shop ShopController.init");
    }

    [Fact]
    public void ShopSortsTheStoresProductsIntoItsTabs()
    {
        login("alice", "wonderland");
        openShop();
        Assert.False(shown("Canvas/Shop/loadingScreen"));
        // Each of the four tabs holds exactly one product.
        Assert.All(new[] { "wood", "stone", "gold", "bundle" }, tab => Assert.Single(find("Canvas/Shop/" + tab + "TabContent").transform.Cast<Transform>()));
        Assert.Equal("1000", text("Canvas/Shop/woodTabContent/0/amount"));
        Assert.Equal("Wood", text("Canvas/Shop/woodTabContent/0/type"));
        Assert.Equal("0.99 EUR", text("Canvas/Shop/woodTabContent/0/price"));
        Assert.Equal("of each", text("Canvas/Shop/bundleTabContent/0/type"));
        Assert.Equal("Images/Shop/gold_500", find("Canvas/Shop/goldTabContent/0/image").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void DisabledShopShowsShopDisabled()
    {
        server.data.shopEnabled = false;
        login("alice", "wonderland");
        openShop();
        assertDialog("Shop disabled", "The shop is currently disabled. Please try again later.");
        Assert.Empty(find("Canvas/Shop/woodTabContent").transform.Cast<Transform>());
    }

    [Fact]
    public void UnpaidPurchaseShowsPurchaseFailed()
    {
        login("alice", "wonderland");
        openShop();
        // A purchase goes unpaid unless payNextPurchase is set, so this one fails, leaves no
        // pending order and credits no wood.
        run("click Canvas/Shop/woodTabContent/0/purchaseButton");
        assertDialog("Error", "Purchase failed. Please try again later.");
        Assert.Equal("", PlayerPrefs.GetString("PENDING_ORDER_TRANSACTION_ID"));
        Assert.Equal(1500, aliceCastle.warehouse.wood);
    }

    [Fact]
    public void PaidPurchaseIsCreditedAndItsOrderDeleted()
    {
        login("alice", "wonderland");
        openShop();
        // payNextPurchase makes the next purchase pay, so gold_500 takes gold from 400 to 900 and
        // the order key is cleared.
        UM_InAppPurchaseManager.Client.payNextPurchase = true;
        run("call Canvas/Shop TabController.select 2", "click Canvas/Shop/goldTabContent/0/purchaseButton");
        assertDialog("Thank you!", "Purchase completed");
        Assert.Equal("900", text("WarehouseHeader/goldText"));
        Assert.Equal("", PlayerPrefs.GetString("PENDING_ORDER_TRANSACTION_ID"));
    }

    [Fact]
    public void PendingOrderIsConsumedWhenTheShopOpens()
    {
        login("alice", "wonderland");
        string[] values = { "GPA.1", "EUR", "2.99", "bundle_1000", "token-1" };
        for (int i = 0; i < pendingOrder.Length; i++)
        {
            // A complete pending order for bundle_1000 adds 1000 of each resource when the shop
            // opens, and afterwards all five keys are empty and no products are listed.
            PlayerPrefs.SetString("PENDING_ORDER_" + pendingOrder[i], values[i]);
        }
        openShop();
        assertDialog("Thank you!", "Purchase completed");
        Assert.Equal(new[] { "2500", "1900", "1400" }, new[] { "wood", "stone", "gold" }.Select(r => text("WarehouseHeader/" + r + "Text")));
        Assert.All(pendingOrder, key => Assert.Equal("", PlayerPrefs.GetString("PENDING_ORDER_" + key)));
        Assert.Empty(find("Canvas/Shop/woodTabContent").transform.Cast<Transform>());
    }

    [Fact]
    public void RejectedPendingOrderIsKeptForTheNextOpening()
    {
        login("alice", "wonderland");
        // With only the transaction id set, the order is rejected, but the id is kept for the next
        // opening and the loading screen is still hidden.
        PlayerPrefs.SetString("PENDING_ORDER_TRANSACTION_ID", "GPA.2");
        openShop();
        assertDialog("Error", "An unknown error occured. Please re-open shop to invalidate all pending orders");
        Assert.Equal("GPA.2", PlayerPrefs.GetString("PENDING_ORDER_TRANSACTION_ID"));
        Assert.False(shown("Canvas/Shop/loadingScreen"));
    }

    [Fact]
    public void TabsShowOnlyTheSelectedContent()
    {
        // Even without a login, activating the shop shows only the wood tab; selecting index 2
        // shows gold and gives its tab button the selected sprite.
        run("call Canvas/Shop GameObject.SetActive True");
        Assert.Equal(new[] { true, false, false, false }, new[] { "wood", "stone", "gold", "bundle" }.Select(t => shown("Canvas/Shop/" + t + "TabContent")));
        run("call Canvas/Shop TabController.select 2");
        Assert.Equal(new[] { false, false, true, false }, new[] { "wood", "stone", "gold", "bundle" }.Select(t => shown("Canvas/Shop/" + t + "TabContent")));
        Assert.Equal(new[] { "normal", "normal", "selected", "normal" }, new[] { "wood", "stone", "gold", "bundle" }
            .Select(t => find("Canvas/Shop/" + t + "TabButton").GetComponent<Image>().sprite.name.Replace("Images/UI/tabbutton_", "")));
    }
}
