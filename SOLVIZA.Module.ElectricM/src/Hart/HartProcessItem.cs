namespace SOLVIZA.Module.ElectricM.Hart
{
    /// <summary>
    /// What the HART channel reads from the device: the loop current, a dynamic variable, one of
    /// the device description's process items (methods of its "ProcessMenu" of the same name), or
    /// a state of the service.
    /// </summary>
    public enum HartProcessItem
    {
        LoopCurrent,
        PV,
        SV,
        TV,
        FV,
        PVAO,
        PercentOfRange,
        StaticPV,
        AnalogueChannel1,
        AnalogueChannel2,
        AnalogueChannel3,
        Process_Item1,
        Process_Item2,
        Process_Item3,
        Process_Item4,
        DEG_CEL,
        DEG_FAR,
        RESISTANCE,
        LoopTest,
        NoProcessing,
        SDCReady
    }
}
