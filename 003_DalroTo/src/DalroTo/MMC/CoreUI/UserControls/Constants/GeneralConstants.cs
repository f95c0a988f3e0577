/*
 * Shared layout values: button height and spacing in pixels, and a mid-grey default border colour.
 */
using System.Drawing;

namespace DalroTo.MMC.CoreUI.UserControls.Constants
{
    public static class GeneralConstants
    {
        public const int BUTTON_HEIGHT = 20;
        public const int BUTTON_DIST = 10;
        public readonly static Color DefaultBorderColor = Color.FromArgb(153, 153, 153);
    }
}
