// Stand-in for the outside framework's XmasCE.SensorLib.Enums.SensorType: the kinds of sensor
// record in the sensor table.
namespace XmasCE.SensorLib.Enums
{
    public enum SensorType
    {
        Smart,
        ClassicalRTD,
        ClassicalRTDStandard,
        SPRT,
        SPRTStandard,
        NTC,
        NTC_SH2,
        StandardTC_B,
        StandardTC_S,
        CustomTC
    }
}
