/*
 * Builds a fixed 480 by 340 tile out of four child controls in InitializeComponent, which the
 * constructor must run before any setter touches a child. The three write-only properties push
 * text and image into those children, and every child's Tapped handler funnels into
 * lblHart_Tapped.
 */
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;
using SOLVIZA.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SOLVIZA.App.HARTCommunicator
{
    /// <summary>
    /// Full-size mode tile: image on the left, title and description on the right, and a hidden
    /// arrow at the bottom right. Each child forwards its tap as this control's Tapped event.
    /// </summary>
    public class HARTButton : ucUserControl
    {
        private ucLabel lblItemImg;
        private ucLabel lblItemTitle;
        /// <summary>
        /// Declared as a ucButton, unlike the labels; it draws the description text above the
        /// ProgressBarUp image.
        /// </summary>
        private ucButton lblItemContext;
        private ucLabel lblNext;

        /// <summary>
        /// Setters only; values go straight to the child controls and cannot be read back.
        /// </summary>
        public System.Drawing.Image ItemImage
        {
            set
            {
                this.lblItemImg.Image = value;
            }
        }

        public string ItemTitle
        {
            set
            {
               this.lblItemTitle.Text=value;
            }
        }
        public string ItemContext
        {
            set
            {
                this.lblItemContext.Text = value;
            }
        }

        private System.ComponentModel.IContainer components = null;

        public HARTButton()
        {
            InitializeComponent();
        }

        private void lblHart_Tapped(object sender, EventArgs e)
        {
            // The as cast yields null when a child raises Tapped with arguments that are not
            // GestureEventArgs, so OnTap can receive null.
            OnTap(e as GestureEventArgs);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblItemContext = new ucButton();
            this.lblItemImg = new ucLabel();
            this.lblItemTitle = new ucLabel();
            this.lblNext = new ucLabel();
            this.SuspendLayout();
            // 
            // lblItemTitle
            // 
            this.lblItemTitle.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblItemTitle.AutoAdjustmentFont = true;
            this.lblItemTitle.ForeColor = System.Drawing.Color.FromArgb(200,200,200);
            this.lblItemTitle.Font =  new System.Drawing.Font("", 20f, System.Drawing.FontStyle.Bold);
            this.lblItemTitle.IsDefaultColorKey = false;
            this.lblItemTitle.Location = new System.Drawing.Point(250, 10);
            this.lblItemTitle.Name = "lblItemTitle";
            this.lblItemTitle.Size = new System.Drawing.Size(200, 80);
            this.lblItemTitle.TabIndex = 3;
            this.lblItemTitle.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
        
            this.lblItemTitle.Tapped += new System.EventHandler(this.lblHart_Tapped);
            // 
            // lblItemContext
            // 
            this.lblItemContext.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblItemContext.BackColor = ThemesManager.Theme.FormBackColor;
            this.lblItemContext.IsDefaultColorKey = true;
            this.lblItemContext.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lblItemContext.Font =  new System.Drawing.Font("", 16f, System.Drawing.FontStyle.Bold);
            this.lblItemContext.Image = ImagesManager.General.ProgressBarUp;
            this.lblItemContext.Location = new System.Drawing.Point(250, 90);
            this.lblItemContext.Name = "lblItemContext";
            this.lblItemContext.Size = new System.Drawing.Size(230, 245);
            this.lblItemContext.TabIndex = 1;
            this.lblItemContext.Wrapped = true;
            this.lblItemContext.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextAboveImage;
    
            this.lblItemContext.Tapped += new System.EventHandler(this.lblHart_Tapped);
            // 
            // lblItemImg
            // 
            this.lblItemImg.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lblItemImg.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lblItemImg.IsDefaultColorKey = false;
            this.lblItemImg.Location = new System.Drawing.Point(0, 0);
            this.lblItemImg.Name = "lblItemImg";
            this.lblItemImg.Size = new System.Drawing.Size(240, 335);
            this.lblItemImg.TabIndex = 0;
            this.lblItemImg.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageAboveText;
        
            this.lblItemImg.Tapped += new System.EventHandler(this.lblHart_Tapped);
            //
            // lblNext
            // 
            this.lblNext.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lblNext.Border = false;
            this.lblNext.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lblNext.IsDefaultColorKey = true;
            this.lblNext.Location = new System.Drawing.Point(430, 290);
            this.lblNext.Name = "lblNext";
            this.lblNext.Size = new System.Drawing.Size(48, 48);
            this.lblNext.TabIndex = 2;
            this.lblNext.Visible = false;
            this.lblNext.Image = ImagesManager.General.RightArrow;
            this.lblNext.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageAboveText;
      
            this.lblNext.Tapped += new System.EventHandler(this.lblHart_Tapped);
            // 
            // HARTButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lblItemContext);
            this.Controls.Add(this.lblItemImg);
            this.Controls.Add(this.lblItemTitle);
            this.Controls.Add(this.lblNext);
            this.Size = new System.Drawing.Size(480, 340);

            this.ResumeLayout(false);
        }
        #endregion
    }
}
