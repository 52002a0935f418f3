/*
 * Holds one pressure reading, its unit and the same reading in kPa, which the constructor works
 * out once; the setters are private, so outside code only reads the values.
 */
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.Module.Pressure
{
    public struct PMLiveData
    {
        private float _Pressure;
        public float Pressure
        {
            get { return _Pressure; }
            private set { _Pressure = value; }
        }

        private PressureUnit _Unit;
        public PressureUnit Unit
        {
            get { return _Unit; }
            private set { _Unit = value; }
        }

        private float _PressurekPa;
        public float PressurekPa
        {
            get { return _PressurekPa; }
            private set { _PressurekPa = value; }
        }

        /// <summary>
        /// Only code in this assembly can build a reading this way; a default(PMLiveData) skips
        /// this constructor, so its PressurekPa is 0 rather than NaN.
        /// </summary>
        internal PMLiveData(float pv, PressureUnit pUnit)
        {
            _Pressure = pv;
            _Unit = pUnit;
            // PressurekPa is NaN when the value is NaN or the unit, viewed as Unit, is null.
            if (float.IsNaN(pv) || (XmasCE.Application.Core.Unit)_Unit == null)
            {
                _PressurekPa = float.NaN;
            }
            else
            {
                _PressurekPa = PressureUnit.ConverttoKPa(pv, pUnit);
            }
        }
    }
}
