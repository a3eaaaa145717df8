// Stand-in for Plugin.InAppBilling, the app store's billing. There is no store here, so it answers
// unpaid: a purchase is refused as billing unavailable and no purchase is ever listed.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        Canceled,
        Pending,
        Unknown
    }

    public enum PurchaseError
    {
        AppStoreUnavailable,
        BillingUnavailable,
        PaymentInvalid,
        PaymentNotAllowed,
        UserCancelled,
        GeneralError
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString())
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases);
        Task DisconnectAsync();
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
    }

    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;

        /// <summary>The store; only tests put another one here.</summary>
        public static IInAppBilling Current { get; set; } = new UnpaidStore();

        class UnpaidStore : IInAppBilling
        {
            /// <summary>
            /// Connecting always succeeds here although no store exists; the real plugin returns
            /// false when billing cannot be reached.
            /// </summary>
            public Task<bool> ConnectAsync(bool enablePendingPurchases) => Task.FromResult(true);

            public Task DisconnectAsync() => Task.CompletedTask;

            public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
            {
                Console.WriteLine("[billing] purchase of " + productId + " refused: no store");
                throw new InAppBillingPurchaseException(PurchaseError.BillingUnavailable);
            }

            /// <summary>
            /// Acknowledging always reports false here.
            /// </summary>
            public Task<bool> AcknowledgePurchaseAsync(string purchaseToken) => Task.FromResult(false);

            public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) => Task.FromResult<IEnumerable<InAppBillingPurchase>>(new InAppBillingPurchase[0]);
        }
    }
}
