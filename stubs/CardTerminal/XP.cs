// Stand-in for the second card terminal and card gateway that the payment code calls as XP (a
// device and a billing service that are not rebuilt here). No terminal or gateway is reachable,
// so every payment declines and Globals.paymentresponse says why.
namespace Wpf.Ui.Gallery
{
    public class XP
    {
        public bool ProcessMachinePayment(string description)
        {
            Globals.paymentresponse = description + " declined: " + GP.NoGateway;
            return false;
        }

        public bool ProcessTokenPayment(string description, string token)
        {
            Globals.paymentresponse = description + " declined: " + GP.NoGateway;
            return false;
        }
    }
}
