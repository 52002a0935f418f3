using System;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 数值标签: a label that shows a reading. OnValueChanged gives the number each time the text
    /// changes to one.
    /// </summary>
    public class ucNumericLabel : ucLabel
    {
        public event OnValueChangedHandle OnValueChanged;

        public override string Text
        {
            get { return base.Text; }
            set
            {
                if (value == base.Text)
                    return;
                base.Text = value;
                double number;
                if (OnValueChanged != null && XmasCE.Conversion.TextConverter.TryParse(value, out number))
                    OnValueChanged(this, number);
            }
        }
    }
}
