/*
 * Holds the settings page state: app version, current theme and navigation pane style. On the
 * first navigation to the page it reads the theme and version and subscribes to theme changes.
 * Each theme change is written to the INI file. Setting CurrentApplicationTheme applies the theme,
 * and setting the pane style passes it on to the navigation service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.Helpers;
using Wpf.Ui.Gallery.Services.Contracts;


namespace Wpf.Ui.Gallery.ViewModels.Pages;

public sealed partial class SettingsViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// Guards InitializeViewModel so the theme handler is subscribed once, not on every visit.
    /// </summary>
    private bool _isInitialized = false;
    private readonly INavigationService _navigationService;

    [ObservableProperty]
    private string _appVersion = string.Empty;

    [ObservableProperty]
    private ApplicationTheme _currentApplicationTheme = ApplicationTheme.Unknown;

    [ObservableProperty]
    private NavigationViewPaneDisplayMode _currentApplicationNavigationStyle = NavigationViewPaneDisplayMode.Left;
    private IniFile MyIni;

    public void OnCardClick(string parameter)
    {
		Globals.currentwindow = parameter; // save this to globals as last window
		Type? pageType = NameToPageTypeConverter.Convert(parameter);

        if (pageType == null)
        {
            return;
        }

        _navigationService.Navigate(pageType);

    }
    public SettingsViewModel(INavigationService navigationService)
    {
		MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
		_navigationService = navigationService;
    }

    /// <inheritdoc />
    public void OnNavigatedTo()
    {
        if (!_isInitialized)
            InitializeViewModel();
    }

    /// <inheritdoc />
    public void OnNavigatedFrom() { }

    private void InitializeViewModel()
    {
        CurrentApplicationTheme = ApplicationThemeManager.GetAppTheme();
        AppVersion = $"{GetAssemblyVersion()}";

		ApplicationThemeManager.Changed += OnThemeChanged;

		_isInitialized = true;
    }

    private void OnThemeChanged(ApplicationTheme currentApplicationTheme, System.Windows.Media.Color systemAccent)
    {

		// Saved before the equality check, so every theme change is persisted.
		MyIni.SetValue("DEFAULT", "THEME", currentApplicationTheme.ToString());
		MyIni.Save();

		// When the change came from this property's own hook through Apply, the value already
		// matches, and returning here avoids applying the theme again.
		if (CurrentApplicationTheme == currentApplicationTheme)
            return;

        CurrentApplicationTheme = currentApplicationTheme;
    }

    private string? GetAssemblyVersion()
    {
        // A missing version yields an empty string.
        return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString()
            ?? string.Empty;
    }

    partial void OnCurrentApplicationThemeChanged(ApplicationTheme oldValue, ApplicationTheme newValue)
    {
		ApplicationThemeManager.Apply(newValue);
	}

    partial void OnCurrentApplicationNavigationStyleChanged(NavigationViewPaneDisplayMode oldValue, NavigationViewPaneDisplayMode newValue)
    {
        _navigationService.SetPaneDisplayMode(newValue);
    }
}
