/*
 * Sells coin packs through the iOS store. init registers the ten product ids with the shared
 * IOSInAppPurchaseManager, subscribes static handlers to its events and starts the store load.
 * buyItem then asks the manager to buy one id, and OnTransactionComplete credits the matching
 * silver or golden chips through CoinsManager and shows a result dialog. init must run before
 * ProductDetails returns anything but null. All purchase state is static; the Awake singleton only
 * keeps one component alive across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class IosIAP : MonoBehaviour
{
    /// <summary>
    /// Set by the first component to wake; later copies destroy themselves.
    /// </summary>
    public static IosIAP instance = null;
    /// <summary>
    /// UnlockProducts compares these ids as whole strings, so each must equal the id that arrives
    /// in a transaction result.
    /// </summary>
    public const string SILVERCOINS_1000 = "com.zensavik.silvercoins1000";
    public const string SILVERCOINS_10000 = "com.zensavik.silvercoins10000";
    public const string SILVERCOINS_50000 = "com.zensavik.silvercoins50000";
    public const string SILVERCOINS_100000 = "com.zensavik.silvercoins100000";
    public const string SILVERCOINS_200000 = "com.zensavik.silvercoins200000";

    public const string GOLDENCOINS_1000 = "com.zensavik.goldencoins1000";
    public const string GOLDENCOINS_5000 = "com.zensavik.goldencoins5000";
    /// <summary>
    /// Unlike the smaller packs, these golden ids put a dot before the amount; keep them exactly as
    /// written, since the switch matches whole strings.
    /// </summary>
    public const string GOLDENCOINS_25000 = "com.zensavik.goldencoins.25000";
    public const string GOLDENCOINS_50000 = "com.zensavik.goldencoins.50000";
    public const string GOLDENCOINS_100000 = "com.zensavik.goldencoins.100000";

    /// <summary>
    /// Set only by init and never reset; it gates both a repeated init and ProductDetails.
    /// </summary>
    public static bool IsInitialized = false;

    void Awake()
    {
        // Unity's bool test on the reference is false for null or a destroyed object, so a
        // destroyed earlier instance lets the new one take over.
        if (instance)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }


    public static void init()
    {
        // The guard keeps the handlers from being subscribed twice, which would run
        // OnTransactionComplete twice and credit coins twice per purchase.
        if (IsInitialized == false)
        {
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId(SILVERCOINS_1000);
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId(SILVERCOINS_10000);
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId(SILVERCOINS_50000);
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId(SILVERCOINS_100000);
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId(SILVERCOINS_200000);

			ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId(GOLDENCOINS_1000);
			ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId(GOLDENCOINS_5000);
			ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId(GOLDENCOINS_25000);
			ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId(GOLDENCOINS_50000);
			ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId(GOLDENCOINS_100000);



            IOSInAppPurchaseManager.OnVerificationComplete += HandleOnVerificationComplete;
            IOSInAppPurchaseManager.OnStoreKitInitComplete += OnStoreKitInitComplete;
            IOSInAppPurchaseManager.OnTransactionComplete += OnTransactionComplete;
            IOSInAppPurchaseManager.OnRestoreComplete += OnRestoreComplete;
            // Set before LoadStore, so ProductDetails can hand out the product list before the
            // store has reported back.
            IsInitialized = true;
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.LoadStore();
        }
    }

    /// <summary>
    /// Only starts the purchase; the coins arrive later through OnTransactionComplete, and only if
    /// init has subscribed it.
    /// </summary>
    public static void buyItem(string productId)
    {
        ISN_Singleton<IOSInAppPurchaseManager>.Instance.BuyProduct(productId);
    }


    private static void UnlockProducts(string productIdentifier)
    {
        // An id not listed here matches no case and credits nothing, yet the caller still shows
        // the success dialog.
        switch (productIdentifier)
        {
            case SILVERCOINS_1000:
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

        }
    }


    /// <summary>
    /// Purchased and Restored both credit the pack, close the fetching dialog and report success.
    /// Deferred leaves any open dialog with no message, and states not listed are ignored.
    /// </summary>
    private static void OnTransactionComplete(IOSStoreKitResult result)
    {
        switch (result.State)
        {
            case InAppPurchaseState.Purchased:
            case InAppPurchaseState.Restored:
                UnlockProducts(result.ProductIdentifier);
                DialogLoader._Instance.CloseFetchingDataDialog();
                DialogLoader._Instance.LoadInformationDialog("Purchase successfull.");
                break;
            case InAppPurchaseState.Deferred:
                break;
            case InAppPurchaseState.Failed:
                DialogLoader._Instance.CloseFetchingDataDialog();
                DialogLoader._Instance.LoadInformationDialog("Purchase unsuccessfull.");
                break;
        }

    }


    private static void OnRestoreComplete(IOSStoreKitRestoreResult res)
    {
    }

    private static void HandleOnVerificationComplete(IOSStoreKitVerificationResponse response)
    {
    }



    private static void OnStoreKitInitComplete(ISN_Result result)
    {
        // Runs when the store load finishes; a failed load does nothing here.
        if (result.IsSucceeded)
        {
            int AvaliableProducts = 0;

            foreach (IOSProductTemplate tpl in IOSInAppPurchaseManager.instance.Products)
            {
                if (tpl.IsAvaliable)
                {
                    AvaliableProducts++;
                }
            }
        }
    }

    /// <summary>
    /// Returns the manager's product list once init has run, whether or not the store load has
    /// finished; null before init.
    /// </summary>
    public static List<IOSProductTemplate> ProductDetails()
    {
        if (IsInitialized)
        {
            return IOSInAppPurchaseManager.instance.Products;
        }
        return null;
    }




}
