using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Windows;

namespace Wpf.Ui.Gallery.Views.Windows;

/// <summary>
/// The menu on the left and the chosen page beside it. Opens on the home page; the footer logs
/// off and on, or exits.
/// </summary>
public partial class MainWindow : FluentWindow
{
    private readonly DashboardViewModel dashboardViewModel;

    public MainWindowViewModel ViewModel { get; }

    public MainWindow(MainWindowViewModel viewModel, INavigationService navigationService, IServiceProvider serviceProvider)
    {
        ViewModel = viewModel;
        DataContext = this;
        InitializeComponent();
        if (Globals.MaximizeWindow)
            WindowState = WindowState.Maximized;

        navigationView.SetServiceProvider(serviceProvider);
        ((NavigationService)navigationService).SetNavigationControl(navigationView);
        navigationView.ItemInvoked += NavigationView_ItemInvoked;

        // DashboardViewModel shows and hides these entries by the user's permissions.
        Globals.MenuItems = ViewModel.MenuItems;
        dashboardViewModel = serviceProvider.GetRequiredService<DashboardViewModel>();
        dashboardViewModel.SetMenuVisibility();

        // Pages size themselves to the main window, so the first one opens once it is shown.
        Loaded += (sender, e) => navigationService.Navigate(typeof(Pages.DashboardPage));
    }

    /// <summary>
    /// Runs before the item's own page is shown: the chosen route is cleared, Log Off/On asks for
    /// a login (then the home page opens), Exit shuts the program down.
    /// </summary>
    private void NavigationView_ItemInvoked(object sender, NavigationViewItem item)
    {
        // A page chosen from the menu is for all routes; the pages that pick a route set it again.
        Application.Current.Properties["route"] = "";
        if (item.Content as string == "Log Off/On")
        {
            Globals.UserID = "";
            dashboardViewModel.ShowLogin();
        }
        else if (item.Content as string == "Exit")
        {
            ViewModel.logoff();
        }
    }
}
