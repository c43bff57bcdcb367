// Stand-in for the DRARITEC.IAP store (billing): knows the products passed to Init and answers unpaid for each; only a test's own call marks one paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.IAP
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public class ProductInfo
    {
        public readonly string Id;
        public readonly ProductType Type;

        public ProductInfo(string id, ProductType type)
        {
            Id = id;
            Type = type;
        }
    }

    public interface IProduct
    {
        string Id { get; }
        bool CanBePurchased { get; }
        bool IsPurchased { get; }
        string LocalizedPrice { get; }
    }

    public class DefaultTimeProvider
    {
    }

    public class IAPManager
    {
        public static IAPManager Instance { get; private set; } = new IAPManager();

        public event Action InitFailed;
        public event Action InitSucceeded;
        public event Action RestoreFailed;
        public event Action RestoreSucceeded;
        public event Action NeedParentalControl;
        public event Action<IProduct> PurchaseFailed;
        public event Action<IProduct> PurchaseCanceled;
        public event Action<IProduct> PurchaseSucceeded;

        private readonly List<IProduct> _products = new List<IProduct>();
        private readonly HashSet<string> _paid = new HashSet<string>();
        private IProduct _pending;

        public void Init(string option, DefaultTimeProvider timeProvider, ProductInfo[] productInfos)
        {
            _products.Clear();
            foreach (var info in productInfos)
            {
                _products.Add(new Product(this, info.Id));
            }
            InitSucceeded?.Invoke();
        }

        public IEnumerable<IProduct> GetProducts()
        {
            return _products;
        }

        // The store asks for the parental gate first; the game answers with Continue or Cancel.
        public void LaunchPurchase(IProduct product)
        {
            _pending = product;
            NeedParentalControl?.Invoke();
        }

        public void ContinueTransaction()
        {
            var product = TakePending();
            if (product == null)
            {
                return;
            }
            if (product.IsPurchased)
            {
                PurchaseSucceeded?.Invoke(product);
                return;
            }
            Debug.Log("[IAP] No payment for " + product.Id + "; purchase cancelled");
            PurchaseCanceled?.Invoke(product);
        }

        public void CancelTransaction()
        {
            var product = TakePending();
            if (product != null)
            {
                PurchaseCanceled?.Invoke(product);
            }
        }

        // Products already paid stay IsPurchased, so the callers award them again.
        public void RestorePurchases()
        {
            RestoreSucceeded?.Invoke();
        }

        public void MarkPaidForTest(string productId)
        {
            _paid.Add(productId);
        }

        // A new store for a test: no paid products, no handlers left from the games of earlier tests.
        public static void ResetForTest()
        {
            Instance = new IAPManager();
        }

        private IProduct TakePending()
        {
            var product = _pending;
            _pending = null;
            return product;
        }

        private sealed class Product : IProduct
        {
            private readonly IAPManager _store;

            public Product(IAPManager store, string id)
            {
                _store = store;
                Id = id;
            }

            public string Id { get; }
            public bool CanBePurchased => true;
            public bool IsPurchased => _store._paid.Contains(Id);
            public string LocalizedPrice => "---";
        }
    }
}
