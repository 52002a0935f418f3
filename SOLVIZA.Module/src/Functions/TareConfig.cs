/*
 * Holds the tare settings (enable flag, unit ID and tare value) and compares two instances by
 * those three values instead of by reference.
 */
namespace SOLVIZA.Module.Functions
{
    public class TareConfig
    {
        private bool _enable;
        /// <summary>
        /// 是否使能
        /// </summary>
        public bool Enable
        {
            get { return _enable; }
            set { _enable = value; }
        }

        private int _unitID;
        /// <summary>
        /// 单位ID
        /// </summary>
        public int UnitID
        {
            get { return _unitID; }
            set { _unitID = value; }
        }
        private double _tareValue;
        /// <summary>
        /// 批皮值
        /// </summary>
        public double TareValue
        {
            get { return _tareValue; }
            set { _tareValue = value; }
        }

        public TareConfig()
        {

        }
        /// <summary>
        /// Copy constructor; passing null throws before any field is set.
        /// </summary>
        public TareConfig(TareConfig config)
            : this(config.Enable, config.TareValue, config.UnitID)
        {

        }
        public TareConfig(bool enable, double value, int unitID)
        {
            Enable = enable;
            TareValue = value;
            UnitID = unitID;
        }

        public static bool operator ==(TareConfig config1, TareConfig config2)
        {
            // If either side is null, the two are equal only when both are null. Otherwise all
            // three fields must match exactly, so a NaN tare value never compares equal.
            if (object.Equals(config1, null) || object.Equals(config2, null)) return object.Equals(config1, config2);
            else if (config1.Enable == config2.Enable && config1.UnitID == config2.UnitID && config1.TareValue == config2.TareValue) return true;
            else return false;
        }

        public static bool operator !=(TareConfig config1, TareConfig config2)
        {
            // Exact negation of ==, with the same handling of null.
            if (object.Equals(config1, null) || object.Equals(config2, null)) return !object.Equals(config1, config2);
            else if (config1.Enable != config2.Enable || config1.UnitID != config2.UnitID || config1.TareValue != config2.TareValue) return true;
            else return false;
        }
    }
}
