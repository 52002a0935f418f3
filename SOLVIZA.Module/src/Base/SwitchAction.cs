/*
 * Holds one switch event: a status, the value with its decimals and unit, an absolute-pressure
 * flag and the moment the action was created. Both shorter constructors wrap the raw double and
 * decimal count into a TValue and chain to the full constructor, which stamps the action time from
 * the local clock. Text output can convert the value into a caller-given unit first. That
 * conversion happens only when both the stored and the requested unit are set and their Ids
 * differ; otherwise the stored value is printed as is.
 */
using System;
using System.Text;
using SOLVIZA.Module.ChannelConfigs;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Base;

namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// As a struct, assigning or passing a SwitchAction copies all five fields, so setting a
    /// property on a copy leaves the original unchanged.
    /// </summary>
    public struct SwitchAction
    {
        private SwitchStatus _status;
        private TValue _value;
        private Unit _unit;
        private bool _isAbsolutePressureUnit;
        private DateTimeEx _time;

        public SwitchStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }
        public TValue Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public Unit Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }
        public bool IsAbsolutePressureUnit
        {
            get { return _isAbsolutePressureUnit; }
            set { _isAbsolutePressureUnit = value; }
        }
        public DateTimeEx ActionTime
        {
            get { return _time; }
            set { _time = value; }
        }

        /// <summary>
        /// Leaves the absolute-pressure flag false, so text from this action carries no .a suffix.
        /// </summary>
        public SwitchAction(SwitchStatus status, double value, int decimals, Unit unit)
            : this(status, new TValue(value, decimals), unit, false)
        {
        }
        public SwitchAction(SwitchStatus status, double value, int decimals, Unit unit, bool isAbsolutePressureUnit)
            : this(status, new TValue(value, decimals), unit, isAbsolutePressureUnit)
        {
        }
        public SwitchAction(SwitchStatus status, TValue value, Unit unit, bool isAbsolutePressureUnit)
        {
            _value = value;
            _unit = unit;
            _status = status;
            _isAbsolutePressureUnit = isAbsolutePressureUnit;
            // The time is taken only here; changing Value, Unit or Status later through the
            // setters does not refresh ActionTime.
            _time = DateTime.Now;
        }

        public override string ToString()
        {
            // Targets the stored unit, so the Ids match and no conversion happens; the decimals
            // argument only matters on the conversion path, so it has no effect here.
            return ConvertToString(Unit, _value.Decimals);
        }
        public string ToString(Unit unit, int decimals)
        {
            return ConvertToString(unit, decimals);
        }
        public string ToStringWithoutUnit(Unit unit, int decimals)
        {
            return ConvertToStringWithoutUnit(unit, decimals);
        }

        /// <summary>
        /// Example: a value stored in one pressure unit and a requested unit with another Id is
        /// passed through Units.Convert, then re-wrapped in a TValue with the requested decimals.
        /// If either unit is null, nothing is converted and the unit name stays empty.
        /// </summary>
        private string ConvertToString(Unit unit, int decimals)
        {
            TValue value = Value;
            string unitName = string.Empty;
            if(unit != null && Unit != null)
            {
                if (Unit.Id != unit.Id)
                {
                    double temp = Units.Convert(value.Value, Unit, unit);
                    value = new TValue(temp, decimals);
                    unitName = unit.Name;
                }
                else
                    unitName = Unit.Name;
            }

            // Gives value text, a space, the unit name and .a when absolute; with no unit name the
            // trailing space is still there, for example "12.5 " or "12.5 .a".
            return string.Format("{0} {1}{2}", value, unitName, IsAbsolutePressureUnit ? ".a" : string.Empty);
        }
        /// <summary>
        /// Converts exactly as ConvertToString does, but returns only the value's text, without
        /// unit name or .a suffix.
        /// </summary>
        private string ConvertToStringWithoutUnit(Unit unit, int decimals)
        {
            TValue value = Value;
            string unitName = string.Empty;
            if (unit != null && Unit != null)
            {
                if (Unit.Id != unit.Id)
                {
                    double temp = Units.Convert(value.Value, Unit, unit);
                    value = new TValue(temp, decimals);
                    unitName = unit.Name;
                }
                else
                    unitName = Unit.Name;
            }

            return value.ToString();
        }
    }
}
