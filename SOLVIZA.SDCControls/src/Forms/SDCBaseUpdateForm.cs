/*
 * Base form for dialogs refreshed by update notifications. Subclasses override Update, and
 * SDCUpdateHelper is the entry point that runs it on the form's UI thread. Two synchronized events
 * let callers attach and detach handlers for registering and unregistering update variables.
 */
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SDCModule;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.DrawBaseListItem;
using SDCModule.SDCDrawClass;
using XmasCE.IO.Log;
using SOLVIZA.SDCControls.Resources;

namespace SOLVIZA.SDCControls.Forms {
    public class SDCBaseUpdateForm : SDCBaseForm {
        public delegate void MethodInvoker();
        private StaleVariableMethodInvoker registerDispatcher = null;
        private MethodInvoker unregisterDispatcher = null;

        /// <summary>
        /// The synchronized accessors lock the form instance, so concurrent add and remove calls
        /// are serialized and no handler is lost.
        /// </summary>
        public event StaleVariableMethodInvoker RegisterUpdateVariable {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                registerDispatcher += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                registerDispatcher -= value;
            }
        }

        public event MethodInvoker UnregisterUpdateVariable {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                unregisterDispatcher += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                unregisterDispatcher -= value;
            }
        }

        private void InitializeComponent() {
            this.updateVariableList = new List<System.IntPtr>();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Style = TitleBarStyle.BackButtonOnly;
            this.sdcToolBar.ButtonHelp.Enabled = false;
            this.sdcToolBar.ButtonHelp.Visible = false;
            // 
            // SDCBaseUpdateForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCBaseUpdateForm";
            this.ResumeLayout(false);

        }


        protected SDCBaseUpdateForm() {
            InitializeComponent();
        }

        /// <summary>
        /// From a non-UI thread, the update is queued with BeginInvoke and the caller does not
        /// wait; on the UI thread, Invoke runs it at once. Either way, the result of Update is
        /// dropped and false is returned.
        /// </summary>
        protected bool SDCUpdateHelper(UpdateType updateType, int symbolID) {
            MethodInvoker updateHelper = delegate () { Update(updateType, symbolID); };
            MethodInvoker asynchUpdateHelper = () => { Update(updateType, symbolID); };

            if (this.InvokeRequired) {
                this.BeginInvoke(updateHelper);
            }
            else {
                Invoke(asynchUpdateHelper);
            }

            return false;
        }

        /// <summary>
        /// The default does nothing; subclasses override it to apply the update to their controls.
        /// </summary>
        protected virtual bool Update(UpdateType updateType, int symbolID) {
            return false;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
            }

            base.Dispose(disposing);
        }
    }
}
