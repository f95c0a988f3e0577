/*
 * Code-behind of the views: each constructor calls InitializeComponent, which builds the view
 * declared in the XAML half of its partial class. Only UpdateConf adds behavior, its OK handler.
 */
using System.Windows;

namespace JalveTec.Presentation.Views
{
    public partial class MainView
    {
        public MainView() { InitializeComponent(); }
    }

    /// <summary>ShowDialog gives true when the user wants the printers remapped.</summary>
    public partial class UpdateConf
    {
        public UpdateConf() { InitializeComponent(); }

        /// <summary>
        /// In WPF, setting DialogResult closes a modal window, and ShowDialog returns that value.
        /// </summary>
        private void OnOk(object sender, RoutedEventArgs e) { DialogResult = true; }
    }

    public partial class AccessHint
    {
        public AccessHint() { InitializeComponent(); }
    }

    public partial class Attention
    {
        public Attention() { InitializeComponent(); }
    }
}

namespace JalveTec.Presentation.Views.Controls
{
    public partial class PrinterTreeView
    {
        public PrinterTreeView() { InitializeComponent(); }
    }

    public partial class RemapPrinters
    {
        public RemapPrinters() { InitializeComponent(); }
    }

    public partial class Settings
    {
        public Settings() { InitializeComponent(); }
    }

    public partial class ServiceDisabled
    {
        public ServiceDisabled() { InitializeComponent(); }
    }

    public partial class Loading
    {
        public Loading() { InitializeComponent(); }
    }
}
