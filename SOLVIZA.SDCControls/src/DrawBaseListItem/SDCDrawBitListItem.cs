/*
 * Shows one draw bit as a checkable list row. The bit's label becomes the head text, its current
 * value drives the check mark, and the background is highlighted while the bit reports a changed
 * database display value. Tapping a writable bit opens a modal check editor; tapping a bit that is
 * read-only in real time opens a message with its status and help. Update, the tap handler and
 * UpdateHighlight all read the same ddDrawData reference, and Dispose clears it so that later
 * calls do nothing.
 */
using System;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.SDCControls.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.SDCControls.DrawBaseListItem
{
    public class SDCDrawBitListItem : SDCDrawBaseListItem
    {
        public SDCDrawBitListItem(SDCDrawBit baseData)
            : base()
        {
            // Default style; it is replaced below only for diagnostic-class bits.
            this.ItemStyle = ListItemStyle.OneSubTitle;

	    ddDrawData = baseData;
	    // With null or disposed data the row keeps its empty head text and unchecked state,
	    // because Update is never run.
	    if ((ddDrawData != null) && !ddDrawData.IsDisposed)
            {
    	    	if (baseData.IsDiagnosticClass())
    	    	{
    		        this.ItemStyle = ListItemStyle.DiagnosticClass; // Diagnostic class
    	        }
                 
    	        // UpdateType.All fills the head text, the check state and the highlight in one
    	        // pass.
    	        this.Update(UpdateType.All, -1);
	        }
        }

        #region Actions

        public override bool Update(UpdateType updateType, int symbolID)
        {
            bool retOK = false;

	        if ((ddDrawData != null) && !ddDrawData.IsDisposed)
            {
                // What is refreshed depends on the type: ValueChanged refreshes only the label,
                // RealTimeValue only the check state and highlight, and All does both.
                if ((updateType == UpdateType.All) || (updateType == UpdateType.ValueChanged))
                {
                    HeadText = ddDrawData.GetLabel();
                }

                if ((updateType == UpdateType.All) || (updateType == UpdateType.RealTimeValue))
                {
                    this.Checked = ((SDCDrawBit)ddDrawData).ReadValue();

                    this.UpdateHighlight();
                }
            }
		
            return retOK;
        }
        #endregion

        #region Event Handler

        public override void SDCListItem_Tapped(Object sender, EventArgs e)
        {
            if ((ddDrawData != null) && !ddDrawData.IsDisposed)
            {
                SDCDrawBit bitData;

                // Writable bits get the editor; bits that are read-only in real time only get an
                // information box.
                if (!ddDrawData.IsReadOnlyRealTime())
                {
                    bitData = ddDrawData as SDCDrawBit;
                    if (bitData != null)
                    {
                        using (SDCMultiSelectForm editBitValueForm = new SDCMultiSelectForm(bitData))
                        {
                            // The dialog opens only if the pre-edit actions succeed and the form
                            // builds its check item. Otherwise it is skipped, and the using block
                            // still disposes the form.
                            if ((bitData.DoPreEditActions() == RETURNCODE.SUCCESS) && editBitValueForm.InitialForm())
                            {
                                if (DialogResult.OK == editBitValueForm.ShowDialog())
                                {
                                    bitData.DoPostEditActions();
                                    // Recomputes the background so the row reflects the value the
                                    // editor just wrote.
                                    this.UpdateHighlight();
                                }
                            }
                        }
                    }
                }
                else
                {
                    bitData = ddDrawData as SDCDrawBit;
                    if (bitData != null)
                    {
                        // For example, a bit labelled "Pump" that is set gives "Pump", a blank
                        // line, then "STATUS:Set"; help text is appended only when it is
                        // non-empty.
                        String messageText = ddDrawData.GetLabel() + Environment.NewLine + Environment.NewLine + (bitData.ReadValue() ? "STATUS:Set" : "STATUS:Clear");
                        String helpTxt = ddDrawData.GetHelp();
                        if (!String.IsNullOrEmpty(helpTxt))
                        {
                            messageText = messageText + Environment.NewLine + "Help:" + helpTxt;
                        }
                        String titleText = bitData.GetLabel();
                        using (SDCMessageForm msgForm = new SDCMessageForm())
                        {
                            msgForm.MessageBox.Text = messageText;
                            msgForm.Title = titleText;
                            msgForm.ShowDialog();
                        }
                    }
                }
            }
        }

        #endregion

        #region Utilities
        protected void UpdateHighlight()
        {
            if ((ddDrawData != null) && !ddDrawData.IsDisposed)
            {
                SDCDrawBit bitData = ddDrawData as SDCDrawBit;
                // The highlight colour is used while a change is reported, and the stored original
                // colour otherwise, so the highlight disappears once the change clears.
                if (bitData.IsDataBaseDisplayValueChanged())
                {
                    this.BackColor = SDCControlResourceManager.HighlightColor;
                }
                else
                {
                    this.BackColor = this.originalColor;
                }
            }
            
        }
        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing) { } // Free any other managed objects here.

	        // Clearing the reference makes the null checks in Update, the tap handler and
	        // UpdateHighlight skip all work after disposal.
	        ddDrawData = null;

            base.Dispose(disposing);
        }

        #endregion
    }
}
