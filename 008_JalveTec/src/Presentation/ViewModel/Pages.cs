/*
 * Pages that navigation can show, including a Loading page.
 */
namespace JalveTec.Presentation.ViewModel
{
    public enum Pages
    {
        Summary,
        Selection,
        RemapPrinters,
        About,
        ServiceDisabled,
        Loading
    }
}
