// Stand-in for Unity IAP (UnityEngine.Purchasing): an offline store; products have no price and every purchase fails, unless a test approves it or delivers a promotion.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PurchasingUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public sealed class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public sealed class ConfigurationBuilder
    {
        internal readonly ProductCollection mProducts = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public void AddProduct(string id, ProductType type) { mProducts.mById[id] = new Product(id, type); }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            listener.OnInitialized(new StandInStore(listener, builder.mProducts));
        }
    }

    public sealed class ProductCollection
    {
        internal readonly Dictionary<string, Product> mById = new Dictionary<string, Product>();

        public Product WithID(string id)
        {
            Product product;
            return mById.TryGetValue(id, out product) ? product : null;
        }
    }

    public sealed class Product
    {
        internal Product(string id, ProductType type) { definition = new ProductDefinition(id, type); }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public sealed class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }

        public string id { get; }
        public ProductType type { get; }
    }

    // Offline: the store has sent no price.
    public sealed class ProductMetadata
    {
        public string localizedPriceString { get; } = string.Empty;
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; } = string.Empty;
    }

    public sealed class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

        public Product purchasedProduct { get; }
    }

    // The store the stand-in answers with; unpaid unless a test approves a purchase or delivers a promotion.
    public sealed class StandInStore : IStoreController
    {
        static string sApprovedProductId;

        // Test-only: the next purchase of this product (and only it) succeeds; null withdraws the approval.
        public static void ApproveNextPurchase(string productId) { sApprovedProductId = productId; }

        // Test-only: the store delivers a purchase of this product that the game did not ask for (a promotion redeemed outside it).
        public static void DeliverPromotion(string productId) { sStore.Deliver(sStore.products.WithID(productId), "promotion-by-test"); }

        static StandInStore sStore;
        readonly IStoreListener mListener;

        internal StandInStore(IStoreListener listener, ProductCollection products) { mListener = listener; this.products = products; sStore = this; }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            if (product.definition.id != sApprovedProductId)
            {
                mListener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                return;
            }
            sApprovedProductId = null;
            Deliver(product, "approved-by-test");
        }

        void Deliver(Product product, string payload)
        {
            product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.definition.id + "\",\"Payload\":\"" + payload + "\"}";
            mListener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
