/*
 * Takes card payments through Stripe in two ways. SendCreditCardCharge creates a PaymentIntent and
 * shows a modal WPF window that loads a hosted checkout page with the publishable key and the
 * intent's client secret; once the window reports completion, it asks Stripe for the intent's
 * status. ChargeCustomerByCustomerId instead confirms an off-session charge against a saved
 * customer's default payment method. Both return true only when Stripe reports "succeeded", and
 * both turn every exception into false.
 */
using Stripe;
using System;
using System.Globalization;
using Wpf.Ui.Gallery.Views.Windows;

namespace Wpf.Ui.Gallery
{
    /// <summary>
    /// Carries only the two values the checkout flow needs from a created intent: its id for the
    /// later status check and its client secret for the page.
    /// </summary>
    public class StripePaymentIntentResult
    {
        public string PaymentIntentId { get; set; } = "";
        public string ClientSecret { get; set; } = "";
    }
    public class StripeCreditCardProcessor
    {
        private readonly string _secretKey;
        private readonly PaymentIntentService _paymentIntentService;
        private readonly CustomerService _customerService;
        /// <summary>
        /// Sent as the PaymentIntent description by SendCreditCardCharge.
        /// </summary>
        public string customer = "";

        public StripeCreditCardProcessor(
            string secretKey,
            string strcustomer)
        {
            customer = strcustomer;
            if (string.IsNullOrWhiteSpace(secretKey))
                throw new ArgumentException("Stripe secret key is required.", nameof(secretKey));

            _secretKey = secretKey;
            // StripeConfiguration.ApiKey is static, so the most recently constructed processor
            // sets the key for all Stripe calls in the process.
            StripeConfiguration.ApiKey = _secretKey;
            _customerService = new CustomerService();
            _paymentIntentService = new PaymentIntentService();
		}

        public bool SendCreditCardCharge(double amount, string publishkey)
        {
            try
            {
                if (amount <= 0)
                    return false;

                // Converts dollars to whole cents, rounding halves away from zero: 12.345 becomes
                // 1234.5 and then 1235.
                long amountInCents = Convert.ToInt64(
                    Math.Round((decimal)amount * 100M, MidpointRounding.AwayFromZero));

                // 1) Create a PaymentIntent
                StripePaymentIntentResult intent = CreatePaymentIntent(amountInCents, "usd", customer);

                // 2) Build URL for the checkout page
                string url =
                    "https://www.checkout.example/stripcharge.html" +
                    "?publishable_key=" + Uri.EscapeDataString(publishkey) +
                    "&clientSecret=" + Uri.EscapeDataString(intent.ClientSecret);

                // 3) Show WPF wrapper window that hosts WebView2 and loads that URL

                StripePopupWindow wnd = new StripePopupWindow(url)
                {
                    Owner = System.Windows.Application.Current.MainWindow
                };

                // Must run on the WPF UI thread because it blocks on a modal window owned by the
                // main window. A false or closed dialog, or a window that does not report
                // PaymentFinished, counts as not paid.
                bool? dialogResult = wnd.ShowDialog();
                if (dialogResult != true || !wnd.PaymentFinished)
                {
                    // user cancelled / closed without completing
                    return false;
                }

                // 4) Ask Stripe for status of the PaymentIntent created above
                string paymentId = intent.PaymentIntentId;
                string returnedId = wnd.ReturnedPaymentIntentId;
                // If the page returned an intent id, it must match the id created here exactly, so
                // a payment for a different intent is not accepted.
                if (!string.IsNullOrWhiteSpace(returnedId) &&
                    !string.Equals(returnedId, paymentId, StringComparison.Ordinal))
                {
                    return false;
                }

                // The status comes from Stripe itself rather than from the window.
                string status = GetPaymentIntentStatus(paymentId);

                // Only "succeeded" means collected
                return string.Equals(status, "succeeded", StringComparison.OrdinalIgnoreCase);
            }
            catch (StripeException)
            {
                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool ChargeCustomerByCustomerId(
            string customerId,
            decimal amount,
            string currency = "usd")
        {
            try
            {
                // A blank customer id, a zero or negative amount, or a customer with no default
                // payment method in its invoice settings all return false without creating an
                // intent.
                if (string.IsNullOrWhiteSpace(customerId))
                    return false;
                if (amount <= 0)
                    return false;

                // 1) Get customer from Stripe
                Customer stripeCustomer = _customerService.Get(customerId);

                // 2) Try to get default payment method from invoice_settings
                string paymentMethodId =
                    stripeCustomer.InvoiceSettings?.DefaultPaymentMethodId;

                // Fail if there is no default method
                if (string.IsNullOrWhiteSpace(paymentMethodId))
                {
                    return false;
                }

                // 3) Build PaymentIntent for off-session payment
                var options = new PaymentIntentCreateOptions
                {
                    Amount = (long)Math.Round(amount * 100m),
                    Currency = currency,
                    Customer = customerId,          // Stripe customer id
                    PaymentMethod = paymentMethodId, // default payment method
                    Confirm = true,       // confirm immediately
                    OffSession = true        // charge without the customer in session
                };

                // The amount above uses Math.Round's default banker's rounding, unlike
                // SendCreditCardCharge: 10.005 becomes 1000.5 and then 1000 cents. The intent is
                // confirmed immediately, so any status other than succeeded returns false.
                PaymentIntent intent = _paymentIntentService.Create(options);

                // 4) Check status
                return intent.Status == "succeeded";
            }
            catch (StripeException)
            {
                return false;
            }
            catch
            {
                return false;
            }
        }

        public StripePaymentIntentResult CreatePaymentIntent(
            long amountInCents,
            string currency,
            string customer)
        {
            // Set again because ApiKey is process-wide and another processor may have changed it
            // since construction.
            StripeConfiguration.ApiKey = _secretKey;

            // The customer string goes into Description only, so the intent is not linked to a
            // Stripe customer. Automatic payment methods let the checkout page offer whatever the
            // account has enabled.
            var options = new PaymentIntentCreateOptions
            {
                Amount = amountInCents,
                Currency = currency,
                Description = customer,

                // Dynamic payment methods: let Stripe show all enabled methods
                AutomaticPaymentMethods = new PaymentIntentAutomaticPaymentMethodsOptions
                {
                    Enabled = true
                }
            };

            var service = new PaymentIntentService();
            PaymentIntent intent = service.Create(options);

            return new StripePaymentIntentResult
            {
                PaymentIntentId = intent.Id,
                ClientSecret    = intent.ClientSecret
            };
        }

        /// <summary>
        /// Retrieves the current status of a PaymentIntent:
        /// e.g. "requires_payment_method", "requires_confirmation",
        /// "requires_action", "processing", "requires_capture",
        /// "canceled", "succeeded".
        /// </summary>
        public string GetPaymentIntentStatus(string paymentIntentId)
        {
            StripeConfiguration.ApiKey = _secretKey;

            var service = new PaymentIntentService();
            PaymentIntent intent = service.Get(paymentIntentId);

            // Returns an empty string when Stripe gives no status, which callers treat as not
            // succeeded.
            return intent.Status ?? "";
        }

        private bool TryParseExpiration(string expiration, out string month, out string year)
        {
            month = "";
            year = "";

            // Accepts one- or two-digit months with two- or four-digit years. Two-digit years are
            // expanded by the invariant calendar, so "7/25" yields month "7" and year "2025", and
            // the month is not zero-padded.
            string[] formats = { "MM/yy", "MM/yyyy", "M/yy", "M/yyyy" };

            if (!DateTime.TryParseExact(expiration, formats,
                CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
            {
                return false;
            }

            month = dt.Month.ToString(CultureInfo.InvariantCulture);
            year = dt.Year.ToString(CultureInfo.InvariantCulture);
            return true;
        }
    }

}
