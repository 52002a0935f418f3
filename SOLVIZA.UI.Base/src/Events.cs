/*
 * Delegate signatures for change notifications. The EPM A/B measure and source variants carry a
 * PressureModule, the differential one carries a DifferentialPressureModule, the EXT variants
 * carry a BaseChannel, and others carry a fieldbus or null channel. Separate handlers cover close
 * buttons and indexed value changes.
 */
namespace SOLVIZA.UI.Base
{
    using SOLVIZA.Module.BaseChannels;
    using SOLVIZA.Module.Fieldbus;
    using SOLVIZA.Module.Pressure;

    public delegate void btnCloseHander(int index);

    public delegate void OnEPMAMChangedEventHandler(PressureModule pm);

    public delegate void OnEPMASChangedEventHandler(PressureModule pm);

    public delegate void OnEPMBMChangedEventHandler(PressureModule pm);

    public delegate void OnEPMBSChangedEventHandler(PressureModule pm);

    public delegate void OnEPMDIFFChangedEventHandler(DifferentialPressureModule dpm);

    public delegate void OnEXTAMChangedEventHandler(BaseChannel channel);

    public delegate void OnEXTASChangedEventHandler(BaseChannel channel);

    public delegate void OnEXTBMChangedEventHandler(BaseChannel channel);

    public delegate void OnEXTBSChangedEventHandler(BaseChannel channel);

    public delegate void OnFieldbusChangedEventHandler(FieldbusChannel fieldbusCHannel);

    /// <summary>
    /// Returns bool, so the raiser reads the subscriber's answer; with several subscribers, a
    /// multicast call yields only the last handler's result.
    /// </summary>
    public delegate bool OnGetItemValueTextEventHandler(string valueText);

    public delegate bool OnGetSupportCopyEventHandler();

    public delegate void OnNullMeasureChangedEvnetHandler(NullChannel nullMeasureChannel);

    public delegate void OnNullSourceChangedEvnetHandler(NullChannel nullSourceChannel);

    public delegate void ValueChangeHander(double value, int index);
}
