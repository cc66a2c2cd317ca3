/*
 * Page whose construction opens the Windows Print Management console through the shell, and shows
 * an alert if the console cannot be started; the alert tells the user it needs Windows 11 Pro or
 * Enterprise.
 */
using System.Windows;
using Wpf.Ui.Gallery.ControlsLookup;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Controls;
using System;
using System.Diagnostics;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Configuration;
using System.Windows.Threading;
using System.Timers;

namespace Wpf.Ui.Gallery.Views.Pages
{
    public partial class ReportFormPage : INavigableView<DashboardViewModel>
    {
        public DashboardViewModel ViewModel { get; }
        public static System.Timers.Timer? timer;
        public ReportFormPage(DashboardViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
            // The console opens on every construction of this page, so each new instance launches
            // another one. A start failure, such as the snap-in being absent, is caught and
            // reported instead of breaking page creation.
            try
            {
                Process pReport = new Process();
                pReport.StartInfo.UseShellExecute = true;
                pReport.StartInfo.WorkingDirectory = "";
                pReport.StartInfo.FileName = "printmanagement.msc";
                pReport.Start();
            }
            catch(Exception)
            {
                Utility.ShowAlert("This application is for create Windows Forms for Customer Ticket paper Size.  You need Windows 11 Pro or Enterprise");
            }
        }
    }
}
