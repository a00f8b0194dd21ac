/*
 * Wraps Unity IAP for a single non-consumable product and announces completed purchases as
 * PurchaseEvent messages through NotificationSystem. The store controller and extensions are
 * static, filled in by OnInitialized. The static Price, BuyProduct and RestorePurchases calls work
 * only once IsInitialized is true. Purchases, including restored ones, arrive in ProcessPurchase
 * and are published right away.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseEvent
{    
	public string m_id;
	public Product m_product;
	public string m_productName;
    public decimal m_productPrice;
	public string m_transactionID;
	public string m_currencyCode;
	public string m_receipt;

	/// <summary>
	/// With a null product, only m_id is set and every other field keeps its default.
	/// </summary>
	public PurchaseEvent(string p_id, Product p_product)
	{
		m_id = p_id;
		if (p_product != null)
		{           
            m_product = p_product;
            m_transactionID = p_product.transactionID;
            m_productPrice = p_product.metadata.localizedPrice;
            m_productName = p_product.metadata.localizedTitle;
            m_currencyCode = p_product.metadata.isoCurrencyCode;
            m_receipt = p_product.receipt;
		}
	}
};

public class PurchaseCurrencyEvent
{    
	public string m_id;
	public string m_source;

	public PurchaseCurrencyEvent(string p_id, string p_source)
	{
		m_id = p_id;
        m_source = p_source;
	}
};

public class IAPSystem : MonoBehaviour, IStoreListener
{
    private static IStoreController m_StoreController; 
    private static IExtensionProvider m_StoreExtensionProvider; 

    private static IAPSystem _instance;

    /// <summary>
    /// Only the first instance becomes _instance and starts initialization; later instances still
    /// exist but never set the static state.
    /// </summary>
    void Start()
    {
        if (_instance == null)
        {   
            _instance = this;
            if (m_StoreController == null && !IsInitialized())
            {
                Initialize();
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            // Runs Initialize on every resume, even when the store is already initialized.
            Initialize();
        }
    }

    public void Initialize()
    {       
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // "noads" is the only registered product, so Price and BuyProduct find nothing for other
        // ids.
        builder.AddProduct("noads", ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);      
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) 
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

 
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public static bool IsInitialized()
    {
        // All three must be set; _instance is set in Start, and the other two only in
        // OnInitialized.
        return (_instance != null && m_StoreController != null && m_StoreExtensionProvider != null);
    }

    public static string Price(string productId)
    {
        // Returns an empty string when the store is not ready or the id is unknown, so callers
        // must handle a blank price.
        string price = string.Empty;
        if (!IsInitialized())
        {
            return price;
        }

        Product product = m_StoreController.products.WithID(productId);
        if (product != null)
        {
            price = product.metadata.localizedPriceString;
        }          

        return price;
    }

    public static void BuyProduct(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The outcome comes back asynchronously through ProcessPurchase or
                // OnPurchaseFailed, not from this call.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public static void RestorePurchases()
    {
        if (IsInitialized())
        {
            // Only Apple platforms use the restore call; products restored this way arrive again
            // through ProcessPurchase.
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions(result =>
                {
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        NotificationSystem.Publish(new PurchaseEvent(args.purchasedProduct.definition.id, args.purchasedProduct));
        // Publish runs subscribers synchronously, and returning Complete tells the store the
        // purchase is finished, so subscribers must grant it during the Publish call.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {

        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
