/*
 * Describes a scaling transfer between an input range and an output range. It holds an enable flag
 * and a transfer function type, and for each side the digits, the unit ID and name, and the lower
 * and upper range values; decimals are stored only for the output side. All values are flat
 * properties, so an instance can be filled from two TRange values, copied from another
 * ScaleConfig, or created empty and set one property at a time.
 */
using XmasCE.Application.Core;

namespace SOLVIZA.Module.Functions
{
    /// <summary>
    /// 量程化配置信息
    /// </summary>
    public class ScaleConfig
    {
        public ScaleConfig()
        { }

        /// <summary>
        /// Copies each of the thirteen stored values, all of them value types or strings, so the
        /// copy shares no mutable state with the source; a null source throws
        /// NullReferenceException.
        /// </summary>
        public ScaleConfig(ScaleConfig config)
        {
            ScaleEnable = config.ScaleEnable;
            XferFuncType = config.XferFuncType;
            InputDigits = config.InputDigits;
            InputUnitID = config.InputUnitID;
            InputUnitName = config.InputUnitName;
            InputLrv = config.InputLrv;
            InputUrv = config.InputUrv;
            OutputDigits = config.OutputDigits;
            OutputDecimals = config.OutputDecimals;
            OutputUnitID = config.OutputUnitID;
            OutputUnitName = config.OutputUnitName;
            OutputLrv = config.OutputLrv;
            OutputUrv = config.OutputUrv;
        }

        /// <summary>
        /// From input, only Digits, the unit and the range ends are kept; its decimals are not
        /// stored.
        /// </summary>
        public ScaleConfig(bool enable, Common.XferFunType funcType,
            Common.TRange input, Common.TRange output)
        {
            ScaleEnable = enable;
            XferFuncType = funcType;
            InputDigits = input.Digits;
            // Both ranges must carry a non-null Unit, since its Id and Name are read here.
            InputUnitID = input.Unit.Id;
            InputUnitName = input.Unit.Name;
            InputLrv = input.LRV;
            InputUrv = input.URV;
            OutputDigits = output.Digits;
            OutputDecimals = output.Decimals;
            // Output decimals outside 0 to 4 become 4, so -1 and 6 both give 4. Only this
            // constructor applies that limit; the setter and the copy constructor accept any
            // value.
            if (OutputDecimals < 0 || OutputDecimals > 4)
                OutputDecimals = 4;
            OutputUnitID = output.Unit.Id;
            OutputUnitName = output.Unit.Name;
            OutputLrv = output.LRV;
            OutputUrv = output.URV;
        }

        private bool _scaleEnable;
        public bool ScaleEnable
        {
            get { return _scaleEnable; }
            set
            {
                _scaleEnable = value;
            }
        }

        private Common.XferFunType _xferFuncType;
        public Common.XferFunType XferFuncType
        {
            get { return _xferFuncType; }
            set
            {
                _xferFuncType = value;
            }
        }

        /// <summary>
        /// Digits are copied from TRange.Digits unchanged and are not checked here.
        /// </summary>
        private int _inputDigits;
        public int InputDigits
        {
            get { return _inputDigits; }
            set
            {
                _inputDigits = value;
            }
        }

        private int _inputUnitID;
        public int InputUnitID
        {
            get { return _inputUnitID; }
            set
            {
                _inputUnitID = value;
            }
        }

        private string _inputUnitName;
        public string InputUnitName
        {
            get { return _inputUnitName; }
            set
            {
                _inputUnitName = value;
            }
        }

        /// <summary>
        /// The lower and upper range values come from TRange.LRV and URV, and nothing here requires
        /// lower to be below upper.
        /// </summary>
        private double _inputLrv;
        public double InputLrv
        {
            get { return _inputLrv; }
            set
            {
                _inputLrv = value;
            }
        }

        private double _inputUrv;
        public double InputUrv
        {
            get { return _inputUrv; }
            set
            {
                _inputUrv = value;
            }
        }

        private int _outputDigits;
        public int OutputDigits
        {
            get { return _outputDigits; }
            set
            {
                _outputDigits = value;
            }
        }
        private int _outputDecimals;
        /// <summary>
        /// The setter stores any value, so the 0 to 4 limit holds only for objects built from two
        /// ranges.
        /// </summary>
        public int OutputDecimals//小数点位
        {
            get { return _outputDecimals; }
            set
            {
                _outputDecimals = value;
            }
        }

        private int _outputUnitID;
        public int OutputUnitID
        {
            get { return _outputUnitID; }
            set
            {
                _outputUnitID = value;
            }
        }
        private string _outputUnitName;
        public string OutputUnitName
        {
            get { return _outputUnitName; }
            set
            {
                _outputUnitName = value;
            }
        }
        private double _outputLrv;
        public double OutputLrv
        {
            get { return _outputLrv; }
            set
            {
                _outputLrv = value;
            }
        }

        private double _outputUrv;
        public double OutputUrv
        {
            get { return _outputUrv; }
            set
            {
                _outputUrv = value;
            }
        }
        
    }
}
