/*
 * Gallery page code-behind that keeps the injected CanvasViewModel and makes the page itself the
 * binding source for its markup.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Canvas presenter.", SymbolRegular.TextBold24)]
    public partial class CanvasPage : INavigableView<CanvasViewModel>
    {
        public CanvasViewModel ViewModel { get; }

        public CanvasPage(CanvasViewModel viewModel)
        {
            ViewModel = viewModel;
            // Assigned before InitializeComponent, so bindings created while the markup loads find
            // data through the ViewModel path.
            DataContext = this;

            InitializeComponent();
        }
    }
}
