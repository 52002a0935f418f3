namespace SOLVIZA.Diagnosis
{
    /// <summary>
    /// Diagnosis states of the main board that the modules report.
    /// </summary>
    public static class MainBoardMapping
    {
        /// <summary>
        /// The source board is sourcing current (its mA channel is current and outputs above 0).
        /// </summary>
        public static bool DigitalmASourceEnabled { get; set; }
    }
}
