/*
 * Code-behind for the delivery and route report page, where each handler passes a fixed report
 * definition to a shared Utility helper and does nothing else. Reports without dates use
 * PrintReport, and date-range ticket and hotel billing reports use the date-in or date-out helpers
 * with two false flags. Manifest and hotel G and L reports use the route date-range helper, which
 * takes a single flag.
 */
using Wpf.Ui.Gallery.ControlsLookup;
using Wpf.Ui.Gallery.ViewModels.Pages.Layout;
using Wpf.Ui.Controls;
using System.Windows;

namespace Wpf.Ui.Gallery.Views.Pages
{
    [GalleryPage("Expander control.", SymbolRegular.ExpandUp20)]
    public partial class ReportDeliveryPage : INavigableView<ExpanderViewModel>
    {
        public ReportDeliveryPage(ExpanderViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }

        public ExpanderViewModel ViewModel { get; }

        private void TicketListInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("TicketListingSummaryByDateIn.xml", false, false);
        }

        private void TicketListOutReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("TicketListingSummaryByDateOut.xml", false, false);
        }
        private void ReportTicketSummary(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// ByRouteReport and DeliveryPickupSummary differ only in definition,
        /// CustomerRouteReport.xml here and CustomerAllRouteReport.xml below, and neither takes a
        /// date range.
        /// </summary>
        private void ByRouteReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("CustomerRouteReport.xml");  
        }
        private void DeliveryPickupSummary(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("CustomerAllRouteReport.xml");
        }
        /// <summary>
        /// The in-side all-route report uses the date-in helper, while the out-side one below uses
        /// the route date-range helper with the DeliveryManifestAll definition.
        /// </summary>
        private void allrouteinSummary(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("TicketByRouteByDateIn.xml", false, false);
        }
        private void AllrouteoutSummary(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeRouteReportByDate("DeliveryManifestAll.xml", false);
        }
        /// <summary>
        /// Renders DeliveryManifestAllDetailHotel.xml; the next handler renders
        /// DeliveryManifestAllDetail.xml through the same helper and flag.
        /// </summary>
        private void DeliveryHotelManifestSummary(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeRouteReportByDate("DeliveryManifestAllDetailHotel.xml", false);
            
        }
        private void AllrouteticketoutSummary(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeRouteReportByDate("DeliveryManifestAllDetail.xml", false);
        }
        private void CustomerPickupSummary(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("CustomerForRoutePickupReport.xml");
        }
        /// <summary>
        /// Three hotel billing variants follow: the fb definition and the standard one by date in,
        /// then a separate definition by date out.
        /// </summary>
        private void DeliveryHotelBillingfb(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("HotelBillingReportfbbyDatein.xml", false, false);
        }
        private void DeliveryHotelBilling(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("HotelBillingReportByDateIn.xml", false, false);
        }
        private void DeliveryHotelBillingOut(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("HotelBillingReportByDateOut.xml", false, false);
        }
        private void DeliveryHotelGandLIn(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeRouteReportByDate("HotelGandLReportbyDatein.xml", false);
        }
        /// <summary>
        /// The previous-manifest definition goes through the route helper with its flag false, like
        /// the other manifests.
        /// </summary>
        private void AllrouteoutpreviousSummary(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeRouteReportByDate("DeliveryManifestPreviousAll.xml", false);
        }
    }
}
