/*
 * Opens the settings dialog that matches a channel's function type and applies what the user
 * confirms. One static method switches on FunctionType and builds a dialog from the channel's
 * current config, or from the channel itself for metered current. On DialogResult.OK it writes the
 * result back, mostly through SetConfig. Pressure channels also update the selected auto-range,
 * reset statistics and set the reading rate before the config is applied. Each form sits in a
 * using block, so it is disposed once its dialog closes.
 */
using System;
using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.Pressure;
using SOLVIZA.UI.Base.SettingForms;
using XmasCE.IO.Log;

namespace  SOLVIZA.UI.Base.Channels
{
    
    public static class ChannelSettingFormsMannager
    {
        /// <summary>
        /// Returns false only when an apply step reports failure; a confirmed dialog otherwise
        /// returns true, and every other path reaches the final return true.
        /// </summary>
        public static bool ShowSettingForm(BaseChannel CurrentChannel)
        {
            switch ( CurrentChannel.FunctionType )
            {
                case FunctionType.Function_ElectricM1p2Wire_I:
                case FunctionType.Function_ElectricM3p3Wire_I:
                case FunctionType.Function_ElectricM3p4Wire_I:
                case FunctionType.Current:
                {
                    // This dialog takes the whole channel rather than a config object.
                    using (ElectricSettingForm form = new ElectricSettingForm(CurrentChannel))
                    {
                        if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Decimals and FilterSignal are assigned directly instead of through
                            // SetConfig, so a confirmed dialog here always returns true.
                            CurrentChannel.Decimals = form.Decimals;
                            (CurrentChannel as ElectricMChannel).FilterSignal = form.FilterSignal;
                            return true;
                        }
                    }
                }
                    break;
                case FunctionType.Function_ElectricM_PulseOut:
                // The guarded Pulse label must stay ahead of the plain Pulse label further down. A
                // Pulse channel holding an EMPulseConfig opens the EM pulse form here. Any other
                // Pulse channel skips this label and opens ESPulseSettingForm.
                case FunctionType.Pulse when CurrentChannel.CurrentConfig is EMPulseConfig:
                {
                    using (EMPulseSettingFrom form = new EMPulseSettingFrom(CurrentChannel.CurrentConfig as EMPulseConfig))
                    {
                        if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            return CurrentChannel.SetConfig(form.EMPulseConfig);
                        }
                    }
                }
                    break;
                // These types have no settings dialog; break leads straight to the final return
                // true.
                case FunctionType.Function_ElectricM_MSocket:
                case FunctionType.Function_ElectricM_Sync:
                case FunctionType.Function_ElectricM_ModBus:
                case FunctionType.Function_ElectricS1p2Wire_I:
                case FunctionType.Function_ElectricS1p3Wire_I:
                case FunctionType.Function_ElectricS3p4Wire_I:
                case FunctionType.ElectricS_Current:
                    break;
                case FunctionType.Function_ElectricS1p_PulseOut:
                case FunctionType.ElectricS_Frequency:
                    {
                        // The config is passed as ESFrequencyConfig together with the isES2 flag
                        // of ElectricityS.Entity. The pulse dialog below is built the same way.
                        using (ESFrequencySettingFrom form = new ESFrequencySettingFrom(CurrentChannel.CurrentConfig as ESFrequencyConfig,ElectricityS.Entity.isES2))
                        {
                            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                return CurrentChannel.SetConfig(form.ESFrequencyConfig);
                            }
                        }
                    }
                    break;
                case FunctionType.Function_ElectricS1p_Pulse:
                case FunctionType.ElectricS_Pulse:
                case FunctionType.Pulse:
                {
                    using (ESPulseSettingForm form = new ESPulseSettingForm(CurrentChannel.CurrentConfig as ESPulseConfig,ElectricityS.Entity.isES2))
                    {
                        if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            return CurrentChannel.SetConfig(form.ESPulseConfig);
                        }
                    }
                }
                    break;
                case FunctionType.Function_ElectricS1p2Wire_VOut:
                case FunctionType.Function_ElectricS1p3Wire_VOut:
                case FunctionType.Function_ElectricS3p4Wire_VOut:
                case FunctionType.ElectricS_MillVoltage:
                case FunctionType.ElectricS_SmallSpanVoltage:
                case FunctionType.ElectricS_HugeSpanVoltage:
                {
                    // The voltage output and voltage range types share one dialog built from an
                    // ESVUnitConfig.
                    using (Es2VUnitSettingForm form = new Es2VUnitSettingForm(CurrentChannel.CurrentConfig as ESVUnitConfig))
                    {
                        if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            return CurrentChannel.SetConfig(form.Config);
                        }
                    }
                }
                    break;
                case FunctionType.Function_Pressure_Type1:
                case FunctionType.Function_Pressure_Type2:
                case FunctionType.Function_Pressure_ByExModule:
                case FunctionType.Function_ExternalElectricM_ModBus:
                case FunctionType.ExternalPressureModuleA:
                case FunctionType.ExternalPressureModuleB:
                {
                    try
                    {
                        using (PressureSettingFrom form = new PressureSettingFrom(CurrentChannel.CurrentConfig as PressureConfig))
                        {
                            form.Pressurechannel = (CurrentChannel as PressureChannel);
                            form.LayoutForm();

                            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                bool succeeded = true;

                                // A value of -1 means no range was chosen, and the auto-range
                                // selection is left as it was. For any other index, that range is
                                // selected. DataStatisticFunc is reset only when it is present.
                                int tmpIndex = form.GetMultiRangeIndex();
                                if (tmpIndex != -1)
                                {
                                    (CurrentChannel as PressureChannel).AutoRangeManager.SetSelectRanges(tmpIndex);
                                    if ((CurrentChannel as PressureChannel).DataStatisticFunc != null)
                                    {
                                        (CurrentChannel as PressureChannel).DataStatisticFunc.Reset();
                                    }
                                }

                                // The reading rate is sent only when the module reports support
                                // for rate setting.
                                if (PressureModule.isSupportRateSetting((PressureModule)CurrentChannel))
                                {
                                    // The &= operator does not short-circuit, so SetConfig below
                                    // still runs when SetPMRate fails. For example, SetPMRate
                                    // false and SetConfig true give false.
                                    succeeded &= ((PressureModule)CurrentChannel).SetPMRate(form.Config.PMReadingRate);
                                }

                                succeeded &= CurrentChannel.SetConfig(form.Config);
                                return succeeded ;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is only logged; control then leaves the case and reaches
                        // the final return true.
                        LogHelper.WriteInfo(typeof(int), "eeror: " + ex.Message + ex.StackTrace);
                    }

                }
                    break;
                // Temperature types have an empty block and open no dialog.
                case FunctionType.Function_Temperature_Type1:
                case FunctionType.Function_Temperature_Type2:
                {

                }
                    break;
                case FunctionType.Function_DifferentialPressure:
                case FunctionType.Function_DifferentialPressure_Type2:
                case FunctionType.ExternalDifferentialPressureModule:
                {
                    using (DifferentialPressureSettingForm form = new DifferentialPressureSettingForm(CurrentChannel.CurrentConfig as PressureConfig))
                    {
                        form.Pressurechannel = (CurrentChannel as PressureChannel);
                        form.LayoutForm();

                        // Only the config is applied here; unlike the pressure branch, there is no
                        // range, statistics or rate handling.
                        if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            bool succeeded = true;
                            succeeded &= CurrentChannel.SetConfig(form.Config);
                            return succeeded ;
                        }
                    }
                }
                    break;
                // Smart device and combustible types open no dialog.
                case FunctionType.Function_SmartDevice:
                case FunctionType.Function_Combustible:
                    break;
            }

            // A cancelled dialog, an exception logged in the pressure branch, or a type without a
            // form all arrive here. So true does not by itself mean any setting changed.
            return true;
        }
    }
}
