/*
 * A dialog listing the variables returned by an SDCWAO display list for a given ID. Each row shows
 * a variable's display value, is highlighted when that value has changed, and is refreshed every
 * second by a timer. InitialForm must run before ShowDialog. It creates the rows, stores each
 * SDCVariable in the row's Tag, records the variable handles in tmpList and attaches the grid
 * handlers. Tapping a row pauses the refresh, opens the variable editor and then refreshes all
 * rows. Cancel reverts every changed variable; the OK handler is empty here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.SDCControls.Forms
{
    using SOLVIZA.SDCControls.BaseComponent;
    using SOLVIZA.SDCControls.Resources;
    using SDCModule;
    using SDCModule.SDCDrawClass;
    using System.Collections.Generic;

    public class SDCWriteAsOneForm : SDCBaseForm
    {
        protected ucSDCBasePageGrid<SDCListItemData> subItemListBox;
        protected SDCWAO waoData = null;

        /// <summary>
        /// Copied from the first row's BackColor and used to remove highlights; it stays
        /// Color.Empty until a row is created.
        /// </summary>
        protected Color originalColor;
        /// <summary>
        /// Created by the ID constructor with a 1000 ms interval. It is enabled on load, paused
        /// during an edit and stopped on closing.
        /// </summary>
        protected Timer updateTimer;

        /// <summary>The variables written as one: the list the module refreshes for this form.</summary>
        protected List<IntPtr> tmpList { get { return updateVariableList; } }

        private void InitializeComponent()
        {
            this.subItemListBox = new ucSDCBasePageGrid<SDCListItemData>();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Dash;
            this.titleBar.LeftButton.Tapped += new EventHandler(ButtonCancel_Tapped);
            this.titleBar.RightButton.Tapped += new EventHandler(ButtonOK_Tapped);

            this.subItemListBox.Name = "subItemListBox";
            // 
            // SDCWriteAsOneForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Title = "Write As One Form";
            this.Controls.Add(this.subItemListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCWriteAsOneForm";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// This constructor leaves waoData null, so InitialForm returns false; it also leaves
        /// updateTimer unset.
        /// </summary>
        protected SDCWriteAsOneForm()
        {
            InitializeComponent();
        }

        public SDCWriteAsOneForm(uint waoID)
            : this()
        {
            waoData = new SDCWAO(waoID);
            this.sdcToolBar.ButtonHelp.Enabled = false;
            this.sdcToolBar.ButtonHelp.Visible = false;

            updateTimer = new Timer();
            // The timer ticks every 1000 ms, calling UpdateForm to refresh all rows.
            updateTimer.Interval = 1000;
            updateTimer.Tick += new EventHandler(OnTimer);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Refresh starts only when the form loads, after InitialForm has built the rows.
            updateTimer.Enabled = true;
            base.OnLoad(e);
        }

        protected void OnTimer(object sender, EventArgs e)
        {
            this.UpdateForm();
        }

        /// <summary>
        /// Returns true only when at least one row was created; the click and draw handlers are
        /// attached either way.
        /// </summary>
        public virtual bool InitialForm()
        {
            this.SuspendLayout();

            bool fromResult = false;
            if (waoData != null)
            {
                fromResult = GenerateSubItemList();
            }

            this.subItemListBox.OnItemClicked = new ucGenericPageGrid<SDCListItemData, SDCListItemData>.OnItemClickedHandler(WaoItem_Tapped);
            this.subItemListBox.OnDrawItem = new ucGenericPageGrid<SDCListItemData, SDCListItemData>.OnDrawItemHandler(PageList_OnDrawItem);
            this.ResumeLayout();
            return fromResult;
        }

        private void PageList_OnDrawItem(Graphics g, SDCListItemData obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            SDCUIHelper.DrawNormalItem(g, itemRect, obj.HeadText, null, obj.UnitText, obj.TailText, obj.ItemStyle, true, obj.Checked, obj.IsDynamic, (itemRect.Bottom <= this.Height - itemRect.Height));
        }

        /// <summary>
        /// Generates the sub item list.
        /// </summary>
        protected bool GenerateSubItemList()
        {
            bool fromResult = false;
            // Cleared first so the handle list matches only the rows created in this pass.
            this.tmpList.Clear();

            List<IntPtr> displayList = null;
            if (this.waoData.GetWAODisplayList(out displayList) == RETURNCODE.SUCCESS)
            {
                SDCVariable item = null;
                SDCListItemData listItem = null;

                int count = 0;
                foreach (IntPtr hCDest in displayList)
                {
                    item = new SDCVariable(hCDest);
                    if (item.InitialVariable() == RETURNCODE.SUCCESS)
                    {
                        // A handle is kept only after its variable initialises; handles that fail
                        // are skipped without notice.
                        this.tmpList.Add(hCDest);
                        listItem = GenerateSubItem(item);
                        if (listItem != null)
                        {
                            // Every row starts at the theme colour, so the first row's colour is
                            // the unhighlighted colour.
                            if (originalColor.IsEmpty)
                            {
                                originalColor = listItem.BackColor;
                            }
                            this.subItemListBox.AddItem(listItem);
                            count++;

                            fromResult = true;
                        }
                    }
                }
            }

            return fromResult;
        }

        protected SDCListItemData GenerateSubItem(SDCVariable itemData)
        {
            SDCListItemData item = new SDCListItemData();
            if (item != null)
            {
                item.HeadText = itemData.Label;
                item.TailText = itemData.GetDisplayValue();
                // UpdateForm, CancelChanges and row taps find the variable through this Tag.
                item.Tag = itemData;
            }
            return item;
        }

        protected void WaoItem_Tapped(SDCListItemData item)
        {
            // Both are paused so the 1 s refresh and further taps cannot run while the editor is
            // open.
            updateTimer.Enabled = false;
            this.subItemListBox.Enabled = false;
            if (item.Tag != null && item.Tag is SDCVariable)
            {
                SDCVariable itemData = item.Tag as SDCVariable;
                DialogResult eResult = SDCVariableBaseForm.RunVariableEditForm(itemData.hCVarPtr, false, false);
                if (eResult == DialogResult.OK)
                {
                    item.TailText = itemData.GetDisplayValue();
                    if (itemData.IsValueChanged())
                    {
                        item.BackColor = SDCControlResourceManager.HighlightColor;
                    }
                    else
                    {
                        item.BackColor = originalColor;
                    }
                    // After a confirmed edit, every row is refreshed, not only the one that was
                    // tapped.
                    this.UpdateForm();
                }
            }
            this.subItemListBox.Enabled = true;
            // Forces a redraw of the tapped row, even when the edit was cancelled.
            item.TriggerOnUpdateListItem();
            updateTimer.Enabled = true;
        }

        /// <summary>
        /// The tail text is reassigned for each row on every pass, so each row notifies the grid
        /// every second. BackColor notifies only when the highlight state flips.
        /// </summary>
        protected void UpdateForm()
        {
            SDCVariable itemData = null;
            foreach (SDCListItemData item in this.subItemListBox.SDCItemList)
            {
                if (item.Tag is SDCVariable)
                {
                    itemData = (SDCVariable)item.Tag;

                    item.TailText = itemData.GetDisplayValue();
                    if (itemData.IsValueChanged())
                    {
                        item.BackColor = SDCControlResourceManager.HighlightColor;
                    }
                    else
                    {
                        item.BackColor = originalColor;
                    }
                }
            }
        }

        /// <summary>
        /// Only variables that report a change get CancelChange; unchanged ones are left alone.
        /// </summary>
        protected void CancelChanges()
        {
            if (this.subItemListBox.SDCItemList.Count > 0)
            {
                SDCVariable itemData = null;
                foreach (SDCListItemData item in this.subItemListBox.SDCItemList)
                {
                    if (item.Tag is SDCVariable)
                    {
                        itemData = item.Tag as SDCVariable;
                        if (itemData.IsValueChanged())
                        {
                            itemData.CancelChange();
                        }
                        itemData = null;
                    }
                }
            }
        }

        /// <summary>
        /// This class does nothing here; subclasses decide what OK does.
        /// </summary>
        protected virtual void ButtonOK_Tapped(object sender, EventArgs e)
        {
        }

        protected virtual void ButtonCancel_Tapped(object sender, EventArgs e)
        {
            CancelChanges();
        }

        #region Close

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The timer stops before base closing, so no refresh runs against a closing form.
            updateTimer.Enabled = false;
            base.OnClosing(e);
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                waoData = null;

                // The timer is stopped, disposed and cleared. A later OnClosing would then throw,
                // because it assumes the timer exists.
                if (updateTimer != null)
                {
                    updateTimer.Enabled = false;
                    updateTimer.Dispose();
                    updateTimer = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
