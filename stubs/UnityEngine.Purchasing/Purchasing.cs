// Stand-in for UnityEngine.Purchasing (Unity IAP). The store knows the products it is given (Unity's fake-store
// metadata: "$0.01", USD) and answers every purchase unpaid (OnPurchaseFailed, PaymentDeclined). Only a test may
// mark a product paid, with StandInStore.MarkPaid(productId); a purchase of it then completes through
// ProcessPurchase with a receipt, and a restore hands back every paid product. StandInStore.Reset() forgets them.
using System;
using System.Collections.Generic;
using StandIns;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }

        public string storeSpecificId
        {
            get { return id; }
        }

        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString
        {
            get { return "$0.01"; }
        }

        public decimal localizedPrice
        {
            get { return 0.01m; }
        }

        public string isoCurrencyCode
        {
            get { return "USD"; }
        }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase
        {
            get { return true; }
        }

        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all
        {
            get { return products; }
        }

        public Product WithID(string id)
        {
            return Array.Find(products, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.Controller controller = new StandInStore.Controller(listener, builder.products);
            NextFrame.Post(() =>
            {
                if (controller.products.all.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
                else
                {
                    listener.OnInitialized(controller, controller);
                }
            });
        }
    }

    public static class StandInStore
    {
        private static readonly HashSet<string> paid = new HashSet<string>();

        // Test hook: the store will take payment for this product from now on.
        public static void MarkPaid(string productId)
        {
            lock (paid)
            {
                paid.Add(productId);
            }
        }

        // Test hook: no product is paid any more.
        public static void Reset()
        {
            lock (paid)
            {
                paid.Clear();
            }
        }

        private static bool IsPaid(string productId)
        {
            lock (paid)
            {
                return paid.Contains(productId);
            }
        }

        internal sealed class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            internal Controller(IStoreListener listener, List<ProductDefinition> definitions)
            {
                this.listener = listener;
                products = new ProductCollection(definitions.ConvertAll(d => new Product(d)).ToArray());
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                NextFrame.Post(() =>
                {
                    if (product == null || Array.IndexOf(products.all, product) < 0)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    }
                    else if (IsPaid(product.definition.id))
                    {
                        Debug.Log("Store: " + product.definition.id + " paid");
                        Complete(product);
                    }
                    else
                    {
                        Debug.Log("Store: " + product.definition.id + " not paid");
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T ? (T)(object)this : default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                NextFrame.Post(() =>
                {
                    foreach (Product product in products.all)
                    {
                        if (IsPaid(product.definition.id))
                        {
                            Complete(product);
                        }
                    }
                    if (callback != null)
                    {
                        callback(true);
                    }
                });
            }

            // Purchases are never deferred here.
            public void RegisterPurchaseDeferredListener(Action<Product> callback)
            {
            }

            private void Complete(Product product)
            {
                product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"ThisIsFakeReceiptData\"}";
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }
}
