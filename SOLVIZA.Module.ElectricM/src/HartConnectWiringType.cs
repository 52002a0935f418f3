namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// How a HART device is wired to the measure board. The screens name each wiring in several
    /// schemes; those names are aliases of one value (the switches of 009 and 022 list the four
    /// wirings under each scheme).
    /// </summary>
    public enum HartConnectWiringType
    {
        /// <summary>Transmitter on the board's loop power, HART resistor inside.</summary>
        IPIR,
        /// <summary>External loop power, HART resistor inside.</summary>
        ExtPIntR,
        /// <summary>External loop power and resistor: the board only communicates.</summary>
        EPERTwo,
        /// <summary>A valve, driven by the source's current.</summary>
        Valve,

        LoopPowerIPIR = IPIR,
        Internal_IPIR = IPIR,
        Two_Wires_IPIR_Transmitter = IPIR,
        LoopPower = IPIR,
        Internal_type = IPIR,
        Active = IPIR,
        HartWiring = IPIR,
        LowCommunicationResistorLoopPower = IPIR,
        LoopPowerEPIR = ExtPIntR,
        External_IPIR = ExtPIntR,
        Two_Wires_ExtPIntR_Loop_Measure = ExtPIntR,
        LoopPowerEPER2 = EPERTwo,
        Two_Wires_Communicator = EPERTwo,
        ExternalPowerLoop = EPERTwo,
        CurrentLoop = EPERTwo,
        ValveMode = Valve,
        ElectricMValve = Valve,
        Two_Wires_IPIR_Valve = Valve
    }
}
