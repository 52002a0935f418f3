using System.Windows.Forms;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Base.Channels;
using SOLVIZA.UI.Calibrator;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The screens of 004 as the program opens them (they wait with 004, see README).
    /// </summary>
    [Collection("GUI")]
    public class CalibratorScreensTests
    {
        static CalibratorScreensTests()
        {
            ThemeResourceManager.CurrentThemeName = "Dark";
        }

        [Fact]
        public void TheCalibratorFormOpensWithTheMeasurePanelAboveTheSourcePanel()
        {
            using (CalibratorForm form = new CalibratorForm())
            {
                form.Show();
                Application.DoEvents();
                ucMeasure measure = null;
                ucSource source = null;
                foreach (Control control in form.Controls)
                {
                    measure = control as ucMeasure ?? measure;
                    source = control as ucSource ?? source;
                }
                Assert.True(form.titleBar.Visible);
                Assert.True(measure.Visible && source.Visible);
                Assert.True(form.titleBar.Bottom <= measure.Top && measure.Top < source.Top);
                form.Close();
            }
        }
    }
}
