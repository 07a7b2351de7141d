/*
 * Handles in-app coin purchases through the Android billing plugin and credits coins only after
 * each purchase has been consumed. init registers ten consumable products, subscribes the purchase
 * and consume handlers, and connects. Once billing connects, product details are fetched and any
 * products already owned are consumed. A purchase runs purchase, then OnProductPurchased, then
 * consume, then OnProductConsumed, then CoinsManager, so coins are granted in the consume step.
 * That step also covers purchases left owned but unconsumed. The static flags ListnersAdded and
 * _isInited are shared by every instance and every caller.
 */
using PlayerIOClient;

using UnityEngine;

using Facebook.Unity;
using TMPro;

    public class AndroidIAP : MonoBehaviour
    {
        /// <summary>
        /// Product IDs. Each one appears in init, in both switch statements and in UpdateStoreData,
        /// so a new pack must be added in all four places and given an amount in
        /// OnProcessingConsumeProduct.
        /// </summary>
        public const string SILVERCOINS_1000 = "com.zensavik.silvercoins_1000";
        public const string SILVERCOINS_10000 = "com.zensavik.silvercoins_10000";
        public const string SILVERCOINS_50000 = "com.zensavik.silvercoins_50000";
        public const string SILVERCOINS_100000 = "com.zensavik.silvercoins_100000";
        public const string SILVERCOINS_200000 = "com.zensavik.silvercoins_200000";

        public const string GOLDENCOINS_1000 = "com.zensavik.goldencoins_1000";
        public const string GOLDENCOINS_5000 = "com.zensavik.goldencoins_5000"; 
        public const string GOLDENCOINS_25000 = "com.zensavik.goldencoins_25000";
        public const string GOLDENCOINS_50000 = "com.zensavik.goldencoins_50000";
        public const string GOLDENCOINS_100000 = "com.zensavik.goldencoins_100000";

        /// <summary>
        /// Set at the end of init so that a second init call returns before adding products or
        /// handlers again. Running init twice would subscribe each handler twice and credit coins
        /// twice per consume.
        /// </summary>
        private static bool ListnersAdded;

        /// <summary>
        /// Exposed through isInited. It is set in Awake of an instance and again after a successful
        /// product retrieval, and IAPMethods skips init when it reads true.
        /// </summary>
        private static bool _isInited = false;

    void Awake()
    {

        // Keeps this object across scene loads, so the component outlives the scene that created
        // it.
        DontDestroyOnLoad(gameObject);
        _isInited = (this != null);
    }


    public static void init()
    {
        // Products and handlers are registered once per process, so any later call does nothing.
        if (ListnersAdded)
        {
            return;

        }

        //Add Product that you need to buy.
        AndroidInAppPurchaseManager.Client.AddProduct(SILVERCOINS_1000);
        AndroidInAppPurchaseManager.Client.AddProduct(SILVERCOINS_10000);
        AndroidInAppPurchaseManager.Client.AddProduct(SILVERCOINS_50000);
        AndroidInAppPurchaseManager.Client.AddProduct(SILVERCOINS_100000);
        AndroidInAppPurchaseManager.Client.AddProduct(SILVERCOINS_200000);

        AndroidInAppPurchaseManager.Client.AddProduct(GOLDENCOINS_1000);
        AndroidInAppPurchaseManager.Client.AddProduct(GOLDENCOINS_5000);
        AndroidInAppPurchaseManager.Client.AddProduct(GOLDENCOINS_25000);
        AndroidInAppPurchaseManager.Client.AddProduct(GOLDENCOINS_50000);
        AndroidInAppPurchaseManager.Client.AddProduct(GOLDENCOINS_100000);


        //Add listners to all purchase events to be awere of purchase process
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

        //Connect to Billing service with the application's public license key
        AndroidInAppPurchaseManager.Client.Connect("YOUR_GOOGLE_PLAY_LICENSE_KEY");

        ListnersAdded = true;

    } 
    
    /// <summary>
    /// Starts the billing flow for a SKU. The result arrives later in OnProductPurchased, not as a
    /// return value.
    /// </summary>
    public static void purchase(string SKU)
    {
        AndroidInAppPurchaseManager.Client.Purchase(SKU);
    }

    //here is consume your product
    public static void consume(string SKU)
    {
        // Consuming makes the product available for another purchase. The result arrives in
        // OnProductConsumed, which is where coins are granted.
        AndroidInAppPurchaseManager.Client.Consume(SKU);
    }

    public static bool isInited
    {
        get
        {
            return _isInited;
        }
    }

    //consume product to make it avaiable for purchase again
    private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
    {

        // Consumes the SKU that was just bought, and each listed case consumes its own SKU. An
        // unlisted SKU falls to default and is neither consumed nor credited.
        switch (purchase.SKU)
        {
            case SILVERCOINS_1000:

                consume(SILVERCOINS_1000);

                break;

            case SILVERCOINS_10000:

                consume(SILVERCOINS_10000);

                break;

            case SILVERCOINS_50000:

                consume(SILVERCOINS_50000);

                break;

            case SILVERCOINS_100000:

                consume(SILVERCOINS_100000);

                break;

            case SILVERCOINS_200000:

                consume(SILVERCOINS_200000);

                break;

            case GOLDENCOINS_1000:

                consume(GOLDENCOINS_1000);

                break;

            case GOLDENCOINS_5000:

                consume(GOLDENCOINS_5000);

                break;

            case GOLDENCOINS_25000:

                consume(GOLDENCOINS_25000);

                break;

            case GOLDENCOINS_50000:

                consume(GOLDENCOINS_50000);

                break;

            case GOLDENCOINS_100000:

                consume(GOLDENCOINS_100000);

                break;

            default:

                break;

        }
       
    }

    private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase)
    {
        // Maps each SKU to a coin amount. For example, GOLDENCOINS_25000 credits 25000 through
        // CoinsManager.AddGoldenChips, and an unlisted SKU credits nothing.
        switch (purchase.SKU)
            {
                case SILVERCOINS_1000:

                    //add coins according to bundle
                    CoinsManager.AddSilverChips(1000);

                    break;

                case SILVERCOINS_10000:

                CoinsManager.AddSilverChips(10000);

                break;

                case SILVERCOINS_50000:

                CoinsManager.AddSilverChips(50000);

                break;

                case SILVERCOINS_100000:

                CoinsManager.AddSilverChips(100000);

                break;

                case SILVERCOINS_200000:

                CoinsManager.AddSilverChips(200000);

                break;

                case GOLDENCOINS_1000:

                CoinsManager.AddGoldenChips(1000);

                break;

                case GOLDENCOINS_5000:

                CoinsManager.AddGoldenChips(5000);

                break;

                case GOLDENCOINS_25000:

                CoinsManager.AddGoldenChips(25000);

                break;

                case GOLDENCOINS_50000:

                CoinsManager.AddGoldenChips(50000);

                break;

                case GOLDENCOINS_100000:

                CoinsManager.AddGoldenChips(100000);

                break;

                default:

                    break;

        }
        
    }



    private static void OnProductPurchased(BillingResult result)
    {
        // On success the purchased product is consumed before the waiting dialog closes. On
        // failure the dialog is replaced by a cancel message, and no coins are added in either
        // branch.
        if (result.isSuccess) {
            OnProcessingPurchasedProduct(result.purchase);
            DialogLoader._Instance.CloseFetchingDataDialog();
        } else {
            DialogLoader._Instance.CloseFetchingDataDialog();
            DialogLoader._Instance.LoadInformationDialog("Purchase canceled.");
        }

    }


    private static void OnProductConsumed(BillingResult result)
    {
        // Only a successful consume credits coins. On the purchase path the fetching dialog was
        // already closed by OnProductPurchased, so only the failure branch touches the dialogs.
        if (result.isSuccess) {
            OnProcessingConsumeProduct(result.purchase);
        } else {
            DialogLoader._Instance.CloseFetchingDataDialog();
            DialogLoader._Instance.LoadInformationDialog("Purchase unsuccessfull.");
        }
    }



    //Called when billing connection is finished
    private static void OnBillingConnected(BillingResult result)
    {
        // Unsubscribed first so this handler runs for one setup event only. On failure nothing
        // further happens.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.isSuccess)
        {
            //Billing conected
            //Lets load inventory
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
        }

    }



    //callback when product details are retrieved
    //if product alredy purchased but not consumed
    private static void OnRetrieveProductsFinised(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;

        if (result.isSuccess)
        {
            // Consumes leftover owned products first, then marks the store ready.
            UpdateStoreData();
            _isInited = true;

        }

    }

 
    private static void UpdateStoreData()
    {

        // Each owned product is consumed. Because OnProductConsumed is already subscribed, this
        // credits coins for any purchase that was left owned but unconsumed.
        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(SILVERCOINS_1000))
        {
            consume(SILVERCOINS_1000);
        }
       
        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(SILVERCOINS_10000))
        {
            consume(SILVERCOINS_10000);
        }
        
        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(SILVERCOINS_50000))
        {
            consume(SILVERCOINS_50000);
        }
        
        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(SILVERCOINS_100000))
        {
            consume(SILVERCOINS_100000);
        }
       
        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(SILVERCOINS_200000))
        {
            consume(SILVERCOINS_200000);
        }
      
        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(GOLDENCOINS_1000))
        {
            consume(GOLDENCOINS_1000);
        }
        
        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(GOLDENCOINS_5000))
        {
            consume(GOLDENCOINS_5000);
        }
        
        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(GOLDENCOINS_25000))
        {
            consume(GOLDENCOINS_25000);
        }
        
        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(GOLDENCOINS_50000))
        {
            consume(GOLDENCOINS_50000);
        }
        
        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(GOLDENCOINS_100000))
        {
            consume(GOLDENCOINS_100000);
        }
       
    }
}
