using System.Windows;

namespace Wpf.Ui.Gallery.Services.Contracts;

/// <summary>
/// A window the program shows; Window itself supplies both members.
/// </summary>
public interface IWindow
{
    event RoutedEventHandler Loaded;

    void Show();
}
