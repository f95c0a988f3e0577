namespace DalroTo.Common
{
    /// <summary>
    /// Target of the snap-ins' "using ApplicationShared = DalroTo.Common.ApplicationShared;" aliases;
    /// it holds nothing.
    /// </summary>
    public static class ApplicationShared
    {
    }
}
