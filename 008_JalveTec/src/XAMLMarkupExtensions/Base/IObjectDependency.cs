/*
 * Callbacks run when some weakly referenced dependencies are dead, or when all dependencies are
 * removed.
 */
using System.Collections.Generic;

namespace XAMLMarkupExtensions.Base
{
    internal interface IObjectDependency
    {
        void OnDependenciesRemoved(IEnumerable<System.WeakReference> deadDependencies);

        void OnAllDependenciesRemoved();
    }
}
