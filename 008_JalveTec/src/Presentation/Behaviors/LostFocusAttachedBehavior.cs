/*
 * Provides attached properties that let XAML give a UIElement a command, which runs with an
 * optional parameter when the element loses focus. Setting a command subscribes to LostFocus, and
 * clearing it unsubscribes. The handler reads both values at event time, so a later change of
 * command or parameter applies without resubscribing. On targets that are not UIElements, setting
 * the properties has no effect.
 */
using System.Windows;
using System.Windows.Input;

namespace JalveTec.Presentation.Behaviors;

public class LostFocusAttachedBehavior
{
    public static readonly DependencyProperty LostFocusCommandProperty = DependencyProperty.RegisterAttached(
        "LostFocusCommand",
        typeof(ICommand),
        typeof(LostFocusAttachedBehavior),
        new FrameworkPropertyMetadata(LostFocusChanged));

    public static void SetLostFocusCommand(DependencyObject target, ICommand value)
    {
        target.SetValue(LostFocusCommandProperty, value);
    }

    public static ICommand GetLostFocusCommand(DependencyObject target)
    {
        return (ICommand)target.GetValue(LostFocusCommandProperty);
    }

    private static void LostFocusChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
    {
        if (target is not UIElement element) return;
        // The handler is attached only on a change from null to a value. Swapping one command for
        // another keeps the single subscription, so the handler never runs twice.
        if (e.NewValue != null && e.OldValue == null)
        {
            element.LostFocus += ElementLostFocus;
        }
        else if (e.NewValue == null && e.OldValue != null)
        {
            element.LostFocus -= ElementLostFocus;
        }
    }

    /// <summary>
    /// LostFocus bubbles, so this also runs when a child of the element loses focus. The sender is
    /// always the element that holds the command.
    /// </summary>
    private static void ElementLostFocus(object sender, RoutedEventArgs routedEventArgs)
    {
        UIElement element = (UIElement)sender;
        ICommand command = (ICommand)element.GetValue(LostFocusCommandProperty);
        // Execute is called without checking CanExecute, and the parameter is null unless
        // CommandParameter was set.
        command.Execute(element.GetValue(CommandParameterProperty));
    }

    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached(
        "CommandParameter",
        typeof(object),
        typeof(LostFocusAttachedBehavior),
        new FrameworkPropertyMetadata(CommandParameterChanged));

    public static void SetCommandParameter(DependencyObject target, object value)
    {
        target.SetValue(CommandParameterProperty, value);
    }

    public static object GetCommandParameter(DependencyObject target)
    {
        return target.GetValue(CommandParameterProperty);
    }

    private static void CommandParameterChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
    {
        if (target is not UIElement element) return;
        if (e.NewValue != null && e.OldValue == null)
        {
            element.SetCurrentValue(CommandParameterProperty, e.NewValue);
        }
        else if (e.NewValue == null && e.OldValue != null)
        {
            element.SetCurrentValue(CommandParameterProperty, e.NewValue);
        }
    }
}
