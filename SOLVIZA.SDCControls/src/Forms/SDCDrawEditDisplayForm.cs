/*
 * Shows a draw edit display as a paged list. Read-only rows for its display variables come first,
 * then tappable rows for its edit variables, and each row is tagged with its SDCVariable. Every
 * variable handle is added to bh, which OnLoad passes to the module's ReadVariables. A one-second
 * timer then refreshes the tail text of the rows on the current page and highlights editable rows
 * whose value has changed. Callers construct the form with the display and call InitialForm before
 * showing it. Tapping an enabled row pauses refreshes while an edit or write-as-one dialog runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

using SDCModule;
using SDCModule.SDCDrawClass;

using HCDD_H = System.IntPtr;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCDrawEditDisplayForm : SDCBaseForm
    {
        /// <summary>
        /// The paged grid holding every row; UpdateDisplayBox indexes its SDCItemList by page.
        /// </summary>
        protected ucSDCBasePageGrid<SDCListItemData> displayBox;
        protected SDCDrawEditDisplay drawEditDisplay;

        /// <summary>
        /// The background of an edit row as first created. It is captured once and used to restore
        /// rows whose value is no longer changed.
        /// </summary>
        protected Color originalColor;
        /// <summary>
        /// Created only in OnLoad, so OnClosing and EditItem_Tapped rely on the form having been
        /// loaded.
        /// </summary>
        protected Timer updateTimer;

        /// <summary>The variables shown and edited: the list the module refreshes for this form.</summary>
        protected List<IntPtr> bh { get { return updateVariableList; } }





        private void InitializeComponent()
        {
            this.displayBox = new SOLVIZA.SDCControls.BaseComponent.ucSDCBasePageGrid<SOLVIZA.SDCControls.Forms.SDCListItemData>();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.OnOnlyTitle;
            // 
            // displayBox
            // 
            this.displayBox.AutoScroll = true;
            this.displayBox.Name = "displayBox";
            // 
            // SDCDrawEditDisplayForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.displayBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCDrawEditDisplayForm";
            this.Title = "Edit Display Form";
            this.ResumeLayout(false);
        }


        protected SDCDrawEditDisplayForm()
        {
            InitializeComponent();
        }
        public SDCDrawEditDisplayForm(SDCDrawEditDisplay mainDDItem)
            : this()
        {
            this.drawEditDisplay = mainDDItem;



            this.sdcToolBar.ButtonHelp.Enabled = false;
            this.sdcToolBar.ButtonHelp.Visible = false;
            // Starts the handle list empty before InitialForm fills it.
            bh.Clear();
        }





        /// <summary>
        /// Sets the title, toolbar and rows. It returns true only if GenerateEditList added at
        /// least one row, so a display with read-only rows but no editable rows reports false. The
        /// row handlers are hooked even when drawEditDisplay is null.
        /// </summary>
        public virtual bool InitialForm()
        {
            SuspendLayout();



            bool loadFlag = false;

            if (drawEditDisplay != null)
            {
                titleBar.Title = this.drawEditDisplay.GetLabel();
                InitialToolBar();

                // Display rows are added before edit rows, so read-only values appear first in the
                // grid.
                GenerateDisplayList();
                loadFlag = GenerateEditList();
            }




            displayBox.OnDrawItem = this.PageList_OnDrawItem;
            displayBox.OnItemClicked = this.PageList_OnItemClicked;

            ResumeLayout();

            return loadFlag;
        }

        /// <summary>
        /// Adds one disabled row for each display handle whose variable initialises. Each handle
        /// goes into bh even when initialisation fails. Returns whether any row was added.
        /// </summary>
        protected bool GenerateDisplayList()
        {
            bool loadFlag = false;

            List<HCDD_H> displayList;
            if (drawEditDisplay.GetDisplayList(out displayList) == RETURNCODE.SUCCESS)
            {
                SDCVariable variableItem = null;
                SDCListItemData item = null;

                int itemCount = 0;
                foreach (HCDD_H itemPointer in displayList)
                {
                    bh.Add(itemPointer);

                    variableItem = new SDCVariable(itemPointer);
                    if (variableItem.InitialVariable() == RETURNCODE.SUCCESS)
                    {



                        item = GenerateDisplayItem(variableItem);



                        if (item != null)
                        {
                            displayBox.AddItem(item);
                            itemCount++;

                            loadFlag = true;
                        }
                    }
                }
            }

            return loadFlag;
        }

        protected SDCListItemData GenerateDisplayItem(SDCVariable itemData)
        {
            SDCListItemData item = new SDCListItemData();
            if (item != null)
            {
                item.HeadText = itemData.Label;
                item.TailText = itemData.GetDisplayValue();
                item.ItemStyle = ListItemStyle.Normal;

                item.Tag = itemData;
                

                // Disabled rows ignore clicks and never get change highlighting in
                // UpdateDisplayBox.
                item.Enabled = false;
            }

            return item;
        }





        /// <summary>
        /// Works like GenerateDisplayList but adds enabled rows, and its result becomes the result
        /// of InitialForm.
        /// </summary>
        protected bool GenerateEditList()
        {
            bool loadFlag = false;

            List<HCDD_H> editList;
            if (drawEditDisplay.GetEditList(out editList) == RETURNCODE.SUCCESS)
            {
                SDCVariable variableItem = null;
                SDCListItemData item = null;

                int itemCount = 0;
                foreach (HCDD_H itemPointer in editList)
                {
                    bh.Add(itemPointer);

                    variableItem = new SDCVariable(itemPointer);
                    if (variableItem.InitialVariable() == RETURNCODE.SUCCESS)
                    {



                        item = GenerateEditItem(variableItem);



                        if (item != null)
                        {
                            displayBox.AddItem(item);
                            itemCount++;

                            loadFlag = true;
                        }
                    }
                }
            }

            return loadFlag;
        }

        protected SDCListItemData GenerateEditItem(SDCVariable itemData)
        {
            SDCListItemData item = new SDCListItemData();
            if (item != null)
            {
                // The colour is empty only until the first edit row is built, so that row's
                // default background becomes the restore colour.
                if (originalColor.IsEmpty)
                {
                    originalColor = item.BackColor;
                }

                item.HeadText = itemData.Label;
                item.TailText = itemData.GetDisplayValue();
                item.Tag = itemData;

                item.Enabled = true;
            }

            return item;
        }





        /// <summary>
        /// A variable with a nonzero write-as-one relation ID is edited through the combined form,
        /// and any other through the single-variable editor. The result is Cancel for a null
        /// variable, or when the write-as-one form fails to initialise.
        /// </summary>
        protected DialogResult RunEditForm(SDCVariable editVariable)
        {
            DialogResult editForm = System.Windows.Forms.DialogResult.Cancel;

            if (editVariable != null)
            {
                uint woVarID = editVariable.GetWAORelationID();
                if (woVarID != 0)
                {
                    editForm = RunWriteAsOneForm(woVarID);
                }
                else
                {
                    editForm = SDCVariableBaseForm.RunVariableEditForm(editVariable.hCVarPtr, true, true);
                }
            }

            return editForm;
        }



        protected DialogResult RunWriteAsOneForm(uint waoID)
        {
            System.Windows.Forms.DialogResult editForm = System.Windows.Forms.DialogResult.Cancel;

            using (SOLVIZA.SDCControls.Forms.SDCWriteAsOneForm wao = new SDCWriteAsOneForm(waoID))
            {
                if (wao.InitialForm())
                {
                    editForm = wao.ShowDialog();
                }
            }

            return editForm;
        }





        protected virtual void InitialToolBar()
        {
            InitialHelpButton();
        }

        /// <summary>
        /// The help button stays hidden, as the constructor left it, unless the display has
        /// non-empty help text.
        /// </summary>
        protected virtual void InitialHelpButton()
        {

            if (!string.IsNullOrEmpty(drawEditDisplay.GetHelp()))
            {
                sdcToolBar.ButtonHelp.Enabled = true;
                sdcToolBar.ButtonHelp.Visible = true;
                sdcToolBar.ButtonHelp.Tapped += new System.EventHandler(this.ButtonHelp_Tapped);
            }
            

        }

        protected virtual void ButtonHelp_Tapped(Object sender, EventArgs e)
        {
            if (drawEditDisplay != null)
            {
                using (SOLVIZA.SDCControls.Forms.SDCHelpForm helpForm = new SDCHelpForm(drawEditDisplay.GetHelp(), drawEditDisplay.GetLabel()))
                {
                    helpForm.ShowDialog();
                }
            }
        }



        #region Form Overrides

        protected override void OnClosing(CancelEventArgs e)
        {
            // Stops refreshes and detaches the handler before the form closes.
            updateTimer.Enabled = false;
            updateTimer.Tick -= this.OnTimer;



            base.OnClosing(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Refreshes every 1000 ms once the form is shown.
            updateTimer = new Timer();
            updateTimer.Tick += OnTimer;
            updateTimer.Interval = 1000;
            updateTimer.Enabled = true;

            // Asks the module once for the values of every collected handle.
            SDCModule.SDCModule.SDCInstance.ReadVariables(bh);
        }

        protected void OnTimer(Object sender, EventArgs e)
        {
            UpdateForm();
        }

        protected void UpdateForm()
        {
            UpdateDisplayBox();
        }

        protected void UpdateDisplayBox()
        {
            SDCListItemData itemData = null;
            SDCVariable variableItem = null;

            // Only rows on the current page are refreshed. For example, page index 2 with 8 items
            // per page over 20 rows gives startIndex 16 and tempStart 24, and endIndex is clamped
            // to 20, so rows 16 to 19 are updated.
            int startIndex = displayBox.CurrentPageIndex * displayBox.ItemsPerPage;

            int tempStart = (displayBox.CurrentPageIndex + 1) * displayBox.ItemsPerPage;
            int endIndex = tempStart <= displayBox.SDCItemList.Count ? tempStart : displayBox.SDCItemList.Count;





            if (startIndex >= 0 && endIndex <= displayBox.SDCItemList.Count)
            {

                for (int i = startIndex; i < endIndex; i++)
                {
                    itemData = displayBox.SDCItemList[i];
                    if (itemData.Tag is SDCVariable)
                    {
                        variableItem = (SDCVariable)itemData.Tag;
                        itemData.TailText = variableItem.GetDisplayValue();

                        // Highlighting applies only to editable rows; read-only rows only get
                        // fresh text.
                        if (itemData.Enabled)
                        {
                            if (variableItem.IsValueChanged())
                            {
                                itemData.BackColor = SDCControlResourceManager.HighlightColor;
                            }
                            else
                            {
                                itemData.BackColor = originalColor;
                            }
                        }
                    }
                }
            }
        }


        protected void EditItem_Tapped(Object sender, EventArgs e)
        {
            // The timer is paused and the grid disabled while the modal editor runs, so rows are
            // not refreshed or tapped again during an edit. Both are restored afterwards whatever
            // the dialog returns.
            updateTimer.Enabled = false;
            if (sender is SDCListItemData)
            {
                SDCListItemData item = sender as SDCListItemData;

                displayBox.Enabled = false;
                if (item.Tag != null && item.Tag is SDCVariable)
                {
                    SDCVariable itemVariable = item.Tag as SDCVariable;
                    if (RunEditForm(itemVariable) == DialogResult.OK)
                    {

                    }
                }
                displayBox.Enabled = true;
            }
            updateTimer.Enabled = true;
        }

        private void PageList_OnDrawItem(Graphics g, SDCListItemData obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // The last argument is true when the row's bottom lies at least one row height above
            // the form's bottom.
            SDCUIHelper.DrawNormalItem(g, itemRect, obj.HeadText, null, obj.UnitText, obj.TailText, obj.ItemStyle, obj.Enabled, obj.Checked, obj.IsDynamic, itemRect.Bottom <= (this.Height - itemRect.Height));
        }

        /// <summary>
        /// Clicks on disabled display rows do nothing.
        /// </summary>
        protected void PageList_OnItemClicked(SDCListItemData obj)
        {
            if (obj.Enabled)
            {
                EditItem_Tapped(obj, null);
            }
        }


        /// <summary>
        /// Stops and releases the timer so no Tick fires after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {



                this.drawEditDisplay = null;



                if (this.updateTimer != null)
                {
                    this.updateTimer.Enabled = false;
                    this.updateTimer.Dispose();
                    this.updateTimer = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
