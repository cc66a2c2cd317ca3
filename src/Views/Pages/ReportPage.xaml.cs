/*
 * Code-behind for the main ticket report page: most handlers come in In/Out pairs that print the
 * same kind of report from two XML definitions, one through Utility.PrintDateRangeReportByDateIn
 * and one through PrintDateRangeReportByDateOut, with both flags false in every call. A few
 * handlers break the pattern: TicketProductionbyDayInReport and TicketbyExitReport have no Out
 * twin, and ReportTicketDeleted goes through a cash-box variant. Handlers share no state; each
 * call hands one file name string to Utility, so renaming a definition file means changing the
 * string here too.
 */
using System.Windows.Controls;

namespace Wpf.Ui.Gallery.Views.Pages;

[ControlsLookup.GalleryPage(
    description: "Expander control.",
    symbol: Controls.SymbolRegular.ListBar24
)]
public partial class ReportPage : Page, Controls.INavigableView<ViewModels.Pages.Layout.ExpanderViewModel>
{
#pragma warning disable CS0108 // Hides inherited member.

    #region Mehods

    /// <summary>
    /// Identical to the TicketListInReport/TicketListOutReport pair on the other Report* pages;
    /// this page has its own copy.
    /// </summary>
    void TicketListInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("TicketListingSummaryByDateIn.xml", false, false);
    }

    void TicketListOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("TicketListingSummaryByDateOut.xml", false, false);
    }

    #endregion Mehods

    #region Constructor

    void ReportTicketSummary(object sender, System.Windows.RoutedEventArgs e)
    {
    }

    /// <summary>
    /// For most pairs the In handler names a definition ending in DateIn or Datein and its Out twin
    /// names the matching DateOut file; for example TicketSummarybyDateIn.xml pairs with
    /// TicketSummarybyDateOut.xml.
    /// </summary>
    void TicketSummaryInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("TicketSummarybyDateIn.xml", false, false);
    }

    void TicketSummaryOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("TicketSummarybyDateOut.xml", false, false);
    }

    void TicketSummarybyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("TicketSummarybyDayByDateIn.xml", false, false);
    }

    void TicketSummarybyDayOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("TicketSummarybyDayByDateOut.xml", false, false);
    }

    /// <summary>
    /// Picked-up summary by day, kept separate from the payment summaries at
    /// TicketPickedUpSummaryPaybyDayInReport, which name a different definition file.
    /// </summary>
    void TicketPickedUpSummarybyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("TicketPickedUpSummarybyDaybyDatein.xml", false, false);
    }

    void TicketPickedUpSummarybyDayOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("TicketPickedUpSummarybyDaybyDateOut.xml", false, false);
    }

    void TicketDetailbyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("TicketListingDetailbyDatein.xml", false, false);
    }

    void TicketDetailbyDayOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("TicketListingDetailbyDateOut.xml", false, false);
    }

    /// <summary>
    /// The status reports from here to TicketVoidedbyDayOutReport follow one scheme: the status
    /// name, then TicketStatusReportbyDatein.xml for In or TicketStatusReportbyDateOut.xml for Out,
    /// with the status being InProcess, PickedUp, Ready or Voided.
    /// </summary>
    void TicketInprocessInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("InProcessTicketStatusReportbyDatein.xml", false, false);
    }

    void TicketInprocessOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("InProcessTicketStatusReportbyDateOut.xml", false, false);
    }

    void TicketPickupInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("PickedUpTicketStatusReportbyDatein.xml", false, false);
    }

    void TicketPickupOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("PickedUpTicketStatusReportbyDateOut.xml", false, false);
    }

    void TicketReadybyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("ReadyTicketStatusReportbyDatein.xml", false, false);
    }

    void TicketReadybyDayOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("ReadyTicketStatusReportbyDateOut.xml", false, false);
    }

    void TicketVoidedbyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("VoidedTicketStatusReportbyDatein.xml", false, false);
    }

    void TicketVoidedbyDayOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("VoidedTicketStatusReportbyDateOut.xml", false, false);
    }

    void TicketQuickbyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("QuickTicketReportbyDatein.xml", false, false);
    }

    void TicketQuickbyDayOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("QuickTicketReportbyDateOut.xml", false, false);
    }

    /// <summary>
    /// User and route breakdowns: as in the other pairs, the In or Out suffix of the handler only
    /// selects which Utility date-range method receives the file.
    /// </summary>
    void TicketbyUserInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("TicketByUserAllbyDatein.xml", false, false);
    }

    void TicketbyUserOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("TicketByUserAllbyDateOut.xml", false, false);
    }

    void TicketbyRouteInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("TicketByRoutebyDatein.xml", false, false);
    }

    void TicketbyRouteOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("TicketByRoutebyDateOut.xml", false, false);
    }

    void TicketEnvironmentalbyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("TicketEnvReportbyDatein.xml", false, false);
    }

    void TicketEnvironmentalbyDayOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("TicketEnvReportbyDateOut.xml", false, false);
    }

    /// <summary>
    /// Edited-ticket pair, built like the others: only the Utility method and the file suffix
    /// differ between In and Out.
    /// </summary>
    void TicketEditedbyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("EditTicketReportbyDatein.xml", false, false);
    }

    void TicketEditedbyDayOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("EditTicketReportbyDateOut.xml", false, false);
    }

    void TicketSalesChartbyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("SalesChartbyDatein.xml", false, false);
    }

    void TicketSalesChartbyDayOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("SalesChartbyDateOut.xml", false, false);
    }

    /// <summary>
    /// This one has no Out twin, and it prints ClassSalesSummaryReport.xml, the same definition
    /// ReportSalesSummaryPage.ReportClassSalesSummary prints with identical arguments, so edits to
    /// that file change both reports.
    /// </summary>
    void TicketProductionbyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("ClassSalesSummaryReport.xml", false, false);
    }

    /// <summary>
    /// The user-level listings from here through the laundry summaries all name files containing
    /// User and ending in byDateIn or byDateOut, covering picked-up listings, new tickets, payment
    /// detail, payment summary and processed laundry.
    /// </summary>
    void TicketListbyUserInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("PickedupTicketListingDetailUserbyDateIn.xml", false, false);
    }

    void TicketListbyUserOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("PickedupTicketListingDetailUserbyDateOut.xml", false, false);
    }

    void TicketNewTicketInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("NewTicketListingDetailUserbyDateIn.xml", false, false);
    }

    void TicketNewTicketOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("NewTicketListingDetailUserbyDateOut.xml", false, false);
    }

    void TicketPickkupDetailbyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("PickedupTicketPaymentDetailUserbyDateIn.xml", false, false);
    }

    void TicketPickkupDetailbyDayOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("PickedupTicketPaymentDetailUserbyDateOut.xml", false, false);
    }

    void TicketPickedUpSummaryPaybyDayInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("PickedupTicketPaymentSummaryUserbyDateIn.xml", false, false);
    }

    void TicketPickedUpSummaryPaybyDayOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("PickedupTicketPaymentSummaryUserbyDateOut.xml", false, false);
    }

    /// <summary>
    /// The laundry-processed detail and summary pairs each use their own definition files, so a
    /// change to the detail definitions leaves the summary reports untouched.
    /// </summary>
    void TicketLaundryProcessedbyUserInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("ProcessedTicketListingDetailUserLaundrybyDateIn.xml", false, false);
    }

    void TicketLaundryProcessedbyUserOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("ProcessedTicketListingDetailUserLaundrybyDateOut.xml", false, false);
    }

    void TicketLaundryProcessedSummarybyUserInReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("ProcessedTicketListingSummaryUserLaundrybyDateIn.xml", false, false);
    }

    void TicketLaundryProcessedSummarybyUserOutReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("ProcessedTicketListingSummaryUserLaundrybyDateOut.xml", false, false);
    }

    void TicketPickedupdetaillaundryInReport(object sender, System.Windows.RoutedEventArgs e)
    {
    }

    void TicketPickedupdetaillaundryoutReport(object sender, System.Windows.RoutedEventArgs e)
    {
    }

    /// <summary>
    /// The one handler on this page that calls PrintDateRangeReportByDateOutCashBox; it supplies an
    /// extra string argument, "0", between the file name and the two false flags.
    /// </summary>
    void ReportTicketDeleted(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOutCashBox("TicketDeletedReport.xml", "0", false, false);
    }

    /// <summary>
    /// In-only: PickupExitDateIn.xml has no DateOut counterpart named anywhere on this page.
    /// </summary>
    void TicketbyExitReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("PickupExitDateIn.xml", false, false);
    }

    /// <summary>
    /// Only InitializeComponent and the view model assignment run here; no report is printed until
    /// a handler fires.
    /// </summary>
    public ReportPage(ViewModels.Pages.Layout.ExpanderViewModel viewModel)
    {
        InitializeComponent();

        ViewModel = viewModel;
    }

    #endregion Constructor

    #region Property 

    /// <summary>
    /// Set once in the constructor and read through INavigableView; none of the handlers touch it.
    /// </summary>
    public ViewModels.Pages.Layout.ExpanderViewModel ViewModel
    {
        get;
    }

    #endregion Property

#pragma warning restore CS0108 // Hides inherited member.
}
