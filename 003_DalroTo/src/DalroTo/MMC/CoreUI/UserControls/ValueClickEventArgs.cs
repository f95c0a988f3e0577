/*
 * Mouse event arguments for a click on a value cell, copying button, clicks, position and wheel
 * delta from the original event and adding row, column and metadata.
 */
using System.Windows.Forms;

namespace DalroTo.MMC.CoreUI.UserControls
{
    public class ValueClickEventArgs : MouseEventArgs
    {
        public int Row { get; }
        public int Col { get; }
        public object Metadata { get; }

        public ValueClickEventArgs(MouseEventArgs args, int row, int col, object metadata)
            : base(args.Button, args.Clicks, args.X, args.Y, args.Delta)
        {
            this.Row = row;
            this.Col = col;
            this.Metadata = metadata;
        }
    }
}
