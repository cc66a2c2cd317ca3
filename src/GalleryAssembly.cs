/*
 * Exposes the assembly that contains this code through one static property.
 */
using System.Reflection;

namespace Wpf.Ui.Gallery;

internal class GalleryAssembly
{
    public static Assembly Asssembly => Assembly.GetExecutingAssembly();
}
