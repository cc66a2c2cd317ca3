/*
 * Code-behind for the inventory and ticket location page, where each handler passes a fixed
 * definition to a shared Utility helper. Ticket listings, current location, machine and cleaner
 * reports take a date range through the date-in or date-out helper with both flags false. The day,
 * ticket number, slot, name, date and 15, 30 and 60 day location reports call PrintReport with
 * only the definition name.
 */
using Wpf.Ui.Gallery.ControlsLookup;
using Wpf.Ui.Gallery.ViewModels.Pages.Layout;
using Wpf.Ui.Controls;
using System.Windows;

namespace Wpf.Ui.Gallery.Views.Pages
{
    [GalleryPage("Expander control.", SymbolRegular.ExpandUp20)]
    public partial class ReportInventoryPage : INavigableView<ExpanderViewModel>
    {
        public ReportInventoryPage(ExpanderViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }

        public ExpanderViewModel ViewModel { get; }

        private void TicketListInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("TicketListingSummaryByDateIn.xml",false, false);
        }

        private void TicketListOutReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("TicketListingSummaryByDateOut.xml",  false, false);
        }
        private void ReportTicketSummary(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Current location comes as an in and out pair, with a separate definition for each date
        /// helper.
        /// </summary>
        private void CurrentLocationInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("TicketLocationReportByDateIn.xml", false, false);
        }
        private void CurrentLocationOutReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("TicketLocationReportByDateOut.xml", false, false);
        }
        /// <summary>
        /// Reports from here to TicketLocation30Report take no date range; the helper receives only
        /// the definition name.
        /// </summary>
        private void ReportInventorybyDaySummary(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("TicketLocationDayReport.xml");
        }
        private void ReportbyTicketNumberSummary(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("InventorybyTicketNumber.xml");

        }
        private void TicketLocationSlotReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("TicketLocationSlotReport.xml");
        }
        private void TicketLocationNameReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("TicketLocationNameReport.xml");
        }
        private void TicketLocationDateReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("TicketLocationDateReport.xml");
        }
        /// <summary>
        /// The 15, 60 and 30 day handlers differ only in the definition file they name.
        /// </summary>
        private void TicketLocation15Report(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("TicketLocation15DayReport.xml");
        }
        private void TicketLocation60Report(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("TicketLocation60DayReport.xml");
        }
        private void TicketLocation30Report(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("TicketLocation30DayReport.xml");
        }
        /// <summary>
        /// The machine report is date-in only; this page has no date-out counterpart for it.
        /// </summary>
        private void TicketMachineReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("TicketMachineReportByDateIn.xml",  false, false);

        }
        private void TicketCleanerReport(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Cleaner listing by date in; the next handler is its date-out counterpart with the
        /// matching ByDateOut definition.
        /// </summary>
        private void TicketListCleanerInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("TicketCleanerReportByDateIn.xml",false, false);
        }

        private void TicketListCleanerOutReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("TicketCleanerReportByDateOut.xml", false, false);
        }

       
    }
}
