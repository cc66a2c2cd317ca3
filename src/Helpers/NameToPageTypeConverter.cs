namespace Wpf.Ui.Gallery.Helpers;

/// <summary>
/// Turns a page name as the cards pass it ("Customer", "Taltano") into the page type named
/// after it (CustomerPage, Media.TaltanoPage); null when no page has that name.
/// </summary>
internal static class NameToPageTypeConverter
{
    public static Type? Convert(string pageName)
    {
        string typeName = pageName.Trim() + "Page";
        return GalleryAssembly.Asssembly.GetTypes().FirstOrDefault(t =>
            t.Namespace != null && t.Namespace.StartsWith("Wpf.Ui.Gallery.Views.Pages") &&
            string.Equals(t.Name, typeName, StringComparison.OrdinalIgnoreCase));
    }
}
