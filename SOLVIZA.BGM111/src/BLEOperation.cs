namespace SOLVIZA.BGM111
{
    /// <summary>The operation that the event loop of BLEService runs when no event is waiting.</summary>
    public enum BLEOperation
    {
        None,
        StartBroadcasting,
        StopBroadcasting,
        Reset
    }
}
