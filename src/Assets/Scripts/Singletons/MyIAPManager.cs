using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Unity IAP listener. Hint bundles are registered as consumable and chapters as non-consumable, so
/// only chapters come back in RestoreTransactions.
/// </summary>
public class MyIAPManager : Singleton<MyIAPManager>, IStoreListener
{
    IStoreController mStoreController;

    public string mLastPaymentId;
    string mAskedProductId;

    protected MyIAPManager()
    {
    }

    static string[] HintBundleIds()
    {
        // Order matters. GrantPurchase maps an index to HappyBundleSetB by index % 5, so each "a"
        // entry grants the same bundle as its plain one: IAP_HAPPY_BUNDLE2a at index 6 gives 6 % 5
        // = 1, the same as IAP_HAPPY_BUNDLE2.
        return new string[] {
            Constants.IAP_HAPPY_BUNDLE1, Constants.IAP_HAPPY_BUNDLE2, Constants.IAP_HAPPY_BUNDLE3, Constants.IAP_HAPPY_BUNDLE4, Constants.IAP_HAPPY_BUNDLE5,
            Constants.IAP_HAPPY_BUNDLE1a, Constants.IAP_HAPPY_BUNDLE2a, Constants.IAP_HAPPY_BUNDLE3a, Constants.IAP_HAPPY_BUNDLE4a, Constants.IAP_HAPPY_BUNDLE5a };
    }

    static string[] ChapterIds()
    {
        return new string[] {
            Constants.IAP_GAME_PART_2, Constants.IAP_GAME_PART_2a, Constants.IAP_GAME_PART_2_discount,
            Constants.IAP_GAME_PART_3, Constants.IAP_GAME_PART_3_discount, Constants.IAP_GAME_BUNDLE_2_and_3 };
    }

    public void Initialize()
    {
        // Returns only once OnInitialized has stored a controller. A call made while init is still
        // pending starts another one.
        if (mStoreController != null)
        {
            return;
        }
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in HintBundleIds())
        {
            builder.AddProduct(id, ProductType.Consumable);
        }
        foreach (string id in ChapterIds())
        {
            builder.AddProduct(id, ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller)
    {
        Debug.Log("IAP initialized");
        mStoreController = controller;
    }

    public string GetItemLocalizedPrice(string productId)
    {
        // Gives an empty string before the store is initialized and for an unknown id.
        Product product = mStoreController != null ? mStoreController.products.WithID(productId) : null;
        return product != null ? product.metadata.localizedPriceString : string.Empty;
    }

    public void MakePurchase(string productId)
    {
        Product product = mStoreController != null ? mStoreController.products.WithID(productId) : null;
        if (product == null)
        {
            Debug.Log("IAP purchase not possible: " + productId);
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__PAYMENT_FAILED, productId);
            return;
        }
        // Lets ProcessPurchase tell purchases started here from ones that arrive unasked.
        mAskedProductId = productId;
        mStoreController.InitiatePurchase(product);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Product product = e.purchasedProduct;
        string id = product.definition.id;
        Debug.Log("IAP purchase succeeded: " + id);

        // Grant and SaveData both happen before Complete is returned. After that the store treats
        // the purchase as finished and will not deliver it again.
        GrantPurchase(id);
        mLastPaymentId = id;

        if (IsPart2(id))
        {
            // Only the discount id counts as discounted. IAP_GAME_BUNDLE_2_and_3 reports both
            // chapters as bought at full price.
            Singleton<FirebaseUtils>.Instance.SetRemoteDBUserBoughtChapter2(id == Constants.IAP_GAME_PART_2_discount);
        }
        if (IsPart3(id))
        {
            Singleton<FirebaseUtils>.Instance.SetRemoteDBUserBoughtChapter3(id == Constants.IAP_GAME_PART_3_discount);
        }
        Singleton<AnalyticsUtils>.Instance.SendUserPurchaceEvent(product.metadata.isoCurrencyCode, product.metadata.localizedPrice,
            product.definition.type.ToString(), id, product.receipt);
        Singleton<FBUtils>.Instance.SendUserMadeIAPEvent((float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, id);

        Singleton<GameManager>.Instance.SaveData();
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__PAYMENT_SUCCESS, id);
        if (id != mAskedProductId)
        {
            PromotionalIAPCanvasScript.ShowPopup(id);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("IAP purchase failed: " + product.definition.id + ", " + reason);
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__PAYMENT_FAILED, product.definition.id);
    }

    // Owned chapters come back with a receipt; nothing to restore when none has one.
    public void RestoreTransactions()
    {
        // Raises the result event even without a store controller, with false.
        bool restored = false;
        if (mStoreController != null)
        {
            foreach (string id in ChapterIds())
            {
                Product product = mStoreController.products.WithID(id);
                if (product != null && product.hasReceipt)
                {
                    GrantPurchase(id);
                    restored = true;
                }
            }
        }
        if (restored)
        {
            Singleton<GameManager>.Instance.SaveData();
        }
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__PURCHASE_RESTORE_RESULT, restored);
    }

    void GrantPurchase(string id)
    {
        PlayerDataVO.Payment payment = Singleton<GameManager>.Instance.playerData.payment;
        // -1 for any id that is not a hint bundle.
        int bundleIndex = Array.IndexOf(HintBundleIds(), id);
        if (bundleIndex >= 0)
        {
            Constants.HappyBundle bundle = Constants.HappyBundleSetB[bundleIndex % 5];
            payment.bHintCount += bundle.bHintCount;
            payment.picHintCount += bundle.picHintCount;
        }
        if (IsPart2(id))
        {
            payment.part2Open = true;
        }
        if (IsPart3(id))
        {
            payment.part3Open = true;
        }
    }

    static bool IsPart2(string id)
    {
        return id == Constants.IAP_GAME_PART_2 || id == Constants.IAP_GAME_PART_2a || id == Constants.IAP_GAME_PART_2_discount || id == Constants.IAP_GAME_BUNDLE_2_and_3;
    }

    static bool IsPart3(string id)
    {
        return id == Constants.IAP_GAME_PART_3 || id == Constants.IAP_GAME_PART_3_discount || id == Constants.IAP_GAME_BUNDLE_2_and_3;
    }
}
