/*
 * Shows an SDC image item scaled into a fixed panel and, when the image links to another item,
 * opens that item on tap. InitialForm sets the title and help button, then InitialPictureBox
 * retrieves and decodes the image bytes and sizes the picture box. A tap fetches the linked item
 * and, depending on its drawing style, opens a list form or an edit form, or runs a built-in
 * method. The linked item is disposed afterwards. Dispose releases the decoded bitmap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;

using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using XmasCE.IO.Log;

using SOLVIZA.SDCControls.Forms;

using SDCModule;
using SDCModule.SDCDrawClass;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCDrawImageForm : SDCBaseForm
    {
        /// <summary>
        /// This fixed 480 by 620 area sits between the title bar and the toolbar, and its size
        /// drives the scaling in InitialPictureBox.
        /// </summary>
        protected ucPanel panel;
        protected ucPictureBox sdcPictureBox;
        #region // Field

        /// <summary>
        /// This class derives from SDCBaseForm directly and adds nothing to updateVariableList, so
        /// activation registers no variables for it.
        /// </summary>
        protected SDCDrawImage mainDrawData = null;
        #endregion //Field


        /// <summary>
        /// Places the panel at (0, 120), 480 by 620, inside the 480 by 800 client area, with the
        /// picture box as its child. Scrolling is off, so oversize images are shrunk rather than
        /// scrolled.
        /// </summary>
        private void InitializeComponent()
        {
            this.sdcPictureBox = new ucPictureBox();
            this.panel = new ucPanel();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.WithHelpButton;
            // 
            // sdcPictrueBox
            // 
            this.sdcPictureBox.Name = "sdcPictureBox";
            this.sdcPictureBox.TabIndex = 2;
            this.sdcPictureBox.BackColor = ThemesManager.Theme.FormBackColor;
            this.panel.Size = new System.Drawing.Size(480, 620);
            this.panel.Location = new System.Drawing.Point(0, 120);
            panel.AutoScroll = false;
            // 
            // SDCBaseDisplayForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.panel);
            this.panel.Controls.Add(this.sdcPictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCBaseDisplayForm";
            this.ResumeLayout(false);
        }

        protected SDCDrawImageForm()
        {
            InitializeComponent();
        }


        #region // Override

        public SDCDrawImageForm(SDCDrawImage mainDDItem)
            : this()
        {
            mainDrawData = mainDDItem;
            sdcToolBar.ButtonHelp.Enabled = false;
            sdcToolBar.ButtonHelp.Visible = false;
        }

        /// <summary>
        /// Initial display data when form launch.
        /// </summary>
        /// <returns></returns>
        public virtual bool InitialForm()
        {
            // Returns false when no item was given or the image could not be shown.
            bool bRet = false;
            if (mainDrawData != null)
            {
                titleBar.Title = mainDrawData.GetLabel();

                InitialToolBar();
                bRet = InitialPictureBox();
            }
            return bRet;
        }

        /// <summary>
        /// Initial PictureBox
        /// </summary>
        /// <returns></returns>
        protected bool InitialPictureBox()
        {
            // Returns true only when retrieval succeeds, ImageInfo and its bytes are non-null, and
            // no exception occurs; any exception is swallowed and yields false.
            bool bRet = false;
            try
            {
                if (mainDrawData.RetrieveImage() == RETURNCODE.SUCCESS)
                {
                    if (mainDrawData.ImageInfo != null)
                    {
                        //Retrieve image and display
                        byte[] img = mainDrawData.ImageInfo.ImageData;
                        if (img != null)
                        {
                            MemoryStream ms = new MemoryStream(img);
                            {
                                // The decoded Bitmap stays on the picture box and is disposed in
                                // Dispose.
                                Image image = new Bitmap(ms);
                                // Display image
                                sdcPictureBox.Image = image;
                                double wScale = image.Width / (double)panel.Width;
                                double hScale = image.Height / (double)panel.Height;
                                // The larger of the two ratios decides whether the image exceeds
                                // the panel in either direction. Example: a 960 by 310 image gives
                                // ratios 2.0 and 0.5, so the factor is 2.0.
                                double scaleFactor = Math.Max(wScale, hScale);
                                if (scaleFactor > 1)
                                {
                                    sdcPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
                                
                                    // Shrinks both sides by the factor, which keeps the aspect
                                    // ratio, and centres the result; the 960 by 310 example
                                    // becomes 480 by 155 at (0, 232).
                                    sdcPictureBox.Size = new Size((int)(image.Width / scaleFactor),
                                                                (int)(image.Height / scaleFactor));
                                    sdcPictureBox.Location = new Point((panel.Width - sdcPictureBox.Width) / 2,
                                                                        (panel.Height - sdcPictureBox.Height) / 2);
                                }
                                else
                                {
                                    // An image no larger than the panel is stretched to fill the
                                    // whole panel without keeping its aspect ratio; for example, a
                                    // 240 by 310 image (factor 0.5) is drawn at 480 by 620.
                                    sdcPictureBox.Size = new Size(panel.Width, panel.Height);
                                    sdcPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
                                    sdcPictureBox.Location = new Point(0,0);
                                }

                            }

                            // Taps are wired only when a linked item exists, detaching first so
                            // that repeated calls leave one handler; without a link the picture
                            // box is disabled.
                            if (mainDrawData.GetImageLinkItem() != null)
                            {
                                sdcPictureBox.Tapped -= sdcPictureBox_Tapped;
                                sdcPictureBox.Tapped += sdcPictureBox_Tapped;
                            }
                            else
                            {
                                sdcPictureBox.Enabled = false;
                            }
                            bRet = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return bRet;
        }

        private void sdcPictureBox_Tapped(object sender, EventArgs e)
        {
            // Ignores taps after the image item has been disposed.
            if (mainDrawData != null && !mainDrawData.IsDisposed)
            {
                SDCDrawImage imageLinkItem = mainDrawData;
                if (imageLinkItem != null)
                {
                    if(imageLinkItem.IsImageLinkToString())
                    {
                    }
                    else
                    {
                        SDCDrawBase tempItem = imageLinkItem.GetImageLinkItem();
                        if (tempItem != null)
                        {
                            // Styles not listed here open nothing, but the linked item is still
                            // disposed below.
                            switch (tempItem.DisplayType)
                            {
                                case menuItemDrawingStyles.STYLE_LIST:
                                case menuItemDrawingStyles.STYLE_MAIN:
                                // This is a hack to allow us to display a LIST
                                    if (tempItem.DrawList.Count > 0)
                                    {
                                        // Destroys an already built child list before it is filled
                                        // again below.
                                        tempItem.Destroy(tempItem.SymbolID);
                                    }

                                    // Marks the list as opened from an image item, with the dialog
                                    // path and table expansion flags set and the other flags off.
                                    // It is passed to FillSelfForTable together with the item's
                                    // symbol ID.
                                    menuHist hist = new menuHist { dlgInPath = true, grpDepthHit = false, inPopMenu =false, inReview =false, parentStyle = menuItemDrawingStyles.STYLE_IMAGE, inMethDlg = false, expTblDlg = true };

                                    XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "FillSelfForTable() Excute...");
                                    (tempItem as SDCDrawLayout).FillSelfForTable(tempItem.SymbolID, hist);
                                    XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), "FillSelfForTable() Excute OK");

                                    // The list form is shown modally only if its InitialForm
                                    // succeeds, and it is disposed when it closes.
                                    using (SDCDrawItemListForm itemListForm = new SDCDrawItemListForm(tempItem,true))
                                    {
                                        if (itemListForm.InitialForm())
                                        {
                                            itemListForm.ShowDialog();
                                        }
                                    }
                                    // Destroys the children built for the list once the form has
                                    // closed, unless the item was disposed meanwhile.
                                    if (tempItem != null && !tempItem.IsDisposed)   tempItem.Destroy(tempItem.SymbolID);

                                break;

                                case menuItemDrawingStyles.STYLE_EDIT:
                                    // edit
                                    SDCModule.SDCDrawClass.SDCDrawEditDisplay editDisplayData = tempItem as SDCModule.SDCDrawClass.SDCDrawEditDisplay;
                                    // An item with the edit style that is not an
                                    // SDCDrawEditDisplay is skipped.
                                    if (editDisplayData != null)
                                    {
                                        using (SDCDrawEditDisplayForm displayForm = new SDCDrawEditDisplayForm(editDisplayData))
                                        {
                                            if (displayForm.InitialForm())
                                            {
                                                displayForm.ShowDialog();
                                            }
                                        }
                                    }
                                    break;
                                case menuItemDrawingStyles.STYLE_BUILT_METHOD:
                                    SDCModule.SDCDrawClass.SDCDrawMethod builtInData =  tempItem as SDCModule.SDCDrawClass.SDCDrawMethod;
                                    if (builtInData != null)
                                    {
                                        // Runs the built-in method directly; no form is opened
                                        // here.
                                        builtInData.ExecuteMethod();
                                    }

                                    break;
                            }
                            // The linked item is disposed after every tap that reaches it, so the
                            // next tap works on whatever GetImageLinkItem returns then.
                            tempItem.Dispose();
                            tempItem = null;
                        }
                    }
                }
            }
        }

        protected virtual void InitialToolBar()
        {
            InitialHelpButton();
        }

        protected virtual void InitialHelpButton()
        {
            if (!string.IsNullOrEmpty(mainDrawData.GetHelp()))
            {
                sdcToolBar.ButtonHelp.Enabled = true;
                sdcToolBar.ButtonHelp.Visible = true;
                sdcToolBar.ButtonHelp.Tapped += ButtonHelp_Tapped;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ButtonHelp_Tapped(object sender, EventArgs e)
        {
            if (mainDrawData != null)
            {
                using (SDCHelpForm sdcHelpForm = new SDCHelpForm(mainDrawData.GetHelp(), mainDrawData.GetLabel()))
                {
                    sdcHelpForm.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Free unused managed and unmanaged resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mainDrawData = null;
                // Disposes the bitmap decoded in InitialPictureBox before the base form disposes
                // its controls.
                if (sdcPictureBox.Image != null)
                {
                    sdcPictureBox.Image.Dispose();
                    sdcPictureBox.Image = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion //Override
    }
}
