using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// List item with a head button that toggles the selection state of the item
    /// </summary>
    public class ucListItemWithHeadSelectButton : ucUserControl
    {
        /// <summary>
        /// Image is replaced on every ItemSelect change, so the head always shows the current
        /// selection state.
        /// </summary>
        public ucButton btnHeadImg;
        public ucListItem liContent;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor of this control
        /// </summary>
        public ucListItemWithHeadSelectButton()
        {
            InitializeComponent();

            // Starts unchecked to agree with itemSelect's default of false, since the setter only
            // redraws on an actual change.
            btnHeadImg.Image = ImagesManager.Control.CheckBox_UnChecked;

            // Tapping goes through the ItemSelect setter, so the image update and
            // SelectStatusChangedEvent follow a tap.
            btnHeadImg.Tapped += new EventHandler(btnHeadImg_Tapped);
        }

        private void btnHeadImg_Tapped(object sender, EventArgs e)
        {
            ItemSelect = !ItemSelect;
        }

        /// <summary>
        /// Constructor of this control with container
        /// </summary>
        /// <param name="container"></param>
        public ucListItemWithHeadSelectButton(System.ComponentModel.IContainer container)
            : this()
        {
            container.Add(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The 60-wide head at x=0 and the 420-wide content at x=60 fill the 480 width; both use
        /// this.Height, so Size is set first.
        /// </summary>
        private void InitializeComponent()
        {
            btnHeadImg = new ucButton();
            liContent = new ucListItem();
            this.Size = new System.Drawing.Size(480, 70);
            // 
            // btnHeadImg
            // 
            btnHeadImg.Size = new System.Drawing.Size(60, this.Height);
            btnHeadImg.Location = new System.Drawing.Point(0, 0);
            btnHeadImg.Alignment = Alignment.MiddleCenter;
            btnHeadImg.ImageAlignment = Alignment.MiddleCenter;
            btnHeadImg.IsDefaultColorKey = true;
            btnHeadImg.TransParent = true;
            // 
            // liContent
            // 
            liContent.Size = new System.Drawing.Size(420, this.Height);
            liContent.Location = new System.Drawing.Point(60, 0);
            components = new System.ComponentModel.Container();
            Controls.Add(btnHeadImg);
            Controls.Add(liContent);
        }

        #region Properties

        #region Selected
        /// <summary>
        /// SelectStatusChangedHander, used to react listIten status changes
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="isSelect"></param>
        public delegate void SelectStatusChangedHander(Object obj, Boolean isSelect);

        /// <summary>
        /// If list item status changed, will send notice
        /// </summary>
        public event SelectStatusChangedHander SelectStatusChangedEvent;

        private bool itemSelect = false;
        /// <summary>
        /// If item is selected, will check items head
        /// </summary>
        public bool ItemSelect
        {
            get { return itemSelect; }
            set
            {
                // Assigning the current value neither redraws nor raises the event.
                if (itemSelect != value)
                {
                    itemSelect = value;

                    btnHeadImg.Image = itemSelect ? ImagesManager.Control.CheckBox_Checked : ImagesManager.Control.CheckBox_UnChecked;

                    if (SelectStatusChangedEvent != null)
                    {
                        // Subscribers receive BindingOBj, not this control, so it is null here
                        // unless set beforehand.
                        SelectStatusChangedEvent(bindingObj, itemSelect);
                    }
                }
            }
        }

        private object bindingObj = null;
        /// <summary>
        /// For binding select event
        /// </summary>
        public object BindingOBj
        {
            get { return bindingObj; }
            set
            {
                bindingObj = value;
            }
        }
        #endregion
        #endregion
    }
}
