/*
 * Charges a card through the Braintree SDK in two gateway calls. First the card is stored by
 * creating a customer, and then the token of that customer's first card is used in a sale
 * submitted for settlement. The gateway is set up once in the constructor from Globals credentials
 * against the sandbox environment. ProcessPayment turns a gateway message or any exception into a
 * shown message and a false return.
 */
using Braintree;
using System;

namespace Wpf.Ui.Gallery
{
    public class BraintreePayment
    {
        /// <summary>
        /// Set once in the constructor and used by every gateway call in this class.
        /// </summary>
        private readonly BraintreeGateway gateway;
        private string clientToken;

        public BraintreePayment()
        {
            gateway = new BraintreeGateway
            {
                Environment = Braintree.Environment.SANDBOX,
                MerchantId = Globals.MerchantID,
                PublicKey = Globals.PubicKey,
                PrivateKey = Globals.PrivateKey
            };

            // This is a network call made during construction, so creating the object can throw.
            clientToken = GenerateClientToken();
        }

        public bool ProcessPayment(string cardNumber, int expMonth, int expYear, string cvv, decimal amount)
        {
            try
            {
                // A failure here throws into the catch below, so no sale is attempted.
                string nonce = GetPaymentMethodNonce(cardNumber, expMonth, expYear, cvv);

                var request = new TransactionRequest
                {
                    Amount = amount,
                    PaymentMethodToken = nonce,
                    Options = new TransactionOptionsRequest
                    {
                        SubmitForSettlement = true
                    }
                };

                Result<Braintree.Transaction> result = gateway.Transaction.Sale(request);

                // A non-null Message counts as failure, and success depends on it being null.
                if (result.Message != null)
                {
                    Utility.ShowMessage(result.Message);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Utility.ShowAlert("Error processing payment: " + ex.Message);
                return false;
            }
        }

        public string GenerateClientToken()
        {
            return gateway.ClientToken.Generate();
        }

        private string GetPaymentMethodNonce(string cardNumber, int expMonth, int expYear, string cvv)
        {
            // The month is padded to two digits, e.g. 3 becomes "03" while 12 stays "12".
            CustomerRequest customerRequest = new CustomerRequest
            {
                CreditCard = new CreditCardRequest
                {
                    Number = cardNumber,
                    ExpirationMonth = expMonth.ToString().PadLeft(2, '0'),
                    ExpirationYear = expYear.ToString(),
                    CVV = cvv
                }
            };

            // Create the customer
            Result<Customer> result = gateway.Customer.Create(customerRequest);

            if (result.IsSuccess())
            {
                // The request carries exactly one card, so index 0 is that card.
                return result.Target.CreditCards[0].Token;
            }
            else
            {
                // DeepAll collects nested validation errors, and ProcessPayment's catch shows the
                // joined text.
                throw new Exception("Failed to create payment method nonce: " + string.Join(", ", result.Errors.DeepAll()));
            }
        }
    }
}
