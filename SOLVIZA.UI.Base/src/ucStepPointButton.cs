/*
 * A setpoint entry made of a value button and a delete button. Tapping the value opens a
 * NewNumericBox limited to LRV..URV; on OK the value is stored, formatted and reported through
 * ValueChangeEvent together with the integer Tag, and the delete button reports only that Tag
 * through btnCloseEvent. Tag starts at -1 and must hold an int, since both handlers cast it.
 * Displayed decimals come from FitDecimal, or for frequency channels from
 * ESFrequencyChannel.GetDynamicDecimals on the value.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.ElectricM.Channels;

namespace SOLVIZA.UI.Base
{
    public partial class ucStepPointButton : ucUserControl
    {
        public btnCloseHander btnCloseEvent = null;
        public ValueChangeHander ValueChangeEvent = null;
        public  double URV = double.NaN;
        public double LRV = double.NaN;
        public string unit;
        /// <summary>
        /// 显示精度，取决于量程和单位
        /// </summary>
        public int _decimals = 4;
        /// <summary>
        /// FitDecimal uses at most 7 of these; GetDynamicDecimals overwrites it for frequency
        /// channels.
        /// </summary>
        public int digits = 7;
        /// <summary>
        /// For frequency channels each read recomputes _decimals and digits from the current Value
        /// and unit, overriding FitDecimal's result.
        /// </summary>
        public int Decimals{
            get {
                if(isFrequecyChannel)
                    _decimals = ESFrequencyChannel.GetDynamicDecimals(Value, XmasCE.Application.Core.Units.GetUnitByName(unit), out digits);
                return _decimals;
            }
            set { _decimals = value; }
        }
        public bool isFrequecyChannel = false;
        private double _value;
        private int mode = 0;
        /// <summary>
        /// 0 selects the wide 452-pixel layout with centred text; any other value selects the
        /// compact 222-pixel layout of the designer, with left-aligned text. The delete button
        /// always sits right after the value button.
        /// </summary>
        public int Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                if (mode == 0)
                {
                    this.Size = new Size(452, 65);
                    this.btnValue.Size = new Size(402, 65);
                    this.btnValue.Alignment = Alignment.MiddleCenter;
                    this.btnValue.Image = ImagesManager.General.Button402w;
                    this.btnValue.ActiveImage = ImagesManager.General.Button402w_Active;
                    this.btnDelete.Location = new Point(402, 0);
                    this.Refresh();
                }
                else
                {
                    this.Size = new Size(222, 65);
                    this.btnValue.Size = new Size(172, 65);
                    this.btnValue.Alignment =  Alignment.MiddleLeft;
                    this.btnValue.TextMarin = 3;
                    this.btnValue.Image = ImagesManager.General.Button172w;
                    this.btnValue.ActiveImage = ImagesManager.General.Button172w_Active;
                    this.btnDelete.Location = new Point(172, 0);
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Recomputes decimals before formatting the text; no event is raised here.
        /// </summary>
        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                FitDecimal(this.LRV, this.URV);
                this.btnValue.Text = XmasCE.Conversion.TextConverter.Format(_value, this.Decimals);
            }
        }

        public ucStepPointButton(bool isFrequecyChannel)
        {
            InitializeComponent();
            this.Tag = -1;
            this.isFrequecyChannel = isFrequecyChannel;
            this.btnValue.Tapped += new EventHandler(btnValue_Tapped);
            this.btnDelete.Tapped += new EventHandler(btnDelete_Tapped);
            this.btnValue.AutoAdjustmentFont = true;
            this.btnValue.TextImageRelationStyle = TextImageRelationStyle.Overlay;
            this.btnValue.Image = ImagesManager.General.UnitConverterLeft;
            this.btnValue.ActiveImage = ImagesManager.General.UnitConverterLeftActive;
            this.btnDelete.Image = ImagesManager.General.Close50w;
            this.btnDelete.ActiveImage = ImagesManager.General.Close50w_Active;
            this.btnDelete.TextVisible = false;


          
        }


        /// <summary>
        /// Detaches before the optional attach, so repeated calls never double the Tapped handlers.
        /// </summary>
        private void RegisterEvent(bool initial)
        {

            this.btnValue.Tapped -= new EventHandler(btnValue_Tapped);
            this.btnDelete.Tapped -= new EventHandler(btnDelete_Tapped);
            if (initial)
            {
                this.btnValue.Tapped += new EventHandler(btnValue_Tapped);
                this.btnDelete.Tapped += new EventHandler(btnDelete_Tapped);

            }
        }

        void btnDelete_Tapped(object sender, EventArgs e)
        {
            if (btnCloseEvent != null)
                btnCloseEvent((int)Tag);
        }
        void btnValue_Tapped(object sender, EventArgs e)
        {
            // The dialog gets the _decimals field rather than the getter, so it uses whatever
            // value was computed last.
            using (NewNumericBox dlg = new NewNumericBox(LRV, URV, _decimals, unit))
            {
                dlg.Title = StringsManager.GetString("Setpoint");
                dlg.Value = this.Value; ;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The text is set directly rather than through the Value setter, so frequency
                    // decimals come from the entered value.
                    FitDecimal(this.LRV, this.URV);
                     if(isFrequecyChannel)
                     this._decimals = ESFrequencyChannel.GetDynamicDecimals(dlg.Value, XmasCE.Application.Core.Units.GetUnitByName(unit), out digits);
                     this._value = dlg.Value;
                     this.btnValue.Text = XmasCE.Conversion.TextConverter.Format(_value, _decimals);
                     if (this.ValueChangeEvent != null)
                         this.ValueChangeEvent(Value, (int)Tag);
                }
            }
        }

        /// <summary>
        /// Decimals are min(7, digits) minus the Integerbits result for the larger absolute bound,
        /// floored at 0. Example with digits 7: a result of 3 gives 4 decimals, and a result of 7
        /// or more gives none.
        /// </summary>
        private void FitDecimal(double lrv, double urv)
        {
            int digiit = XmasCE.Conversion.TextConverter.Integerbits((long)Math.Max(Math.Abs(lrv), Math.Abs(urv)));
           
            this._decimals = digiit < Math.Min(7,digits) ? Math.Min(7, digits) - digiit : 0;
        }

        
    }
}
