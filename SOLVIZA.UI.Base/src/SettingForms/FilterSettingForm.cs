/*
 * Edits a filter configuration: the enable flag, the filter type, the first-order factor, the
 * window size and the extremum count. The constructor builds a working FilterConfig from the one
 * passed in and fills the list items from it. It shows either the factor item or the window and
 * extremum items, depending on the mode, and ties the enabled state of all four editors to the
 * switch. Each tap handler opens a numeric box and writes the accepted value straight into the
 * working config and the item's tail text. The right title-bar button closes with OK only after
 * CheckAverageConfig passes, and the caller then reads the result through FilterConfig.
 */
namespace SOLVIZA.UI.Base.SettingForms
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using SOLVIZA.Module.Functions;
    using SOLVIZA.Resources;
    using SOLVIZA.UI.Components;
    using SOLVIZA.UI.Components.PopupForms;
    using SOLVIZA.Windows.Forms;
    using XmasCE.Application.Core;
    using XmasCE.Conversion;

    public partial class FilterSettingForm : ucForm
    {
        /// <summary>
        /// Working configuration that every handler changes as soon as a value is accepted, not
        /// only when the form is saved.
        /// </summary>
        private FilterConfig _filterConfig;

        public FilterConfig FilterConfig
        {
            get 
            {
                return _filterConfig;
            }
        }

        public FilterSettingForm(FilterConfig filterConfig)
        {
            InitializeComponent();
            SuspendLayout();
            // Built after InitializeComponent so the controls already exist when they are filled
            // from this config below.
            this._filterConfig = new FilterConfig(filterConfig);

            this.ucTitleBar.Title = StringsManager.GetString("Filter_Settings");

            // With DialogResult None, tapping the right button does not close the form by itself;
            // RightButton_Tapped decides whether to set OK.
            this.ucTitleBar.RightButton.DialogResult = System.Windows.Forms.DialogResult.None;//SS001
            this.ucTitleBar.RightButton.Tapped += new EventHandler(RightButton_Tapped);//SS001
            
            // The option order defines the index mapping used here and in
            // FilterModeOptionsItem_OnOptionsSelectedChanged: index 0 is FirstOrder and index 1 is
            // Average.
            this.FilterModeOptionsItem.OptionsTexts = new string[] 
            { 
                StringsManager.GetString(EnumDescription.GetEnumDescription(FilterType.FirstOrder)), 
                StringsManager.GetString(EnumDescription.GetEnumDescription(FilterType.Average))
            };
            this.EnableSwitch.SwitchOn = _filterConfig.Enable;
            WindowNumberItem.TailText = TextConverter.Format(_filterConfig.FilterWindow, 0);
            FilterFactorItem.TailText = TextConverter.Format(_filterConfig.FirstOrderFilterFactor, 2);
            ExtremumNumbertem.TailText = TextConverter.Format(_filterConfig.ExtremumNumber, 0);
            // Any mode other than FirstOrder selects index 1 and shows the Average editors.
            if (_filterConfig.FilterMode == FilterType.FirstOrder)
            {
                FilterModeOptionsItem.SelectedIndex = 0;
                // The factor item and the window item share the same location in the designer
                // layout, so only one of them is made visible at a time.
                FilterFactorItem.Visible = true;
                WindowNumberItem.Visible = false;
                ExtremumNumbertem.Visible = false;
            }
            else
            {
                FilterModeOptionsItem.SelectedIndex = 1;
                FilterFactorItem.Visible = false;
                WindowNumberItem.Visible = true;
                ExtremumNumbertem.Visible = true;
            }

            //-----SS008 start---------
            this.FilterFactorItem.Enabled = EnableSwitch.SwitchOn;
            // While the switch is off, all four editors are disabled and only the switch and the
            // title bar respond.
            this.WindowNumberItem.Enabled = EnableSwitch.SwitchOn;
            this.ExtremumNumbertem.Enabled = EnableSwitch.SwitchOn;
            this.FilterModeOptionsItem.Enabled = EnableSwitch.SwitchOn;

            //-----SS008 end-----------
            ResumeLayout();

        }

        //----------SS0057 start-------------
        private void RightButton_Tapped(object sender, EventArgs e)
        {
            // The check runs only when filtering is enabled; a disabled config is accepted with
            // whatever values it holds.
            if (this.EnableSwitch.SwitchOn == true)
            {
                if (CheckAverageConfig() == false)
                {
                    return;
                }
            }
            DialogResult = DialogResult.OK;//Ok

        }


        private bool CheckAverageConfig()
        {
            bool result = true;
            if (FilterConfig.FilterMode == FilterType.Average)
            {
                // The window must hold at least twice the extremum count plus one, e.g.
                // ExtremumNumber 3 needs FilterWindow 7 or more; a window of 6 shows the popup and
                // keeps the form open.
                if (FilterConfig.FilterWindow < (FilterConfig.ExtremumNumber * 2 + 1))
                {
                    result = false;
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Filter_Msg_ExtremumInvalid"),
                        StringsManager.GetString("Filter"), MessageBoxButtons.OK, MessageBoxIcon.Question);
                }
            }
            return result;
        }

        //------------------SS005 end---------------
        private void ExtremumNumbertem_Tapped(object sender, EventArgs e)
        {
            // Accepts 0 to 10 with no decimals; the accepted value is cast to int when stored.
            using (NewNumericBox numericBox = new NewNumericBox(0.0, 10.0, 0, null))
            {
                //------------------SS005 start---------------
                numericBox.Title = StringsManager.GetString("Filter_ExtremumNumber");
                numericBox.Style = SOLVIZA.Windows.Forms.TextStyle.Integer;
                numericBox.Value = FilterConfig.ExtremumNumber;
                //------------------SS005 end---------------

                if (numericBox.ShowDialog() == DialogResult.OK)
                {
                    //------------------SS005 start---------------
                    _filterConfig.ExtremumNumber = (int)numericBox.Value;
                    // Formatted with ToString here, whereas the constructor uses
                    // TextConverter.Format with 0 decimals.
                    ExtremumNumbertem.TailText = _filterConfig.ExtremumNumber.ToString();
                    //------------------SS005 end---------------
                    
                }
            }
        }

        private void FilterFactorItem_Tapped(object sender, EventArgs e)
        {
            // The factor is limited to 0.01 through 1.0 with two decimals.
            using (NewNumericBox numericBox = new NewNumericBox(0.01,
                1.0, 2, null))
            {
                numericBox.Title = StringsManager.GetString("Filter_FirstOrder_Factor");
                numericBox.Value = FilterConfig.FirstOrderFilterFactor;
                if (numericBox.ShowDialog() == DialogResult.OK)
                {
                    FilterFactorItem.TailText = TextConverter.Format(numericBox.Value, 2, false);//------SS004                  
                    _filterConfig.FirstOrderFilterFactor = numericBox.Value;
                }
            }
        }

        private void WindowNumberItem_Tapped(object sender, EventArgs e)
        {
            // The window size is limited to 1 through 100, entered as an integer and cast to int
            // when stored.
            using (NewNumericBox numericBox = new NewNumericBox(1, 100, 0, null))
            {
                numericBox.Title = StringsManager.GetString("Filter_Window_Number");
                
                //------------------SS005 start---------------
                numericBox.Style = SOLVIZA.Windows.Forms.TextStyle.Integer;
                numericBox.Value = FilterConfig.FilterWindow;
                //------------------SS005 end---------------

                if (numericBox.ShowDialog() == DialogResult.OK)
                {
                    WindowNumberItem.TailText = TextConverter.Format(numericBox.Value, 0);//------SS004
                    _filterConfig.FilterWindow = (int)numericBox.Value;
                }
            }
        }

        #region '              EnableSwitch_OnOptionsSelectedChanged            '
        private void EnableSwitch_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // The enable state goes into the config at once, so no separate step copies it on
            // save.
            _filterConfig.Enable = EnableSwitch.SwitchOn;

            //-----SS008 start---------
            this.FilterFactorItem.Enabled = EnableSwitch.SwitchOn;
            this.WindowNumberItem.Enabled = EnableSwitch.SwitchOn;
            this.ExtremumNumbertem.Enabled = EnableSwitch.SwitchOn;
            this.FilterModeOptionsItem.Enabled = EnableSwitch.SwitchOn;

            //-----SS008 end-----------
        }
        #endregion '              EnableSwitch_OnOptionsSelectedChanged            '

        #region '              FilterModeOptionsItem_OnOptionsSelectedChanged            '
        private void FilterModeOptionsItem_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // Index 0 maps to FirstOrder and any other index to Average. SuspendLayout and
            // ResumeLayout bracket the visibility changes so the form lays out once, after all
            // three are set.
            if (FilterModeOptionsItem.SelectedIndex == 0)
            {
                _filterConfig.FilterMode = FilterType.FirstOrder;
                SuspendLayout();//------SS004
                FilterFactorItem.Visible = true;
                WindowNumberItem.Visible = false;
                ExtremumNumbertem.Visible = false;
                ResumeLayout();//------SS004
              
            }
            else
            {
                _filterConfig.FilterMode = FilterType.Average;
                SuspendLayout();//------SS004
                FilterFactorItem.Visible = false;
                WindowNumberItem.Visible = true;
                ExtremumNumbertem.Visible = true;
                ResumeLayout();//------SS004
              
            }
        }
        #endregion '              FilterModeOptionsItem_OnOptionsSelectedChanged            '
    }
}
