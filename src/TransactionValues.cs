/*
 * Holds one card transaction: the request fields, the gateway credentials, and the outcome fields
 * (Approved, ResponseMessage, RefNumber) filled in by the gateway calls.
 */
namespace Wpf.Ui.Gallery
{
    public class TransactionValues
    {
        public string PhoneNumber { get; set; }
        /// <summary>
        /// After a successful GetToken, this holds the gateway alias instead of the card number.
        /// </summary>
        public string CardNumber { get; set; }
        public string ExpDate { get; set; }
        public decimal Amount { get; set; }
        public string Name { get; set; }
        public string InvoiceNumber { get; set; }
        public string Zip { get; set; }
        public bool Approved { get; set; }
        public string ResponseMessage { get; set; }
        public string RefNumber { get; set; }
        public string XWebID { get; set; }
        public string AuthKey { get; set; }
        public string TerminalID { get; set; }
    }
}
