/*
 * Entry for setup on ApplicationBase: a name from the string resources, an idle and an active
 * image, and an Open that shows SetupForm modally.
 */
using SOLVIZA.App.Base;
using SOLVIZA.Resources;
using System.Drawing;
using SOLVIZA.UI.Setup;

namespace SOLVIZA.App.Setup
{
	public class SetupApp : ApplicationBase
	{
        public override Image AppActiveImage
        {
            get { return ImagesManager.Application.Setup_Active; }
        }

        public override Image AppImage
		{
			get { return ImagesManager.Application.Setup; }
		}

		public override string AppName
		{
			get { return StringsManager.GetString("Setup"); }
		}

        public override void Open()
		{
			// The using block disposes the form after ShowDialog returns, because WinForms does
			// not dispose a modal form when it closes.
			using (SetupForm form = new SetupForm())
			{
				form.ShowDialog();
			}
		}
	}
}
