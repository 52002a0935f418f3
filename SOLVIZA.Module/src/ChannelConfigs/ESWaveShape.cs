namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// The wave shape of a frequency output.
    /// </summary>
    public enum ESWaveShape
    {
        NoWaveShape,
        Sine,
        Square,
        Triangle,
        PULSE,

        SINE = Sine,
        ES_SINE = Sine,
        SquareWave = Square,
        ES_SQUARE = Square,
        Rectangle = Square,
        TRIANGLE = Triangle,
        Triangular = Triangle,
        ES_TRANG = Triangle
    }

    /// <summary>
    /// How the amplitude of a wave is given: peak to peak or RMS.
    /// </summary>
    public enum ESWaveShapeAmplitudeType
    {
        Vpp,
        RMS,

        p2p = Vpp,
        rms = RMS
    }
}
