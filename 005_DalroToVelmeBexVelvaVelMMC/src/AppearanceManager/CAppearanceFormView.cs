namespace DalroTo.VelmeBex.AppearanceManager.MMC
{
    /// <summary>
    /// The icons of the form view's actions; an action's icon index also identifies the action.
    /// </summary>
    public class CAppearanceFormView
    {
        public enum IconsActions
        {
            eIcon_Print = 0,
            eIcon_Reload = 1,
            eIcon_RefreshServer = 2
        }
    }
}
