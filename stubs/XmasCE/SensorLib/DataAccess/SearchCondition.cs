// Stand-in for the outside framework's XmasCE.SensorLib.DataAccess.SearchCondition: which sensor
// records a search returns.
namespace XmasCE.SensorLib.DataAccess
{
    public class SearchCondition
    {
        /// <summary>Every record, whatever the other fields say.</summary>
        public bool SearchAll { get; set; } = true;
        /// <summary>Whether IsReadOnly takes part.</summary>
        public bool IsReadOnlyEnable { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>Text the name or serial number holds (any case); empty for any.</summary>
        public string SensorString { get; set; }
    }
}
