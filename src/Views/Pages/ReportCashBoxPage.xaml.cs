/*
 * Code-behind for a page of cash box, ticket and end-of-day report buttons, where each click
 * handler passes a fixed report definition file name to a shared Utility helper and adds no logic
 * of its own. Handlers choose between a date-in range helper, a date-out range helper and a
 * date-out cash box variant that takes an extra "0" argument. Each handler also passes two boolean
 * flags, which are false except in the Direct and Email handlers. The view model arrives through
 * the constructor and is only exposed for navigation.
 */
using Wpf.Ui.Gallery.ControlsLookup;
using Wpf.Ui.Gallery.ViewModels.Pages.Layout;
using Wpf.Ui.Controls;
using System.Windows;

namespace Wpf.Ui.Gallery.Views.Pages
{
    [GalleryPage("Expander control.", SymbolRegular.ExpandUp20)]
    public partial class ReportCashBoxPage : INavigableView<ExpanderViewModel>
    {
        public ReportCashBoxPage(ExpanderViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }

        public ExpanderViewModel ViewModel { get; }

        /// <summary>
        /// Ticket listing summary by date in; TicketListOutReport below is its date-out counterpart
        /// with the matching ByDateOut definition.
        /// </summary>
        private void TicketListInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("TicketListingSummaryByDateIn.xml", false,  false);
        }

        private void TicketListOutReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("TicketListingSummaryByDateOut.xml", false,false);
        }
        private void ReportTicketSummary(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// The in and out history reports use separate definition files, so a layout change to one
        /// does not reach the other.
        /// </summary>
        private void CashboxHistoryInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("CashBoxHistoryReport.xml", false,false);
        }

        private void CashboxHistoryOutReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("CashBoxHistoryReportByDateOut.xml",  false,false);
        }
        private void CashboxPaymentTypeInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("CashBoxPaymentTypeSummaryReportByDateIn.xml",  false,false);
        }

        private void CashboxPaymentTypeOutReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("CashBoxPaymentTypeSummaryReportByDateOut.xml",  false, false);
        }
        /// <summary>
        /// Renders EndOfDayReport.xml through the plain date-out helper, whereas EndofDay1Report
        /// renders the same definition through the cash box variant with the extra "0" argument.
        /// </summary>
        private void CashboxEndofDayOutReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("EndOfDayReport.xml", false,false);
        }
        private void CashboxClassSummaryReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("CashBoxClassReport.xml",  false,false);
        }
        private void CashboxByPaymentSummaryReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("CashBoxPaymentType01SummaryReport.xml", false,false);

        }
        /// <summary>
        /// CashBoxCreditCardReport.xml is also rendered by EndofDay2Report with the same helper and
        /// flags, so both buttons follow any change to that definition.
        /// </summary>
        private void CashboxCreditCardSummaryReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("CashBoxCreditCardReport.xml",  false,false);

        }
        private void CashboxDetailPaymentSummaryReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("CashBoxHistoryReportByType.xml",  false,false);
        }
        /// <summary>
        /// Only this handler and ReportCashdrawerDeleted use the cash box variant of the date-out
        /// helper; the "0" is passed as text, ahead of the two flags.
        /// </summary>
        private void EndofDay1Report(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOutCashBox("EndOfDayReport.xml", "0",false, false);
        }
        private void EndofDay2Report(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("CashBoxCreditCardReport.xml",  false,false);
        }
        /// <summary>
        /// EndofDay3, EndofDay4 and EndofDay5 differ only in the definition they name
        /// (InRangeReport, OutRangeReport and ZOutRangeReport), all through the date-out helper.
        /// </summary>
        private void EndofDay3Report(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("InRangeReport.xml",  false,false);
        }
        private void EndofDay4Report(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("OutRangeReport.xml",  false,false);
        }
        private void EndofDay5Report(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("ZOutRangeReport.xml", false,false);

        }
        /// <summary>
        /// EndofDay6 and EndofDay7 use the date-in helper rather than the date-out one used by the
        /// earlier end-of-day handlers.
        /// </summary>
        private void EndofDay6Report(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("ClassSalesSummaryReport.xml",  false,false);
        }
        private void EndofDay7Report(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("ItemCashSummaryReport.xml",  false,false);
        }
        private void EndofDay8Report(object sender, RoutedEventArgs e)
        {
            // EndofDay8Report and EndofDay8ReportDirect render CashBoxPaymentTypeSummaryReport.xml
            // identically apart from the first flag, which is false here and true in the Direct
            // handler; this is a different definition from the ByDateOut file used by
            // CashboxPaymentTypeOutReport.
            Utility.PrintDateRangeReportByDateOut("CashBoxPaymentTypeSummaryReport.xml",  false,false);
        }
        private void EndofDay8ReportDirect(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("CashBoxPaymentTypeSummaryReport.xml",  true,false);
        }
        /// <summary>
        /// Same call as EndofDay7Report, with the first flag set to true.
        /// </summary>
        private void EndofDay7ReportDirect(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("ItemCashSummaryReport.xml",  true,false);
        }
        /// <summary>
        /// Same definition and date-in helper as EndofDay7Report, with only the second flag set to
        /// true.
        /// </summary>
        private void EndofDay7ReportEmail(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("ItemCashSummaryReport.xml",  false, true);
        }
        /// <summary>
        /// Renders ItemCashSummaryReport.xml by date in, like the EndofDay7 handlers rather than
        /// the EndofDay8 ones, with both flags set to true.
        /// </summary>
        private void EndofDay8ReportEmail(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("ItemCashSummaryReport.xml",  true,true);
        }
        /// <summary>
        /// Uses the cash box date-out variant with "0", like EndofDay1Report, for the deleted cash
        /// drawer definition.
        /// </summary>
        private void ReportCashdrawerDeleted(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOutCashBox("CashdrawerDeletedReport.xml", "0", false, false);

        }
    }
}
