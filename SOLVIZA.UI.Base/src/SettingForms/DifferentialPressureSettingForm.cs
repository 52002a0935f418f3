using System.Windows.Forms;

using SOLVIZA.Module.ChannelConfigs;

using SOLVIZA.Module.Base;
using SOLVIZA.UI.Components;
using SOLVIZA.Core;

using SOLVIZA.Windows.Forms;

using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Base.SettingForms
{
    public partial class DifferentialPressureSettingForm : PressureSettingFrom
    {
        /// <summary>
        /// A pressure setting form that passes its config to PressureSettingFrom with the flag true
        /// and then runs the designer setup, which sizes it at 480 by 800 with scrolling.
        /// </summary>
        public DifferentialPressureSettingForm(PressureConfig config)
            : base(config, true)
        {
            InitializeComponent();
            
        }
    }
}
