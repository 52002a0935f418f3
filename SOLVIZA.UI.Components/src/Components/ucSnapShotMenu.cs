/*
 * Builds a menu strip with exit, select-all and delete image buttons and a label that reports how
 * many items are selected. Images are assigned after InitializeComponent has created the buttons,
 * and the label text is rewritten whenever SelectNumber is set.
 */
using System;

using System.Windows.Forms;

using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;

namespace SOLVIZA.UI.Components.Components
{
    public partial class ucSnapShotMenu : ucUserControl
    {
        #region Private Fields

        /// <summary>
        /// Backing value for SelectNumber; assigning this field directly leaves LblNotify showing
        /// the old count.
        /// </summary>
        public int selectNumber;

        #endregion

        #region Constructors

        public ucSnapShotMenu()
        {
            InitializeComponent();            

            BtnSelectAll.Image = ImagesManager.File.SelectAll;
            BtnDelete.Image = ImagesManager.File.DeleteMgr;
            BtnExit.Image = ImagesManager.General.Cancel;
        }

        #endregion

        #region Properties

        public int SelectNumber 
        {
            get { return this.selectNumber; }
            set 
            { 
                selectNumber = value;
                // The localized Selected text is followed directly by the count, with no separator
                // between them.
                LblNotify.Text = String.Format("{0}{1}",StringsManager.GetString("Selected"),selectNumber);
            }
        }
        #endregion
        #region Dispose        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
