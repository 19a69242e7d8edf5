/*
 * Runs the in-app shop: it asks the server whether the shop is enabled, connects to the billing
 * service, builds a product card per store product in the matching tab, and turns a finished
 * purchase into an order posted to the server. A purchased order is written to PlayerPrefs before
 * it is posted and removed only after the server answers 200 with the updated castle, so an
 * unconfirmed order survives a restart. init checks for such a pending order first and re-posts it
 * instead of opening the shop, and purchase refuses to start while one exists. billingInitialized
 * gates purchase until billing has connected.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using BestHTTP;
using BestHTTP.Compression;
using BestHTTP.SignalR.Transports;
using BestHTTP.SignalR.JsonEncoders;
using UnityEngine.UI;
using Geotropolis;
using BestHTTP.Decompression.Zlib;
using Texture2DExt;

public class ShopController : MonoBehaviour {
    /// <summary>
    /// Set only after a successful billing connection and cleared on a failed one; purchase does
    /// nothing while it is false.
    /// </summary>
    private bool billingInitialized;
    public GameObject loadingScreen;
    public GameObject woodTabContent;
    public GameObject stoneTabContent;
    public GameObject goldTabContent;
    public GameObject bundleTabContent;
    public GameObject shopItemContainerPrefab;

	/// <summary>
	/// Shows the loading screen, then either asks the server whether the shop is enabled or, when a
	/// pending order is stored, re-posts that order and leaves the product tabs untouched.
	/// </summary>
	public void init () {
        loadingScreen.SetActive(true);
        loadingScreen.GetComponent<LoadingIndicator>().show();

        if(getPendingOrder() == null)
        {
            HTTPRequest request = new HTTPRequest(new Uri(ApiConnection.getInstance().getUrl() + "/features/Shop"), HTTPMethods.Get,
                                                                                             OnRequestFinishedShopFeature);

            // Each request in this class carries the app version plus client and user Basic
            // credentials; the user part comes from the stored usernameAndPassword preference.
            request.SetHeader("Content-Type", "application/json; charset=UTF-8");
            request.SetHeader("X-Version", Application.version);
            request.SetHeader("X-Client-Authorization", "Basic <CLIENT_CREDENTIALS>");
            request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));

            request.Send();
        }
        else
        {
            //consume pending order
            consumeOrder(getPendingOrder());
        }

        
    }

    /// <summary>
    /// A 200 clears all four tabs and starts the billing connection, whose callback fills them
    /// again; a 204 means the shop is disabled, so the loading screen is hidden and a dialog is
    /// shown.
    /// </summary>
    void OnRequestFinishedShopFeature(HTTPRequest request, HTTPResponse response)
    {
        if(response != null && response.StatusCode == StatusCodes.Ok)
        {
            foreach(Transform child in woodTabContent.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
            foreach(Transform child in stoneTabContent.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
            foreach(Transform child in goldTabContent.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
            foreach(Transform child in bundleTabContent.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            // Subscribed before Connect so the handler is in place when the result arrives; the
            // handler removes itself on its first call, so repeated opens do not leave it
            // subscribed.
            UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
            UM_InAppPurchaseManager.Client.Connect();
        }

        if(response != null && response.StatusCode == 204)
        {
            loadingScreen.SetActive(false);
            loadingScreen.GetComponent<LoadingIndicator>().hide();

            Geotropolis.Error error = new Geotropolis.Error();
            error.title = "Shop disabled";
            error.message = "The shop is currently disabled. Please try again later.";

            GameObject.FindWithTag("ScriptHolder").GetComponent<ErrorHandler>().showDialog(error);
        }
    }

    /// <summary>
    /// On success it hides the loading screen and adds a card per store product; on failure it
    /// shows an error dialog and keeps purchases disabled.
    /// </summary>
    private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result) 
    {
        UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
        if(result.isSuccess) 
        {
            loadingScreen.SetActive(false);
            loadingScreen.GetComponent<LoadingIndicator>().hide();
            

            billingInitialized = true; 

            // Products are sorted into tabs by substring of their id: an id containing several of
            // wood, stone, gold or bundle gets a card in each matching tab, and one containing
            // none gets no card.
            foreach(UM_InAppProduct p in UM_InAppPurchaseManager.InAppProducts)
            {
                if(p.id.Contains("wood"))
                {
                    GameObject woodContainer = Instantiate(shopItemContainerPrefab, woodTabContent.transform, false);
                    woodContainer.GetComponent<ShopItemController>().image.sprite = Resources.Load<Sprite>("Images/Shop/" + p.id);
                    // The amount shown is the first space-separated word of the store title, e.g.
                    // a title of 500 Wood shows 500.
                    woodContainer.GetComponent<ShopItemController>().amount.text = p.AndroidTemplate.Title.Split(' ')[0];
                    woodContainer.GetComponent<ShopItemController>().type.text = "Wood";
                    woodContainer.GetComponent<ShopItemController>().price.text = p.ActualPrice + " " + p.CurrencyCode;
                    woodContainer.GetComponent<ShopItemController>().product = p;

                    // The card calls purchase on this GameObject's ShopController; init wires that
                    // call to the card's button.
                    woodContainer.GetComponent<ShopItemController>().shoppingCartController = gameObject;
                    woodContainer.GetComponent<ShopItemController>().init();
                }
                if(p.id.Contains("stone"))
                {
                    GameObject stoneContainer = Instantiate(shopItemContainerPrefab, stoneTabContent.transform, false);
                    stoneContainer.GetComponent<ShopItemController>().image.sprite = Resources.Load<Sprite>("Images/Shop/" + p.id);
                    stoneContainer.GetComponent<ShopItemController>().amount.text = p.AndroidTemplate.Title.Split(' ')[0];
                    stoneContainer.GetComponent<ShopItemController>().type.text = "Stone";
                    stoneContainer.GetComponent<ShopItemController>().price.text = p.ActualPrice + " " + p.CurrencyCode;
                    stoneContainer.GetComponent<ShopItemController>().product = p;

                    stoneContainer.GetComponent<ShopItemController>().shoppingCartController = gameObject;
                    stoneContainer.GetComponent<ShopItemController>().init();
                }
                if(p.id.Contains("gold"))
                {
                    GameObject goldContainer = Instantiate(shopItemContainerPrefab, goldTabContent.transform, false);
                    goldContainer.GetComponent<ShopItemController>().image.sprite = Resources.Load<Sprite>("Images/Shop/" + p.id);
                    goldContainer.GetComponent<ShopItemController>().amount.text = p.AndroidTemplate.Title.Split(' ')[0];
                    goldContainer.GetComponent<ShopItemController>().type.text = "Gold";
                    goldContainer.GetComponent<ShopItemController>().price.text = p.ActualPrice + " " + p.CurrencyCode;
                    goldContainer.GetComponent<ShopItemController>().product = p;

                    goldContainer.GetComponent<ShopItemController>().shoppingCartController = gameObject;
                    goldContainer.GetComponent<ShopItemController>().init();
                }
                if(p.id.Contains("bundle"))
                {
                    GameObject bundleContainer = Instantiate(shopItemContainerPrefab, bundleTabContent.transform, false);
                    bundleContainer.GetComponent<ShopItemController>().image.sprite = Resources.Load<Sprite>("Images/Shop/" + p.id);
                    bundleContainer.GetComponent<ShopItemController>().amount.text = p.AndroidTemplate.Title.Split(' ')[0];
                    // Bundle cards read as the amount followed by "of each".
                    bundleContainer.GetComponent<ShopItemController>().type.text = "of each";
                    bundleContainer.GetComponent<ShopItemController>().price.text = p.ActualPrice + " " + p.CurrencyCode;
                    bundleContainer.GetComponent<ShopItemController>().product = p;

                    bundleContainer.GetComponent<ShopItemController>().shoppingCartController = gameObject;
                    bundleContainer.GetComponent<ShopItemController>().init();
                }
            }
        }
        else
        {
            loadingScreen.GetComponent<LoadingIndicator>().hide();

            Geotropolis.Error error = new Geotropolis.Error();
            error.title = "Connection Failed";
            error.message = "Could not open shop. Please try again later.";

            GameObject.FindWithTag("ScriptHolder").GetComponent<ErrorHandler>().showDialog(error);

            billingInitialized = false;
        }
    } 

    /// <summary>
    /// Starts a store purchase for a card's product. It does nothing before billing has connected,
    /// and shows a dialog instead while an earlier order is still stored, because PlayerPrefs holds
    /// only one pending order under fixed keys.
    /// </summary>
    public void purchase(UM_InAppProduct product)
    {
        if(billingInitialized)
        {
            if(getPendingOrder() != null)
            {
                Geotropolis.Error error = new Geotropolis.Error();
                error.title = "Pending Purchase";
                error.message = "There is a pending order. Please re-open the shop to execute all pending orders";

                GameObject.FindWithTag("ScriptHolder").GetComponent<ErrorHandler>().showDialog(error);

                return;
            }

            loadingScreen.SetActive(true);
            loadingScreen.GetComponent<LoadingIndicator>().show();

            // Same self-removing subscription as the connection handler.
            UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
            UM_InAppPurchaseManager.Client.Purchase(product); 
        }
    }

    /// <summary>
    /// Builds an order from the purchased product on success; on failure it hides the loading
    /// screen and shows an error, and nothing is stored.
    /// </summary>
    private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
    {
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;
        if(result.isSuccess)
        {
            Geotropolis.Order order = new Geotropolis.Order();
            order.currency = result.product.CurrencyCode;
            order.price = result.product.ActualPrice;
            order.sku = result.product.id;

            
            // Without Google purchase info, or with an empty token, the token becomes test-token:
            // followed by the current DateTime ticks; the transaction id below is handled the same
            // way with test-id:.
            if(result.Google_PurchaseInfo == null || result.Google_PurchaseInfo.Token.Equals(string.Empty))
            {
                order.token = "test-token:" + System.DateTime.Now.Ticks;
            }
            else
            {
                order.token = result.Google_PurchaseInfo.Token; 
            }

            if(result.TransactionId == null || result.TransactionId.Equals(string.Empty))
            {
                order.transactionId = "test-id:" + System.DateTime.Now.Ticks;
            }
            else
            {
                order.transactionId = result.TransactionId; 
            }  

            //before request save order
            saveOrder(order);
            // If the app stops before the server confirms, the copy stored just above is what init
            // re-posts on the next open.
            consumeOrder(order);
        }
        else
        {
            loadingScreen.SetActive(false);
            loadingScreen.GetComponent<LoadingIndicator>().hide();

            Geotropolis.Error error = new Geotropolis.Error();
            error.title = "Error";
            error.message = "Purchase failed. Please try again later.";

            GameObject.FindWithTag("ScriptHolder").GetComponent<ErrorHandler>().showDialog(error);

        }
    }

    /// <summary>
    /// Posts the order as UTF-8 JSON to /orders; the reply goes to OnRequestFinished, which serves
    /// both fresh purchases and re-sent pending orders.
    /// </summary>
    private void consumeOrder(Geotropolis.Order order)
    {
        HTTPRequest request = new HTTPRequest(new Uri(ApiConnection.getInstance().getUrl() + "/orders"), HTTPMethods.Post,
                                                                                             OnRequestFinished);

        request.SetHeader("Content-Type", "application/json; charset=UTF-8");
        request.SetHeader("X-Version", Application.version);
        request.SetHeader("X-Client-Authorization", "Basic <CLIENT_CREDENTIALS>");
        request.SetHeader("Authorization", "Basic " + PlayerPrefs.GetString("usernameAndPassword"));

        LitJsonEncoder encoder = new LitJsonEncoder();
        string json = encoder.Encode(order);

        request.RawData = Encoding.UTF8.GetBytes(json);
        request.Send();
    }

    /// <summary>
    /// Hides the loading screen for any outcome. On 200 the body is the updated castle, stored in
    /// Model and pushed into the warehouse header before the pending order is deleted; on 500 the
    /// order stays stored so the next init re-posts it.
    /// </summary>
    void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        loadingScreen.SetActive(false);
        loadingScreen.GetComponent<LoadingIndicator>().hide();

        if(response != null && response.StatusCode == StatusCodes.Ok)
        {
            Geotropolis.Castle castle = Decode(response.Data);
            Model.getInstance().setCastle(castle);


            GameObject.FindWithTag("WarehouseHeader").GetComponent<WarehouseController>().initComponents();

            Geotropolis.Error error = new Geotropolis.Error();
            error.title = "Thank you!";
            error.message = "Purchase completed";

            GameObject.FindWithTag("ScriptHolder").GetComponent<ErrorHandler>().showDialog(error);

            // Deleted only after the castle has been applied, so an exception in the steps above
            // leaves the order pending.
            deleteOrder();
        }
        if(response != null && response.StatusCode == 500)
        {
            Geotropolis.Error error = new Geotropolis.Error();
            error.title = "Error";
            error.message = "An unknown error occured. Please re-open shop to invalidate all pending orders";

            GameObject.FindWithTag("ScriptHolder").GetComponent<ErrorHandler>().showDialog(error);
        }
    }

    /// <summary>
    /// The body is gzip-compressed JSON: it is decompressed to a string and mapped onto Castle by
    /// LitJson.
    /// </summary>
    Geotropolis.Castle Decode(byte[] stream)
    {
        string decoded = GZipStream.UncompressString(stream);
        LitJson.JsonReader jsonReader = new LitJson.JsonReader(decoded);
        Geotropolis.Castle castle = LitJson.JsonMapper.ToObject<Geotropolis.Castle>(jsonReader);

        return castle;
    }

    /// <summary>
    /// Uses the transaction id as the presence flag: PlayerPrefs returns an empty string for a
    /// missing key, so an empty id means no pending order and null is returned.
    /// </summary>
    private Geotropolis.Order getPendingOrder()
    {
        string transactionId = PlayerPrefs.GetString("PENDING_ORDER_TRANSACTION_ID");
        string currency = PlayerPrefs.GetString("PENDING_ORDER_CURRENCY");
        string price = PlayerPrefs.GetString("PENDING_ORDER_PRICE");
        string sku = PlayerPrefs.GetString("PENDING_ORDER_SKU");
        string token = PlayerPrefs.GetString("PENDING_ORDER_TOKEN");

        if(transactionId == null || transactionId.Equals(string.Empty))
        {
            return null;
        }

        return new Geotropolis.Order(){ transactionId = transactionId, price = price, currency = currency,
            sku = sku, token = token};
    }

    /// <summary>
    /// Writes all five fields under fixed keys and flushes with Save so the order is on disk before
    /// the network request starts.
    /// </summary>
    private void saveOrder(Geotropolis.Order order)
    {
        PlayerPrefs.SetString("PENDING_ORDER_TRANSACTION_ID", order.transactionId);
        PlayerPrefs.SetString("PENDING_ORDER_CURRENCY", order.currency);
        PlayerPrefs.SetString("PENDING_ORDER_PRICE", order.price);
        PlayerPrefs.SetString("PENDING_ORDER_SKU", order.sku);
        PlayerPrefs.SetString("PENDING_ORDER_TOKEN", order.token);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Removes the same five keys and saves, after which getPendingOrder returns null again.
    /// </summary>
    private void deleteOrder()
    {
        PlayerPrefs.DeleteKey("PENDING_ORDER_TRANSACTION_ID");
        PlayerPrefs.DeleteKey("PENDING_ORDER_CURRENCY");
        PlayerPrefs.DeleteKey("PENDING_ORDER_PRICE");
        PlayerPrefs.DeleteKey("PENDING_ORDER_SKU");
        PlayerPrefs.DeleteKey("PENDING_ORDER_TOKEN");

        PlayerPrefs.Save();
    }
}
