namespace SOLVIZA.BGM111
{
    /// <summary>The SDK that the module's firmware speaks: V00.01 is SDK 2.11.5, V02.01 SDK 3.2.4.</summary>
    public enum BLESDKVersion
    {
        unknown,
        BGMSDK2_11_5,
        BGMSDK3_2_4
    }
}
