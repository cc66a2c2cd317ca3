/*
 * Code-behind for the hotel report page, where each handler passes a fixed definition to a shared
 * Utility helper. Listings without a date range go through PrintReport. Billing, label, detail and
 * mark reports go through the date-in or date-out helpers with both flags false, and the valet
 * tally goes through PrintDateReportByDate, which takes one flag.
 */
using Wpf.Ui.Gallery.ControlsLookup;
using Wpf.Ui.Gallery.ViewModels.Pages.Layout;
using Wpf.Ui.Controls;
using System.Windows;

namespace Wpf.Ui.Gallery.Views.Pages
{
    [GalleryPage("Expander control.", SymbolRegular.ExpandUp20)]
    public partial class ReportHotelPage : INavigableView<ExpanderViewModel>
    {
        /// <summary>
        /// Unlike the other report pages built on ExpanderViewModel, ViewModel is assigned before
        /// InitializeComponent, so it is already set while the XAML is loaded.
        /// </summary>
        public ReportHotelPage(ExpanderViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public ExpanderViewModel ViewModel { get; }
        private void ReportTicketSummary(object sender, RoutedEventArgs e)
        {

        }
        private void HotelList1InReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("HotelAllRouteReport.xml");
        }
        /// <summary>
        /// HotelList2InReport, HotelList4InReport and HotelList11Report make the identical call on
        /// HotelBillingReportByDateIn.xml, so they produce the same report.
        /// </summary>
        private void HotelList2InReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("HotelBillingReportByDateIn.xml",false, false);
        }
        /// <summary>
        /// HotelList3InReport and HotelList5InReport both render HotelListingReport.xml with no
        /// date range.
        /// </summary>
        private void HotelList3InReport(object sender, RoutedEventArgs e)
        {
           Utility.PrintReport("HotelListingReport.xml");
        }
        private void HotelList4InReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("HotelBillingReportByDateIn.xml",false, false);
        }
        private void HotelList4OutReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("HotelBillingReportByDateOut.xml",false, false);
        }
        private void HotelList5InReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("HotelListingReport.xml");
        }
        private void HotelList6InReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("HotelLabelsReport.xml", false, false);
        }
        private void HotelList6HInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("TicketListingDetailHotelbyDateIn.xml", false, false);
        }
        /// <summary>
        /// Same definition and helper as HotelListByRouteReport below.
        /// </summary>
        private void HotelList10InReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("HotelListingReportByRoute.xml");
        }
        private void HotelList11Report(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("HotelBillingReportByDateIn.xml",  false, false);
        }
        private void HotelList12InReport(object sender, RoutedEventArgs e)
        {

        }
        private void HotelListByRouteReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("HotelListingReportByRoute.xml");
        }
        /// <summary>
        /// The listing by mark uses the date-in helper with both flags false.
        /// </summary>
        private void HotelValetHInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("HotelListingReportByMark.xml", false, false);
        }
        private void HotelPickupInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("HotelAllRoutePickupReport.xml");
        }
        /// <summary>
        /// This is the only handler here that uses PrintDateReportByDate, which receives the
        /// definition and one false flag.
        /// </summary>
        private void HotelTallyReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateReportByDate("HotelValetTallyReport.xml", false);
        }
    }
}
