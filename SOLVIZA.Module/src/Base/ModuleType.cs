namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// The module a channel belongs to. Names that the parts use for one module are aliases of one
    /// value: the external modules report the type of their port (CurrentClampModule,
    /// CurrentOutputModule and PressureModule map their function to it, ucStatusBar tests it).
    /// </summary>
    public enum ModuleType
    {
        Unknown,
        EM,
        ES,
        EXTPA,
        EXTPB,
        EXTDiff,
        ExtCCA,
        ExtCCB,
        ExtCOA,
        ExtCOB,
        EXTBUSA,
        EXTSERIAL,
        BMP,
        BJT510_P,
        FgA,
        MULTIFUNC,
        HARTModem,
        BGM111,
        Vortex,

        None = Unknown,
        ElectricM = EM,
        ELECTRICMEASURE = EM,
        IEE = EM,
        MT_ELECTRIC_M = EM,
        BGM110PT = EM,
        ElectricS = ES,
        ELECTRICSOURCE = ES,
        BGM110S = ES,
        MicroExtenalPressure = EXTPA,
        MicroIntegratedPressure = EXTPB,
        BareExternalPressure = EXTDiff,
        BPM = EXTDiff,
        PRESSURE_DIFFERENTAL = EXTDiff,
        DifferentialPressure = EXTDiff,
        EXTCCA = ExtCCA,
        CurrentACT = ExtCCA,
        EXTCCB = ExtCCB,
        CurrentClamp100 = ExtCCB,
        EXTCOA = ExtCOA,
        CurrentInput = ExtCOA,
        EXTCOB = ExtCOB,
        CurrentOutput = ExtCOB,
        Fieldbus = EXTBUSA,
        ExternalCom = EXTSERIAL
    }
}
