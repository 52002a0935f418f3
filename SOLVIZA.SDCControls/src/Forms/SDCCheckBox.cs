/*
 * Builds a page grid of check-style rows for bit values and turns the rows back into a value.
 * GenerateCheckItemList adds one row per CheckItemList entry, and GetCheckItemsValue ORs the
 * values of the checked rows back together. GenerateCheckItem(SDCDrawBit) adds a single row read
 * from a bit item, which GetCheckItemValue reads back. Each row keeps its starting state in Tag,
 * so a click can highlight rows that now differ from it. In read-only mode a click shows the row's
 * status and help in a message form instead of toggling it.
 */
using System;
using System.Drawing;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.Windows.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;
using XmasCE.IO.Log;
using System.Collections.Generic;

namespace SOLVIZA.SDCControls.Forms
{
	public class SDCCheckBox : ucSDCBasePageGrid<SDCListItemData>
    {
        /// <summary>
        /// Background of the first generated row, captured while the field still holds the default
        /// empty Color; used to restore rows toggled back to their starting state.
        /// </summary>
        protected Color originalBitColor;
        public bool IsReadOnly
		{
			get; set;
		}

        public List<EnumData> CheckItemList
        {
            get;
            set;
        }

        public SDCCheckBox()
        {
            OnItemClicked = PageList_OnItemClicked;
            OnDrawItem = PageList_OnDrawItem;
        }

		/// <summary>
		/// Returns true if at least one row was added and false when CheckItemList is null or
		/// empty. A row is checked when its EnumValue shares any bit with the value; e.g. value 0x5
		/// with entries 0x1, 0x2, 0x4 gives rows checked, unchecked, checked.
		/// </summary>
		public virtual bool GenerateCheckItemList(uint bitEnumValue)
        {
            bool ret = false;
            SDCListItemData item = null;

            if (CheckItemList is not null && CheckItemList.Count > 0)
            {
                foreach (EnumData dataItem in CheckItemList)
                {
                    item = GenerateCheckItem(dataItem, (bitEnumValue & dataItem.EnumValue) != 0);
                    if (item is not null)
                    {
                        ret = true;
                    }
                }
            }

            return ret;
        }

        protected virtual SDCListItemData GenerateCheckItem(EnumData bitData, bool bitValue)
        {
            SDCListItemData ret = new SDCListItemData();
            if (ret is not null)
            {
                if(originalBitColor.IsEmpty)
                {
                    originalBitColor = ret.BackColor;
                }
                ret.ItemStyle = ListItemStyle.Check;
                ret.HeadText = bitData.DescriptionString;
                ret.Checked = bitValue;
                ret.Help = bitData.HelpString;
                // Tag keeps the starting state so Bit_Click can tell whether the row has been
                // changed.
                ret.Tag = bitValue;
                this.AddItem(ret);
            }

            return ret;
        }

		public virtual bool GenerateCheckItem(SDCDrawBit bitData)
		{
			bool ret = false;

            SDCListItemData item = new SDCListItemData();
            if (item is not null)
            {
                if (originalBitColor.IsEmpty)
                {
                    originalBitColor = item.BackColor;
                }
                item.ItemStyle = ListItemStyle.Check;
                item.HeadText = bitData.GetLabel();
                // The bit is read twice, once for the shown state and once for the starting state
                // kept in Tag.
                item.Checked = bitData.ReadValue();
                item.Help = bitData.GetHelp();
                item.Tag = bitData.ReadValue();
                this.AddItem(item);

                ret = true;
            }

            return ret;
		}

        protected void Bit_Click(object sender, EventArgs e)
        {
            SDCListItemData clickedItem = sender as SDCListItemData;
            if (clickedItem is not null)
            {
                if (!IsReadOnly)
                {
                    clickedItem.Checked = !clickedItem.Checked;

                    // The highlight marks a row whose state now differs from the stored starting
                    // state; toggling it back restores the captured original color.
                    if (clickedItem.Checked != Convert.ToBoolean(clickedItem.Tag))
                    {
                        clickedItem.BackColor = SDCControlResourceManager.HighlightColor;
                    }
                    else
                    {
                        clickedItem.BackColor = originalBitColor;
                    }
                }
                else
                {
                    // Read-only rows are not toggled; the message shows the label and the current
                    // set or clear state, with the help text added only when it is non-empty.
                    string message = clickedItem.HeadText + Environment.NewLine
                        + Environment.NewLine + (clickedItem.Checked ? "STATUS:Set" : "STATUS:Clear");
                    string help = clickedItem.Help;
                    if(!string.IsNullOrEmpty(help))
                    {
                        message += Environment.NewLine + "Help:" + help;
                    }
                    string title = clickedItem.HeadText;
                    using (SDCMessageForm messageBox = new SDCMessageForm())
                    {
                        messageBox.MessageBox.Text = message;
                        messageBox.Title = title;

                        messageBox.ShowDialog();
                    }
                }
            }
        }

		/// <summary>
		/// i counts only Check rows and indexes CheckItemList with it, so those rows must be in the
		/// same order as the list they came from. E.g. entries 0x1 and 0x4 with only the first row
		/// checked give 0x1.
		/// </summary>
		public virtual uint GetCheckItemsValue()
        {
            uint checkedValue = 0;
            int i = 0;

            foreach(SDCListItemData item in this.SDCItemList)
            {
                if (item.ItemStyle == ListItemStyle.Check)
                {
                    checkedValue |= (item.Checked ? CheckItemList[i].EnumValue : (uint)0);
                    i++;
                }
            }

            return checkedValue;
        }

		/// <summary>
		/// Returns the Checked state of the first Check row only, or false when there is no Check
		/// row.
		/// </summary>
		public virtual bool GetCheckItemValue()
        {
            bool checkedValue = false;

            foreach(SDCListItemData item in this.SDCItemList)
            {
                if (item.ItemStyle == ListItemStyle.Check)
                {
                    checkedValue |= item.Checked;
                    break;
                }
            }

            return checkedValue;
        }

        protected void PageList_OnItemClicked(SDCListItemData obj)
        {
            // Clicks on disabled rows are ignored.
            if(obj.Enabled)
            {
                Bit_Click(obj, null);
            }
        }

        void PageList_OnDrawItem(Graphics g, SDCListItemData obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // Rows are drawn as interactive when the grid is not read-only; the last argument is
            // true when another full item height fits between this row's bottom and the control's
            // bottom.
            SDCUIHelper.DrawNormalItem(g, itemRect, obj.HeadText, null, obj.UnitText, obj.TailText, obj.ItemStyle, !IsReadOnly, obj.Checked, obj.IsDynamic,
                itemRect.Bottom <= (Height - itemRect.Height));
        }
    }
}
