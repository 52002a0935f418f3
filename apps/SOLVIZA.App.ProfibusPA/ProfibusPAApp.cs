using SOLVIZA.App.Base;
using SOLVIZA.Resources;
using System.Drawing;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.UI.Fieldbus.FieldbusUI;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Core.Settings;
using System.Windows.Forms;

namespace SOLVIZA.App.ProfibusPA
{
	public class ProfibusPAApp : ApplicationBase
	{
        public override Image AppActiveImage
        {
            get { return ImagesManager.Application.ProfibusPA_Active; }
        }

        public override Image AppImage
		{
			get { return ImagesManager.Application.ProfibusPA; }
		}

		public override string AppName
		{
			get { return StringsManager.GetString("ProfibusPA"); }
		}

        /// <summary>
        /// The communicator: ChannelManager's PACommunicator mode and the device search with the
        /// calibrator's menu flag clear, so that connecting opens the device's menus. The feature
        /// and module checks are FieldbusFormManager.ShowFieldbusForms'.
        /// </summary>
        public override void Open()
		{
			string message = !SOLVIZAHost.FieldbusEnable ? "Fieldbus Disable"
				: !FieldbusService.Entity.FieldbusModuleIsOnline ? "Fieldbus_CommModulePoweroff" : null;
			if (message != null)
			{
				GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(message), StringsManager.GetString("Fieldbus_Profibus_PA"),
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			FieldbusService.Entity.FieldbusModuleOfflineTipCount = 0;
			ChannelManager.Entity.Mode = ManagerMode.PACommunicator;
			using (SearchingForm form = new SearchingForm(FieldbusType.PROFIBUS))
			{
				form.ShowDialog();
			}
			ChannelManager.Entity.Mode = ManagerMode.Normal;
		}
	}
}
