// Stand-in for the outside framework's XmasCE.Application.Core.TemperatureUnit: °C, °F, K and °R,
// converted through °C.
namespace XmasCE.Application.Core
{
    public class TemperatureUnit : Unit
    {
        private readonly double scale;
        private readonly double zero;

        /// <summary>A value in this unit is °C times scale plus zero.</summary>
        public TemperatureUnit(int id, string name, double scale, double zero)
            : base(id, name, UnitType.Temperature)
        {
            this.scale = scale;
            this.zero = zero;
        }

        public static readonly TemperatureUnit C = new TemperatureUnit(1001, "°C", 1, 0);
        public static readonly TemperatureUnit F = new TemperatureUnit(1002, "°F", 1.8, 32);
        public static readonly TemperatureUnit K = new TemperatureUnit(1003, "K", 1, 273.15);
        public static readonly TemperatureUnit R = new TemperatureUnit(1004, "°R", 1.8, 491.67);

        public override Unit BaseUnit
        {
            get { return C; }
        }

        public override double ToBase(double value)
        {
            return (value - zero) / scale;
        }

        public override double FromBase(double value)
        {
            return value * scale + zero;
        }

        public static double ConvertToCelsius(double value, TemperatureUnit unit)
        {
            return Convert(value, unit, C);
        }
    }
}
