/*
 * Registers wiring help as an application and supplies its icons and localized name.
 */
using SOLVIZA.App.Base;
using SOLVIZA.Resources;
using System.Drawing;

namespace SOLVIZA.App.WireHelp
{
	public class WireHelpApp : ApplicationBase
	{
        public override Image AppActiveImage
        {
            get { return ImagesManager.Application.WireHelp_Active; }
        }

        public override Image AppImage
		{
			get { return ImagesManager.Application.WireHelp; }
		}

		public override string AppName
		{
			get { return StringsManager.GetString("WireHelp"); }
		}

        public override void Open()
		{
			// Open goes straight to the basic wiring list, shown modally and disposed when it
			// closes.
			using (BasicWireForm form = new BasicWireForm())
			{
				form.ShowDialog();
			}
		}
	}
}
