using SOLVIZA.App.Base;
using SOLVIZA.Resources;
using System.Drawing;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.UI.Fieldbus;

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
        /// Opens the PROFIBUS PA device search, where its screens start.
        /// </summary>
        public override void Open()
		{
			FieldbusFormManager.ShowFieldbusForms(FieldbusType.PROFIBUS, FieldbusFormType.SEARCHING);
		}
	}
}
