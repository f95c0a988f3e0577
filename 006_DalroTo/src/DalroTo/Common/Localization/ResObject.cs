/*
 * Fetches a localized resource object once, when constructed, and exposes it read-only; it is null
 * when the current thread has no resources or the lookup fails.
 */
using System;
using System.Runtime.InteropServices;

namespace DalroTo.Common.Localization
{
    [ComVisible(false)]
    public class ResObject
    {
        protected Object resObject;

        public Object ResContent
        {
            get { return resObject; }
        }

        public ResObject(string strIdentifier)
        {
            resObject = LocalizedResources.GetObject(strIdentifier);
        }
    }

}
