/*
 * Builds a page that, whenever it is constructed, launches the remote-access agent executable from
 * a fixed folder through the shell, and shows an alert naming the expected path if launching it
 * throws.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Pages;
using System.Timers;
using System.Threading;
using System.Windows.Threading;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.Helpers;

namespace Wpf.Ui.Gallery.Views.Pages
{
    public partial class RemoteControlPage : INavigableView<DashboardViewModel>
    {
        public static System.Timers.Timer timer;

        public DashboardViewModel ViewModel
        {
            get;
        }

        public RemoteControlPage(DashboardViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
            try
            {
                Process p = new Process();
                // With shell execute on, WorkingDirectory is where the bare file name below is
                // looked up, so the agent must be in C:\Follow2.
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.WorkingDirectory = @"C:\Follow2";
                p.StartInfo.FileName = "dwagent.exe";
                p.Start();
            }
            catch (Exception)
            {
                Utility.ShowAlert(@"The application C:\Follow2\dwagent.exe Appears to be missing.  Download from dwservice.net  and Login remotely from that site.");
            }
        }


    }
}
