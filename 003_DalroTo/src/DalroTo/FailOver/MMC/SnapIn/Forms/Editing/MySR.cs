/*
 * System tool strip renderer that skips drawing the strip's border.
 */
namespace DalroTo.FailOver.MMC.SnapIn.Forms.Editing
{
    using System.Windows.Forms;

    public class MySR : ToolStripSystemRenderer
    {
        public MySR() : base()
        { }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }
}
