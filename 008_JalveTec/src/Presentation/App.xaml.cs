/*
 * Starts the WPF application as a single instance and hosts the Castle Windsor container used to
 * resolve services and the shell. The container is created lazily on first access to Container,
 * and command line parsing runs inside that factory, so backendType is set before the installers
 * of this assembly run. Main gets past the single-instance check only in the first process, and
 * OnStartup then resolves the shell, runs it and releases it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;

using Castle.Windsor;
using Installer = Castle.Windsor.Installer;

using JalveTec.Infrastructure;
using JalveTec.Infrastructure.Interfaces;
using JalveTec.Services.Interfaces;

namespace JalveTec.Presentation
{
    [ExcludeFromCodeCoverage]
    public partial class App : ISingleInstanceApp
    {
        private IShellWithTray shell;

        private static readonly Lazy<IWindsorContainer> containerLazy = new Lazy<IWindsorContainer>(() =>
        {
            // Evaluate command line arguments... (background is tpac)
            EvaluateCommandLineArguments();

            return new WindsorContainer().Install(Installer.FromAssembly.This());
        });

        private static JalveTec.Backend.BackendType backendType = JalveTec.Backend.BackendType.Tpac;

        [STAThread]
        public static void Main()
        {
            // Only the process that wins the single-instance check builds and runs the app, and
            // Cleanup follows once Run returns.
            if (SingleInstance<App>.InitializeAsFirstInstance(@"8bc0c2147eea497094c5709067f1c928"))
            {
                App app = new App();
                app.InitializeComponent();
                app.Run();

                SingleInstance<App>.Cleanup();
            }
        }

        public static IWindsorContainer Container => containerLazy.Value;

        public static JalveTec.Backend.BackendType BackendType
        {
            // In the designer the default value of IsInDesignModeProperty is true, so the mock
            // backend is reported there whatever the command line says.
            get { return ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) ? Backend.BackendType.Mock : backendType; }
        }


        public static ILocalizationService LocalizationService 
            => Container.Resolve<ILocalizationService>();

        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // Arguments from the second process are ignored, and the call only activates the
            // existing shell.
            shell.Activate();

            return true;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The first access to Container here triggers the lazy argument parsing and container
            // installation.
            shell = Container.Resolve<IShellWithTray>();
            shell.Run();

            Container.Release(shell);
            shell = null;
        }

        private static void EvaluateCommandLineArguments()
        {
            // Skip(1) drops the executable path, and only the first remaining argument is
            // examined, ignoring case. For example, "app.exe -usefilebackend" selects File, while
            // any other argument or none keeps Tpac.
            var args = Environment.GetCommandLineArgs().Skip(1).ToArray();

            backendType = Backend.BackendType.Tpac;

            if (string.Equals(args.FirstOrDefault(), "-UseMockBackend", StringComparison.InvariantCultureIgnoreCase))
            {
                backendType = Backend.BackendType.Mock;
            }

            if (string.Equals(args.FirstOrDefault(), "-UseFileBackend", StringComparison.InvariantCultureIgnoreCase))
            {
                backendType = Backend.BackendType.File;
            }
        }
    }
}
