/*
 * Shows the fieldbus protocol-stack settings for either FF H1 or PROFIBUS PA as a one-column paged
 * list, and lets the user change the two FF H1 unpolled-node values and apply them to the module.
 * The constructor copies the current values from FieldbusService into list, then InitialPageList
 * binds the grid callbacks that page, draw and edit those items. Edits go into the
 * firstUnpolledNode and numUnpolledNode fields, not straight into the service. The OK button
 * checks the range, resets the communication module, writes the fields into ffStackConfig and
 * reconfigures the stack, putting the old values back if that fails. The static flags let other
 * code see whether the form is open and whether the last apply succeeded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using XmasCE.OS;
using XmasCE.IO.Log;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI;
using SOLVIZA.UI.Components;
using SOLVIZA.Core;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
	public class SearchConfigForm:ucForm
	{
		private ucTitleBar titleBar;
		private ucAutoPageIndicator Indicator;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The protocol chosen in the constructor; it picks the items listed and whether the OK
		/// button does any work.
		/// </summary>
		FieldbusType fieldbusType = FieldbusType.FFH1;		       
		/// <summary>
		/// Pending FF H1 value from the editor. It is seeded from ffStackConfig only for FFH1 and
		/// stays 0 for PA.
		/// </summary>
		byte firstUnpolledNode = 0;
		byte numUnpolledNode = 0;
		/// <summary>
		/// Items shown in the grid, filled once in the constructor before InitialPageList reads its
		/// count.
		/// </summary>
		List<FieldbusConfigItemInfo> list = new List<FieldbusConfigItemInfo>();
		ucPageGrid<FieldbusConfigItemInfo> pageList = new ucPageGrid<FieldbusConfigItemInfo>();
		/// <summary>
		/// Cleared each time the form is built and set only after the new stack settings are
		/// applied successfully.
		/// </summary>
		public static bool SearchConfigFlag = false;
		/// <summary>
		/// True from construction until OnClosing.
		/// </summary>
		public static bool SearchConfigFormOpenFlag = false;
		/// <summary>
		/// Popup for "Fieldbus communication module is being initialized."
		/// </summary>
		static Guid _FieldbusConnectingPopupID = System.Guid.NewGuid();
		#region Windows Form Designer generated code
		protected override void Dispose(bool disposing)
		{
			// Disposes designer components only on an explicit dispose, not from the finalizer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.titleBar = new ucTitleBar();
			this.Indicator = new ucAutoPageIndicator();
			this.SuspendLayout();
			// 
			// titleBar
			// 
			this.titleBar.Location = new Point(0, 50);
			this.titleBar.Name = "titleBar";
			this.titleBar.Style = TitleBarStyle.StyleF;
			this.titleBar.RightButton.Image = ImagesManager.General.Ok;
			this.titleBar.RightButton.Tapped += new EventHandler(this.RightButton_Tapped);
			// 
			// Indicator
			// 
			this.Indicator.Location = new Point(85, 740);
			this.Indicator.Size = new Size(310, 35);
			this.Indicator.OnBtnPageTapped += new EventHandler(this.lblPage_Tapped);
			this.Indicator.IndicatorPageChangeHander = new ucPageIndicator.OnPageIndexChangedHandler(this.IndicatorPageIndexChanged);
			this.Indicator.Visible = true;
			// 
			// SearchConfigForm
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = false;
			this.Controls.Add(this.titleBar);
			this.Controls.Add(this.Indicator);
			this.ClientSize = new Size(480, 800);
			this.Name = "SearchConfigForm";
			this.Text = "SearchConfigForm";
			this.ResumeLayout(false);
		}
		#endregion
		public SearchConfigForm(FieldbusType fieldbusType)
		{
			InitializeComponent();
			// Clears any result from an earlier instance, since the flag is static and shared.
			SearchConfigFlag = false;
			SearchConfigFormOpenFlag = true;
			this.fieldbusType = fieldbusType;
			if(fieldbusType == FieldbusType.FFH1)
			{
				firstUnpolledNode = FieldbusService.ffStackConfig.firstUnpolledNode;
				numUnpolledNode = FieldbusService.ffStackConfig.numUnpolledNode;
				titleBar.Title = StringsManager.GetString("Fieldbus_FF_H1");
				FieldbusConfigItemInfo info = new FieldbusConfigItemInfo("Slot_Time",StringsManager.GetString("Fieldbus_Slot_Time"),FieldbusService.ffStackConfig.slotTime.ToString(),false);
				this.list.Add(info);
				info = new FieldbusConfigItemInfo("Max_Reply_Delay",StringsManager.GetString("Fieldbus_Max_Reply_Delay"),FieldbusService.ffStackConfig.maxReplyDelay.ToString(),false);
				this.list.Add(info);
				info = new FieldbusConfigItemInfo("Min_Inter_PDU_Delay",StringsManager.GetString("Fieldbus_Min_Inter_PDU_Delay"),FieldbusService.ffStackConfig.minInterPduDelay.ToString(),false);
				this.list.Add(info);
				// Only the two unpolled-node items are created editable; PageList_OnItemClicked
				// handles just these names.
				info = new FieldbusConfigItemInfo("First_Unpolled_Node",StringsManager.GetString("Fieldbus_First_Unpolled_Node"),FieldbusService.ffStackConfig.firstUnpolledNode.ToString(),true);
				this.list.Add(info);
				info = new FieldbusConfigItemInfo("Num_Unpolled_Node",StringsManager.GetString("Fieldbus_Num_Unpolled_Node"),FieldbusService.ffStackConfig.numUnpolledNode.ToString(),true);
				this.list.Add(info);
			}
			else
			{
				// The PA branch adds four read-only items and uses title style B.
				// RightButton_Tapped does nothing for PA.
				titleBar.Style = TitleBarStyle.StyleB;
				titleBar.Title = StringsManager.GetString("Fieldbus_Profibus_PA");
				FieldbusConfigItemInfo info = new FieldbusConfigItemInfo("Local_Station_Address",StringsManager.GetString("Fieldbus_Local_Station_Address"),FieldbusService.paStackConfig.loc_add.ToString(),false);
				this.list.Add(info);
				info = new FieldbusConfigItemInfo("Highest_Station_Address",StringsManager.GetString("Fieldbus_Highest_Station_Address"),FieldbusService.paStackConfig.hsa.ToString(),false);
				this.list.Add(info);
				info = new FieldbusConfigItemInfo("Slot_Time",StringsManager.GetString("Fieldbus_Slot_Time"),FieldbusService.paStackConfig.tsl.ToString(),false);
				this.list.Add(info);
				info = new FieldbusConfigItemInfo("Token_Rotation_Time",StringsManager.GetString("Fieldbus_Token_Rotation_Time"),FieldbusService.paStackConfig.ttr.ToString(),false);
				this.list.Add(info);
			}
			//Init pageList;
                                        
			InitialPageList();
			// Removing before adding keeps a handler from being registered twice on the shared
			// service entity.
			FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);                    
			FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
			FieldbusService.Entity.OnNotifyDeviceOfflineEvent += new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);                    
			FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);			
		}
		#region Receive Msg
		/// <summary>
		/// Notify device is Offline
		/// </summary>
		private void OnNotifyFieldbusDeviceOffline(string deviceType)
		{
			// The popup is built inside a delegate so it runs on the form's UI thread, not on the
			// thread that raised the event.
			UIThreadDelegate dele = delegate()
			{
				Sound.Error();
				string msg = string.Format(StringsManager.GetString("Fieldbus_Device_Offline"),deviceType);
				GlobalPopupManager.ShowMessagePopup
					(msg, FieldbusService.ShowMessagePopupTitle,MessageBoxButtons.OK,MessageBoxIcon.Information,8000);
			};
			UIHelper.UIThread(this, dele,delegate(){});
		}       
		private void OnNotifyFieldbusModuleOffline(string notifyInfo)
		{
			try
			{
				// On the UI thread this clears the connected-device list and shows the offline
				// tip. The delegate passed as the third argument removes this handler from the
				// event.
				UIHelper.UIThread(this,delegate()
				                  {
				                  	FieldbusService.Entity.ClearConnectedDevices();
				                  	SearchingForm.ShowMessagePopupFieldbusOfflineTip(notifyInfo);
				                  }, delegate() 
				                  {
				                  	FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
				                  });
			}
			catch (Exception)
			{
				// If dispatching throws, the handler is still removed, the error sound plays and
				// the failure is logged.
				FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
				Sound.Error();
				LogHelper.WriteDebug(typeof(SetAddrTagForm),"OnNotifyFieldbusModuleOffline Excute Faield!---");
			}            
		}
		#endregion
		#region Overrides
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Clears the open flag and removes both service handlers, so a closed form gets no
			// more offline notifications.
			SearchConfigFormOpenFlag = false;	
			FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);                    
			//Remove event notify
			FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
			base.OnClosing(e);
		}
		#endregion
		#region Events
		/// <summary>
		/// OK button event for settings form
		/// </summary>
		private void RightButton_Tapped(object sender, EventArgs e)
		{
			// Returns with no message unless the module is online, the communication module is
			// initialized and the FF stack is configured.
			if(!FieldbusService.Entity.FieldbusModuleIsOnline || !FieldbusService.CommModuleInitFlag || !FieldbusService.FFProtocolStackConfigFlag)
				return;
			
			if(fieldbusType == FieldbusType.FFH1)
			{
				// Checks the end of the unpolled range. Example: first 20 with count 220 gives 240
				// and passes; first 246 with count 2 gives 248 and is rejected.
				if(firstUnpolledNode + numUnpolledNode > 247)
				{
					Sound.Error();
					GlobalPopupManager.ShowMessagePopup
						(StringsManager.GetString("Node address range error"), 
						FieldbusService.ShowMessagePopupTitle,
						MessageBoxButtons.OK,MessageBoxIcon.Information);
					return;
				}
				DialogResult result = GlobalPopupManager.ShowMessagePopup
					(StringsManager.GetString("Fieldbus_Confirm"), FieldbusService.ShowMessagePopupTitle,
					 MessageBoxButtons.OKCancel,MessageBoxIcon.Question);
				if(result == DialogResult.OK)
				{
					// The splash is keyed by _FieldbusConnectingPopupID, so every exit path below
					// closes it by that ID.
					GlobalPopupManager.ShowSplashingPopup(_FieldbusConnectingPopupID, 
					                                	  StringsManager.GetString("Fieldbus_Initialization"),
					                                	  FieldbusService.ShowMessagePopupTitle);
					// Clears all devices and marks the module as updating before the reset. Each
					// failure path below sets FieldbusModuleIsUpdate back to false.
					FieldbusService.Entity.ClearAllDevices();
					FieldbusService.Entity.FieldbusModuleIsUpdate = true;
					System.Threading.Thread.Sleep(200);
					//Reset
					if(FieldbusIpcApi.CommModuleReset() == 0)
					{
						// A zero return from the reset counts as success. Both stack flags are
						// then cleared and stay false if the configuration below fails.
						FieldbusService.FFProtocolStackConfigFlag = false;
						FieldbusService.PAProtocolStackConfigFlag = false;
						System.Threading.Thread.Sleep(500);
					}
					else
					{
						FieldbusService.Entity.FieldbusModuleIsUpdate = false;
						GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
						LogHelper.WriteDebug(typeof(FieldbusFirmwareUpdate),"FieldbusCommModuleReset Faield!");
						Sound.Error();
						GlobalPopupManager.ShowMessagePopup
							(StringsManager.GetString("CommModule Reset Faield!"), 
						     FieldbusService.ShowMessagePopupTitle,
						     MessageBoxButtons.OK,MessageBoxIcon.Information);
						return;
					}
					// Saves the stored values so a failed configuration can restore them.
					byte oldfirstUnpolledNode = FieldbusService.ffStackConfig.firstUnpolledNode;
					byte oldNumUnpolledNode = FieldbusService.ffStackConfig.numUnpolledNode;
					// A pending value of zero leaves the stored value unchanged.
					if(firstUnpolledNode != 0)
						FieldbusService.ffStackConfig.firstUnpolledNode = firstUnpolledNode;
					if(numUnpolledNode != 0)
						FieldbusService.ffStackConfig.numUnpolledNode = numUnpolledNode;
					if(!FieldbusService.FieldbusProtocolStackConfig(fieldbusType))
					{
						FieldbusService.Entity.FieldbusModuleIsUpdate = false;
						GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
						Sound.Error();
						FieldbusService.ffStackConfig.firstUnpolledNode = oldfirstUnpolledNode;
						FieldbusService.ffStackConfig.numUnpolledNode = oldNumUnpolledNode;
						GlobalPopupManager.ShowMessagePopup
							(StringsManager.GetString("Fieldbus_InitializationProtocolFail"),
						     FieldbusService.ShowMessagePopupTitle,
						     MessageBoxButtons.OK,MessageBoxIcon.Information);
						return;
					}
					GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
					// Only this path sets SearchConfigFlag and closes the dialog with OK.
					SearchConfigFlag = true;
					FieldbusService.Entity.FieldbusModuleIsUpdate = false;
					this.DialogResult = DialogResult.OK;
				}
			}
		}               
		/// <summary>
		/// Must run after list is filled, because the total item count, and so the page count, is
		/// read here.
		/// </summary>
		private void InitialPageList()
		{
			pageList.Visible = true;
			pageList.ItemBorder = true;
			pageList.IsRoundItem = false;
			pageList.TopMargin = 0;
			pageList.BottomMargin = 0;
			pageList.Location = new Point(0, 120);
			pageList.Size = new Size(480, 480);
			pageList.VerticalGap = 0;
			pageList.LeftMargin = 0;
			pageList.RightMargin = 0;
			pageList.ColumnCount = 1;
			pageList.RowCount = 8;
			pageList.TotalItemCount = list.Count;
			pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
			pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
			pageList.BackColor = ThemesManager.Theme.ListBackClr;
			pageList.OnItemClicked = PageList_OnItemClicked;
			pageList.GetPageData = PageList_GetPageData;
			pageList.OnDrawItem = PageList_OnDrawItem;
			pageList.OnPageIndexChanged = PageList_OnPageIndexChanged;
			pageList.Parent = this;
			                        
			Indicator.TotalPageNo = pageList.TotalPageCount;
			// Called directly once so the indicator shows the starting page before any page change
			// is raised.
			PageList_OnPageIndexChanged(pageList.CurrentPageIndex,pageList.TotalPageCount);
		}
		/// <summary>
		/// Ignored while the module is offline. Other items, and all PA items, do nothing.
		/// </summary>
		void PageList_OnItemClicked(FieldbusConfigItemInfo obj)
		{
			if(!FieldbusService.Entity.FieldbusModuleIsOnline)
				return;
			
			if(fieldbusType == FieldbusType.FFH1)
			{
				if (obj.Name == "First_Unpolled_Node")
				{
					// Seeds the field from the shown value, so a cancelled edit keeps the value
					// the list already shows. Allowed range is 20 to 246.
					firstUnpolledNode  = byte.Parse(obj.Value);
					EditNumericParam(obj.Name, obj.Label, TextStyle.Integer, float.Parse(obj.Value), 20, 246);
					obj.Value = firstUnpolledNode.ToString();
				}
				else if(obj.Name == "Num_Unpolled_Node")
				{
					numUnpolledNode = byte.Parse(obj.Value);
					EditNumericParam(obj.Name, obj.Label, TextStyle.Integer, float.Parse(obj.Value), 1, 220);
					// EditNumericParam writes the field only on OK, so the item text updates only
					// when the edit is accepted. Allowed range is 1 to 220.
					obj.Value = numUnpolledNode.ToString();
				}
			}
		}
		/// <summary>
		/// Returns false for a null name or a cancelled dialog. A NaN bound becomes double.MinValue
		/// or double.MaxValue, and values are rounded to 7 decimals.
		/// </summary>
		public bool EditNumericParam(string paramName, string label, TextStyle style, float value, float lower, float upper)
        {
            if (paramName == null)
            {
                return false;
            }
            using (NewNumericBox newNumericBox = new NewNumericBox(double.IsNaN((double) lower)
                    ? double.MinValue
                    : Math.Round((double) lower, 7), double.IsNaN((double) upper) ? double.MaxValue : Math.Round(upper, 7), 7, null))
            {
                newNumericBox.Style = style;
                newNumericBox.Value = Math.Round((double) value, 7);
                newNumericBox.Title = label;
                if (newNumericBox.ShowDialog() == DialogResult.OK)
                {                    
					// The accepted value is cast to byte; the dialog bounds passed by the callers
					// keep it within byte range.
					if(paramName == "First_Unpolled_Node")
					{
						firstUnpolledNode = (byte)newNumericBox.Value;
					}
					else if(paramName == "Num_Unpolled_Node")
					{
						numUnpolledNode = (byte)newNumericBox.Value;
					}
					return true;
                }
            }
            return  false;
        }
		List<FieldbusConfigItemInfo> PageList_GetPageData(int pageIndex)
		{
			// Items left from this page's start, clamped to 0..ItemsPerPage. Example: 5 items with
			// ItemsPerPage 8 gives len 5 on page 0, so GetRange(0, 5).
			int len = (list.Count - (pageIndex) * pageList.ItemsPerPage);
			return list.GetRange(pageIndex * pageList.ItemsPerPage
			                     ,len > pageList.ItemsPerPage?pageList.ItemsPerPage:(len < 0)?0:len);
		}
		void PageList_OnDrawItem(Graphics g, FieldbusConfigItemInfo obj, Rectangle itemRect, Font textFont, Brush textBrush)
		{
			// The last argument is true when there is room for at least one more row below this
			// item inside the grid.
			FieldbusUIHelper.DrawNormalItem(g, itemRect, obj.Label, string.Empty,string.Empty, 
		                                obj.Value, obj.IsCanEdit, false, itemRect.Bottom <= pageList.Height-itemRect.Height);
			
			if(obj.IsCanEdit)
			{
				// An 18x36 arrow at the item's right edge, centred vertically. Example: for a
				// 60-pixel-high item the top offset is (60 - 36) / 2 = 12.
				Rectangle arrowRect = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
				GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, arrowRect, Alignment.MiddleCenter);
			}                   
		}
		void PageList_OnPageIndexChanged(int currentPageIndex, int count)
		{
			// Keeps the indicator in step when the grid changes page.
			Indicator.SelectedPageIndex = currentPageIndex;
		}
		void IndicatorPageIndexChanged(int pageIndex, int count)
		{
			// Keeps the grid in step when the user changes page on the indicator.
			pageList.SetCurrentPage(pageIndex);            
		}
		void lblPage_Tapped(object sender, EventArgs e)
		{
			// The box shows 1-based page numbers from 1 to TotalPageCount.
			using (NewNumericBox numBox = new NewNumericBox(1, pageList.TotalPageCount, 0, null))
			{
				numBox.Title = StringsManager.GetString("PageNumber");
				numBox.Style = TextStyle.Integer;
				numBox.Value = pageList.CurrentPageIndex + 1;
				if (numBox.ShowDialog() == DialogResult.OK)
				{
					int nextValue = (int)numBox.Value;
					// Converts back to a 0-based index. Example: entering 2 selects page index 1
					// in both the indicator and the grid.
					Indicator.SelectedPageIndex = nextValue - 1;
					pageList.SetCurrentPage(nextValue - 1);                    
				}
			}
		}
		#endregion
	}
}
