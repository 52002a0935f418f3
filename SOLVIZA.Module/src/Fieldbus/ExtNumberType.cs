namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>
    /// This is a special type number for the test in fieldbus mode.
    /// </summary>
    public enum ExtNumberType
    {
        /// <summary>
        /// The first Ext module for testing in fieldbus mode.
        /// </summary>
        ExtA,

        /// <summary>
        /// The second Ext module for testing in fieldbus mode.
        /// </summary>
        ExtB
    }
}
