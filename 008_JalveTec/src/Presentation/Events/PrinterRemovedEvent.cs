/*
 * Empty event type carrying no data; only its type identifies it.
 */
namespace JalveTec.Presentation.Events
{
    public class PrinterRemovedEvent
    {
    }
}
