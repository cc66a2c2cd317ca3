using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Wpf.Ui.Gallery.ViewModels.Windows;
using Wpf.Ui.Gallery.Views.Windows;

namespace Wpf.Ui.Gallery;

/// <summary>
/// Start: settings into Globals, the PIN login, then the main window. Pages, windows and view
/// models come from the host's service provider.
/// </summary>
public partial class App : Application
{
    private IHost _host;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        _host = new HostBuilder()
            .ConfigureServices(services =>
            {
                services.AddSingleton<INavigationService, NavigationService>();
                services.AddSingleton<Views.Windows.MainWindow>();
                services.AddSingleton<MainWindowViewModel>();
                // One DashboardViewModel for all pages: they share its data collections.
                services.AddSingleton<DashboardViewModel>();
                services.AddSingleton<SettingsViewModel>();
                foreach (Type type in GalleryAssembly.Asssembly.GetTypes())
                {
                    if (type.IsNested || type.IsAbstract || type.Namespace == null)
                        continue;
                    if (type.Namespace.StartsWith("Wpf.Ui.Gallery.ViewModels") && typeof(ObservableObject).IsAssignableFrom(type))
                        services.TryAddSingleton(type);
                    // Pages and windows are made anew each time: edit pages load their record in
                    // the constructor.
                    else if (type.Namespace.StartsWith("Wpf.Ui.Gallery.Views") && typeof(FrameworkElement).IsAssignableFrom(type))
                        services.TryAddTransient(type);
                }
            })
            .Build();

        Settings.Load();

        // Until the main window is shown the program ends only by Shutdown (App.xaml), so closing
        // the login window does not end it.
        new CounterLoginWindow().ShowDialog();
        if (!Globals.Loggedin) // no login then quit
        {
            Shutdown();
            return;
        }

        Views.Windows.MainWindow mainWindow = _host.Services.GetRequiredService<Views.Windows.MainWindow>();
        MainWindow = mainWindow;
        ShutdownMode = ShutdownMode.OnMainWindowClose;
        mainWindow.Show();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        _host?.Dispose();
        base.OnExit(e);
    }
}
