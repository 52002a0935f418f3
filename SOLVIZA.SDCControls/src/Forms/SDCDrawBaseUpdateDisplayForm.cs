/*
 * Adds live updating to the display form. The constructor registers a variable item's handle in
 * updateVariableList, so SDCBaseForm hands it to the module while the form is active.
 * SDCUpdateHelper runs Update on the UI thread when the item reports a change. Update does nothing
 * here; subclasses override it.
 */
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Resources.Themes;

using SOLVIZA.Windows.Forms;
using XmasCE.IO.Log;

using SDCModule;
using SDCModule.SDCDrawClass;
 
namespace SOLVIZA.SDCControls.Forms
{
    public class SDCDrawBaseUpdateDisplayForm : SDCDrawBaseDisplayForm
    {
        protected SDCDrawBaseUpdateDisplayForm()
            : base()
        {
        }

        public SDCDrawBaseUpdateDisplayForm(SDCDrawBase mainDDItem)
            : base(mainDDItem)
        {
            if (mainDrawData != null)
            {
                // Non-variable items are displayed but never registered for refresh.
                if (mainDrawData.IsVariable())
                {
                    updateVariableList.Add(mainDrawData.GetItem());
                }
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        #region SDC Update Event Handler

        public delegate void MethodInvoker();

        /// <summary>
        /// SDC Event – Update (Refresh) UI on the UI thread when the item changes.
        /// </summary>
        /// <param name="updateType"></param>
        /// <param name="symbolID"></param>
        protected bool SDCUpdateHelper(UpdateType updateType, int symbolID)
        {
            // From another thread the update is queued with BeginInvoke and the caller does not
            // wait; on the UI thread, Invoke runs it at once.
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate { this.Update(updateType, symbolID); });
            }
            else
            {
                this.Invoke((MethodInvoker)delegate { this.Update(updateType, symbolID); });
            }

            // Returns false regardless of what Update returned.
            return false;
        }

        protected virtual bool Update(UpdateType updateType, int symbolID)
        {
            return false;
        }

        /// <summary>
        /// Free unused managed and unmanaged resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            base.Dispose(disposing);
        }

        #endregion //Sdc Update Event Handler
    }
}
