/*
 * Code-behind for a report page whose handlers each print one item-related report by handing a
 * fixed XML report definition name to Utility, ignoring sender and event arguments. Handlers use
 * three Utility entry points: PrintDateRangeReportByDateIn or PrintDateRangeReportByDateOut, both
 * with two false flags, and PrintReport, which takes only the file name. The page keeps no state
 * beyond the view model it is given.
 */
using System.Windows.Controls;

namespace Wpf.Ui.Gallery.Views.Pages;

[ControlsLookup.GalleryPage(
    description: "Expander control.",
    symbol: Controls.SymbolRegular.ListBar24
)]
public partial class ReportItemPage : Page, Controls.INavigableView<ViewModels.Pages.Layout.ExpanderViewModel>
{
#pragma warning disable CS0108 // Hides inherited member.

    #region Mehods

    /// <summary>
    /// Every Report* page in this folder except ReportWriterPage has an identical
    /// TicketListInReport and TicketListOutReport pair, and each page keeps its own copy, so
    /// editing one copy leaves the others unchanged.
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

    void ItemInReport1(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("SalesSummarybyItemReport.xml", false, false);
    }

    /// <summary>
    /// ItemInReport2 through ItemInReport4 call PrintReport, so unlike the date-range handlers
    /// around them they pass no flags, only the definition name.
    /// </summary>
    void ItemInReport2(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("DCItemReport.xml");
    }

    void ItemInReport3(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("SubDCItemReport.xml");
    }

    void ItemInReport4(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("UpchargeReport.xml");
    }

    void ItemInReport5(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("SalesSummarybyItemUpchargeDReport.xml", false, false);
    }

    void ItemInReport6(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("SalesSummarybyItemUpchargeAllReport.xml", false, false);
    }

    void ItemInReport7(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("SalesPromseSummarybyItemReport.xml", false, false);
    }

    public ReportItemPage(ViewModels.Pages.Layout.ExpanderViewModel viewModel)
    {
        InitializeComponent();

        ViewModel = viewModel;
    }

    #endregion Constructor

    #region Property 

    public ViewModels.Pages.Layout.ExpanderViewModel ViewModel
    {
        get;
    }

    #endregion Property

#pragma warning restore CS0108 // Hides inherited member.
}
