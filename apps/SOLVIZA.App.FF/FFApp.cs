using SOLVIZA.App.Base;
using SOLVIZA.Resources;
using System.Drawing;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.UI.Fieldbus;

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
        /// Opens the FOUNDATION fieldbus H1 device search, where its screens start.
        /// </summary>
        public override void Open()
		{
			FieldbusFormManager.ShowFieldbusForms(FieldbusType.FF, FieldbusFormType.SEARCHING);
		}
	}
}
