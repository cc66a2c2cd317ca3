// Stand-in for the card terminal and card gateway that the payment code calls as GP (a device
// and a billing service that are not rebuilt here). No terminal or gateway is reachable, so every
// payment declines and Globals.paymentresponse says why.
using System.Threading.Tasks;

namespace Wpf.Ui.Gallery
{
    public class GP
    {
        public const string NoGateway = "no card terminal or card gateway is connected to this station";

        public bool ProcessMachinePayment(string description)
        {
            Globals.paymentresponse = description + " declined: " + NoGateway;
            return false;
        }

        public bool ProcessTokenPayment(string description, string token)
        {
            Globals.paymentresponse = description + " declined: " + NoGateway;
            return false;
        }

        /// <summary>No gateway can make the token permanent, so no token is returned.</summary>
        public string GetAuthPermanentToken(string description)
        {
            Globals.paymentresponse = description + " declined: " + NoGateway;
            return "";
        }

        public Task CancelPaymentAsync()
        {
            Globals.paymentresponse = "payment cancelled";
            return Task.CompletedTask;
        }
    }
}
