/*
 * Entry for the calibrator on ApplicationBase: a name from the string resources, an idle and an
 * active image, and an Open that hands control to the open MainForm instead of showing a form of
 * its own.
 */
using SOLVIZA.App.Base;
using SOLVIZA.Resources;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SOLVIZA.UI;

namespace SOLVIZA.App.Calibrator
{
	public class CalibratorApp : ApplicationBase
	{
        public override Image AppActiveImage
        {
            get { return ImagesManager.Application.Calibrator_Active; }
        }

        public override Image AppImage
		{
			get { return ImagesManager.Application.Calibrator; }
		}

		public override string AppName
		{
			get { return StringsManager.GetString("Calibrator"); }
		}

        /// <summary>
        /// Opens the calibrator as the home screen does it (MainForm.OpenCalibrator).
        /// </summary>
        public override void Open()
		{
			// Needs a MainForm to be open: First throws InvalidOperationException when
			// Application.OpenForms holds none.
			Application.OpenForms.OfType<MainForm>().First().OpenCalibrator();
		}
	}
}
