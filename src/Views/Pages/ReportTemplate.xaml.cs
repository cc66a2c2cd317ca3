/*
 * Code-behind with no page-specific reports: just the TicketList In/Out pair found on each Report*
 * page, a constructor that loads the XAML and then stores the view model, and the get-only
 * ViewModel required by INavigableView.
 */
using System.Windows.Controls;

namespace Wpf.Ui.Gallery.Views.Pages;

[ControlsLookup.GalleryPage(
    description: "Expander control.",
    symbol: Controls.SymbolRegular.ListBar24
)]
public partial class ReportTemplate : Page, Controls.INavigableView<ViewModels.Pages.Layout.ExpanderViewModel>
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

    /// <summary>
    /// The same constructor shape as the other Report* pages: XAML first, view model second.
    /// </summary>
    public ReportTemplate(ViewModels.Pages.Layout.ExpanderViewModel viewModel)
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
