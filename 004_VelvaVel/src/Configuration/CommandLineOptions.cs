/*
 * Declares the two command-line switches read by the CommandLine parser, -i/--install and
 * -u/--uninstall, both off by default. Each sits in its own SetName, so the parser rejects giving
 * both at once; help text is looked up in CmdLineResources.
 */
using CommandLine;
using VelvaVel.Properties;

namespace VelvaVel.Configuration
{
    class CommandLineOptions
    {
        [Option( 'i', "install",
            Required = false,
            SetName = "install",
            HelpText = nameof(CmdLineResources.CMDLine_OptionInstall_Help),
            ResourceType = typeof(CmdLineResources)
        )]
        public bool Install { get; set; } = false;

        [Option( 'u', "uninstall",
            Required = false,
            SetName = "uninstall",
            HelpText = nameof(CmdLineResources.CMDLine_OptionUninstall_Help),
            ResourceType = typeof(CmdLineResources)
        )]
        public bool Uninstall { get; set; } = false;
    }
}
