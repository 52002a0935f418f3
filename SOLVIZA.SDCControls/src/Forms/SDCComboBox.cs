/*
 * Fills a paged grid with radio-style items, built either from EnumData entries or from a plain
 * string list, and reads back the tag of the checked item as an integer. The constructor wires the
 * grid's click and draw callbacks. A click on an enabled item goes through RadioItem_Click, which
 * clears every item and then checks the clicked one, so after a click exactly one item is checked.
 * A generate call must add items before GetRadioItemsValue can find a checked one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;

using SDCModule;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// SDCComboBox:
    /// Base class for SDC value combo box controls.
    /// </summary>
    public class SDCComboBox : SOLVIZA.SDCControls.BaseComponent.ucSDCBasePageGrid<SDCListItemData>
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public SDCComboBox()
        {
            //Register item click and draw event 
            OnItemClicked = new OnItemClickedHandler(PageList_OnItemClicked);
            OnDrawItem = new OnDrawItemHandler(PageList_OnDrawItem);
        }

        #region Implementation
        /// <summary>
        /// Build radio list box.
        /// </summary>
        /// <returns></returns>
        public virtual bool GenerateRadioList(List<EnumData> radioItemList, string selectedEnum)
        {
            // Stays false for a null or empty list, so the result tells whether at least one item
            // was added.
            bool succeeded = false;

            SDCListItemData item = null;

            int itemIndex = 0;
            if (radioItemList != null)
            {
                //Loop and add each radio item to list
                foreach (EnumData data in radioItemList)
                {
                    // An item is pre-checked when its description text equals selectedEnum, so
                    // several entries sharing that description would all start checked.
                    item = GenerateRadioItem(data, selectedEnum);
                    if (item != null)
                    {
                        itemIndex++;
                        AddItem(item);
                        item = null;

                        succeeded = true;
                    }
                }
            }

            return succeeded;
        }

        /// <summary>
        /// Build radio (string type) list box.
        /// </summary>
        /// <returns></returns>
        public virtual bool GenerateRadioList(List<string> radioItemList, int selectedEnum)
        {
            bool succeeded = false;

            SDCListItemData item = null;

            // Advances only when an item is added and serves as both the item's tag and its
            // selection key; for ["Off","On"] with selectedEnum 1, "On" gets tag 1 and starts
            // checked.
            uint itemIndex = 0;
            if (radioItemList != null)
            {
                //Loop and add each radio item to list
                foreach (string item_Str in radioItemList)
                {
                    // The int and uint operands are both promoted to long, so a negative
                    // selectedEnum matches no item.
                    item = GenerateRadioItem(item_Str, itemIndex, selectedEnum == itemIndex);
                    if (item != null)
                    {
                        itemIndex++;
                        AddItem(item);
                        item = null;

                        succeeded = true;
                    }
                }
            }

            return succeeded;
        }

        /// <summary>
        /// The tag holds the enum value, but the initial selection is matched on the description
        /// text, not on that value.
        /// </summary>
        protected virtual SDCListItemData GenerateRadioItem(SDCModule.EnumData radioData, string selectedEnum)
        {
            SDCListItemData item = new SDCListItemData();

            if (item != null)
            {
                item.ItemStyle = ListItemStyle.SDCStandardWithToggleRadio;

                item.Tag = radioData.EnumValue;
                item.HeadText = radioData.DescriptionString;

                // Plain string equality: a null selectedEnum matches only an entry whose
                // description is also null.
                if (radioData.DescriptionString == selectedEnum)
                {
                    item.Checked = true;
                }
            }

            return item;
        }

        protected virtual SDCListItemData GenerateRadioItem(string radioString, uint radioValue, bool isSelected)
        {
            SDCListItemData item = new SDCListItemData();

            if (item != null)
            {
                item.ItemStyle = ListItemStyle.SDCStandardWithToggleRadio;

                // Stores a boxed uint, which is the form GetRadioItemsValue unboxes.
                item.Tag = radioValue;
                item.HeadText = radioString;

                if (isSelected)
                {
                    item.Checked = true;
                }
            }

            return item;
        }

        /// <summary>
        /// Ignores a sender that is not an SDCListItemData; clicking an item that is already
        /// checked changes nothing, so a click can never leave the list with nothing checked.
        /// </summary>
        protected virtual void RadioItem_Click(object sender, EventArgs e)
        {
            SDCListItemData item = sender as SDCListItemData;

            if (item != null)
            {
                if (item.Checked == false)
                {
                    //Toggle other items off
                    foreach (SDCListItemData lItem in SDCItemList)
                    {
                        // Clears every item, the clicked one included, before that one is set
                        // again below.
                        lItem.Checked = false;
                    }
                    //Toggle this item on
                    item.Checked = true;
                }
            }
        }

        /// <summary>
        /// Returns the tag of the first checked item in list order, or -1 when none is checked. The
        /// (uint) unbox requires the tag to be a boxed uint, as the string overload stores it.
        /// </summary>
        public virtual Int32 GetRadioItemsValue()
        {
            Int32 retValue = -1;
            uint item_checked_value = 0;

            //Find the checked radio item
            foreach (SDCListItemData item in SDCItemList)
            {
                if (item.Checked)
                {
                    item_checked_value = (uint)(item.Tag);
                    retValue = (Int32)item_checked_value;
                    break;
                }
            }

            return retValue;
        }
        #endregion

        #region Methods for SDCGridHelpers
        protected void PageList_OnItemClicked(SDCListItemData obj)
        {
            // Disabled items ignore clicks, so their checked state cannot change this way.
            if (obj.Enabled == true)
            {
                this.RadioItem_Click(obj, null);
            }
        }

        private void PageList_OnDrawItem(Graphics g, SDCListItemData obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // The last argument is true when another item of the same height still fits below this
            // one inside the control.
            SDCUIHelper.DrawNormalItem(g, itemRect, obj.HeadText, null, obj.UnitText, obj.TailText, obj.ItemStyle, true, obj.Checked, obj.IsDynamic, (itemRect.Bottom <= (this.Height - itemRect.Height)));
        }
        #endregion
    }
}
