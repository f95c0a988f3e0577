/*
 * Listener that receives ResourceChanged with a sender DependencyObject and DictionaryEventArgs.
 */
using System.Windows;

namespace WPFLocalizeExtension.Engine
{
    internal interface IDictionaryEventListener
    {
        void ResourceChanged(DependencyObject sender, DictionaryEventArgs e);
    }
}
