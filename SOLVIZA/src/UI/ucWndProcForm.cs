/*
 * Provides a borderless form base whose window procedure handles a few messages itself and passes
 * every other message to the previous window procedure through CallWindowProc. Layout-change and
 * app-notify messages go to virtual hooks that do nothing here, so subclasses override OnReLayout
 * and OnAppNotified to react. A copy-data message carrying a specific text command ends the
 * application.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using XmasCE.OS;
using SOLVIZA.Core;

namespace SOLVIZA.Windows.Forms
{
    public class ucWndProcForm : SOLVIZA.Windows.Forms.ucForm
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ucWndProcForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ucWndProcForm";
            this.Text = "ucWndProcForm";
            this.ResumeLayout(false);
        }
        private System.ComponentModel.IContainer components = null;

        public ucWndProcForm()
            : base()
        {
            InitializeComponent();
        }

        ~ucWndProcForm()
        {
            // Passing false skips disposing the components container and leaves only base cleanup.
            this.Dispose(false); 
        }

        /// <summary>
        /// Returning false keeps the designer from writing BackColor into generated code.
        /// </summary>
        private bool ShouldSerializeBackColor()
        {
            return false;
        }


        protected override IntPtr DefWndProc(IntPtr hWnd, XmasCE.OS.WM msg, IntPtr wParam, IntPtr lParam)
        {
            switch (msg)
            {
                case WM.SOLVIZA_LAYOUT_CHANGED:
                    // wParam is passed on as the source window and lParam is narrowed to an int
                    // count.
                    OnReLayout(wParam, lParam.ToInt32());
                    return IntPtr.Zero;
                case WM.SOLVIZA_APP_NOTIFY:
                    OnAppNotified(wParam, lParam);
                    return IntPtr.Zero;
                case WM.COPYDATA:
                    {
                        var cds = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                        var bs = new byte[cds.cbData];
                        Marshal.Copy(cds.lpData, bs, 0, bs.Length);
                        // The cbData bytes are decoded with the system default code page, so the
                        // text must match the command exactly.
                        var message = System.Text.Encoding.Default.GetString(bs, 0, bs.Length);
                        // Any nonzero dwData becomes true for ApplicationEx.Exit.
                        var r = cds.dwData == 0 ? false : true;
                        if(!string.IsNullOrEmpty(message) && "EXIT_SOLVIZA_EXE_NOTIFY".Equals(message))
                            ApplicationEx.Exit(r);
                    }
                    return IntPtr.Zero;
                case WM.SETCURSOR:
                    {
                        // The cursor is moved to a fixed position before the default handling
                        // runs.
                        Native.SetCursorPos(480, 1000);
                        return Native.CallWindowProc(prevWndProc, hWnd, msg, wParam, lParam);
                    }
            }

            return Native.CallWindowProc(prevWndProc, hWnd, msg, wParam, lParam);
        }

        protected virtual void OnReLayout(IntPtr hWndFrom, int subWndCount)
        {
        }

        protected virtual void OnAppNotified(IntPtr wParam, IntPtr lParam)
        {
        }
    }
}
