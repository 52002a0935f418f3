/*
 * Dialog that edits a fieldbus device's bus address and, for FF devices, its tag, then writes the
 * change through FieldbusIpcApi. The constructor seeds one AddressTag with the device's address
 * and tag and builds two rows shown in a ucPageGrid. Tapping a row opens a numeric or keypad
 * editor that writes into that AddressTag. The OK title button compares it with the originals,
 * asks for confirmation, packs the tag into a 34-byte buffer and calls the set API. On success it
 * clears the service's connected devices, triggers its event and closes with OK. Offline
 * notifications from FieldbusService can cancel the dialog, and both subscriptions are removed in
 * OnClosing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Core;
using XmasCE.OS;
using SOLVIZA.UI.Components;
using XmasCE.IO.Log;
using SOLVIZA.UI.Components.PopupForms;
using System.ComponentModel;
using SOLVIZA.Module.Fieldbus;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
	public partial class SetAddrTagForm : ucForm
	{
		/// <summary>
		/// Rows of the grid: index 0 is the address row and index 1 the tag or ID row, added in
		/// that order by the constructor.
		/// </summary>
		private List<FieldbusConfigItemInfo> list = new List<FieldbusConfigItemInfo>();
		private ucPageGrid<FieldbusConfigItemInfo> pageList = new ucPageGrid<FieldbusConfigItemInfo>();
		FieldbusType fieldbusType = FieldbusType.FF;

		/// <summary>
		/// Edit state: currentAddress stays the address the device answers on, while newAddress and
		/// tag are overwritten by the editors. RightButton_Tapped compares these with the
		/// originals, and since AddressTag is a struct its members are changed in place on this
		/// field.
		/// </summary>
		AddressTag deviceAddressTag = new AddressTag();
		/// <summary>
		/// Original tag, kept only to detect whether the user changed it.
		/// </summary>
		private readonly string deviceTag;
		/// <summary>
		/// Upper limit on tag characters, used both by the keypad and by the FF length prefix.
		/// </summary>
		const byte SM_TAG_LEN = 32;
		const byte SM_TAG_SIZE = 34; /* Number of characters (32) + 2 length chars as byte */
		/// <summary>
		/// Static, so all instances of the form share one ID for showing and closing the splash
		/// popup.
		/// </summary>
		private static Guid _FieldbusConnectingPopupID = Guid.NewGuid();
		public SetAddrTagForm(FieldbusType fieldbusTyp, byte deviceAddress, string deviceTag)
		{
			InitializeComponent();
			fieldbusType = fieldbusTyp;

			// Current and new address start equal, so an untouched dialog is treated as having no
			// change.
			this.deviceAddressTag.currentAddress = deviceAddress;
			this.deviceAddressTag.newAddress = deviceAddress;
			this.deviceAddressTag.tag = deviceTag;
			this.deviceTag = deviceTag;

			var deviceAddr = new FieldbusConfigItemInfo("Device Address", StringsManager.GetString("Fieldbus_DeviceAddress"),
				deviceAddress.ToString(), true);
			list.Add(deviceAddr);

			FieldbusConfigItemInfo deviceTg;
			// Only FF shows an editable "Device Tag" row and the temporary-address button; other
			// types get a read-only "Device ID" row.
			if (fieldbusType == FieldbusType.FF)
			{
				deviceTg = new FieldbusConfigItemInfo("Device Tag", StringsManager.GetString("Fieldbus_DeviceTag"),
					deviceTag, true);
				btnUseTemporaryAddr.Visible = true;

			}
			else
			{
				deviceTg = new FieldbusConfigItemInfo("Device ID", StringsManager.GetString("Fieldbus_DeviceID"),
					deviceTag, false);
				btnUseTemporaryAddr.Visible = false;
			}
			list.Add(deviceTg);

			InitialPageList();

			// Unsubscribing before subscribing leaves this instance with one handler on each
			// service event.
			FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= OnNotifyFieldbusDeviceOffline;
			FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;

			FieldbusService.Entity.OnNotifyDeviceOfflineEvent += OnNotifyFieldbusDeviceOffline;
			FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += OnNotifyFieldbusModuleOffline;
		}
		private void OnNotifyFieldbusDeviceOffline(string deviceType)
		{
			// The popup work is handed to UIHelper.UIThread with this form; the second delegate is
			// left empty here, whereas the module-offline handler uses it to unsubscribe.
			UIHelper.UIThread(this, delegate ()
			{
				Sound.Error();
				string warningString = string.Format(
				StringsManager.GetString("Fieldbus_Device_Offline"), deviceType);
				GlobalPopupManager.ShowMessagePopup(warningString, FieldbusService.ShowMessagePopupTitle,
				 MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
			}, delegate
			{
			});
		}
		/// <summary>
		/// Module offline: clears the connected devices, shows the offline tip and cancels the
		/// dialog. The module event is unsubscribed through the second delegate or when an
		/// exception is caught.
		/// </summary>
		private void OnNotifyFieldbusModuleOffline(string notifyInfo)
		{		 
			   try
			   { 
				   UIHelper.UIThread(this, 
					   delegate()
					   {
						   FieldbusService.Entity.ClearConnectedDevices();
						   SearchingForm.ShowMessagePopupFieldbusOfflineTip(notifyInfo);
						   // Setting DialogResult on the modal form closes it, which runs
						   // OnClosing.
						   DialogResult = DialogResult.Cancel;
					   },
					   delegate
					   {
						   FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
					   });
				} 
				catch (Exception )
				{
					FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
					Sound.Error();
					LogHelper.WriteDebug(typeof(SetAddrTagForm), "OnNotifyFieldbusModuleOffline Excute Faield!---");
				}
		}
		/// <summary>
		/// Detaches both handlers so the service no longer calls into a closed form.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= OnNotifyFieldbusDeviceOffline;
			FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
			base.OnClosing(e);
		}
		private void btnUseTemporaryAddr_Tapped(object sender, EventArgs e)
		{
			// While the module is offline nothing is sent; only an error sound and a log entry.
			if(!FieldbusService.Entity.FieldbusModuleIsOnline)
			{
				Sound.Error();
				LogHelper.WriteDebug(typeof(SetAddrTagForm), "FieldbusModule Offline");
				return;
			}
			if(fieldbusType != FieldbusType.FF) return;
			
			// A current address above 0xF7 (247) gets the TemporaryAddrRepeatTips message and
			// nothing is sent.
			if(deviceAddressTag.currentAddress>0xF7)
			{
				GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(Settings_Strings.Fieldbus_TemporaryAddrRepeatTips),
					  FieldbusService.ShowMessagePopupTitle,
					  MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			short error = -1;
			var result = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(Settings_Strings.Fieldbus_UseTemporaryAddrTips),
				FieldbusService.ShowMessagePopupTitle,
				MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
			if(result == DialogResult.OK)
			{
				GlobalPopupManager.ShowSplashingPopup(_FieldbusConnectingPopupID, StringsManager.GetString(Settings_Strings.Fieldbus_SetTemporaryAddress), FieldbusService.ShowMessagePopupTitle);
				error = FieldbusIpcApi.ClearFFDeviceAddr(deviceAddressTag.currentAddress);//将设备地址置0
				// Zero means success. In both branches the splash popup is closed before the form
				// closes or the error text is shown.
				if(error == 0)
				{
					FieldbusService.Entity.ClearConnectedDevices();
					FieldbusService.Entity.TriggerEvent();

					GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
					this.DialogResult = DialogResult.OK;
				}
				else
				{
					string tip = string.Empty;					           
					// The error name is then used as a resource key for StringsManager.
					tip = EasyApiErrorCode.GetEasyApiErrorName(error);					 
					GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
					Sound.Error();
					GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(tip),
						FieldbusService.ShowMessagePopupTitle,
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}		 
		}
		private void RightButton_Tapped(object sender, EventArgs e)
		{			
			if(!FieldbusService.Entity.FieldbusModuleIsOnline)
			{
				Sound.Error();
				LogHelper.WriteDebug(typeof(SetAddrTagForm), "FieldbusModule Offline");
				return;
			}
			short error = -1;

			// With neither address nor tag changed, the form leaves with Cancel and skips the
			// confirmation and the device call.
			if(deviceAddressTag.currentAddress == deviceAddressTag.newAddress && deviceAddressTag.tag == deviceTag)
			{
				this.DialogResult = DialogResult.Cancel;//退出当前页面,返回到设置页面
				return;
			}
			var result = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(Settings_Strings.Fieldbus_Confirm),
				FieldbusService.ShowMessagePopupTitle,
				MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
			if(result == DialogResult.OK)
			{
				try
				{
					GlobalPopupManager.ShowSplashingPopup(_FieldbusConnectingPopupID, StringsManager.GetString(Settings_Strings.Fieldbus_SetAddressTag), FieldbusService.ShowMessagePopupTitle);
					// Tag bytes are UTF-8, so multi-byte characters take more than one byte.
					var tag = System.Text.Encoding.UTF8.GetBytes(deviceAddressTag.tag);
                    byte[] dcToSend;
                    // FF layout: byte 0 holds the length clipped to 32, the tag bytes follow from
                    // byte 1, and the rest stays spaces. For example, "PT-101" gives
                    // 6,'P','T','-','1','0','1' followed by 27 spaces.
                    if (fieldbusType == FieldbusType.FF)
					{	
						//Tag prefix first position with lenght 
						dcToSend = new byte[SM_TAG_SIZE];
						// Pre-filling with spaces pads every position the tag does not reach.
						for (int i = 0; i < dcToSend.Length; i++)
						{
							dcToSend[i] = (byte)' ';
						}
						dcToSend [0] = (byte)deviceAddressTag.tag.Length;
						//if the tag length overruns, we cut the tag. It must not be longer than SM_TAG_LEN
						if(dcToSend [0] > SM_TAG_LEN) dcToSend [0] = SM_TAG_LEN;

           				// Copies the smaller of the encoded byte count and the prefix, so at most
           				// bytes 1..32 are written and byte 33 stays a space.
           				System.Array.Copy(tag, 0, dcToSend, 1, tag.Length < dcToSend [0] ? tag.Length : dcToSend [0]);
	  					error = FieldbusIpcApi.SetFFDeviceAddrTag(deviceAddressTag.currentAddress, deviceAddressTag.newAddress, dcToSend);
					}
					else
					{
						// Non-FF layout: no prefix; tag bytes start at index 0, are cut at 34 and
						// the remainder stays spaces.
						dcToSend = new byte[SM_TAG_SIZE];
						for (int i = 0; i < dcToSend.Length; i++)
						{
							dcToSend[i] = (byte)' ';
						}
						System.Array.Copy(tag, 0, dcToSend, 0, tag.Length < dcToSend.Length ? tag.Length : dcToSend.Length);
						error = FieldbusIpcApi.SetPADeviceAddrTag(deviceAddressTag.currentAddress, deviceAddressTag.newAddress, dcToSend);
					}

					// Same success path as the temporary-address action: reset the device list,
					// notify, close with OK.
					if(error == 0)
					{
						FieldbusService.Entity.ClearConnectedDevices();
						FieldbusService.Entity.TriggerEvent();

						GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
						this.DialogResult = DialogResult.OK;
					}
					else
					{
						string tip = string.Empty;
						// FF errors are named by EasyApiErrorCode. Other types try
						// GetPApiSatusErrorName first, with the short cast to ushort so -1 becomes
						// 65535, and fall back to GetFBApiErrorName only when that returns
						// "unknown".
						if(fieldbusType == FieldbusType.FF)
						{
							tip = EasyApiErrorCode.GetEasyApiErrorName(error);
						}
						else
						{
							tip = FBApiErrorCode.GetPApiSatusErrorName((ushort)error);
							if(tip.Equals("unknown"))
							{
								tip = FBApiErrorCode.GetFBApiErrorName(error);
								// Only a null name together with -1 maps to the conflict text.
								// Any other null name shows the number, e.g. -5 gives "error
								// code:-5".
								if(tip == null && error == -1)
								{
									tip = "set address conflict";
								}
								else if(tip == null)
									tip = "error code:" + error.ToString();
							}
						}

						GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
						Sound.Error();
						GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(tip),
							FieldbusService.ShowMessagePopupTitle,
							MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				catch(Exception ex)
				{
					Sound.Error();
					LogHelper.WriteDebug(typeof(SetAddrTagForm), "SetPADeviceAddrTag() Excute Err: " + ex.Message);
					GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
					GlobalPopupManager.ShowMessagePopup(ex.Message,
						FieldbusService.ShowMessagePopupTitle,
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		 	
		}
		#region ** PageListOperation **
		/// <summary>
		/// One column with 8 rows per page, so both rows sit on page 0. The callbacks wired here
		/// supply the data, drawing and clicks; the final call invokes the empty page-change
		/// handler once.
		/// </summary>
		private void InitialPageList()
		{
			pageList.Visible = true;
            pageList.ItemBorder = true;
            pageList.IsRoundItem = false;
            pageList.TopMargin = 0;
            pageList.BottomMargin = 0;
            pageList.Location = new System.Drawing.Point(0, 120);
            pageList.Size = new System.Drawing.Size(480, 550);  
            pageList.VerticalGap = 0;
            pageList.LeftMargin = 0;
            pageList.RightMargin = 0;
            pageList.ColumnCount = 1;
            pageList.RowCount = 8;
            pageList.TotalItemCount = list.Count;
            pageList.ItemBackgroundColor = SOLVIZA.Resources.ThemesManager.Theme.ListBackClr;
            pageList.ItemActiveBackgroundColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonActivedBackClr;
            pageList.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ListBackClr;
            pageList.OnItemClicked = pageList_OnItemClicked;
            pageList.GetPageData = pageList_GetPageData;
            pageList.OnDrawItem = pageList_OnDrawItem;
            pageList.OnPageIndexChanged = pageList_OnPageIndexChanged;
		    pageList.Parent = this;
            this.pageList_OnPageIndexChanged(this.pageList.CurrentPageIndex, this.pageList.TotalPageCount);
		}

		/// <summary>
		/// Ignored while the module is offline. The address row opens a numeric editor bounded
		/// 16..247 for FF and 1..125 otherwise. The tag row opens the keypad only for FF; for other
		/// types a tap just redraws the page.
		/// </summary>
		void pageList_OnItemClicked(FieldbusConfigItemInfo obj)
		{
			if(!FieldbusService.Entity.FieldbusModuleIsOnline)return;
 		
			if(obj.Name == "Device Address")
            {
				if(fieldbusType == FieldbusType.FF)
				{
					// Kept so a value inside the unpolled range can be rolled back.
					var oldAddr = deviceAddressTag.newAddress;
					EditNumericParam(obj.Name, TextStyle.Integer, float.Parse(obj.Value), 16, 247);
					var firstUnpolledNode = FieldbusService.ffStackConfig.firstUnpolledNode;
					var numUnpolledNode = FieldbusService.ffStackConfig.numUnpolledNode;
					// The unpolled range is rejected inclusive at both ends. With first=200 and
					// num=10, addresses 200..209 are refused and the previous value is restored.
					if(deviceAddressTag.newAddress >= firstUnpolledNode && deviceAddressTag.newAddress < firstUnpolledNode + numUnpolledNode)
					{
						deviceAddressTag.newAddress = oldAddr;
						// The message shows the last refused address as first+num-1, e.g. 200 to
						// 209.
						string TipStr = String.Format("Address cannot be set from {0} to {1}", firstUnpolledNode, firstUnpolledNode + numUnpolledNode - 1);
						GlobalPopupManager.ShowMessagePopup(TipStr, FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
				}
				else
				{
					EditNumericParam(obj.Name, TextStyle.Integer, float.Parse(obj.Value), 0x1, 125);
				}
				// The row shows newAddress, which only changes when the editor returned OK, so a
				// cancelled edit leaves the old value.
				obj.Value = deviceAddressTag.newAddress.ToString();
            }
            else if(fieldbusType == FieldbusType.FF)
            {
                EditStringParam(obj.Name, obj.Value);
            obj.Value = deviceAddressTag.tag;
            }
            pageList.UpdateCurrentPage();
		}

		/// <summary>
		/// Returns at most ItemsPerPage rows starting at pageIndex*ItemsPerPage. For example, with
		/// 8 per page and 2 rows, page 0 starts at 0 with 2 remaining and returns both.
		/// </summary>
		List<FieldbusConfigItemInfo> pageList_GetPageData(int pageIndex)
		{
			int endLen = pageIndex * pageList.ItemsPerPage;
			int remainLen = this.list.Count - endLen;
			return this.list.GetRange(pageIndex * this.pageList.ItemsPerPage, remainLen > this.pageList.ItemsPerPage ? this.pageList.ItemsPerPage : (remainLen < 0 ? 0 : remainLen));
		}

		void pageList_OnDrawItem(System.Drawing.Graphics g, FieldbusConfigItemInfo obj, System.Drawing.Rectangle itemRect, System.Drawing.Font textFont, System.Drawing.Brush textBrush)
		{
			// The last argument is true only for items whose bottom lies at least one item height
			// above the grid's bottom edge.
			FieldbusUIHelper.DrawNormalItem(g, itemRect, obj.Label, string.Empty, string.Empty, obj.Value, obj.IsCanEdit, false,itemRect.Bottom <= (pageList.Height - itemRect.Height));
			if(obj.IsCanEdit)
			{
				// An 18x36 arrow is placed at the item's right edge and centred vertically; it is
				// drawn only for editable rows.
				System.Drawing.Rectangle arrowRect = new System.Drawing.Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
				GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow,arrowRect ,Alignment.Center);
			}
		}
        private void pageList_OnPageIndexChanged(int currentPageIndex, int count)
        { 
        }
		 
		/// <summary>
		/// A NaN bound becomes an open bound, and the bounds and start value are rounded to 7
		/// digits. On OK the result is cast to byte and stored in newAddress whatever paramName is.
		/// It returns false on cancel or when paramName is null.
		/// </summary>
		public bool EditNumericParam(string paramName, TextStyle style, float value, float lower, float upper)
		{
			if(paramName == null)
				return false;

			using (NewNumericBox nb = new NewNumericBox(float.IsNaN(lower) ? double.MinValue : Math.Round(lower, 7), float.IsNaN(upper) ? double.MaxValue : Math.Round(upper, 7), 7,null))
			{
				nb.Style = style;
				nb.Value = Math.Round(value,7);
				nb.Title = paramName;
				
					if(nb.ShowDialog() == DialogResult.OK)
					{
					 	 deviceAddressTag.newAddress = (byte)nb.Value; 
						return true;
					}
				}
			return false;
		}
		/// <summary>
		/// The keypad starts with the trimmed value and caps input at 32 characters. On OK the text
		/// becomes the pending tag and the method returns true.
		/// </summary>
		public bool EditStringParam(string paramName, string value)
		{
			if(paramName == null)
				return false;
			using(var sb = new KeypadBox(false, false))
			{
				var name = paramName;
				sb.Title = name;
				sb.PadText = value.Trim();
				sb.MaxLength = SM_TAG_LEN;
				if(sb.ShowDialog() == DialogResult.OK)
				{
					deviceAddressTag.tag = sb.PadText; 
					return true;
				}					 	  
				}
			return false;
		}
		#endregion
	}

	public class FieldbusSetDevice
	{
		public string Addr = string.Empty;
		public string Tag = string.Empty;
		public FieldbusSetDevice(string addr, string tag)
		{
			Addr = addr;
			Tag = tag;
		}
	}
	internal struct AddressTag
	{
		public byte currentAddress;
		public byte newAddress;
		public string tag;
	}

    public enum MenuType
    {
        ProcessMenu,    //过程页面
        SetupMenu,      //设置页面
        ServiceMenu,    //服务页面
    }
}
