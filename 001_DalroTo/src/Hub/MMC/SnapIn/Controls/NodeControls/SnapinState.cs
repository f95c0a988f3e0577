/*
 * Enumerates three node states with the fixed values 0, 1 and 2.
 */
namespace DalroTo.Hub.MMC.SnapIn.Controls.NodeControls
{
    /// <summary>
    /// SnapinState Enum.
    /// </summary>
    public enum SnapinState
    {
        Idle       = 0,
        Refreshing = 1,
        Editing    = 2,
    }
}
