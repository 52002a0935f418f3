/*
 * Method menu dialog that shows up to four menu choices as radio rows above the dialog's draw-item
 * list. InitialForm first builds the radio rows, which also set ExternButtonCount, and only then
 * fills the dialog data, which reads that count. The short-circuit stops setup when no choices are
 * available. A radio click stores the row index, and the title bar's left button passes it to
 * SetClickedButton.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Resources;
using SDCModule.SDCDrawClass;
using SDCModule;
using XmasCE.IO.Log;

namespace SOLVIZA.SDCControls.Forms
{
	public class SDCMethodMenu : SDCDrawItemListForm
	{
		protected SDCMethodMenuData CurrentMenuData;

		protected SDCComboBox menuBox = null;

		/// <summary>
		/// Stays -1 until a radio row is clicked, so OK without a choice passes -1.
		/// </summary>
		protected int currentSelection = -1;

		public SDCMethodMenu(SDCMethodMenuData menuData, IntPtr showData, IntPtr userInputData)
			: base(menuData, false)
		{
			CurrentMenuData = menuData;
			// InitializeComponent runs only when menu data is given, so menuBox exists only in
			// that case.
			if (CurrentMenuData is not null)
			{
				CurrentMenuData.SetExchangeData(showData, userInputData);
				CurrentMenuData.SetSymbolID();

				InitializeComponent();
			}
		}

		private void InitializeComponent()
		{
			this.menuBox = new SDCComboBox();
			this.SuspendLayout();
			this.titleBar.LeftButton.Tapped += new EventHandler(ButtonOK_Tapped);
			// 
            // menuBox -- SDCComboBox
			// 
			this.menuBox.TopMargin = 10;
			this.menuBox.BottomMargin = 75;
            this.menuBox.Location = new System.Drawing.Point(0, 330);
            this.menuBox.Size = new System.Drawing.Size(480, 210);
            // 
            // subItemListBox  -- DrawItemList
            // 
			this.subItemListBox.TopMargin = 10;
			this.subItemListBox.BottomMargin = 75;
            this.subItemListBox.Size = new System.Drawing.Size(480, 210);
            this.subItemListBox.Location = new System.Drawing.Point(0, 120);
			// 
			// SDCMethodMenu
			// 
			this.Title = "Method Menu";
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(480, 800);
			this.Controls.Add(this.menuBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SDCMethodMenu";
			this.ResumeLayout(false);
		}

		public override bool InitialForm()
		{
			bool ret = false;

			if (GenerateMenu() && GenerateDialogData())
			{
				ret = base.InitialForm();
				// The radio click handler is attached after base setup, whatever base.InitialForm
				// returned.
				menuBox.OnItemClicked = new ucGenericPageGrid<SDCListItemData, SDCListItemData>.OnItemClickedHandler(RadioItem_Click);
			}

			return ret;
		}

		protected bool GenerateDialogData()
		{
			bool ret = false;

			SDCDrawDialog menuData = this.CurrentMenuData;
			if (menuData is not null)
            {
				// Existing draw items are destroyed before FillSelfForTable fills the list again.
				if (menuData.DrawList.Count > 0)
                {
					menuData.Destroy(menuData.SymbolID);
				}

				menuHist histInfo = new menuHist();
				histInfo.dlgInPath = true;
				histInfo.grpDepthHit = false;
				histInfo.inPopMenu = false;
				histInfo.inReview = false;
				histInfo.parentStyle = menuItemDrawingStyles.INIT_0;
				// Relies on GenerateMenu having already set ExternButtonCount.
				histInfo.inMethDlg = (menuData.ExternButtonCount > 0);
				histInfo.expTblDlg = (menuData.IsSingleMenuItem);

                LogHelper.WriteDebug(this.GetType(), "FillSelfForTable() Excute...");
                menuData.FillSelfForTable(menuData.SymbolID, histInfo);
				LogHelper.WriteDebug(this.GetType(), "FillSelfForTable() Excute OK");

                ret = true;
			}

			return ret;
		}

		protected bool GenerateMenu()
		{
			bool ret = false;
			List<string> configData = null;

			if(CurrentMenuData is not null)
            {
				SDCListItemData item = null;

				if(CurrentMenuData.GetComboList(ref configData) == RETURNCODE.SUCCESS && configData.Count > 0)
				{
					ret = true;
					int i = 0;
					foreach (string dataItem in configData)
					{
						// Only the first four strings become rows; e.g. six strings give rows
						// tagged 0 to 3 and ExternButtonCount 4.
						if (i < 4)
						{
							item = new SDCListItemData();
							if (item is not null)
							{
								item.Tag = i;
                                item.HeadText = configData[i];
								item.ItemStyle = ListItemStyle.Radio;
								menuBox.AddItem(item);
							}
							item = null;
							i++;
						}
						else
						{
							break;
						}
					}

					this.CurrentMenuData.ExternButtonCount = i;
				}
			}

			return ret;
		}

		protected void ButtonOK_Tapped(object sender, EventArgs e)
		{
			CurrentMenuData.SetClickedButton(currentSelection);
		}

		protected void RadioItem_Click(SDCListItemData obj)
		{
			if (obj is not null)
			{
				// Tag holds the row's int index set in GenerateMenu.
				currentSelection = (int)obj.Tag;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
			}

			this.CurrentMenuData = null;

			base.Dispose(disposing);
		}
	}
}
