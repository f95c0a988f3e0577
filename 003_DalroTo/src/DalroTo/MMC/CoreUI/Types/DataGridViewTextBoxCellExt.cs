/*
 * Grid cells that replace DataGridView's own error icon with one chosen from the row's bound
 * object, plus a text editing control that keeps caret keys for itself. The text cell gets the
 * custom editing control through DataGridViewTextBoxCellExt, while the check box cell derives
 * directly from DataGridViewCheckBoxCell. Both Paint overrides first let the base paint everything
 * except the error icon. If the row's bound item implements ICustomProperties, they then draw an
 * info or failure icon taken from a per-column entry in its CustomProperties. Otherwise they fall
 * back to the standard icon built from errorText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.MMC.CoreUI.Types
{
    public class DataGridViewTextBoxCellExt
        : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Whenever a cell of this type enters edit mode, the grid creates an instance of the type
        /// returned here, so editing uses DataGridViewTextBoxEditingControlExt.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return typeof(DataGridViewTextBoxEditingControlExt);
            }
        }
    }

    public class DataGridViewTextBoxEditingControlExt
        : DataGridViewTextBoxEditingControl
    {
        /// <summary>
        /// Returning true claims the key for the text box, so Left, Right, Home and End move the
        /// caret instead of moving the grid to another cell. Masking with Keys.KeyCode drops
        /// modifier bits, so Shift+Home or Ctrl+Left are claimed as well; every other key is left
        /// to the base decision.
        /// </summary>
        public override bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                    return true;

                case Keys.End:
                case Keys.Home:
                    return true;

                case Keys.Right:
                    return true;
            }
            return base.EditingControlWantsInputKey(keyData, dataGridViewWantsInputKey);
        }
    }

    /// <summary>
    /// Discriminator and Parameter satisfy IDataGridViewCellTemplate and are stored only; nothing
    /// in this class reads them.
    /// </summary>
    public class DynamicErrorIconTextBoxCell
        : DataGridViewTextBoxCellExt, IDataGridViewCellTemplate
    {
        /// <summary>
        /// The lookup key is this prefix followed by the column's DataPropertyName, e.g. a column
        /// bound to "Status" reads the entry "ErrorInfo::Status".
        /// </summary>
        public const string CUSTOM_ERROR_INFO_KEY = "ErrorInfo::";

        public object Discriminator { get; set; }
        public object Parameter { get; set; }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // suppress any error reporting  by DataGridView
            paintParts &= ~DataGridViewPaintParts.ErrorIcon;

            // call base implementation to paint the contents of the cell and its border, but without the error icon, if any
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value,
                       formattedValue, errorText, cellStyle,
                       advancedBorderStyle, paintParts);

            try
            {
                // The cast yields null when the row is unbound or its item does not implement
                // ICustomProperties, which selects the standard errorText branch below.
                var customProps = this.OwningRow.DataBoundItem as ICustomProperties;

                if (customProps != null)
                {
                    // custom property
                    Tools.Tuple<ErrorIcon, string> errInfo = null;
                    string key = string.Format("{0}{1}", CUSTOM_ERROR_INFO_KEY, this.OwningColumn.DataPropertyName);

                    // A missing key leaves errInfo null, and an entry of another type also becomes
                    // null through the `as` cast; in both cases no icon is drawn at all.
                    if (customProps.CustomProperties.ContainsKey(key))
                    {
                        errInfo = customProps.CustomProperties[key] as Tools.Tuple<ErrorIcon, string>;
                    }

                    if (errInfo != null)
                    {
                        // Only ErrorIcon.Info gets the info image; every other ErrorIcon value
                        // draws the failure image.
                        if (errInfo.First == ErrorIcon.Info)
                        {
                            // The icon sits 15 px left of the clip rectangle's right edge and 7 px
                            // below the cell's top.
                            graphics.DrawImage(CoreUIResources.ha_client_info.ToBitmap(), new Point(clipBounds.Right - 15, cellBounds.Y + 7));
                        }
                        else
                        {
                            graphics.DrawImage(CoreUIResources.ha_client_failed.ToBitmap(), new Point(clipBounds.Right - 15, cellBounds.Y + 7));
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(errorText))
                {
                    base.PaintErrorIcon(graphics, clipBounds, cellBounds, errorText);
                }

            }
            catch(IndexOutOfRangeException catchme)
            {
                Log.Warn(string.Format("Exception occured while error icon paint: cellState: {0}, {1}", cellState, catchme), @"Paint");
            }
        }
    }

    /// <summary>
    /// Check box counterpart with the same icon logic; it keeps the standard check box editing
    /// behaviour.
    /// </summary>
    public class DynamicErrorIconCheckBoxCell
       : DataGridViewCheckBoxCell, IDataGridViewCellTemplate
    {
        public const string CUSTOM_ERROR_INFO_KEY = "ErrorInfo::";

        public object Discriminator { get; set; }
        public object Parameter { get; set; }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // suppress any error reporting  by DataGridView
            paintParts &= ~DataGridViewPaintParts.ErrorIcon;

            // call base implementation to paint the contents of the cell and its border, but without the error icon, if any
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value,
                       formattedValue, errorText, cellStyle,
                       advancedBorderStyle, paintParts);

            try
            {
                var customProps = this.OwningRow.DataBoundItem as ICustomProperties;

                if (customProps != null)
                {
                    // custom property
                    Tools.Tuple<ErrorIcon, string> errInfo = null;
                    string key = string.Format("{0}{1}", CUSTOM_ERROR_INFO_KEY, this.OwningColumn.DataPropertyName);

                    if (customProps.CustomProperties.ContainsKey(key))
                    {
                        errInfo = customProps.CustomProperties[key] as Tools.Tuple<ErrorIcon, string>;
                    }

                    if (errInfo != null)
                    {
                        if (errInfo.First == ErrorIcon.Info)
                        {
                            graphics.DrawImage(CoreUIResources.ha_client_info.ToBitmap(), new Point(clipBounds.Right - 15, cellBounds.Y + 7));
                        }
                        else
                        {
                            graphics.DrawImage(CoreUIResources.ha_client_failed.ToBitmap(), new Point(clipBounds.Right - 15, cellBounds.Y + 7));
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(errorText))
                {
                    base.PaintErrorIcon(graphics, clipBounds, cellBounds, errorText);
                }
            }
            catch (IndexOutOfRangeException catchme)
            {
                // Unlike the text cell, this log message does not include cellState.
                Log.Warn(string.Format("Exception occured while error icon paint: {0}", catchme), @"Paint");
            }
        }
    }
}
