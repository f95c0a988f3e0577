/*
 * Default look for the grid-style controls: a 9 pt Segoe UI font plus colours for grid lines,
 * borders, selection, empty background, alternating rows and a light-blue line. ModernBorderPanel
 * and QuickWatchListView read several of these. DummyColumnMarker is a one-dash string.
 */
using System.Drawing;

namespace DalroTo.MMC.CoreUI.UserControls.Constants
{
    public static class MappingGridViewConstants
    {
        public readonly static Font DefaultFont = new Font("Segoe UI", 9F, FontStyle.Regular);
        public readonly static Color DefaultGridColor = Color.FromArgb(208, 208, 208);
        public readonly static Color DefaultBorderColor = Color.FromArgb(110, 110, 110);
        public readonly static Color DefaultSelectionBackColor = Color.FromArgb(0, 114, 188);
        public readonly static Color DefaultNoContentBackColor = Color.FromArgb(248, 248, 248);
        public readonly static Color DefaultAlternateRowColor = Color.FromArgb(244, 244, 244);
        public readonly static Color DefaultSemiLineForeColor = Color.FromArgb(168, 203, 240);

        public readonly static string DummyColumnMarker = "-";
    }
}
