/*
 * Code-behind for a sales-summary report page; each handler prints one report by passing a fixed
 * XML definition name to Utility with both flags false. Most use the DateIn range method, with
 * DateOut used only by TicketListOutReport and ReportClassCashboxSummary, so which date method a
 * report uses is fixed here per handler.
 */
using System.Windows.Controls;

namespace Wpf.Ui.Gallery.Views.Pages;

[ControlsLookup.GalleryPage(
    description: "Expander control.",
    symbol: Controls.SymbolRegular.ListBar24
)]
public partial class ReportSalesSummaryPage : Page, Controls.INavigableView<ViewModels.Pages.Layout.ExpanderViewModel>
{
#pragma warning disable CS0108 // Hides inherited member.

    #region Mehods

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

    void SalesSummaryClassProductionReport(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("ClassProductionCostSummaryReport.xml", false, false);
    }

    /// <summary>
    /// Prints the same definition, with the same arguments, as TicketProductionbyDayInReport on
    /// ReportPage.
    /// </summary>
    void ReportClassSalesSummary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("ClassSalesSummaryReport.xml", false, false);
    }

    void ReportClassCashboxSummary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateOut("CashboxClassReport.xml", false, false);
    }

    void ReportCashbox4Summary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("ClassSalesSummaryPickedUpReport.xml", false, false);
    }

    /// <summary>
    /// The monthly, weekly and daily handlers print three Yearly definitions that differ only in
    /// the grouping word in their names, and all go through DateIn.
    /// </summary>
    void ReportMonthlySummary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("YearlybyMonthReport.xml", false, false);
    }

    void ReportWeeklySummary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("YearlybyWeekReport.xml", false, false);
    }

    void ReportdailySummary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintDateRangeReportByDateIn("YearlybyDailyReport.xml", false, false);
    }

    /// <summary>
    /// ViewModel is assigned after InitializeComponent, so it is null while the XAML loads.
    /// </summary>
    public ReportSalesSummaryPage(ViewModels.Pages.Layout.ExpanderViewModel viewModel)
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
