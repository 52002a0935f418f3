/*
 * Shows a grid of cells as a table in a form and lets the user edit the variables behind them. The
 * constructor stores the grid and hides the help button. InitialForm must then run: it subscribes
 * UpdateGrid to the grid's update event, sets up the toolbar, and builds the table columns and
 * rows from the grid's cell lists. UpdateGrid refreshes either every cell or only the cells of one
 * symbol, keeping each cell's read-only mask bit, highlight colour and text in step. Clicking an
 * editable cell opens an edit dialog and then refreshes that symbol, and Dispose removes the event
 * subscription.
 */
#region usign Header
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;
#endregion

namespace SOLVIZA.SDCControls.Forms
{
	public class SDCDrawGridForm : SDCBaseUpdateForm
	{
		/// <summary>
		/// Mask bit that marks a cell as not editable. UpdateGrid sets or clears it, and the click
		/// handler checks it.
		/// </summary>
		private const uint VAR_MASK_BIT_readOnlyRealTime = 8u;
		/// <summary>
		/// Mask bit that makes a cell's text appear as asterisks when the table is first built.
		/// </summary>
		private const uint VAR_MASK_BIT_EncoreOnly = 1024u;

		protected ucTable gridBox;
		protected SDCDrawGrid drawGrid;
		/// <summary>
		/// Text colour of the first cell, used to restore cells that are no longer highlighted.
		/// </summary>
		protected Color originalColor;

		#region windows

		private void InitializeComponent()
		{
			gridBox = new ucTable();
			SuspendLayout();
			// 
			// gridBox
			// 
			this.gridBox.ColumnHeadAlwaysVisible = true;
			this.gridBox.ColumnHeadHeight = 55;
			this.gridBox.Location = new System.Drawing.Point(0, 120);
			this.gridBox.Name = "gridBox";
			this.gridBox.Size = new System.Drawing.Size(480, 620);
			this.gridBox.OnTableCellClicked += new ucTable.OnTableCellClickedEventHandler(SDCDrawGridForm_TableCellClicked);
			// 
			// SDCDrawGridForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(gridBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SDCDrawGridForm";
			ResumeLayout(false);
		}

        #endregion

        protected SDCDrawGridForm()
            : base()
        {
            //
            // The InitializeComponent() call is required for defining the
            // containers (e.g., panels) used to align visual elements.
            //
            InitializeComponent();
        }

        public SDCDrawGridForm(SDCDrawGrid mainDDItem)
            : this()
        {
            // Every later method reads this grid, so InitialForm does nothing and returns false if
            // it is null.
            drawGrid = mainDDItem;
            // Help stays hidden unless InitialHelpButton finds help text for the grid.
            sdcToolBar.ButtonHelp.Enabled = false;
            sdcToolBar.ButtonHelp.Visible = false;
        }

        #region functions

        public virtual bool InitialForm()
        {
            this.SuspendLayout();
            Boolean retVal = false;
            if (drawGrid != null)
            {
                titleBar.Title = drawGrid.GetLabel();
                // Register EventHandler
                drawGrid.SDCControlUpdateEvent += new SDCModule.SDCDrawClass.SDCControlUpdateEventHandler(UpdateGrid);
                // Initial
                InitialToolBar();
                retVal = InitialGridBox();
            }
            this.ResumeLayout();
            return retVal;
        }

        /// <summary>
        /// Returns false, and adds no columns or rows, when the grid data cannot be loaded.
        /// </summary>
        protected bool InitialGridBox()
        {
            Boolean retVal = false;
            int count = 0;
            if (drawGrid.InitialGridData() == RETURNCODE.SUCCESS)
            {
                if (drawGrid.IsHasHeader == true)
                {
                    gridBox.ColumnHeadAlwaysVisible = true;
                    foreach (string header in drawGrid.GridHeaderList)
                    {
                        // Each header becomes a column 135 pixels wide.
                        gridBox.AddColumn(header, 135);
                    }
                }
                else
                {
                    gridBox.ColumnHeadAlwaysVisible = false;
                }

                foreach (List<GridCellInfo> rowCellList in drawGrid.GridCellList)
                {
                    // Holds one text per cell in the row, in column order, with count as the
                    // column index.
                    string[] cellTexts = new string[rowCellList.Count];
                    count = 0;
                    foreach (GridCellInfo item in rowCellList)
                    {
                        // get mask data
                        if (item.CellBaseData != null && item.CellBaseData is SDCDrawBase)
                        {
                            // Gathers each cell's item into the base form's update list.
                            updateVariableList.Add((item.CellBaseData as SDCDrawBase).GetItem());
                        }

                        if (Convert.ToBoolean(item.Mask & VAR_MASK_BIT_EncoreOnly) == false)
                        {
                            cellTexts[count] = item.CellText;
                        }
                        else
                        {
                            // Keeps the length but hides the content: a masked cell with text
                            // "abc" shows "***".
                            cellTexts[count] = new String('*', item.CellText.Length);
                        }
                        count++;
                    }
                    gridBox.AddRow(55, cellTexts);
                }

                // Taken before UpdateGrid recolours any cell's text.
                originalColor = gridBox.Rows[0][0].ForeColor;
                // A symbol ID of -1 refreshes every cell and also recalculates whether the grid is
                // enabled.
                UpdateGrid(UpdateType.java_all, -1);

                retVal = true;

            }
            return retVal;
        }

        /// <summary>
        /// Refreshes cells whose symbol matches symbolID, or all cells when symbolID is -1. Cells
        /// with a symbol ID of 0 are refreshed only in the full pass.
        /// </summary>
        protected bool UpdateGrid(UpdateType updateType, int symbolID)
        {
            Boolean retVal = false;
            int k, j;
            SDCDrawBase itemData = null;
            GridCellInfo cellInfo;

            if (symbolID == -1)
            {
                titleBar.Title = drawGrid.GetLabel();
                ulong gridHandling = 0;
                // The grid is enabled only when the handling query succeeds and the value has bit
                // 2 set. A failed query disables it.
                if (drawGrid.GetGridHandling(ref gridHandling) == RETURNCODE.SUCCESS)
                {
                    if (Convert.ToBoolean(gridHandling & 2ul))
                    {
                        gridBox.Enabled = true;
                    }
                    else
                    {
                        gridBox.Enabled = false;
                    }
                }
                else
                {
                    gridBox.Enabled = false;
                }
            }
            for (k = 0; k < drawGrid.GridCellList.Count; k++)
            {
                List<GridCellInfo> rowCellList = drawGrid.GridCellList[k];
                for (j = 0; j < rowCellList.Count; j++)
                {
                    cellInfo = rowCellList[j];
                    if (cellInfo.CellBaseData is SDCDrawBase)
                    {
                        itemData = cellInfo.CellBaseData as SDCDrawBase;
                        if ((itemData.SymbolID != 0 && symbolID == (long)itemData.SymbolID) ||
                            symbolID == -1)
                        {
                            // Only these display styles show a value read from the variable, and
                            // only they can be made editable. Any other style shows its label and
                            // is always read-only.
                            if (itemData.DisplayType == menuItemDrawingStyles.Enterable_Pulldown ||
                                itemData.DisplayType == menuItemDrawingStyles.Misc_Enterable_Pulldown ||
                                itemData.DisplayType == menuItemDrawingStyles.Current_Report_Pulldown ||
                                itemData.DisplayType == menuItemDrawingStyles.Misc_Enterable_Status_Pulldown ||
                                itemData.DisplayType == menuItemDrawingStyles.Code_Entry)
                            {
                                // A disabled grid makes every value cell read-only. For example, a
                                // mask of 9 becomes 1 when the bit is cleared and returns to 9
                                // when it is set.
                                if (itemData.IsReadOnlyRealTime() || !gridBox.Enabled)
                                {
                                    cellInfo.Mask |= VAR_MASK_BIT_readOnlyRealTime;
                                }
                                else
                                {
                                    cellInfo.Mask &= ~VAR_MASK_BIT_readOnlyRealTime;
                                }
                                if (itemData.IsDataBaseDisplayValueChanged())
                                {
                                    // Yellow marks a value whose displayed database value has
                                    // changed. Otherwise the cell returns to the colour taken when
                                    // the table was built.
                                    gridBox.SetTableCellColor(k, j, Color.FromArgb(255, 255, 0));
                                }
                                else
                                {
                                    gridBox.SetTableCellColor(k, j, originalColor);
                                }
                                cellInfo.CellText = (itemData as SDCDrawVariable).ReadValue();
                            }
                            else
                            {
                                cellInfo.CellText = itemData.GetLabel();
                                cellInfo.Mask |= VAR_MASK_BIT_readOnlyRealTime;
                            }
                            gridBox.SetCellText(k, j, cellInfo.CellText);
                            // Stores cellInfo back into the row list, so the click handler sees
                            // the updated mask and text.
                            rowCellList[j] = cellInfo;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Editing happens only when the grid is set, the clicked position is inside the grid's row
        /// and column sizes, the read-only bit is clear, and the cell holds a draw item.
        /// </summary>
        protected void SDCDrawGridForm_TableCellClicked(ucTable table, TableCell cell)
        {
            SDCDrawBase itemData;

            if (drawGrid != null)
            {
                if (cell.RowNumber < drawGrid.RowSize &&
                    cell.ColumnNumber < drawGrid.ColumnSize)
                {
                    GridCellInfo cellInfo = drawGrid.GridCellList[cell.RowNumber][cell.ColumnNumber];

                    if (Convert.ToBoolean(cellInfo.Mask & VAR_MASK_BIT_readOnlyRealTime) == false &&
                        cellInfo.CellBaseData != null && cellInfo.CellBaseData is SDCDrawBase)
                    {
                        itemData = cellInfo.CellBaseData as SDCDrawBase;
                        RunEditForm(itemData);
                        // The edited symbol is refreshed whatever the dialog returned, so its
                        // cells pick up any new value, colour or read-only state.
                        UpdateGrid(UpdateType.java_question, (int)itemData.SymbolID);
                    }
                }
            }
        }

        protected DialogResult RunEditForm(SDCDrawBase cellBaseData)
        {
            DialogResult resultValue = DialogResult.Cancel;
            // A nonzero relation ID sends the edit to the write-as-one dialog. Zero opens the
            // single-variable edit form.
            uint waoID = cellBaseData.GetWAORelationID();
            if (waoID != 0)
            {
                resultValue = RunWriteAsOneForm(waoID);
            }
            else
            {
                resultValue = SDCVariableBaseForm.RunVariableEditForm(cellBaseData.GetItem(), false, true);
            }
            return resultValue;
        }

        protected DialogResult RunWriteAsOneForm(uint waoID)
        {
            // Cancel is returned when the dialog fails to initialise and is never shown. The using
            // block disposes the dialog in both cases.
            DialogResult resultValue = DialogResult.Cancel;
            using (SDCWriteAsOneForm editWindow = new SDCWriteAsOneForm(waoID))
            {
                if (editWindow.InitialForm())
                {
                    resultValue = editWindow.ShowDialog();
                }
            }
            return resultValue;
        }

        protected virtual void InitialToolBar()
        {
            InitialHelpButton();
            // The back button is turned on only for the title style that includes one.
            if (titleBar.Style == TitleBarStyle.Title_text_with_back_button)
            {
                InitialBackButton();
            }
        }


        protected virtual void InitialHelpButton()
        {
            // Shows help and wires the tap handler only when the grid has help text, which
            // reverses what the constructor did.
            if (!string.IsNullOrEmpty(drawGrid.GetHelp()))
            {
                sdcToolBar.ButtonHelp.Enabled = true;
                sdcToolBar.ButtonHelp.Visible = true;
                sdcToolBar.ButtonHelp.Tapped += ButtonHelp_Tapped;
            }
        }

        protected virtual void ButtonHelp_Tapped(object sender, EventArgs e)
        {
            if (drawGrid != null)
            {
                // The help dialog takes the grid's help text and uses its label as the title.
                using (SDCHelpForm editWindow = new SDCHelpForm(drawGrid.GetHelp(), drawGrid.GetLabel()))
                {
                    editWindow.ShowDialog();
                }
            }
        }

        protected virtual void InitialBackButton()
        {
            titleBar.LeftButton.Enabled = true;
            titleBar.LeftButton.Visible = true;
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {

            }
            // Unsubscribing is needed because the grid's event would otherwise keep calling
            // UpdateGrid on this form. A new delegate for the same method on the same instance
            // compares equal, so the removal matches the one added in InitialForm. This runs
            // whether or not disposing is true.
            if (drawGrid != null)
            {
                drawGrid.SDCControlUpdateEvent -= new SDCModule.SDCDrawClass.SDCControlUpdateEventHandler(UpdateGrid);
                drawGrid = null;
            }
            base.Dispose(disposing);

        }

        #endregion

    }
}
