namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// The kind of a document item: a group or one of the instrument classes. Stored as an integer in the instrument, result and quick-test tables.
    /// </summary>
    public enum InstrumentCategory
    {
        Group,
        PressureTransmitter,
        PressureSwitch,
        PressureDialGauge,
        PressureDigitalGauge,
        PressureSensor,
        IPConverter,
        TemperatureTransmitter,
        TemperatureTransmitterWithSensor,
        TemperatureSwitch,
        TemperatureSwitchWithSensor,
        TemperatureIndicator,
        TemperatureIndicatorWithSensor,
        LoopTransmitter,
        LoopDisplayer,
        SignalIsolator,
        LimitSwitch,
        DPFlowmeter,
        VortexFlowmeter,
        InstantaneousFlowmeter,
        FlowIntegrator,
        ValveOpeningMeter
    }
}
