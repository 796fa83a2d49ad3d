using System.Windows.Controls;

namespace Ralbevel.Controls
{
    /// <summary>
    /// A slider whose value view models bind.
    /// </summary>
    public class MVVMSlider : Slider
    {
    }
}
