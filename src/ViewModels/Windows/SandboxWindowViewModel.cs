/*
 * Holds the auto-suggest box text, raising change notifications when set.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Wpf.Ui.Gallery.ViewModels.Windows;

public partial class SandboxWindowViewModel : ObservableObject
{
    [ObservableProperty]
    public string _autoSuggestBoxText;
}
