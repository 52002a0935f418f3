/*
 * Holds one reading from the barometric sensor: five pressure figures and a temperature, set only
 * by the constructor. The units are fixed as kPa and °C by getters rather than stored.
 */
using XmasCE.Application.Core;
using SOLVIZA.Module.Base;

namespace SOLVIZA.Module.Pressure
{
    public class BMPLiveData
    {
        public float PressureRaw { get; private set; }

        public float PressureProduce { get; private set; }

        public float PressureMulti { get; private set; }

        public float PressureOffset { get; private set; }

        public float Pressure { get; private set; }

        public PressureUnit PressureUnit { get { return PressureUnit.kPa; } }

        public float Temperature { get; private set; }

        public TemperatureUnit TemperatureUnit { get { return TemperatureUnit.C; } }

        /// <summary>
        /// Leaves every value at 0; GetLiveData hands this out when a read fails.
        /// </summary>
        public BMPLiveData()
        {

        }

        /// <summary>
        /// atmValue becomes Pressure, the figure that BMP converts and stores as its tared value.
        /// </summary>
        public BMPLiveData(float rawValue, float produceValue, float multiValue, float offsetValue, float atmValue, float temperature)
        {
            this.PressureRaw = rawValue;
            this.PressureProduce = produceValue;
            this.PressureMulti = multiValue;
            this.PressureOffset = offsetValue;
            this.Pressure = atmValue;
            this.Temperature = temperature;
        }
    }
}
