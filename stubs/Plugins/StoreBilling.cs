// Stand-in for the Android (Google Play billing) and iOS (StoreKit) in-app purchase plugins: every purchase
// answers unpaid unless a test sets TestPurchaseSucceeds.
using System;
using System.Collections.Generic;
using UnityEngine;

// Plugin singletons: one plain instance per type; the plugins' state is cleared on each engine boot, as for a new
// process, since the game then registers its products and handlers again.
public abstract class SA_Singleton<T> where T : class, new()
{
    static T _instance;
    public static T Instance { get { return _instance ?? (_instance = new T()); } }
}

public abstract class ISN_Singleton<T> where T : class, new()
{
    static T _instance;
    public static T Instance { get { return _instance ?? (_instance = new T()); } }
}

public class GoogleProductTemplate
{
    public string SKU, LocalizedPrice = "0.00";
}

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class BillingResult
{
    public bool isSuccess { get; private set; }
    public int response { get; private set; }
    public string message { get; private set; }
    public GooglePurchaseTemplate purchase { get; private set; }

    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        this.response = response;
        this.message = message;
        this.purchase = purchase;
        isSuccess = response == 0;
    }
}

public class AndroidInventory
{
    public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

    public bool IsProductPurchased(string sku) { return Purchases.Exists(p => p.SKU == sku); }
}

public class AndroidInAppPurchaseManager
{
    // Test-facing: a purchase succeeds only when a test sets this (reset on boot). Purchase calls are recorded.
    public static bool TestPurchaseSucceeds;
    public static readonly List<string> PurchaseRequests = new List<string>();
    public static readonly List<string> ConsumeRequests = new List<string>();

    public static event Action<BillingResult> ActionProductPurchased, ActionProductConsumed,
        ActionBillingSetupFinished, ActionRetrieveProducsFinished;

    static AndroidInAppPurchaseManager _client;
    public static AndroidInAppPurchaseManager Client { get { return _client ?? (_client = new AndroidInAppPurchaseManager()); } }

    public AndroidInventory Inventory = new AndroidInventory();

    static AndroidInAppPurchaseManager()
    {
        Engine.OnBoot += () =>
        {
            TestPurchaseSucceeds = false;
            PurchaseRequests.Clear();
            ConsumeRequests.Clear();
            _client = null;
            ActionProductPurchased = ActionProductConsumed = ActionBillingSetupFinished = ActionRetrieveProducsFinished = null;
        };
    }

    public void AddProduct(string sku)
    {
        if (!Inventory.Products.Exists(p => p.SKU == sku)) Inventory.Products.Add(new GoogleProductTemplate { SKU = sku });
    }

    public void Connect(string base64EncodedPublicKey)
    {
        // The public key is ignored and no store connection is made, so setup is always reported
        // as success (code 0) on the next posted callback.
        Engine.Post(() => ActionBillingSetupFinished?.Invoke(new BillingResult(0, "Setup successful.")));
    }

    public void RetrieveProducDetails()
    {
        // Reports success without asking the store, so each product keeps its default
        // LocalizedPrice of "0.00".
        Engine.Post(() => ActionRetrieveProducsFinished?.Invoke(new BillingResult(0, "Inventory refresh done.")));
    }

    public void Purchase(string sku)
    {
        PurchaseRequests.Add(sku);
        var p = new GooglePurchaseTemplate { SKU = sku };
        BillingResult r;
        // Without the test flag, or for a SKU never added, the answer is code 1 (user canceled),
        // where Google Play gives other codes, such as item unavailable for an unknown SKU.
        if (TestPurchaseSucceeds && Inventory.Products.Exists(x => x.SKU == sku))
        {
            Inventory.Purchases.Add(p);
            r = new BillingResult(0, "Purchase successful.", p);
        }
        else r = new BillingResult(1, "User canceled.", p);
        Engine.Post(() => ActionProductPurchased?.Invoke(r));
    }

    public void Consume(string sku)
    {
        ConsumeRequests.Add(sku);
        GooglePurchaseTemplate p = Inventory.Purchases.Find(x => x.SKU == sku);
        BillingResult r;
        if (p != null)
        {
            Inventory.Purchases.Remove(p);
            r = new BillingResult(0, "Consumed.", p);
        }
        else r = new BillingResult(8, "Item not owned.", new GooglePurchaseTemplate { SKU = sku });
        Engine.Post(() => ActionProductConsumed?.Invoke(r));
    }
}

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class ISN_Result
{
    public bool IsSucceeded { get; protected set; }
    public ISN_Result(bool success) { IsSucceeded = success; }
}

public class IOSProductTemplate
{
    public string Id, LocalizedPrice = "0.00";
    public bool IsAvaliable;
}

public class IOSStoreKitResult : ISN_Result
{
    public string ProductIdentifier;
    public InAppPurchaseState State;
    public IOSStoreKitResult(string productId, InAppPurchaseState state) : base(state == InAppPurchaseState.Purchased || state == InAppPurchaseState.Restored)
    {
        ProductIdentifier = productId;
        State = state;
    }
}

public class IOSStoreKitRestoreResult : ISN_Result
{
    public IOSStoreKitRestoreResult(bool success) : base(success) { }
}

public class IOSStoreKitVerificationResponse { }

public class IOSInAppPurchaseManager
{
    // Test-facing: a purchase succeeds only when a test sets this (reset on boot). BuyProduct calls are recorded.
    public static bool TestPurchaseSucceeds;
    public static readonly List<string> PurchaseRequests = new List<string>();

    // Restore and receipt verification are never asked for, so these two are never raised.
    public static Action<IOSStoreKitVerificationResponse> OnVerificationComplete;
    public static event Action<ISN_Result> OnStoreKitInitComplete;
    public static event Action<IOSStoreKitResult> OnTransactionComplete;
    public static Action<IOSStoreKitRestoreResult> OnRestoreComplete;

    public static IOSInAppPurchaseManager instance { get { return ISN_Singleton<IOSInAppPurchaseManager>.Instance; } }

    public List<IOSProductTemplate> Products = new List<IOSProductTemplate>();

    static IOSInAppPurchaseManager()
    {
        Engine.OnBoot += () =>
        {
            TestPurchaseSucceeds = false;
            PurchaseRequests.Clear();
            OnVerificationComplete = null;
            OnStoreKitInitComplete = null;
            OnTransactionComplete = null;
            OnRestoreComplete = null;
            instance.Products.Clear();
        };
    }

    public void AddProductId(string productId)
    {
        if (!Products.Exists(p => p.Id == productId)) Products.Add(new IOSProductTemplate { Id = productId });
    }

    public void LoadStore()
    {
        Engine.Post(() =>
        {
            // Every added product is marked available without asking StoreKit, and setup always
            // reports success.
            foreach (IOSProductTemplate p in Products) p.IsAvaliable = true;
            OnStoreKitInitComplete?.Invoke(new ISN_Result(true));
        });
    }

    public void BuyProduct(string productId)
    {
        PurchaseRequests.Add(productId);
        // Every failure, whatever its cause, comes back as state Failed.
        bool ok = TestPurchaseSucceeds && Products.Exists(p => p.Id == productId);
        var r = new IOSStoreKitResult(productId, ok ? InAppPurchaseState.Purchased : InAppPurchaseState.Failed);
        Engine.Post(() => OnTransactionComplete?.Invoke(r));
    }
}
