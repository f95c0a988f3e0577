/*
 * Shows an access hint dialog for a printer name, with force defaulting to false.
 */
namespace JalveTec.Services.Interfaces
{
    public interface IAccessHintService
    {
        void ShowAccessHintDialog(string printerName, bool force = false);
    }
}
