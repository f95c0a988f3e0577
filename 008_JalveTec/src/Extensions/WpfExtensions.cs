/*
 * Reports WPF design mode by reading the default of the design-mode property, which a designer
 * sets to true and which stays false at run time.
 */
using System.ComponentModel;
using System.Windows;

namespace JalveTec.Extensions
{
    public static class WpfExtensions
    {
        public static bool IsInDesignMode()
        {
            var uiType = typeof(DependencyObject);
            var metaData = DesignerProperties.IsInDesignModeProperty.GetMetadata(uiType);

            return (bool)metaData.DefaultValue;
        }
    }
}
