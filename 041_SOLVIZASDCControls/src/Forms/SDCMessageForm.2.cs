using System.Text;
using System.Windows.Forms;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// SDCMsgBox:
    /// Custom message box control that contains buttons and box to display different messages.
    /// </summary>
    public partial class SDCMessageForm : SDCBaseForm
    {
        #region Construrctor
        /// <summary>
        /// Constructor, init titles with default string
        /// </summary>
        public SDCMessageForm()
        {
            InitializeComponent();
            
            titleBar.Style = TitleBarStyle.Form;

            // Set after InitializeComponent so the warning title replaces any designer value;
            // callers may still set Title afterwards.
            Title = SDCControlResourceManager.GetString(SDCControlResourceKeys.SDC_Title_Warn);
        }
        #endregion
    }
}
