using SOLVIZA.Module.Output;

namespace SOLVIZA.Module.ElectricS
{
    /// <summary>
    /// Represent the method that will handle the channel target change event, type of 'OnChannelTargetChangedEventHandler'.
    /// </summary>
    public delegate void OnChannelTargetChangedEventHandler(ElectricityS electricity, double target);
    /// <summary>
    /// Represent the method that will handle the channel's process value change event, type of 'OnChannelProcessValueChangedEventHandler'.
    /// </summary>
    public delegate void OnChannelProcessValueChangedEventHandler(ElectricityS electricity);
    /// <summary>
    /// Represent the method that will handle the channel's output type change event, type of 'OnChannelOutputTypeChangedEventHandler'.
    /// </summary>
    public delegate void OnChannelOutputTypeChangedEventHandler(ElectricityS electricity, OutputType outputType);
    /// <summary>
    /// Channel
    /// </summary>
    public delegate void OnChannelChangedEventHandler(ElectricityS electricity);
}
