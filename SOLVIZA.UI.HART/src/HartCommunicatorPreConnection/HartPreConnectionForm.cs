/*
 * Runs the HART connection screen in two modes chosen by HartChannelConfiged: first a wiring
 * picker, then a device search list. Tapping a wiring button loads the EM HART channel with that
 * wiring type; on success the setter subscribes to the connection event and Relayout swaps to the
 * search view. The search view queues one polling call per address on HartService's async worker,
 * and each call adds any device it finds to the paged list. Tapping a list entry connects to that
 * device, and the connection event closes the form with OK. The UI thread and the worker thread
 * share the _IsSearchStarted flag.
 */
namespace SOLVIZA.UI.HART.HartCommunicatorPreConnection
{
	using SOLVIZA.Core;
	using SOLVIZA.FieldBus.HART;
	using SOLVIZA.FieldBus.HART.Device;
	using SOLVIZA.FieldBus.HARTDD;
	using SOLVIZA.Module.Base;
	using SOLVIZA.Module.ChannelConfigs;
	using SOLVIZA.Module.ElectricM;
	using SOLVIZA.Module.ElectricM.Channels;
	using SOLVIZA.Module.ElectricM.Hart;
	using SOLVIZA.Module.ElectricS;
	using SOLVIZA.Module.ElectricS.Channels;
	using SOLVIZA.Resources;
	using SOLVIZA.UI.Base;
	using SOLVIZA.UI.Components;
	using SOLVIZA.UI.Components.PopupForms;
	using SOLVIZA.Windows.Forms;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using XmasCE.OS;
	using XmasCE.OS.Async;

	public class HartPreConnectionForm : ucForm
	{
		ElectricityM _Electricity = ElectricityM.Entity;
		private const float VALVE_VALUE = 3.6f;
		EMHartChannel hartChannel = ElectricityM.Entity.HARTChannel;
		/// <summary>
		/// Holds the Tag of the last wiring button tapped (12, 15, 16 or 17). It starts at 12,
		/// which is btnIPIR's Tag, so the IPIR branch of BottomButton_Tapped is the default.
		/// </summary>
		int _SelectedHartChannel = 12;
		bool _EnableWiringButtons = true;
		private ucTitleBar titleBar;
		private ucAnimation animationBox;
		private ucLabel lblAddress;
		private ucPageIndicator ucPageIndicator;
		private ucWiringRadioButton btnIPIR;
		private ucWiringRadioButton btnValve;
		private ucWiringRadioButton btnEPERTwo;
		private ucWiringRadioButton btnExtPIntR;
		/// <summary>
		/// With a value of 1, the polling loop in PollingHartDevcieCallBack tries each address
		/// exactly once.
		/// </summary>
		private const int retryTimes = 1;
		private ucFlipTabControl _flipTabControl;
		private ucFlipTabPage pageOne;
		private ucFlipTabPage pageTwo;
		bool _onlyChangeWiring = false;
		bool _HartChannelConfiged = false;
		private object deviceLocker = new object();
		private IContainer components = null;
		/// <summary>
		/// Static, so every instance of the form in the process shows and closes the same splash
		/// popup through this id.
		/// </summary>
		private static Guid _HARTConnectingPopupID = Guid.NewGuid();

		///<summary>
		/// 通讯模块硬件是否已配置完毕	
		///</summary>
		public bool HartChannelConfiged
		{
			get { return _HartChannelConfiged; }
			// The handler is always removed before anything else, so setting true twice can never
			// subscribe twice. Setting false re-enables the wiring buttons and stops a running
			// search. Setting true locks the wiring buttons so RadioButton_Tapped ignores taps.
			set
			{
				//is changed
				if (_HartChannelConfiged != value)
				{
					//remove event post
					HartService.Entity.OnHartDeviceConnected -= new OnDeviceConnectedEventHandler(Entity_OnHartDeviceConnected);

					_HartChannelConfiged = value;
					if (!value)
					{
						//need to change mode
						_EnableWiringButtons = true;
						if (_IsSearchStarted)
							SearchDevice(true);
					}
					else
					{
						//configed already
						_EnableWiringButtons = false;
						//add event post
						HartService.Entity.OnHartDeviceConnected += new OnDeviceConnectedEventHandler(Entity_OnHartDeviceConnected);
					}

					// In wiring-only mode the caller has already set DialogResult, so the layout
					// is left as it is and no polling starts.
					if (!_onlyChangeWiring)
					{
						Relayout();
					}
				}
			}
		}

		/// <summary>
		/// Passes straight through to HartService's shared Hart instance and keeps no copy.
		/// </summary>
		public Hart HART
		{
			get { return HartService.Entity.HART; }
		}

		#region constructors
		/// <summary>
		/// When backHome is true the back button is hidden and the title bar shows home instead;
		/// otherwise the back button shows the Back image.
		/// </summary>
		public HartPreConnectionForm(bool backHome)
			: this()
		{
			if (backHome)
			{
				this.titleBar.LeftButton.Visible = false;
			}
			else
			{
				this.titleBar.LeftButton.Visible = true;
				this.titleBar.LeftButton.Image = ImagesManager.General.Back;
			}
			this.titleBar.IsShowHome = backHome;
		}

		public HartPreConnectionForm(bool backHome, bool OnlySelectWiring)
			: this(backHome)
		{
			// This is set after the chained constructors have already run Relayout; that first
			// pass always uses the wiring branch, because HartChannelConfiged still starts false.
			_onlyChangeWiring = OnlySelectWiring;
		}

		/// <summary>
		/// pageList is created in its field initializer rather than in InitializeComponent, so here
		/// it is styled, wired to its callbacks and attached to the form by setting Parent.
		/// </summary>
		public HartPreConnectionForm()
		{
			InitializeComponent();

			this.titleBar.Title = StringsManager.GetString("HART_ConnectMode");

			this.btnIPIR.Image = ImagesManager.Wiring.HART_IPIR;
			this.btnIPIR.ActiveImage = ImagesManager.Wiring.HART_IPIR_Actived;
			this.btnValve.Image = ImagesManager.Wiring.HART_Valve;
			this.btnValve.ActiveImage = ImagesManager.Wiring.HART_Valve_Actived;
			this.btnEPERTwo.Image = ImagesManager.Wiring.HART_EPER_Two;
			this.btnEPERTwo.ActiveImage = ImagesManager.Wiring.HART_EPER_Two_Actived;
			this.btnExtPIntR.Image = ImagesManager.Wiring.ExtPIntR;
			this.btnExtPIntR.ActiveImage = ImagesManager.Wiring.ExtPIntR;
			this.btnIPIR.IsImageTransparent = this.btnValve.IsImageTransparent = this.btnEPERTwo.IsImageTransparent = this.btnExtPIntR.IsImageTransparent = true;

			this.animationBox.Images = ImagesManager.Animation.Searchings;
			this.pageList.Visible = false;
			this.pageList.ItemBorder = true;
			this.pageList.IsRoundItem = false;
			this.pageList.TopMargin = 0;
			this.pageList.BottomMargin = 0;
			this.pageList.Location = new Point(0, 120);
			this.pageList.Size = new Size(480, 601);
			this.pageList.VerticalGap = 0;
			this.pageList.LeftMargin = 0;
			this.pageList.RightMargin = 0;
			this.pageList.ColumnCount = 1;
			this.pageList.RowCount = 8;
			this.pageList.TotalItemCount = 1;
			this.pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
			this.pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
			this.pageList.BackColor = ThemesManager.Theme.ListBackClr;
			this.pageList.OnItemClicked = PageList_OnItemClicked;
			this.pageList.GetPageData = PageList_GetPageData;
			this.pageList.OnDrawItem = PageList_OnDrawItem;
			this.pageList.OnPageIndexChanged = PageList_OnPageIndexChanged;
			this.pageList.Parent = this;
			this.ucPageIndicator.OnPageIndexChanged += new ucPageIndicator.OnPageIndexChangedHandler(PageIndicator_OnPageIndexChanged);


			// _IsSearchStarted is still false at this point, so the button starts with the
			// SearchStart image.
			this.titleBar.RightButton.Image = _IsSearchStarted ? ImagesManager.General.SearchStop : ImagesManager.General.SearchStart;
			this.lblAddress.Font = new Font("Lucida Sans Unicode", 16f);
			Relayout();
			
		}

		/// <summary>
		/// Wiring mode hides every search control and selects the single radio button matching the
		/// stored EMChannelProfile.HARTLoopPowerType; an unknown type selects none. Device mode
		/// hides the picker and calls LoadPollingForm, which clears old devices and starts a fresh
		/// search.
		/// </summary>
		private void Relayout()
		{
			this.SuspendLayout();
			//set state
			if (!this.HartChannelConfiged)
			{
				//set button enable
				this.titleBar.RightButton.Visible = false;
				//config channel
				this.titleBar.Title = StringsManager.GetString("HART_ConnectMode");
				this.pageList.Visible = this.animationBox.Visible = this.lblAddress.Visible = this.ucPageIndicator.Visible = false;
				//load current channel
				switch (EMChannelProfile.HARTLoopPowerType)
				{
					case HartConnectWiringType.IPIR:
						this.btnIPIR.Selected = true;
						this.btnValve.Selected = this.btnExtPIntR.Selected = this.btnEPERTwo.Selected = false;
						break;
					case HartConnectWiringType.Valve:
						this.btnValve.Selected = true;
						this.btnIPIR.Selected = this.btnExtPIntR.Selected = this.btnEPERTwo.Selected = false;
						break;
					case HartConnectWiringType.EPERTwo:
						this.btnEPERTwo.Selected = true;
						this.btnIPIR.Selected = this.btnExtPIntR.Selected = this.btnValve.Selected = false;
						break;
					case HartConnectWiringType.ExtPIntR:
						this.btnExtPIntR.Selected = true;
						this.btnIPIR.Selected = this.btnValve.Selected = this.btnEPERTwo.Selected = false;
						break;
					default:
						break;
				}

				this._flipTabControl.Visible = true;
			}
			else
			{
				//config channel
				this.titleBar.Title = StringsManager.GetString("HART_Device");
				//set button state
				this.titleBar.RightButton.Visible = true;
				this.titleBar.RightButton.Image = ImagesManager.General.SearchStop;

				this._flipTabControl.Visible = false;
				this.animationBox.Visible = true;
				this.lblAddress.Visible = true;
				this.ucPageIndicator.Visible = true;
				this._IsSearchStarted = false;
				this.pageList.Visible = true;
				this.LoadPollingForm();
			}
			this.ResumeLayout();
		}
		#endregion constructors

		#region events handlers

		/// <summary>
		/// In device mode the back button returns to the wiring picker, and the setter stops any
		/// search on the way; in wiring mode it cancels the dialog.
		/// </summary>
		private void TopButton_Tapped(object sender, EventArgs e)
		{
			if (this.HartChannelConfiged)
			{
				//need to change mode
				this.HartChannelConfiged = false;
				this.btnIPIR.Active = btnEPERTwo.Active = false;
			}
			else
			{
				DialogResult = DialogResult.Cancel;
			}
		}

		private void RightButton_Tapped(object sender, EventArgs e)
		{
			if (!_IsSearchStarted)
			{
				this.titleBar.RightButton.Image = ImagesManager.General.SearchStop;
			}

			// SearchDevice(false) starts a search and SearchDevice(true) stops one, so passing the
			// current flag toggles it. For example, when a search is running, the flag is true and
			// the search stops.
			SearchDevice(_IsSearchStarted);
		}

		/// <summary>
		/// In wiring mode this stops current-source outputs and reloads the hardware for the chosen
		/// wiring. In device mode it acts like the search toggle.
		/// </summary>
		private void BottomButton_Tapped(object sender, EventArgs e)
		{
			//config channels
			if (!HartChannelConfiged)
			{
				//load channel
				if (_SelectedHartChannel != 15)//关闭可调直流电流源
				{
					// Channel index 1 is only touched when the list holds at least two channels,
					// so the indexer cannot go out of range.
					if (ChannelManager.Entity.CurrentChannels.Count >= 2)
					{
						IOutputable oti = ChannelManager.Entity.CurrentChannels[1] as IOutputable;
						if (oti != null && ChannelManager.Entity.CurrentChannels[1].IsOnline)
						{
							oti.StopAllOutputs();
						}
					}
				}

				// If the second channel is an ESCurrent channel, it is reloaded and put back into
				// the 可调直流电流源 mode before the HART channel changes.
				if (ChannelManager.Entity.CurrentChannels.Count >= 2)
				{
					if (ChannelManager.Entity.CurrentChannels[1].FunctionType == FunctionType.ESCurrent)
					{
						ChannelManager.Entity.LoadChannel(
						FunctionType.ESCurrent, null);
						(ElectricityS.Entity.CurrentChannel as ESCurrentChannel).Mode = CurrentMode.可调直流电流源;
					}
				}

				bool success = false;
				switch (_SelectedHartChannel)
				{
					#region
					case 12:

						// The profile and the channel's wiring type are assigned before Load, so
						// they keep the new type even when Load fails. Only IPIR passes true to
						// EMmAConfig; the other three wirings pass false.
						EMChannelProfile.HARTLoopPowerType = hartChannel.ConnectWiringType = HartConnectWiringType.IPIR;
						if (hartChannel.Load(false, new EMmAConfig(true)))
						{
							//success
							if (this._onlyChangeWiring)
							{
								DialogResult = DialogResult.OK;
							}
							this.HartChannelConfiged = true;
						}
						else
						{
							//faild
							Sound.Error();
						}
						break;
					#endregion
					#region
					case 16:
						EMChannelProfile.HARTLoopPowerType = hartChannel.ConnectWiringType = HartConnectWiringType.EPERTwo;
						if (hartChannel.Load(false, new EMmAConfig(false)))
						{
							//success
							if (this._onlyChangeWiring)
							{
								DialogResult = DialogResult.OK;
							}
							this.HartChannelConfiged = true;
						}
						break;
					#endregion

					#region
					case 15:
						// Valve wiring needs two loads: the HART channel, then the ESCurrent
						// channel in 读取并调整 mode. The form only counts as configured when both
						// succeed, and the error sound plays only when the second load fails.
						EMChannelProfile.HARTLoopPowerType = hartChannel.ConnectWiringType = HartConnectWiringType.Valve;
						if (hartChannel.Load(false, new EMmAConfig(false)))
						{
							success = ChannelManager.Entity.LoadChannel(
							FunctionType.ESCurrent, null);
							if (success)
							{
								(ElectricityS.ChannelDic[FunctionType.ESCurrent] as ESCurrentChannel).Mode = CurrentMode.读取并调整;

								//success
								if (this._onlyChangeWiring)
								{
									DialogResult = DialogResult.OK;
								}
								this.HartChannelConfiged = true;
							}
							else
							{
								//faild
								Sound.Error();
							}
						}
						break;
					#endregion
					#region
					case 17:
						EMChannelProfile.HARTLoopPowerType = hartChannel.ConnectWiringType = HartConnectWiringType.ExtPIntR;
						if (hartChannel.Load(false, new EMmAConfig(false)))
						{
							//success
							if (this._onlyChangeWiring)
							{
								DialogResult = DialogResult.OK;
							}
							this.HartChannelConfiged = true;
						}
						else
						{
							//faild
							Sound.Error();
						}
						break;
					#endregion
					default:
						break;
				}
			}
			else//search
			{
				// The Enter key reaches here only in device mode, so this path always toggles the
				// search.
				RightButton_Tapped(null, null);
			}
		}



		#endregion events handlers

		#region methods
		/// <summary>
		/// A zero delay skips the sleep before polling address 0.
		/// </summary>
		int delayTime = 0;

		List<PollingForm.PollingItem> list = new List<PollingForm.PollingItem>();
		private ucPageGrid<PollingForm.PollingItem> pageList = new ucPageGrid<PollingForm.PollingItem>();

		/// <summary>
		/// The device collections are cleared under deviceLocker before the search starts, so the
		/// search begins with an empty device set.
		/// </summary>
		private void LoadPollingForm()
		{
			//clear device
			lock (deviceLocker)
			{
				HartService.Entity.HART.ClearAllConnectedDevices();
				HartService.Entity.HART.Devices.Clear();
			}
			this.SearchDevice(false);
		}

		/// <summary>
		/// A null device adds nothing, but the current page is still redrawn. Page count is (count
		/// − 1) / ItemsPerPage + 1; with 9 devices and 8 per page that is 8 / 8 + 1 = 2 pages.
		/// </summary>
		private void AddDevice(HartUniversalDevice hartDevice, string deviceType, string tag)
		{
			//add new device
			if (hartDevice != null)
			{
				if (!IsDeviceExist(hartDevice, deviceType, tag))
				{
					PollingForm.PollingItem item = new PollingForm.PollingItem(deviceType, tag, hartDevice);
					this.list.Add(item);

					this.ucPageIndicator.TotalPageNo = (list.Count - 1) / this.pageList.ItemsPerPage + 1;
					this.pageList.TotalItemCount = list.Count;
					this.ucPageIndicator.SelectedPageIndex = 0;
				}
			}

			this.pageList.UpdateCurrentPage();
		}

		/// <summary>
		/// Devices are matched by polling address alone. On a match the existing entry is
		/// overwritten in place with the new type, tag and device, so polling the same address
		/// again updates its row instead of adding one.
		/// </summary>
		private bool IsDeviceExist(HartUniversalDevice hartDevice, string deviceType, string tag)
		{
			foreach (PollingForm.PollingItem item in list)
			{
				if (item.Device.PollingAddress == hartDevice.PollingAddress)
				{
					item.DeviceType = deviceType;
					item.Tag = tag;
					item.Device = hartDevice;
					return true;
				}
			}

			return false;
		}
		private void PageList_OnItemClicked(PollingForm.PollingItem obj)
		{
			if (ConnectToDevice(obj.Device))
			{
				//show connecting popup
				GlobalPopupManager.ShowSplashingPopup(_HARTConnectingPopupID, StringsManager.GetString("HART_Connectting"), StringsManager.GetString("HART"));
				//add waitting flag for connecting
				HartService.Entity.StartToReadHart();
			}
			else
			{
				Sound.Error();
				// ConnectToDevice shows its own failure popup when a connection attempt fails, but
				// returns early without one for a null device, so this message covers only the
				// null case.
				if (obj.Device == null)
					GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_ConnecttingFailed"), StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}


		private List<PollingForm.PollingItem> PageList_GetPageData(int pageIndex)
		{
			int count = pageIndex * this.pageList.ItemsPerPage;
			int remaining = this.list.Count - count;
			// The item count is the smaller of the items remaining and ItemsPerPage, floored at 0.
			// For example, with 11 items and 8 per page, page 1 starts at index 8 with 3
			// remaining, which gives GetRange(8, 3).
			return this.list.GetRange(pageIndex * this.pageList.ItemsPerPage, ((remaining <= this.pageList.ItemsPerPage) ? remaining : this.pageList.ItemsPerPage) <= 0 ? 0 : ((remaining <= this.pageList.ItemsPerPage) ? remaining : this.pageList.ItemsPerPage));
		}

		private void PageList_OnDrawItem(Graphics g, PollingForm.PollingItem obj, Rectangle itemRect, Font textFont, Brush textBrush)
		{
			string address = obj.Device.PollingAddress.ToString();
			// The last argument is true when another full item height still fits below this item
			// inside the grid.
			HartUIHelper.DrawPollingItem(g, itemRect, address, obj.DeviceType, obj.Device.Manufacturer, obj.Tag, itemRect.Bottom <= pageList.Height - itemRect.Height);

			// The detail arrow is 18×36, placed against the right edge and centred vertically. For
			// a 75-pixel item its top sits (75 − 36) / 2 = 19 pixels down, using integer division.
			Rectangle rect = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
			GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, rect, Alignment.MiddleRight);

		}

		private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
		{
			this.ucPageIndicator.SelectedPageIndex = currentPageIndex;
		}

		private void PageIndicator_OnPageIndexChanged(int currentPageIndex, int count)
		{
			this.pageList.SetCurrentPage(currentPageIndex);
		}

		private void btnPre_Tapped(object sender, EventArgs e)
		{
			this.pageList.SetCurrentPage(this.pageList.CurrentPageIndex - 1);
		}

		private void btnNext_Tapped(object sender, EventArgs e)
		{
			this.pageList.SetCurrentPage(this.pageList.CurrentPageIndex + 1);
		}

		bool _IsSearchStarted = false;
		/// <summary>
		/// The argument overwrites _IsSearchStarted first, then the worker queue is cleared in both
		/// branches, so stopping drops every pending poll. Any exception thrown by Start is
		/// swallowed.
		/// </summary>
		private void SearchDevice(bool isSearchStarted)
		{
			this._IsSearchStarted = isSearchStarted;
			HartService.Entity.AsyncWorker.ClearList();
			try
			{
				HartService.Entity.AsyncWorker.Start();
			}
			catch { }
			if (!_IsSearchStarted)//start poll
			{
				{

					if (HartService.Entity.HART.Devices.Count > 0)
					{
						HartService.Entity.HART.ClearAllConnectedDevices();
						HartService.Entity.HART.Devices.Clear();
					}

					list.Clear();
					this.pageList.TotalItemCount = list.Count;
					this.pageList.UpdateCurrentPage();

					_IsSearchStarted = true;
					// With startAddress 0, only address 0 is queued at first; the callback queues
					// addresses 1 to endAddress if nothing answers there.
					if (startAddress == 0)
						HartService.Entity.AsyncWorker.Add(new XAsyncCall((byte)0, PollingHartDevcieCallBack, 1, 1, null));
					else
					{
						for (byte i = startAddress; i <= endAddress; i++)//first to poll device
						{
							HartService.Entity.AsyncWorker.Add(new XAsyncCall(i, PollingHartDevcieCallBack, 1, 1, null));
						}
					}
				}
			}
			else //stop poll
			{
				// Stopping hides the address label and animation and sets the button back to
				// SearchStart; any poll already running sees the flag and skips its work.
				_IsSearchStarted = false;
				this.lblAddress.Visible = false;
				this.animationBox.Visible = false;
				this.titleBar.RightButton.Image = ImagesManager.General.SearchStart;
			}
		}

		private bool ConnectToDevice(HartUniversalDevice device)
		{
			bool isSuccess = false;
			if (device == null)
				return isSuccess;

            HartDDDevice hartDevice = new HartDDDevice(HartService.Entity.HART, device.IdentifierInfo);
            string filePath = hartDevice.FindDDfilePath();
            // On success a running search is stopped, so no more polls run while the connection
            // opens.
            isSuccess = HartService.Entity.ConnectToHartDevice(hartDevice, false);

			if (!isSuccess)
			{
				//show message
				GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_ConnecttingFailed"),
					StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information);

				return isSuccess;
			}
			else
			{
				if (_IsSearchStarted)
					this.SearchDevice(true);
				return true;
			}
		}

		/// <summary>
		/// Together these give the address range 0 to 15.
		/// </summary>
		byte startAddress = 0;
		byte endAddress = 15;

		//polling call event
		private void PollingHartDevcieCallBack(XAsyncCall call, out XAsyncCallResult callResult)
		{
			// Runs once per queued address and starts with IncorrectFormat, changing to Success
			// only when a device answers. UI changes are marshalled through UIHelper. Any
			// exception in the polling body is swallowed.
			callResult = XAsyncCallResult.IncorrectFormat;
			//show polling address
			byte pollingAddress = (byte)call.Param;
			UIHelper.UIThreadSafe(this, delegate()
			{
				if (this._IsSearchStarted)
				{
					if (!animationBox.Visible)
					{
						this.animationBox.Visible = true;
						this.lblAddress.Visible = true;
					}
					lblAddress.Text = pollingAddress.ToString();
				}
			});
			try
			{
				HartUniversalDevice device = null;
				//polling device
				for (int i = 0; i < retryTimes; i++)
				{
					// The flag is read on every attempt, so a stop requested from the UI thread
					// prevents further polling.
					if (_IsSearchStarted)
					{
						// A device found at address 0 is added and the search then stops, so
						// addresses 1 to 15 are never queued.
						if (pollingAddress == 0)
						{
							if (delayTime > 0)
								System.Threading.Thread.Sleep(delayTime);
							device = HartService.Entity.StartToPollDevice(pollingAddress);
							if (device != null)
							{
								string tag = string.Empty, deviceType = string.Empty;
								try
								{
									// DeviceType and Tag are read by reflection on the runtime
									// type. If either lookup throws, the catch leaves whatever
									// values were already read and keeps the rest as empty
									// strings.
									deviceType = device.GetType().GetProperty("DeviceType").GetGetMethod().Invoke(device, null).ToString();
									tag = device.GetType().GetProperty("Tag").GetGetMethod().Invoke(device, null).ToString();
								}
								catch { }
								callResult = XAsyncCallResult.Success;
								UIHelper.UIThreadInvoke(this, delegate()
								{
									this.AddDevice(device, deviceType, tag);
									if (_IsSearchStarted)
										this.SearchDevice(true);
								}, delegate() { });
								break;
							}
						}
						else
						{
							device = HartService.Entity.StartToPollDevice(pollingAddress);
							if (device != null)
							{
								string tag = string.Empty, deviceType = string.Empty;
								try
								{
									deviceType = device.GetType().GetProperty("DeviceType").GetGetMethod().Invoke(device, null).ToString();
									tag = device.GetType().GetProperty("Tag").GetGetMethod().Invoke(device, null).ToString();
								}
								catch { }
								callResult = XAsyncCallResult.Success;
								// A device found at a non-zero address is added while the search
								// keeps running, so later addresses are still polled.
								UIHelper.UIThread(this, delegate()
								{
									this.AddDevice(device, deviceType, tag);
								}, delegate() { });
								break;
							}

						}
					}
				}
				// Only a silent address 0 expands the search: addresses 1 to endAddress are queued
				// on the UI thread, and only if the search is still running.
				if (device == null)
				{
					if (pollingAddress == 0)
					{
						UIHelper.UIThreadInvoke(this,
							delegate()
							{
								if (_IsSearchStarted)
								{
									for (byte i = 1; i <= endAddress; i++)//first to poll device
									{
										HartService.Entity.AsyncWorker.Add(new XAsyncCall(i, PollingHartDevcieCallBack, 1, 1, null));
									}
								}
							}, delegate() { });

					}
				}
				// The poll of endAddress ends the search whether or not a device answered there.
				if (pollingAddress == endAddress)
				{
					UIHelper.UIThreadInvoke(this,
						delegate()
						{
							if (_IsSearchStarted)
								this.SearchDevice(true);
						}, delegate() { });
				}
			}
			catch { }

		}
		#endregion methods

		#region override

		protected override void OnLoad(EventArgs e)
		{
			HartService.Entity.AsyncWorker.ClearList();
            // Set true here and back to false in OnClosing, so it stays true only while the form
            // is open.
            HartService.Entity.PollingDisaEnable = true; 
			base.OnLoad(e);
		}

		/// <summary>
		/// The same popup id, event handler and flag set up while the form was open are released
		/// here, so a closed form no longer receives connection events.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			HartService.Entity.AsyncWorker.ClearList();
			HartService.Entity.OnHartDeviceConnected -= new OnDeviceConnectedEventHandler(Entity_OnHartDeviceConnected);
			HartService.Entity.PollingDisaEnable = false;
			GlobalPopupManager.CloseSplashingPopup(_HARTConnectingPopupID);
			base.OnClosing(e);
		}

		/// <summary>
		/// This handler is subscribed only while the channel is configured. A successful connection
		/// sets DialogResult to OK; a failed one only closes the splash popup. The second delegate
		/// given to UIThread removes the handler.
		/// </summary>
		private void Entity_OnHartDeviceConnected(HartUniversalDevice sender, bool connected)
		{
			UIHelper.UIThread(this, delegate()
			{
				if (connected)
				{
					this.DialogResult = DialogResult.OK;
				}
				else
				{
					GlobalPopupManager.CloseSplashingPopup(_HARTConnectingPopupID);
				}
			}, delegate() { HartService.Entity.OnHartDeviceConnected -= new OnDeviceConnectedEventHandler(Entity_OnHartDeviceConnected); });
		}

		/// <summary>
		/// Keyboard features are set for btnIPIR, btnValve and pageList only; btnEPERTwo and
		/// btnExtPIntR get none.
		/// </summary>
		protected override void SetKeyboardFunctions()
		{
			btnIPIR.SetSelectedFeatures(0, 0);
			btnValve.SetSelectedFeatures(1, 0);
			pageList.SetSelectedFeatures(2, 0);
			base.SetKeyboardFunctions();
		}

		/// <summary>
		/// In wiring mode Enter does nothing, because the wiring buttons already load hardware on
		/// tap.
		/// </summary>
		protected override void FormEnterTapped()
		{
			if (HartChannelConfiged)
				this.BottomButton_Tapped(null, null);
		}

		protected override void FormEscapeTapped()
		{
			this.TopButton_Tapped(null, null);
		}

		#endregion

		/// <summary>
		/// Each tap loads the hardware at once. The Tag is the boxed int set in InitializeComponent
		/// and decides which branch of BottomButton_Tapped runs.
		/// </summary>
		private void RadioButton_Tapped(object sender, EventArgs e)
		{
			if (_EnableWiringButtons)
			{
				ucBaseControl radioButton = sender as ucBaseControl;
				_SelectedHartChannel = (int)radioButton.Tag;

				//directly load hardware
				this.BottomButton_Tapped(null, null);
			}
		}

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
		/// pageOne holds IPIR, EPERTwo and Valve, stacked at Y 0, 221 and 440; pageTwo holds only
		/// ExtPIntR. The Tags 12, 15, 16 and 17 map the buttons to the cases in
		/// BottomButton_Tapped. _flipTabControl's FooterHeight is assigned twice, and the later
		/// value of 20 is the one kept. pageList is not added here because the constructor attaches
		/// it.
		/// </summary>
		private void InitializeComponent()
		{
			this.animationBox = new ucAnimation();
			this.lblAddress = new ucLabel();
			this._flipTabControl = new ucFlipTabControl();
			this.ucPageIndicator = new ucPageIndicator();
			this.btnIPIR = new ucWiringRadioButton();
			this.btnValve = new ucWiringRadioButton();
			this.btnEPERTwo = new ucWiringRadioButton();
			this.btnExtPIntR = new ucWiringRadioButton();
			this.titleBar = new ucTitleBar();
			this.pageOne = new ucFlipTabPage();
			this.pageTwo = new ucFlipTabPage();
			this.SuspendLayout();
			// 
			// animationBox
			// 
			this.animationBox.ForeColor = Color.FromArgb(200, 200, 200);
			this.animationBox.Location = new Point(210, 700);
			this.animationBox.Name = "animationBox";
			this.animationBox.Size = new Size(39, 39);
			this.animationBox.TabIndex = 1;
			this.animationBox.Visible = false;
			// 
			// lblAddress
			// 
			this.lblAddress.Location = new Point(250, 700);
			this.lblAddress.Name = "lblAddress";
			this.lblAddress.Size = new Size(60, 35);
			this.lblAddress.TabIndex = 3;
			this.lblAddress.TextImageRelationStyle = TextImageRelationStyle.None;
			this.lblAddress.Visible = false;
			// 
			// ucPageIndicator
			// 
			this.ucPageIndicator.Font = new Font("SimSun", 9f, FontStyle.Regular);
			this.ucPageIndicator.Location = new Point(140, 750);
			this.ucPageIndicator.Name = "ucPageIndicator";
			this.ucPageIndicator.SelectedPageIndex = 0;
			this.ucPageIndicator.Size = new Size(200, 50);
			this.ucPageIndicator.TabIndex = 7;
			this.ucPageIndicator.TotalPageNo = 1;
			this.ucPageIndicator.Transparent = true;
			this.ucPageIndicator.Visible = false;
			// 
			// _flipTabControl
			// 
			this._flipTabControl.AutoScroll = true;
			this._flipTabControl.FooterHeight = 0;
			this._flipTabControl.Location = new Point(0, 120);
			this._flipTabControl.Name = "_flipTabControl";
			this._flipTabControl.Size = new Size(480, 680);
			this._flipTabControl.TransitionAreaWidth = 150;
			this._flipTabControl.FooterHeight = 20;
			// 
			// pageOne
			// 
			this.pageOne.Parent = this._flipTabControl;
			this.pageOne.Location = new Point(0, 0);
			// 
			// pageTwo
			// 
			this.pageTwo.Parent = this._flipTabControl;
			this.pageTwo.Location = new Point(0, 0);
			// 
			// btnIPIR
			// 
			this.btnIPIR.IsImageTransparent = true;
			this.btnIPIR.LocalizableTextKeyword = "HART_IPIR";
			this.btnIPIR.Location = new Point(15, 0);
			this.btnIPIR.Name = "btnIPIR";
			this.btnIPIR.Size = new Size(450, 215);
			this.btnIPIR.TabIndex = 11;
			this.btnIPIR.Tag = 12;
			this.btnIPIR.Text = "HART_IPIR";
			this.btnIPIR.WiringImagePositionY = 40;
			this.btnIPIR.TextAlignment = Alignment.MiddleRight;
			this.btnIPIR.ImageAlignment = Alignment.MiddleRight;
			this.btnIPIR.Tapped += new EventHandler(RadioButton_Tapped);
			this.btnIPIR.Parent = this.pageOne;
			// 
			// btnValve
			// 
			this.btnValve.IsImageTransparent = true;
			this.btnValve.LocalizableTextKeyword = "HART_Valve_Mode";
			this.btnValve.Location = new Point(15, 440);
			this.btnValve.Name = "btnValve";
			this.btnValve.Size = new Size(450, 215);
			this.btnValve.TabIndex = 12;
			this.btnValve.Tag = 15;
			this.btnValve.Text = "HART_Valve_Mode";
			this.btnValve.TextAlignment = Alignment.MiddleRight;
			this.btnValve.ImageAlignment = Alignment.MiddleRight;
			this.btnValve.WiringImagePositionY = 40;
			this.btnValve.Parent = this.pageOne;
			this.btnValve.Tapped += new EventHandler(RadioButton_Tapped);
			// 
			// btnEPERTwo
			// 
			this.btnEPERTwo.IsImageTransparent = true;
			this.btnEPERTwo.LocalizableTextKeyword = "HART_EPER";
			this.btnEPERTwo.Location = new Point(15, 221);
			this.btnEPERTwo.Name = "btnEPERTwo";
			this.btnEPERTwo.Size = new Size(450, 215);
			this.btnEPERTwo.TabIndex = 12;
			this.btnEPERTwo.Tag = 16;
			this.btnEPERTwo.Text = "HART_EPER";
			this.btnEPERTwo.TextAlignment = Alignment.MiddleRight;
			this.btnEPERTwo.ImageAlignment = Alignment.MiddleRight;
			this.btnEPERTwo.WiringImagePositionY = 40;
			this.btnEPERTwo.Parent = this.pageOne;
			this.btnEPERTwo.Tapped += new EventHandler(RadioButton_Tapped);
			// 
			// btnExtPIntR
			// 
			this.btnExtPIntR.IsImageTransparent = true;
			this.btnExtPIntR.LocalizableTextKeyword = "HART_EPIR";
			this.btnExtPIntR.Location = new Point(15, 0);
			this.btnExtPIntR.Name = "btnExtPIntR";
			this.btnExtPIntR.Size = new Size(450, 370);
			this.btnExtPIntR.TabIndex = 14;
			this.btnExtPIntR.Tag = 17;
			this.btnExtPIntR.Text = "HART_EPIR";
			this.btnExtPIntR.TextAlignment = Alignment.MiddleRight;
			this.btnExtPIntR.ImageAlignment = Alignment.MiddleRight;
			this.btnExtPIntR.WiringImagePositionY = 40;
			this.btnExtPIntR.Parent = this.pageTwo;
			this.btnExtPIntR.Tapped += new EventHandler(RadioButton_Tapped);
			// 
			// titleBar
			// 
			this.titleBar.Location = new Point(0, 50);
			this.titleBar.Name = "titleBar";
			this.titleBar.Style = TitleBarStyle.LeftAndRightButtons;
			this.titleBar.LeftButton.Tapped += new EventHandler(TopButton_Tapped);
			this.titleBar.RightButton.Tapped += new EventHandler(RightButton_Tapped);
			this.titleBar.TabIndex = 13;
			this.titleBar.RightButton.Visible = false;
			// 
			// HartPreConnectionForm
			// 
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(480, 800);
			this.Controls.Add(this.ucPageIndicator);
			this.Controls.Add(this._flipTabControl);
			this.Controls.Add(this.titleBar);
			this.Controls.Add(this.animationBox);
			this.Controls.Add(this.lblAddress);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "HartPreConnectionForm";
			this.Text = "HartPreConnectionForm";
			this.ResumeLayout(false);
		}

		#endregion

	}

}
