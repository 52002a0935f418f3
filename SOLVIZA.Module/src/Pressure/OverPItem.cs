/*
 * Holds one pressure reading in kPa together with the time it was taken. Both values come only
 * from the constructor, because the property setters are private.
 */
using System;

namespace SOLVIZA.Module.Pressure
{
    public class OverPItem
    {
        private float _value_kPa;
        private DateTime _dateTime;

        public float Value_kPa
        {
            get { return _value_kPa; }
            private set { _value_kPa = value; }
        }

        public DateTime DateTime
        {
            get { return _dateTime; }
            private set { _dateTime = value; }
        }

        public OverPItem(float value_kPa, DateTime dateTime)
        {
            this._value_kPa = value_kPa;
            this._dateTime = dateTime;
        }
    }
}
