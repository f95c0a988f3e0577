/*
 * Fetches a localized string once, when constructed, and exposes it read-only; it is empty when
 * the current thread has no resources or the lookup fails.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace DalroTo.Common.Localization
{
    [ComVisible(false)]
    public class ResString
    {
        protected string strResString;

        public string
        ResContent
        {
            get { return strResString; }
        }

        public
        ResString(string strIdentifier)
        {
            strResString = LocalizedResources.GetString(strIdentifier);
        }
    }
}
