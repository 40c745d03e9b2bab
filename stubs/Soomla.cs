// Stand-in for the Soomla store plugin: the item catalogue, balances and a market that says "unpaid"
// unless a test says otherwise. The market answers on the next frame, like a real store dialog.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Soomla
{
    // Only the Soomla.Store namespace is used; this keeps the outer one present.
    internal static class SoomlaPlaceholder { }
}

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public abstract class VirtualItem
    {
        public string ItemId { get; private set; }

        protected VirtualItem(string name, string description, string itemId)
        {
            // Name and description are dropped here, whereas Soomla's VirtualItem keeps them as
            // Name and Description.
            ItemId = itemId;
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType { get; private set; }

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }

        public int GetBalance() => StoreInventory.Balance(ItemId);

        public void Buy(string payload)
        {
            Market.Ask(this, payload);
        }

        public void Give(int amount)
        {
            StoreInventory.balances[ItemId] = StoreInventory.Balance(ItemId) + amount;
            Debug.Log("[store] give " + ItemId + " x" + amount + ": balance " + StoreInventory.balances[ItemId]);
        }
    }

    // Owned once for good.
    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId)
            : base(name, description, itemId) { }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public VirtualCurrencyPack(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory { }

    public abstract class PurchaseType { }

    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem { get; private set; }

        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }
    }

    public class MarketItem
    {
        public double Price { get; private set; }
        // Empty until the store has fetched the market details (Initialize).
        public string MarketPriceAndCurrency { get; set; }

        public MarketItem(string productId, double price)
        {
            // The product id is dropped here, whereas Soomla's MarketItem keeps it as ProductId.
            Price = price;
        }
    }

    public static class StoreEvents
    {
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
        public static Action<PurchasableVirtualItem, string> OnMarketPurchaseDeferred = delegate { };
        public static Action<int> OnUnexpectedStoreError = delegate { };
        public static Action<PurchasableVirtualItem, string> OnItemPurchased = delegate { };
        public static Action<bool> OnRestoreTransactionsFinished = delegate { };
    }

    public static class SoomlaStore
    {
        public static bool Initialized { get; internal set; }

        public static void Initialize(IStoreAssets assets)
        {
            StoreInfo.items.Clear();
            var all = new List<VirtualItem>();
            all.AddRange(assets.GetCurrencies());
            all.AddRange(assets.GetGoods());
            all.AddRange(assets.GetCurrencyPacks());
            foreach (VirtualItem item in all)
            {
                StoreInfo.items[item.ItemId] = item;
                // The market reports each price from the catalogue, e.g. "$0.99".
                MarketItem market = StoreInfo.MarketItemOf(item);
                if (market != null)
                    market.MarketPriceAndCurrency = "$" + market.Price.ToString("0.00", CultureInfo.InvariantCulture);
            }
            Initialized = true;
            Debug.Log("[store] initialized, catalogue version " + assets.GetVersion() + " with " + all.Count + " items");
        }

        public static void RestoreTransactions()
        {
            Debug.Log("[store] restore transactions: market will restore " + (Market.paid.Count == 0 ? "nothing" : string.Join(", ", Market.paid)));
            Market.After(() =>
            {
                foreach (string id in Market.paid)
                    StoreInventory.balances[id] = 1;
                StoreEvents.OnRestoreTransactionsFinished(true);
            });
        }
    }

    public static class StoreInfo
    {
        internal static readonly Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();

        internal static MarketItem MarketItemOf(VirtualItem item)
        {
            PurchaseWithMarket pwm = (item as PurchasableVirtualItem)?.PurchaseType as PurchaseWithMarket;
            return pwm != null ? pwm.MarketItem : null;
        }

        // Null when the id is not in the catalogue (or the store is not initialized).
        public static VirtualItem GetItemByItemId(string itemId)
        {
            VirtualItem item;
            items.TryGetValue(itemId, out item);
            return item;
        }
    }

    public static class StoreInventory
    {
        internal static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

        internal static int Balance(string itemId)
        {
            int balance;
            balances.TryGetValue(itemId, out balance);
            return balance;
        }

        public static int GetItemBalance(string itemId) => Balance(itemId);

        public static void BuyItem(string itemId)
        {
            VirtualItem item;
            StoreInfo.items.TryGetValue(itemId, out item);
            if (item is PurchasableVirtualItem)
                Market.Ask((PurchasableVirtualItem)item, string.Empty);
            else
                Debug.Log("[store] buy " + itemId + ": not in catalogue, nothing asked");
        }
    }

    // The phone's market. It answers unpaid unless a test marked the item paid.
    public static class Market
    {
        internal static readonly HashSet<string> paid = new HashSet<string>();
        static MarketTimer timer;

        // Test hook: the market will answer paid for this item (and restore it).
        public static void AnswerPaid(string itemId)
        {
            paid.Add(itemId);
            Debug.Log("[store] market will answer paid for " + itemId);
        }

        // Test hook: forget balances, paid marks, pending answers and the initialized catalogue.
        public static void Reset()
        {
            paid.Clear();
            StoreInventory.balances.Clear();
            SoomlaStore.Initialized = false;
            foreach (VirtualItem item in StoreInfo.items.Values)
            {
                MarketItem market = StoreInfo.MarketItemOf(item);
                if (market != null) market.MarketPriceAndCurrency = null;
            }
            StoreInfo.items.Clear();
            if (timer != null)
            {
                timer.pending.Clear();
                UnityEngine.Object.Destroy(timer.gameObject);
            }
            timer = null;
        }

        internal static void Ask(PurchasableVirtualItem item, string payload)
        {
            bool isPaid = paid.Contains(item.ItemId);
            Debug.Log("[store] buy " + item.ItemId + ": market answered " + (isPaid ? "paid" : "unpaid"));
            After(() =>
            {
                if (!isPaid)
                {
                    StoreEvents.OnMarketPurchaseCancelled(item);
                    return;
                }
                StoreEvents.OnMarketPurchase(item, payload, new Dictionary<string, string>());
                StoreInventory.balances[item.ItemId] = 1;
                StoreEvents.OnItemPurchased(item, payload);
            });
        }

        // Runs the answer on the next frame.
        internal static void After(Action answer)
        {
            if (timer == null)
            {
                timer = new GameObject("SoomlaMarket").AddComponent<MarketTimer>();
                UnityEngine.Object.DontDestroyOnLoad(timer.gameObject);
            }
            timer.pending.Add(answer);
        }
    }

    // Hidden object that delivers the market's answers one frame later.
    internal class MarketTimer : MonoBehaviour
    {
        internal readonly List<Action> pending = new List<Action>();

        void Update()
        {
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action answer in due)
                answer();
        }
    }
}
