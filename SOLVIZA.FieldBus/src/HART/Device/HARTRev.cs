namespace SOLVIZA.FieldBus.HART.Device
{
    /// <summary>
    /// HART universal command revisions, as UniqueIdentifier.Universal_Revision reports them.
    /// </summary>
    public static class HARTRev
    {
        public const byte Version7 = 7;
    }
}
