// Stand-in for the WPF-UI navigation service and theme manager (namespaces Wpf.Ui, Wpf.Ui.Appearance).
using System.Windows;
using System.Windows.Media;
using Wpf.Ui.Controls;

namespace Wpf.Ui
{
    public interface INavigationService
    {
        bool Navigate(Type pageType);
        bool GoBack();
        void SetPaneDisplayMode(NavigationViewPaneDisplayMode paneDisplayMode);
    }

    /// <summary>Navigates the NavigationView given by SetNavigationControl.</summary>
    public class NavigationService : INavigationService
    {
        private NavigationView navigationView;

        public void SetNavigationControl(NavigationView navigation) => navigationView = navigation;

        public bool Navigate(Type pageType) => navigationView.Navigate(pageType);

        public bool GoBack() => navigationView.GoBack();

        public void SetPaneDisplayMode(NavigationViewPaneDisplayMode paneDisplayMode) => navigationView.PaneDisplayMode = paneDisplayMode;
    }
}

namespace Wpf.Ui.Appearance
{
    public enum ApplicationTheme { Unknown, Dark, Light, HighContrast }

    public delegate void ThemeChangedEvent(ApplicationTheme currentApplicationTheme, Color systemAccent);

    /// <summary>Marker type: the program imports it with <c>using static</c> only.</summary>
    public static class SystemThemeWatcher { }

    /// <summary>
    /// Keeps the application theme and sets the theme brushes that the pages name as dynamic
    /// resources.
    /// </summary>
    public static class ApplicationThemeManager
    {
        private static ApplicationTheme current = ApplicationTheme.Light;

        public static event ThemeChangedEvent Changed;

        public static ApplicationTheme GetAppTheme() => current;

        /// <summary>
        /// This stub sets only three brushes and ignores backgroundEffect, updateAccent and
        /// forceBackground, unlike WPF-UI, which swaps whole theme dictionaries and applies the
        /// backdrop and accent.
        /// </summary>
        public static void Apply(ApplicationTheme applicationTheme, WindowBackdropType backgroundEffect = WindowBackdropType.Mica, bool updateAccent = true, bool forceBackground = false)
        {
            current = applicationTheme == ApplicationTheme.Unknown ? ApplicationTheme.Light : applicationTheme;
            bool dark = current != ApplicationTheme.Light;
            if (Application.Current != null)
            {
                ResourceDictionary resources = Application.Current.Resources;
                resources["ControlFillColorDefaultBrush"] = new SolidColorBrush(dark ? Color.FromRgb(0x2D, 0x2D, 0x2D) : Color.FromRgb(0xFB, 0xFB, 0xFB));
                resources["ControlElevationBorderBrush"] = new SolidColorBrush(dark ? Color.FromRgb(0x40, 0x40, 0x40) : Color.FromRgb(0xE5, 0xE5, 0xE5));
                resources["TextFillColorPrimaryBrush"] = dark ? Brushes.White : Brushes.Black;
            }
            Changed?.Invoke(current, SystemColors.HighlightColor);
        }
    }
}
