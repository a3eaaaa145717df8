/*
 * Handles the "premium" unlock through the in-app billing plugin and remembers it as a marker file
 * in the documents folder. MakePurchase connects, buys, acknowledges the purchase and writes the
 * marker. CheckIfAlreadyPurchased asks the store once per instance and afterwards relies on the
 * marker alone. Each store session opened here is closed in a finally block, and every failure
 * shows up only as a false result.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;

namespace ColorDetector.Models
{
    public class InAppBillingManager
    {
        /// <summary>
        /// Set after the first successful store query, whether or not the product was found; later
        /// checks read only the marker file.
        /// </summary>
        public bool AlreadyChecked = false;

        const string fileName = "purchased.col";
        string productId = "premium";

        public InAppBillingManager() { }


        public async Task<bool> MakePurchase()
        {
            // Check if in app billing is supported
            if (!CrossInAppBilling.IsSupported)
            {
                // Returns before any billing session exists, so no disconnect is needed.
                return false;
            }

            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return false;
                }

                //Make the purchase
                var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase);

                //Possibility that a null came through.
                if (purchase == null)
                {
                    //Not Purchased
                    return false;
                }
                else if (purchase.State == PurchaseState.Purchased)
                {
                    // The purchase is acknowledged before the marker is written; if acknowledgment
                    // throws, no marker is saved and false is returned.
                    await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                    SaveData();
                    return true;
                }
            }
            catch (InAppBillingPurchaseException ex)
            {
                var message = string.Empty;
                // The message only decides the return value, and every branch, including unknown
                // errors, ends in false.
                switch (ex.PurchaseError)
                {
                    case PurchaseError.AppStoreUnavailable:
                        message = "Currently the app store seems to be unavailble. Try again later.";
                        break;
                    case PurchaseError.BillingUnavailable:
                        message = "Billing seems to be unavailable, please try again later.";
                        break;
                    case PurchaseError.PaymentInvalid:
                        message = "Payment seems to be invalid, please try again.";
                        break;
                    case PurchaseError.PaymentNotAllowed:
                        message = "Payment does not seem to be enabled/allowed, please try again.";
                        break;
                    default:
                        break;
                }

                if (!string.IsNullOrWhiteSpace(message))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
            // Reached when the purchase is null, is in any state other than Purchased, or an error
            // was caught.
            return false;
        }

        public async Task<bool> CheckIfAlreadyPurchased()
        {
            if (AlreadyChecked)
            {
                return LoadData();
            }

            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return false;
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);
                AlreadyChecked = true;

                // A null purchase list counts as not purchased, and a match refreshes the marker
                // file.
                if (purchases?.Any(x => (x.ProductId == productId)) == true)
                {
                    SaveData();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (InAppBillingPurchaseException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }
        /// <summary>
        /// Only the marker's existence matters, not its content.
        /// </summary>
        private bool LoadData()
        {
            if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName)))
            {
                return true;
            }
            return false;
        }
        private void SaveData()
        {
            // Overwrites any existing marker with the same name.
            File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName), "true");
        }
    }
}
