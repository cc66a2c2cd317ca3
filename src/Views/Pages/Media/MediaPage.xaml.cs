/*
 * Page code-behind that keeps the injected MediaViewModel; unlike its siblings here it carries no
 * gallery page attribute.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    public partial class MediaPage : INavigableView<MediaViewModel>
    {
        public MediaViewModel ViewModel { get; }

        public MediaPage(MediaViewModel viewModel)
        {
            ViewModel = viewModel;
            // Bindings in the markup resolve against the page, reaching data through ViewModel.
            DataContext = this;

            InitializeComponent();
        }
    }
}
