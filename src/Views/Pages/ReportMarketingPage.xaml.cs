/*
 * Code-behind for a customer-marketing report page: each handler prints one report by passing a
 * fixed XML definition name to Utility and ignores its sender and event arguments. Apart from the
 * shared TicketList pair, which uses the date-range entry points with two false flags, each
 * customer report handler from Report500Summary on calls PrintReport with only a file name. The
 * injected view model is stored once by the constructor and never changed.
 */
using System.Windows.Controls;

namespace Wpf.Ui.Gallery.Views.Pages;

[ControlsLookup.GalleryPage(
    description: "Expander control.",
    symbol: Controls.SymbolRegular.ListBar24
)]
public partial class ReportMarketingPage : Page, Controls.INavigableView<ViewModels.Pages.Layout.ExpanderViewModel>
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

    void ReportTicketSummary(object sender, System.Windows.RoutedEventArgs e)
    {
    }

    void Report500Summary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("CustomerSales500Report.xml");
    }

    void ReportYTD500Summary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("CustomerYTDSales500Report.xml");
    }

    void ReportLoyaltySummary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("CustomerLoyaltyReport.xml");
    }

    void ReportVIPSummary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("CustomerVIPReport.xml");
    }

    void ReportSalesInfoSummary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("CustomerRankedBySalesReport.xml");
    }

    void ReportnewSummary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("CustomerNewThisWeekReport.xml");
    }

    void Report100TicketsSummary(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("Customer100TicketReport.xml");
    }

    /// <summary>
    /// The four Absent handlers differ only in the definition file they name; none passes the day
    /// count as an argument, so each threshold needs its own definition file.
    /// </summary>
    void ReportAbsent30CustomerAccount(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("CustomerAbsent30Report.xml");
    }

    void ReportAbsent60CustomerAccount(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("CustomerAbsent60Report.xml");
    }

    void ReportAbsent120CustomerAccount(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("CustomerAbsent120Report.xml");
    }

    void ReportAbsent180CustomerAccount(object sender, System.Windows.RoutedEventArgs e)
    {
        Utility.PrintReport("CustomerAbsent180Report.xml");
    }

    /// <summary>
    /// InitializeComponent runs before ViewModel is assigned, so ViewModel is still null while the
    /// page's XAML is loading.
    /// </summary>
    public ReportMarketingPage(ViewModels.Pages.Layout.ExpanderViewModel viewModel)
    {
        InitializeComponent();

        ViewModel = viewModel;
    }

    #endregion Constructor

    #region Property 

    /// <summary>
    /// Get-only auto property, assignable only in the constructor; it is what INavigableView
    /// exposes as the page's view model.
    /// </summary>
    public ViewModels.Pages.Layout.ExpanderViewModel ViewModel
    {
        get;
    }

    #endregion Property

#pragma warning restore CS0108 // Hides inherited member.
}
