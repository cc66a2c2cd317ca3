// Stand-in for the WPF-UI control library (namespace Wpf.Ui.Controls), which is not served here.
// Only the types and members that the program uses; each control derives from its WPF counterpart.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Controls")]
[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Markup")]
[assembly: XmlnsPrefix("http://schemas.lepo.co/wpfui/2022/xaml", "ui")]

namespace Wpf.Ui.Controls
{
    public enum WindowBackdropType { None, Mica }

    public enum NavigationViewPaneDisplayMode { Left }

    public enum SymbolRegular
    {
        DocumentText24, Edit24, Mail24, VehicleTruck24, HomeArrowDown24, ViewDesktop24, Apps24, Cog24,
        MultiselectLtr24, TabDesktopMultiple24, ArrowExit20, Signin20, Tv24, AppFolder24, TextBold24, Video28,
        Image24, Globe24, ExpandUp24, ExpandUp20, ListBar24, VisualStudioCode20, WindowApps20, Clock24
    }

    /// <summary>A page that the navigation shows with its view model.</summary>
    public interface INavigableView<out T>
    {
        T ViewModel { get; }
    }

    /// <summary>A view model told when its page is shown and left.</summary>
    public interface INavigationAware
    {
        void OnNavigatedTo();
        void OnNavigatedFrom();
    }

    public class FluentWindow : Window { }

    public class TextBlock : System.Windows.Controls.TextBlock { }

    public class TextBox : System.Windows.Controls.TextBox { }

    public class RichTextBox : System.Windows.Controls.RichTextBox { }

    public class MenuItem : System.Windows.Controls.MenuItem { }

    public class ToggleSwitch : ToggleButton { }

    public class ProgressRing : ProgressBar { }

    /// <summary>Marker type: the program imports it with <c>using static</c> only.</summary>
    public class TitleBar : Control { }

    /// <summary>Draws nothing, as the glyph font is not part of the stand-in; its tooltip names the symbol.</summary>
    public class SymbolIcon : System.Windows.Controls.TextBlock
    {
        private SymbolRegular symbol;

        public SymbolRegular Symbol
        {
            get => symbol;
            set { symbol = value; ToolTip = value.ToString(); }
        }
    }

    public class CardAction : Button
    {
        public object Icon { get; set; }
    }

    /// <summary>A button that opens its Flyout (a ContextMenu) below itself when clicked.</summary>
    public class DropDownButton : Button
    {
        public object Flyout { get; set; }

        protected override void OnClick()
        {
            base.OnClick();
            if (Flyout is ContextMenu menu)
            {
                menu.PlacementTarget = this;
                menu.Placement = PlacementMode.Bottom;
                menu.IsOpen = true;
            }
        }
    }

    /// <summary>A message bar: shows Title and Message while IsOpen.</summary>
    public class InfoBar : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(InfoBar), new PropertyMetadata("", Changed));
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message), typeof(string), typeof(InfoBar), new PropertyMetadata("", Changed));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(InfoBar), new PropertyMetadata(false, Changed));

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public bool IsClosable { get; set; } = true;

        public InfoBar()
        {
            Visibility = Visibility.Collapsed;
        }

        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InfoBar bar = (InfoBar)d;
            bar.Content = string.IsNullOrEmpty(bar.Title) ? bar.Message : bar.Title + ": " + bar.Message;
            bar.Visibility = bar.IsOpen ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// A menu entry of a NavigationView: clicking it shows the page of TargetPageType, or opens
    /// and closes its MenuItems.
    /// </summary>
    public class NavigationViewItem : Button
    {
        public object Icon { get; set; }
        public Type TargetPageType { get; set; }
        public IList MenuItems { get; set; } = new List<object>();

        public NavigationViewItem() { }

        public NavigationViewItem(string name, Type targetPageType)
        {
            Content = name;
            TargetPageType = targetPageType;
        }

        /// <summary>The third argument is taken and has no meaning here: whether the entry shows
        /// follows the user's permissions.</summary>
        public NavigationViewItem(string name, Type targetPageType, bool option) : this(name, targetPageType) { }
    }

    /// <summary>
    /// Menu on the left, the current page on the right. Pages come from the service provider
    /// given by SetServiceProvider.
    /// </summary>
    public class NavigationView : DockPanel
    {
        public static readonly DependencyProperty MenuItemsSourceProperty = DependencyProperty.Register(nameof(MenuItemsSource), typeof(IEnumerable), typeof(NavigationView), new PropertyMetadata(null, (d, e) => ((NavigationView)d).Fill(((NavigationView)d).menu, (IEnumerable)e.NewValue)));
        public static readonly DependencyProperty FooterMenuItemsSourceProperty = DependencyProperty.Register(nameof(FooterMenuItemsSource), typeof(IEnumerable), typeof(NavigationView), new PropertyMetadata(null, (d, e) => ((NavigationView)d).Fill(((NavigationView)d).footer, (IEnumerable)e.NewValue)));

        private readonly StackPanel menu = new StackPanel();
        private readonly StackPanel footer = new StackPanel();
        private readonly Frame frame = new Frame { NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden };
        private IServiceProvider serviceProvider;
        private int navigationCount;

        public IEnumerable MenuItemsSource { get => (IEnumerable)GetValue(MenuItemsSourceProperty); set => SetValue(MenuItemsSourceProperty, value); }
        public IEnumerable FooterMenuItemsSource { get => (IEnumerable)GetValue(FooterMenuItemsSourceProperty); set => SetValue(FooterMenuItemsSourceProperty, value); }
        public NavigationViewPaneDisplayMode PaneDisplayMode { get; set; } = NavigationViewPaneDisplayMode.Left;

        /// <summary>Raised when an item is clicked, before its page is shown.</summary>
        public event EventHandler<NavigationViewItem> ItemInvoked;

        public NavigationView()
        {
            DockPanel pane = new DockPanel { Width = 260 };
            DockPanel.SetDock(footer, Dock.Bottom);
            pane.Children.Add(footer);
            pane.Children.Add(new ScrollViewer { Content = menu, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            DockPanel.SetDock(pane, Dock.Left);
            Children.Add(pane);
            Children.Add(frame);
        }

        public void SetServiceProvider(IServiceProvider provider) => serviceProvider = provider;

        public bool Navigate(Type pageType)
        {
            // A page whose constructor navigates elsewhere (back to the home page when it has
            // nothing to show) leaves that page shown, not itself.
            int navigation = ++navigationCount;
            object page = serviceProvider?.GetService(pageType) ?? Activator.CreateInstance(pageType);
            if (navigation != navigationCount)
                return true;
            Aware(frame.Content)?.OnNavigatedFrom();
            frame.Navigate(page);
            Aware(page)?.OnNavigatedTo();
            return true;
        }

        /// <summary>The view model told of navigation: the page's ViewModel, else its DataContext.</summary>
        private static INavigationAware Aware(object page) =>
            (page as INavigableView<object>)?.ViewModel as INavigationAware ?? (page as FrameworkElement)?.DataContext as INavigationAware;

        public bool GoBack()
        {
            if (!frame.CanGoBack)
                return false;
            frame.GoBack();
            return true;
        }

        private void Fill(Panel panel, IEnumerable items)
        {
            panel.Children.Clear();
            if (items == null)
                return;
            foreach (NavigationViewItem item in items)
            {
                item.HorizontalContentAlignment = HorizontalAlignment.Left;
                // The item and its sub-items share one panel, so hiding the item hides its open
                // sub-items too.
                StackPanel group = new StackPanel();
                group.SetBinding(VisibilityProperty, new System.Windows.Data.Binding(nameof(Visibility)) { Source = item });
                panel.Children.Add(group);
                group.Children.Add(item);
                StackPanel children = new StackPanel { Visibility = Visibility.Collapsed };
                foreach (NavigationViewItem child in item.MenuItems)
                {
                    child.HorizontalContentAlignment = HorizontalAlignment.Left;
                    child.Click += (s, e) => Invoke(child);
                    children.Children.Add(child);
                }
                group.Children.Add(children);
                item.Click += (s, e) =>
                {
                    if (item.MenuItems.Count > 0)
                        children.Visibility = children.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                    Invoke(item);
                };
            }
        }

        private void Invoke(NavigationViewItem item)
        {
            ItemInvoked?.Invoke(this, item);
            if (item.TargetPageType != null)
                Navigate(item.TargetPageType);
        }
    }
}

namespace Wpf.Ui.Markup
{
    using Wpf.Ui.Controls;

    /// <summary>{ui:SymbolIcon Name} in XAML.</summary>
    [MarkupExtensionReturnType(typeof(SymbolIcon))]
    public class SymbolIconExtension : MarkupExtension
    {
        public SymbolIconExtension(SymbolRegular symbol)
        {
            Symbol = symbol;
        }

        public SymbolRegular Symbol { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider) => new SymbolIcon { Symbol = Symbol };
    }
}
