/*
 * Entry for the data manager on ApplicationBase: a name from the string resources, an idle and an
 * active image, and an Open that shows DataManagerForm modally.
 */
using SOLVIZA.App.Base;
using SOLVIZA.Resources;
using System.Drawing;
using SOLVIZA.UI.Base;

namespace SOLVIZA.App.DataManager
{
	public class DataManagerApp : ApplicationBase
	{
        public override Image AppActiveImage
        {
            get { return ImagesManager.Application.DataManager_Active; }
        }

        public override Image AppImage
		{
			get { return ImagesManager.Application.DataManager; }
		}

		public override string AppName
		{
			get { return StringsManager.GetString("DataManager"); }
		}

        public override void Open()
		{
			// ShowDialog blocks until the form closes, and the using block then disposes it,
			// because WinForms hides a modal form on close rather than disposing it.
			using (DataManagerForm form = new DataManagerForm())
			{
				form.ShowDialog();
			}
		}
	}
}
