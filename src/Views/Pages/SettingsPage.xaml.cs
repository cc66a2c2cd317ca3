/*
 * Code-behind for a settings page that loads user choices from an INI file into its controls and
 * writes each change straight back. The constructor reads the background color, the check-box
 * flags and a time-card program path into the controls. Each event handler then pushes one
 * control's new value to a shared `Globals` field and/or the INI key, and saves the file at once.
 * The theme selector also applies the chosen theme through `ApplicationThemeManager`. The color
 * handler and the constructor share one index order (0 Black through 7 DarkGray), which must be
 * kept in step.
 */
using Wpf.Ui.Appearance;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Page for the application settings
    /// </summary>
    /// 
    public partial class SettingsPage : INavigableView<SettingsViewModel>
    {
        /// <summary>
        /// INI store behind every setting on the page; each handler writes one key and calls `Save`
        /// right away, so a change persists per click rather than on leaving the page.
        /// </summary>
        private IniFile MyIni;
        public SettingsViewModel ViewModel { get; }

        public SettingsPage(SettingsViewModel viewModel)
        {
            ViewModel = viewModel;
            // Bindings in the XAML resolve against the page itself, so `ViewModel` is reached as a
            // property path.
            DataContext = this;
            Globals.currentwindow = "SettingPage";
            InitializeComponent();
            // Assigned only after `InitializeComponent`, so selection events raised while the XAML
            // loads find `MyIni` still null.
            MyIni = new IniFile(@"c:\\follow2\follow2.ini");


            // The combo's current text is the fallback when BACKGROUND is missing. The value is
            // re-read for each comparison, and the names must match those `SaveColor` writes, e.g.
            // "BROWN" selects index 3.
            if (MyIni.GetValue("DEFAULT", "BACKGROUND", COLOR.Text) == "BLACK")
            {
                COLOR.SelectedIndex = 0;
            }
            else if (MyIni.GetValue("DEFAULT", "BACKGROUND", COLOR.Text) == "NAVY")
            {
                COLOR.SelectedIndex = 1;
            }
            else if (MyIni.GetValue("DEFAULT", "BACKGROUND", COLOR.Text) == "GREEN")
            {
                COLOR.SelectedIndex = 2;
            }
            else if (MyIni.GetValue("DEFAULT", "BACKGROUND", COLOR.Text) == "BROWN")
            {
                COLOR.SelectedIndex = 3;
            }
            else if (MyIni.GetValue("DEFAULT", "BACKGROUND", COLOR.Text) == "MAGENTA")
            {
                COLOR.SelectedIndex = 4;
            }
            else if (MyIni.GetValue("DEFAULT", "BACKGROUND", COLOR.Text) == "GRAY")
            {
                COLOR.SelectedIndex = 5;
            }
            else if (MyIni.GetValue("DEFAULT", "BACKGROUND", COLOR.Text) == "BLUE")
            {
                COLOR.SelectedIndex = 6;
            }
            else if (MyIni.GetValue("DEFAULT", "BACKGROUND", COLOR.Text) == "DARKGRAY")
            {
                COLOR.SelectedIndex = 7;
            }
            else
            {
                // An unrecognized or absent name falls back to Black, matching the `SaveColor`
                // default.
                COLOR.SelectedIndex = 0;
            }
            // Each flag defaults to false when its key is missing. The sections differ (AR,
            // DEFAULT, DATABASE), so a key must be read from the same section its handler writes.
            ApplyPayment.IsChecked = MyIni.GetBooleanValue("AR", "APPLYPAYMENT", false);
            TransactionLogin.IsChecked = MyIni.GetBooleanValue("DEFAULT", "LOGINONCEONLY", false);
            MaximizeWindow.IsChecked = MyIni.GetBooleanValue("DEFAULT", "MAXIMIZE", false);
            ApplyTransfer.IsChecked = MyIni.GetBooleanValue("DEFAULT", "ApplyTransfer", false);
           Replicate.IsChecked = MyIni.GetBooleanValue("DATABASE", "REPLICATE", false);
            // A default executable path is used when no TIMECARD key exists.
            TIMECARD.Text = MyIni.GetValue("DEFAULT", "TIMECARD", @"C:\Ellebex\TCSimplified\TCSimplified2Core.exe");
        }


        private void Click_Transaction(object sender, RoutedEventArgs e)
        {
            // The cast requires `IsChecked` to be true or false. The global takes effect in memory
            // now, and the INI keeps it for later runs.
            Globals.TransactionLogin = (bool)TransactionLogin.IsChecked;
            MyIni.SetBooleanValue("DEFAULT", "LOGINONCEONLY", (bool)TransactionLogin.IsChecked);
            MyIni.Save();
        }
        private void Click_Maximize(object sender, RoutedEventArgs e)
        {
            Globals.MaximizeWindow = (bool)MaximizeWindow.IsChecked;
            MyIni.SetBooleanValue("DEFAULT", "MAXIMIZE", Globals.MaximizeWindow);
            MyIni.Save();
            // The main window's state is changed immediately, so the setting is visible without a
            // restart.
            if (Globals.MaximizeWindow)
                Application.Current.MainWindow.WindowState = System.Windows.WindowState.Maximized;
            else
                Application.Current.MainWindow.WindowState = System.Windows.WindowState.Normal;
        }
        private void Click_ARPreProcess(object sender, RoutedEventArgs e)
        {
        }

        private void ButtonToSelect(object sender, System.Windows.Controls.SelectionChangedEventArgs e)

        {


            // 0=Light 1=Dark 2=HighContrast
            if (MyIni != null)
            {
                // Falls back to 1 (Dark) only when the sender is not a `Selector`. A
                // `SelectedIndex` of -1, meaning no selection, reaches the final `else` and is
                // stored as Dark.
                Globals.iTheme = (sender as System.Windows.Controls.Primitives.Selector)?.SelectedIndex ?? 1;
                if (Globals.iTheme == 0)
                {
                    MyIni.SetValue("DEFAULT", "THEME", "Light");
                    MyIni.Save();
                }
                else if (Globals.iTheme == 1)
                {
                    MyIni.SetValue("DEFAULT", "THEME", "Dark");
                    MyIni.Save();
                }
                else if (Globals.iTheme == 2)
                {
                    MyIni.SetValue("DEFAULT", "THEME", "HighContrast");
                    MyIni.Save();
                }
                else
                {
                    MyIni.SetValue("DEFAULT", "THEME", "Dark");
                    MyIni.Save();

                }
                // Apply le theme
                ApplicationTheme newTheme = ApplicationTheme.Unknown;
                // The theme is read back from the INI and compared case-insensitively via
                // `ToLower`. If no name matches, `newTheme` stays `Unknown`.
                if (MyIni.GetValue("DEFAULT", "THEME", "").ToLower() == ("light"))
                {
                    newTheme = ApplicationTheme.Light;
                }
                else if (MyIni.GetValue("DEFAULT", "THEME", "").ToLower() == ("dark"))
                {
                    newTheme = ApplicationTheme.Dark;
                }
                else if (MyIni.GetValue("DEFAULT", "THEME", "").ToLower() == ("highcontrast"))
                {
                    newTheme = ApplicationTheme.HighContrast;
                }
                // Applies the theme with the Mica backdrop to the running application.
                ApplicationThemeManager.Apply(newTheme, WindowBackdropType.Mica, true, false);
                newTheme = ApplicationThemeManager.GetAppTheme();

            }
        }
        #region Private static screen settings

        private void Click_Replicate(object sender, RoutedEventArgs e)
        {
            // Mirrors the check box into `Globals.Replicate` and stores it under the DATABASE
            // section.
            Globals.Replicate = (bool)Replicate.IsChecked;
            MyIni.SetBooleanValue("DATABASE", "REPLICATE", Globals.Replicate);
            MyIni.Save();
        }

        private void Click_applypayments(object sender, RoutedEventArgs e)

        {
            // Stored under the AR section, the same section the constructor reads APPLYPAYMENT
            // from.
            Globals.ApplyPayment = (bool)ApplyPayment.IsChecked;
            MyIni.SetBooleanValue("AR", "APPLYPAYMENT", Globals.ApplyPayment);
            MyIni.Save();
        }

        private void RunTheme(object sender, RoutedEventArgs e)
        {
            // explorer.exe with the `ms-settings:themes` URI opens the Windows Settings themes
            // page. `Close` frees the `Process` object's resources without waiting for or ending
            // the launched process.
            using (var myProcess = new System.Diagnostics.Process())
            {
                myProcess.StartInfo.FileName = "explorer.exe";
                myProcess.StartInfo.Arguments = "ms-settings:themes";
                myProcess.Start();
                myProcess.Close();
            }
        }
        private void TimeCardlEvent(object sender, TextChangedEventArgs e)
        {
            // Runs on every text change, so each keystroke rewrites and saves the file, and the
            // stored path always equals the box's current text.
            MyIni.SetValue("DEFAULT", "TIMECARD", TIMECARD.Text);
            MyIni.Save();
        }

        private void SaveColor(object sender, SelectionChangedEventArgs e)
        {
            // Each index sets both a brush in `Globals.PageBackgroundBrush` and the name the
            // constructor matches. The brush can differ from the name, e.g. index 2 stores "GREEN"
            // but uses `DarkOliveGreen`, and index 5 stores "GRAY" but uses `DarkSlateGray`.
            if (COLOR.SelectedIndex == 0)
            {
                Globals.PageBackgroundBrush = System.Windows.Media.Brushes.Black;
                MyIni.SetValue("DEFAULT", "BACKGROUND", "BLACK");
                MyIni.Save();
            }
            else
            {
                if (COLOR.SelectedIndex == 1)
                {
                    Globals.PageBackgroundBrush = System.Windows.Media.Brushes.Navy;
                    MyIni.SetValue("DEFAULT", "BACKGROUND", "NAVY");
                    MyIni.Save();
                }

                else
                {
                    if (COLOR.SelectedIndex == 2)
                    {
                        Globals.PageBackgroundBrush = System.Windows.Media.Brushes.DarkOliveGreen;
                        MyIni.SetValue("DEFAULT", "BACKGROUND", "GREEN");
                        MyIni.Save();
                    }
                    else
                    {
                        if (COLOR.SelectedIndex == 3)
                        {
                            Globals.PageBackgroundBrush = System.Windows.Media.Brushes.Chocolate;
                            MyIni.SetValue("DEFAULT", "BACKGROUND", "BROWN");
                            MyIni.Save();
                        }
                        else
                        {
                            if (COLOR.SelectedIndex == 4)
                            {
                                Globals.PageBackgroundBrush = System.Windows.Media.Brushes.DarkMagenta;
                                MyIni.SetValue("DEFAULT", "BACKGROUND", "MAGENTA");
                                MyIni.Save();
                            }
                            else
                            {
                                if (COLOR.SelectedIndex == 5)
                                {
                                    Globals.PageBackgroundBrush = System.Windows.Media.Brushes.DarkSlateGray;
                                    MyIni.SetValue("DEFAULT", "BACKGROUND", "GRAY");
                                    MyIni.Save();
                                }
                                else
                                {
                                    if (COLOR.SelectedIndex == 6)
                                    {
                                        Globals.PageBackgroundBrush = System.Windows.Media.Brushes.DarkSlateBlue;
                                        MyIni.SetValue("DEFAULT", "BACKGROUND", "BLUE");
                                        MyIni.Save();
                                    }
                                    else
                                    {
                                        if (COLOR.SelectedIndex == 7)
                                        {
                                            Globals.PageBackgroundBrush = System.Windows.Media.Brushes.DarkGray;
                                            MyIni.SetValue("DEFAULT", "BACKGROUND", "DARKGRAY");
                                            MyIni.Save();
                                        }
                                        else
                                        {
                                            // Any index outside 0–7, such as -1 when nothing is
                                            // selected, is saved as Black.
                                            Globals.PageBackgroundBrush = System.Windows.Media.Brushes.Black;
                                            MyIni.SetValue("DEFAULT", "BACKGROUND", "BLACK");
                                            MyIni.Save();
                                        }
                                    }
                                }
                            }
                        }
                    }


                }

            }
        }

        private void Click_applyTransfer(object sender, RoutedEventArgs e)
        {
            // Unlike the other check-box handlers, this one updates no `Globals` field and writes
            // only the INI key. The key name is mixed case, as the constructor reads it.
            MyIni.SetBooleanValue("DEFAULT", "ApplyTransfer", (bool)ApplyTransfer.IsChecked);
            MyIni.Save();
        }

        #endregion
    }


}
