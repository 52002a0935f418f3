namespace SOLVIZA.Module.ElectricS.Channels
{
    /// <summary>
    /// The voltage ranges of the source board: 0~15 V on the first board, -150~150 mV, -1.5~1.5 V
    /// and -15~15 V on the ES2 board.
    /// </summary>
    public enum ESVRange
    {
        V15,
        mV150,
        SmallSpanV,
        HugeSpanV
    }
}
