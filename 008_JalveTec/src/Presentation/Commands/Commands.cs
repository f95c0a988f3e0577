/*
 * Command classes for WPF bindings that are always executable and run a delegate; the window
 * commands act on the application's main window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using JalveTec.Presentation.ViewModel;

namespace JalveTec.Presentation.Commands
{
    public class RelayCommand : ICommand
    {
        private readonly Action execute;

        public RelayCommand(Action execute) { this.execute = execute; }

        /// <summary>
        /// CanExecute never changes, so subscriptions are ignored and the event is never raised.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute();
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public RelayCommand(Action<T> execute) { this.execute = execute; }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// The parameter is cast to T, so a parameter of another type throws InvalidCastException.
        /// </summary>
        public void Execute(object parameter) => execute((T)parameter);
    }

    /// <summary>The parameter is the page to show.</summary>
    public class SwitchToPageCommand : RelayCommand<Pages>
    {
        public SwitchToPageCommand(Action<Pages> switchTo) : base(switchTo) { }
    }

    /// <summary>Closes the main window (the shell decides whether the app goes to the tray).</summary>
    public class WindowShutdownCommand : RelayCommand
    {
        /// <summary>
        /// With no main window the call does nothing.
        /// </summary>
        public WindowShutdownCommand() : base(() => Application.Current.MainWindow?.Close()) { }
    }

    public class WindowMinimizeCommand : RelayCommand
    {
        public WindowMinimizeCommand() : base(() => Application.Current.MainWindow.WindowState = WindowState.Minimized) { }
    }

    public class WindowMaximizeCommand : RelayCommand
    {
        public WindowMaximizeCommand() : base(() =>
        {
            var window = Application.Current.MainWindow;
            // Toggles the state: Maximized becomes Normal, while Normal or Minimized becomes
            // Maximized.
            window.WindowState = window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }) { }
    }
}
