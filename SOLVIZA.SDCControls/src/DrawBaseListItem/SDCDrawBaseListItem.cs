/*
 * A list-row base for one SDCDrawBase item: it mirrors the item's dynamic flag, recolours the row
 * from the item's change state and opens an editor for it. RunEditForm picks the editor. It uses
 * SDCWriteAsOneForm when the item reports a nonzero relation ID, and the variable edit form
 * otherwise. A confirmed write-as-one edit calls UpdateList, which raises OnUpdatePageGrid so the
 * owner can refresh its grid. Two static flags shared by every instance take part in the highlight
 * decision for symbol ID 162 only.
 */
using System.Windows.Forms;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Resources;

namespace SOLVIZA.SDCControls.DrawBaseListItem
{
    using SOLVIZA.SDCControls.Forms;
    using SDCModule;
    using SDCModule.SDCDrawClass;

    public class SDCDrawBaseListItem : SDCListItemData
    {
        /// <summary>
        /// Each non-null assignment copies IsDynamic from the draw data; assigning null keeps the
        /// previous IsDynamic value.
        /// </summary>
        public SDCDrawBase ddDrawData
        {
            get
            {
                return _ddDrawData;
            }
            set
            {
                _ddDrawData = value;

                if (_ddDrawData != null)
                {
                    this.IsDynamic = _ddDrawData.IsDynamic;
                }
            }
        }
        protected SDCDrawBase _ddDrawData = null;

        public event MethodInvoker OnUpdatePageGrid;

        /// <summary>
        /// Static, so one value is shared by all rows; UpdateHighlight checks it only for an
        /// unchanged item with symbol ID 162.
        /// </summary>
        public static byte ChangPollAddrFlag = 0;
        /// <summary>
        /// Static and shared by all rows; UpdateHighlight checks it only for a changed item with
        /// symbol ID 162.
        /// </summary>
        public static bool WritePollAddrFlag = false;

        protected SDCDrawBaseListItem() { }

        protected override void Dispose(bool disposing)
        {
            // Drops every subscriber before base cleanup, so a disposed row no longer calls back
            // into its grid.
            OnUpdatePageGrid = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Outcomes: changed and not 162 → highlight; changed and 162 → original colour if
        /// WritePollAddrFlag, else highlight; unchanged, 162 and ChangPollAddrFlag &gt; 0 →
        /// highlight; anything else → original colour. BackColor notifies the grid only when the
        /// colour actually differs.
        /// </summary>
        protected virtual void UpdateHighlight()
        {
            if (ddDrawData != null && !ddDrawData.IsDisposed)
            {
                if (ddDrawData.IsDataBaseDisplayValueChanged())
                {
                    if (ddDrawData.SymbolID != 162)
                    {
                        this.BackColor = SDCControlResourceManager.HighlightColor;
                    }
                    else
                    {
                        if (WritePollAddrFlag)
                        {
                            this.BackColor = this.originalColor;
                        }
                        else
                            this.BackColor = SDCControlResourceManager.HighlightColor;
                    }
                }
                else if (ddDrawData.SymbolID == 162 && ChangPollAddrFlag > 0)
                {
                    this.BackColor = SDCControlResourceManager.HighlightColor;
                }
                else
                {
                    this.BackColor = originalColor;
                }
            }
        }

        protected DialogResult RunWriteAsOneForm(uint waoID)
        {
            // Stays Cancel when InitialForm fails, and in that case no dialog is shown.
            DialogResult fromDialogResult = DialogResult.Cancel;
            using (SDCWriteAsOneForm form = new SDCWriteAsOneForm(waoID))
            {
                if (form.InitialForm())
                {
                    fromDialogResult = form.ShowDialog();
                    if (fromDialogResult == DialogResult.OK)
                    {
                        this.UpdateList();
                    }
                }
            }
            return fromDialogResult;
        }

        protected DialogResult RunEditForm()
        {
            DialogResult fromDialogResult = DialogResult.Cancel;

            if (ddDrawData == null)
                return fromDialogResult;

            // A nonzero ID selects the write-as-one editor below; zero falls back to editing this
            // single variable.
            uint waoID = ddDrawData.GetWAORelationID();


            if (waoID != 0)
            {
                fromDialogResult = RunWriteAsOneForm(waoID);
            }
            else
            {
                // This path returns the editor's result without calling UpdateList, unlike the
                // write-as-one path.
                fromDialogResult = SDCVariableBaseForm.RunVariableEditForm(ddDrawData.GetItem(), ddDrawData.SymbolID, false, true);
            }

            return fromDialogResult;
        }

        protected virtual void UpdateList()
        {
            if (OnUpdatePageGrid != null)
            {
                OnUpdatePageGrid();
            }
        }

        /// <summary>
        /// The base version does nothing and reports false; subclasses supply the refresh.
        /// </summary>
        public virtual bool Update(UpdateType updateType, int symbolID)
        {
            return false;
        }
    }
}
