// Stand-in for the Braintree SDK (a payment gateway; the package is not served here). Only the
// members the program calls. No gateway is reachable from it: every request fails and says so.
using System.Collections.Generic;

namespace Braintree
{
    public enum Environment { SANDBOX }

    public class Transaction { }

    public class CreditCard
    {
        public string Token { get; set; }
    }

    public class Customer
    {
        public List<CreditCard> CreditCards { get; } = new List<CreditCard>();
    }

    public class TransactionOptionsRequest
    {
        public bool? SubmitForSettlement { get; set; }
    }

    public class TransactionRequest
    {
        public decimal Amount { get; set; }
        public string PaymentMethodToken { get; set; }
        public TransactionOptionsRequest Options { get; set; }
    }

    public class CreditCardRequest
    {
        public string Number { get; set; }
        public string ExpirationMonth { get; set; }
        public string ExpirationYear { get; set; }
        public string CVV { get; set; }
    }

    public class CustomerRequest
    {
        public CreditCardRequest CreditCard { get; set; }
    }

    public class ValidationErrors
    {
        private readonly List<string> errors;

        public ValidationErrors(params string[] messages)
        {
            errors = new List<string>(messages);
        }

        public List<string> DeepAll() => errors;
    }

    public class Result<T>
    {
        public Result(string message)
        {
            Message = message;
            Errors = new ValidationErrors(message);
        }

        public string Message { get; }
        public T Target { get; }
        public ValidationErrors Errors { get; }
        public bool IsSuccess() => Message == null;
    }

    public class TransactionGateway
    {
        /// <summary>
        /// Sale always returns a failed result carrying the Unreachable message, and Target stays
        /// null, unlike the SDK, which sends the request to the gateway.
        /// </summary>
        public Result<Transaction> Sale(TransactionRequest request) => new Result<Transaction>(BraintreeGateway.Unreachable);
    }

    public class CustomerGateway
    {
        public Result<Customer> Create(CustomerRequest request) => new Result<Customer>(BraintreeGateway.Unreachable);
    }

    public class ClientTokenGateway
    {
        /// <summary>
        /// This stub throws, where the SDK asks the gateway for a client token and returns it.
        /// </summary>
        public string Generate() => throw new System.InvalidOperationException(BraintreeGateway.Unreachable);
    }

    public class BraintreeGateway
    {
        public const string Unreachable = "no Braintree gateway is reachable from this station";

        public Environment Environment { get; set; }
        public string MerchantId { get; set; }
        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }
        public TransactionGateway Transaction { get; } = new TransactionGateway();
        public ClientTokenGateway ClientToken { get; } = new ClientTokenGateway();
        public CustomerGateway Customer { get; } = new CustomerGateway();
    }
}
