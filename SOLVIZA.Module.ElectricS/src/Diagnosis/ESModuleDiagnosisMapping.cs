using SOLVIZA.Diagnosis;

namespace SOLVIZA.Module.ElectricS.Diagnosis
{
    /// <summary>
    /// Maps the source board's states onto the main board's diagnosis items.
    /// </summary>
    public static class ESModuleDiagnosisMapping
    {
        /// <summary>
        /// The items start cleared when the live-data thread starts; the live data sets them.
        /// </summary>
        public static void InitDiagItems()
        {
            MainBoardMapping.DigitalmASourceEnabled = false;
        }
    }
}
