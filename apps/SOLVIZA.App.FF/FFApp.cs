using SOLVIZA.App.Base;
using SOLVIZA.Resources;
using System.Drawing;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.UI.Fieldbus.FieldbusUI;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Core.Settings;
using System.Windows.Forms;

namespace SOLVIZA.App.FF
{
	public class FFApp : ApplicationBase
	{
        public override Image AppActiveImage
        {
            get { return ImagesManager.Application.FF_Active; }
        }

        public override Image AppImage
		{
			get { return ImagesManager.Application.FF; }
		}

		public override string AppName
		{
			get { return StringsManager.GetString("FF"); }
		}

        /// <summary>
        /// The communicator: ChannelManager's FFCommunicator mode and the device search with the
        /// calibrator's menu flag clear, so that connecting opens the device's menus. The feature
        /// and module checks are FieldbusFormManager.ShowFieldbusForms'.
        /// </summary>
        public override void Open()
		{
			string message = !SOLVIZAHost.FieldbusEnable ? "Fieldbus Disable"
				: !FieldbusService.Entity.FieldbusModuleIsOnline ? "Fieldbus_CommModulePoweroff" : null;
			if (message != null)
			{
				GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(message), StringsManager.GetString("Fieldbus_FF_H1"),
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			FieldbusService.Entity.FieldbusModuleOfflineTipCount = 0;
			ChannelManager.Entity.Mode = ManagerMode.FFCommunicator;
			using (SearchingForm form = new SearchingForm(FieldbusType.FF))
			{
				form.ShowDialog();
			}
			ChannelManager.Entity.Mode = ManagerMode.Normal;
		}
	}
}
