/*
 * Constructing this page stores the dashboard view model, loads its XAML, then launches an
 * external report program through the shell.
 */
using System.Timers;
using System.Windows.Controls;
using System.Diagnostics;
using Wpf.Ui.Gallery.ViewModels.Pages;
namespace Wpf.Ui.Gallery.Views.Pages;

/// <summary>
/// ReportWriter
/// </summary>
public partial class ReportWriterPage : Page, Controls.INavigableView<DashboardViewModel>
{
    #region Constructor

    public static System.Timers.Timer? timer;

    public ViewModels.Pages.DashboardViewModel ViewModel
    {
        get;
    }

    public ReportWriterPage(ViewModels.Pages.DashboardViewModel viewModel)
    {
        ViewModel = viewModel;
        InitializeComponent();

        // Start the reporter
        Process foo = new Process();
        // With UseShellExecute true, WorkingDirectory is also where FileName is looked up; if the
        // program cannot be found, Start throws out of this constructor.
        foo.StartInfo.UseShellExecute = true;
        foo.StartInfo.WorkingDirectory ="C:\\Follow2\\OpenReport";
        foo.StartInfo.FileName = "OpenRpt.exe";

        foo.Start();
    }

    #endregion Constructor
}
