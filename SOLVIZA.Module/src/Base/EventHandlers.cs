using XmasCE.Application.Core;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Output;

namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// Represent the method that will handle the module status change event.
    /// </summary>
    public delegate void OnModuleStatusChangedEventHandler(IModule sender, ModuleStatus status);
    /// <summary>
    /// Represent the methods that will handle the events of a channel.
    /// </summary>
    public delegate void OnProcessValueChangedEventHandler(IChannel sender);
    public delegate void OnResolutionChangedEventHandler(IChannel sender, int digits, int decimals);
    public delegate void OnStabledStatusChangedEventHandler(IChannel sender, bool isStable);
    public delegate void OnOverrangeChangedEventHandler(IChannel sender, bool isOverRange);
    public delegate void OnOverrangeAlarmChangedEventHandler(IChannel sender, bool isOverRangeAlarm);
    public delegate void OnTaredVarChangedEventHandler(IChannel sender, TVar taredVar);
    public delegate void OnChannelFeatureStateChangedEventHandler(IChannel sender, FeatureType item, bool isRunning);
    public delegate void OnConfigChangedEventHandler(IChannel sender, ChannelConfig config);
    public delegate void OnUnitChangedEventHandler(IChannel sender, Unit unit);
    public delegate void OnTargetChangedEventHandler(IChannel sender, double target);
    /// <summary>
    /// Represent the methods that will handle the events of a pressure channel.
    /// </summary>
    public delegate void OnPressureUnitChangedEventHnadler(PressureChannel sender, PressureUnit unit);
    public delegate void OnPressureTypeChangedEventHandler(PressureChannel sender, PressureType type);
    public delegate void OnAutoPressureRangeChangedEventHandler(PressureChannel sender, PressureMultiRangeManager manager);
    /// <summary>
    /// Gives the present atmosphere (kPa) that a pressure channel shifts by between gauge and
    /// absolute.
    /// </summary>
    public delegate double GetAtmosphereHandler();
    /// <summary>
    /// Represent the methods that will handle the events of an output.
    /// </summary>
    public delegate void OnOutputTypeChangedEventHandler(IOutputable output, OutputType currentType, OutputType preType);
    public delegate void OnProcessOutputStatusChangedEventHandler(IOutputable output, bool isProcessOutput);
    public delegate void OnTargetArrivalChangedEventHandler(IOutputable output, bool isArrived, ref bool isStop);
    public delegate void OnTargetArrivalTickChangedEventHandler(TargetArrivalTimer sender, OnTargetArrivalChangedEventHandler tick);
    public delegate void OnSlopeStatusChangedEventHandler(FunctionType functionType, SourceType outputType, byte slopeStage, byte slopeState, uint cycleCount);
}
