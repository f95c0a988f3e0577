/*
 * Extracts the SelfServicePrinterSelection element from a larger text and logs the input and the
 * result at debug level.
 */
using NLog;
using System.Text.RegularExpressions;
using JalveTec.Backend.Interfaces;

namespace JalveTec.Backend
{
    public class XmlSspsEntityFilter : IStringFilter
    {
        /// <summary>
        /// Matches a paired element, whose greedy body spans lines up to the last closing tag, or
        /// else a self-closing one. Only the first letter of each word may vary in case.
        /// </summary>
        private readonly Regex filterRegex =
            new Regex(@"(<[Ss]elf[Ss]ervice[Pp]rinter[Ss]election[^>]*>(?:.|[\r\n])*</[Ss]elf[Ss]ervice[Pp]rinter[Ss]election[^>]*>)" +
                        "|(<[Ss]elf[Ss]ervice[Pp]rinter[Ss]election[^>]*/>)",
                RegexOptions.Multiline | RegexOptions.Compiled);

        public string Filter(string filter)
        {
            var logger = LogManager.GetLogger(this.GetType().FullName);
            logger.Log(LogLevel.Debug, filter);
            var match = filterRegex.Match(filter);
            logger.Log(LogLevel.Debug, match.Value);
            // An empty string is returned when nothing matches.
            return match.Value;
        }

    }
}
