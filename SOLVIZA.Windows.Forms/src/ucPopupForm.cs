/*
 * Provides a borderless popup form that remembers the control it was opened for and tracks a
 * State: 0 before first activation, 1 while active, 2 after losing activation. Activation sets
 * Utils.TouchEnabled to false. Deactivation hides the form and forgets the context control, and
 * painting only clears to BackColor.
 */
using XmasCE.OS;
using System;
using System.ComponentModel;
using System.Drawing;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace SOLVIZA.Windows.Forms
{
    public class ucPopupForm : ucForm
    {

        public System.Windows.Forms.Control ContextControl { get{ return _ContextControl;} protected set{_ContextControl = value;} }
        public int State { get { return _State;} protected set{_State = value;}}

        private System.Windows.Forms.Control _ContextControl = null;
        public int _State = 0;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ucPopupForm()
        {
            InitializeComponent();
            StatusBarVisible = false;
        }

        #region Functions
        public virtual void Show(System.Windows.Forms.Control menuContextControl)
        {
            // ContextControl is set before Show, so it is already in place when OnActivated runs.
            ContextControl = menuContextControl;
            Show();
        }

        protected override void OnActivated(EventArgs e)
        {
            State = 1;
            Utils.TouchEnabled = false;
            base.OnActivated(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            // Losing activation hides the form at once and clears ContextControl, so the next
            // Show(control) has to pass it again.
            base.Hide();
            State = 2;
            ContextControl = null;

            base.OnDeactivate(e);
        }
        #endregion Functions

        #region Events
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.Clear(this.BackColor);
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ucPopupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ucPopupForm";
            this.Text = "ucPopupForm";
            this.ResumeLayout(false);

        }
        #endregion
        #endregion Events
    }
}
