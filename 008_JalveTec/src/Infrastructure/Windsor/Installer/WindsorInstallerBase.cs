using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace JalveTec.Infrastructure.Windsor.Installer
{
    /// <summary>
    /// Base class for Windsor installer that do not leak implementation into the container but hide it.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class WindsorInstallerBase : IWindsorInstaller
    {
        #region Methods

        /// <summary>
        /// Materialises the lazy Provide sequence with ToArray, so the installer's switch and
        /// yields run exactly once, at registration.
        /// </summary>
        public virtual void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Provide(container, store).ToArray());
        }

        /// <summary>
        /// Implementers return registrations instead of calling Register themselves; the base class
        /// does the single Register call.
        /// </summary>
        protected abstract IEnumerable<IRegistration> Provide(IWindsorContainer container,
                                                              IConfigurationStore store);

        #endregion
    }
}
