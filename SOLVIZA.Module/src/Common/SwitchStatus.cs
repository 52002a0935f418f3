namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// The state of a switch under test and the events of a switch test.
    /// </summary>
    public enum SwitchStatus
    {
        Open,
        Close,
        Acted,
        Detacted,
        APV,
        RestorePV,

        ON = Close
    }
}
