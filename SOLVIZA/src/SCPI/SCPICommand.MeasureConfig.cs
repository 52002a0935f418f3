/*
 * Handles SCPI requests that choose and configure the calibrator's measure function: selecting the
 * function, reporting its range, reading and writing thermocouple, RTD and pulse settings,
 * zeroing, and the filter and scale settings. Most handlers first require calibrator mode with the
 * MCH online, then work on the first entry of the channel manager's current channel list, which
 * the function-selection handler fills through LoadChannel. Queries write a comma-separated reply
 * to the SCPI listener's output buffer and return true. On refusal or on a caught exception, a
 * handler pushes an error code onto the error queue and returns false. Setters build or edit a
 * config and return the result of LoadChannel or SetConfig.
 */
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.Functions;
using System;
using System.Linq;
using System.Text;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.Formulae.Temperature;
using XmasCE.Formulae.Temperature.RTDS;
using XmasCE.Formulae.Temperature.TCS;
using XmasCE.IO.Log;
using XmasCE.Protocols;
using XmasCE.Protocols.SCPI;

namespace SOLVIZA.SCPI
{
	public partial class SCPICommand
	{
		#region SOURce

		/// <summary>
		/// Selects the measure function named by the first parameter and loads a channel for it. A
		/// parse failure becomes InvalidParameter. Any function outside the listed cases is
		/// reported as an undefined header. After a successful load of FF or PFB, the fieldbus
		/// device list is also reset.
		/// </summary>
		private static bool SetCalibratorMeasureFunction(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
				try
				{
					// None is only the starting value; if parsing throws, the method returns
					// before this value is used.
					FunctionType functionType = FunctionType.None;
					try
					{
						var functionString = commandInfo.ParamInfo[0].Value;
						functionType = GetFunctionType(functionString);
					}
					catch
					{
						AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
						return false;
					}


					// && binds tighter than ||, so this reads as (TC and a TC channel is already
					// loaded) or (RTD and an RTD channel is already loaded). Either case is refused
					// before any channel is loaded.
					if (functionType == FunctionType.TC && UI.Base.ChannelManager.Entity.CurrentChannels.Exists(m => m.FunctionType == FunctionType.TC) ||
						(functionType == FunctionType.RTD && UI.Base.ChannelManager.Entity.CurrentChannels.Exists(m => m.FunctionType == FunctionType.RTD)))
					{
						AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
						return false;
					}


					// Only the cases listed here reach LoadChannel; any other FunctionType,
					// including None, falls through to default.
					switch (functionType)
					{
						case FunctionType.Voltage:
						case FunctionType.Current:
						case FunctionType.Resistance:
						case FunctionType.Frequency:
						case FunctionType.Pulse:
						case FunctionType.USwitch:
						case FunctionType.TC:
						case FunctionType.RTD:
						case FunctionType.VolumeFlowrate:
						case FunctionType.MassFlowrate:
						case FunctionType.Velocity:
						case FunctionType.HARTMinFunction:
						case FunctionType.HARTMasFunction:
						case FunctionType.PFB:
						case FunctionType.FF:
						case FunctionType.Pressure:
						case FunctionType.DifferentialPressure:
						case FunctionType.AbsolutePressure:
							// A false result from LoadChannel is reported as
							// CanNotExecuteCommandNow rather than as a parameter error.
							var r = UI.Base.ChannelManager.Entity.LoadChannel(functionType);
							if (r)
							{
								// This device-status notification is raised after every successful
								// load, not only for the HART functions.
								Module.Fieldbus.FieldbusService.Entity.TriggerOnNotifyDeviceStatusEvet("HART_ManuSearch_Info");
                                if (functionType == FunctionType.FF ||
                                    functionType == FunctionType.PFB)
                                {
                                    // For the two fieldbus functions, the device list is cleared
                                    // first and the event is triggered after it.
                                    Module.Fieldbus.FieldbusService.Entity.ClearAllDevices();
                                    Module.Fieldbus.FieldbusService.Entity.TriggerEvent();
                                }
                                return true;
							}
							else
							{
								AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
								return false;
							}

						default:
							AddMessageToErrorQueue(CommandError.UndefineHeader, commandInfo);
							return false;
					}
				}
				catch (System.Exception ex)
				{
					// Any exception from loading or notifying ends up here and is reported without
					// being logged.
					AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
                    return false;
				}
			}
			else
			{
				AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
				return false;
			}
		}

		/// <summary>
		/// Reports the current channel's range in one of three shapes: the literal HART for the
		/// HART master function, "(LRV~URV)" for the HART min function, and "LRV,URV,unitId" for
		/// everything else. LRV and URV are formatted with the range's Decimals. For example,
		/// formatted bounds 0 and 20 with unit Id 5 give "0,20,5".
		/// </summary>
		private static bool GetCalibratorMeasureRangeInfo(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
				// Only the first current channel is examined, and the reply describes that channel
				// alone.
				var channel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
				string returnMessage = null;
				if(channel.FunctionType == FunctionType.HARTMasFunction)
				{
					returnMessage = "HART";
				}
                else if (channel.FunctionType == FunctionType.HARTMinFunction)
                {
                    returnMessage = string.Format("({0}~{1})", TextConverter.Format(channel.Range.LRV, channel.Range.Decimals), TextConverter.Format(channel.Range.URV, channel.Range.Decimals));
                }
                else
				{
					returnMessage = string.Format("{0},{1},{2}", TextConverter.Format(channel.Range.LRV, channel.Range.Decimals), TextConverter.Format(channel.Range.URV, channel.Range.Decimals), channel.Range.Unit.Id);
				}
				ScpiListener.Entity.WriteToOutBuffer(returnMessage);
				return true;
			}
			else
			{
				AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
				return false;
			}
		}

		/// <summary>
		/// Replies with sensor name, unit id, decimals and a CJC part. The unit is the temperature
		/// unit's id for a temperature-convertible sensor and the mV id otherwise. The CJC part is
		/// "Auto" for None, "Fixed,value" with the Celsius value, or "Ext" or "TCAdapter" followed
		/// by the external sensor name and the integer value of the wiring. For example, a fixed
		/// CJC of 25 ends the reply with ",Fixed,25".
		/// </summary>
		private static bool GetCalibratorMeasureTCConfig(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
				var channel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
				// If the current channel is not TC, control falls out of both ifs and reports
				// CalNotIn_SCPI_Mode, the same code used when the mode check fails.
				if (channel.FunctionType == FunctionType.TC)
				{	
					TCConfig config = channel.CurrentConfig as TCConfig;
					StringBuilder msg = new StringBuilder();
					msg.Append(config.Sensor.OfficalName); msg.Append(",");
					msg.Append(config.Sensor.IsTemperatureConvertible ? config.TUnit.Id : ElectricUnit.mV.Id); msg.Append(",");
					msg.Append(config.DecimalsForSensor); msg.Append(",");

					// The decimals field already ends with a comma, so the CJC part starts
					// directly here; an unlisted CJCType leaves the reply ending in that comma.
					switch (config.CjcType)
					{
						case CJCType.None:
							msg.Append("Auto");
							break;
						case CJCType.Fixed:
							msg.Append("Fixed"); msg.Append(",");
							msg.Append(config.FixedCJCValue_Celsius);
							break;
						case CJCType.Ext:
							msg.Append("Ext"); msg.Append(",");
							msg.Append(config.ExtCJCSensor.OfficalName); msg.Append(",");
							msg.Append(((int)config.CjcWire).ToString());
							break;
						case CJCType.TCAdapter:
							msg.Append("TCAdapter"); msg.Append(",");
							msg.Append(config.ExtCJCSensor.OfficalName); msg.Append(",");
							msg.Append(((int)config.CjcWire).ToString());
							break;
						default:
							break;
					}
					ScpiListener.Entity.WriteToOutBuffer(msg.ToString());
					return true;
				}
			}
			AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
			return false;
		}

		/// <summary>
		/// The parameters are read in this order: sensor name, unit id, decimals, then an optional
		/// CJC type, fixed value, external CJC sensor name and wire count. A new TCConfig is built
		/// whose CJC fields start from the current config and are overridden only by the values
		/// supplied. The TC channel is then reloaded with it.
		/// </summary>
		private static bool SetCalibratorMeasureTCConfig(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
				var channel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
				if (channel.FunctionType == FunctionType.TC)
				{
					try
					{
						var config = channel.CurrentConfig as TCConfig;
						var sensorName = commandInfo.ParamInfo[0].Value;
						int unitId = int.Parse(commandInfo.ParamInfo[1].Value);
						int decimalForSensor = int.Parse(commandInfo.ParamInfo[2].Value);

						//采用默认的属性值,如果用户选择了扩展属性，再赋值
						var sensor = GetTCSensorBySensorName(sensorName);
						// A temperature-convertible sensor needs a unit id that resolves to a
						// TemperatureUnit. Any other sensor accepts only the mV id. Any other id
						// leaves tUnit null and is refused below.
						Unit tUnit = null;
						if (sensor.IsTemperatureConvertible)
						{
							tUnit = Units.GetUnitById(unitId) as TemperatureUnit;
						}
						else
						{
							if (unitId == ElectricUnit.mV.Id)
								tUnit = ElectricUnit.mV;
						}
						if (tUnit == null)
						{
							AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
							return false;
						}

						// These values are copied from the current config so that omitted or empty
						// CJC parameters keep the present settings.
						CJCType cjcType = config.CjcType;
						double fixedValue = config.FixedCJCValue_Celsius;
						var exCJCSensor = config.ExtCJCSensor;
						var cjcWire = config.CjcWire;
						// CJC parameters are read only for temperature-convertible sensors; for
						// any other sensor the current CJC settings are carried over unchanged.
						if (sensor.IsTemperatureConvertible)
						{
							if (commandInfo.ParamInfo.Length >= 4)
							{
								// Casting an int to an enum is not range-checked, so the value is
								// checked against the defined CJCType values here.
								cjcType = (CJCType)int.Parse(commandInfo.ParamInfo[3].Value);
								if (!Enum.IsDefined(typeof(CJCType), cjcType))
								{
									AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
									return false;
								}
								//固定值
								if (cjcType == CJCType.Fixed && !string.IsNullOrEmpty(commandInfo.ParamInfo[4].Value))
								{
									// The parsed value becomes FixedCJCValue_Celsius in the new
									// config; an empty fifth parameter keeps the current value.
									fixedValue = double.Parse(commandInfo.ParamInfo[4].Value);
								}
								else if (cjcType == CJCType.Ext && !string.IsNullOrEmpty(commandInfo.ParamInfo[5].Value) && !string.IsNullOrEmpty(commandInfo.ParamInfo[6].Value))
								{
									//外部RTD
									var exSensor = GetRTDSensorBySensorName(commandInfo.ParamInfo[5].Value);
									//用户选择了
									if (exSensor != null)
									{
										exCJCSensor = exSensor;
									}
									var cjcWirePara = Convert.ToInt32(commandInfo.ParamInfo[6].Value);

									// Only 2, 3 or 4 are applied, each cast straight to Wires. For
									// example, 1 or 5 is ignored without an error, and the current
									// wiring is kept.
									if (cjcWirePara > 1 && cjcWirePara <= 4)
									{
										cjcWire = (Wires)cjcWirePara;
									}
								}
							}
						}

						// For a sensor that is not temperature-convertible, tUnit holds mV, which
						// is not a TemperatureUnit, so the current config's TUnit is kept instead.
						var en = new TCConfig
						{
							Sensor = sensor,
							TUnit = sensor.IsTemperatureConvertible ? tUnit as TemperatureUnit : config.TUnit,
							DecimalsForSensor = decimalForSensor,
							CjcType = cjcType,
							FixedCJCValue_Celsius = fixedValue,
							ExtCJCSensor = exCJCSensor,
							CjcWire = cjcWire
						};

						// The result of LoadChannel is returned as is; a false result adds nothing
						// to the error queue here.
						return UI.Base.ChannelManager.Entity.LoadChannel(channel.FunctionType, en);
					}
					catch (System.Exception ex)
					{
						// Parse failures and any exception from the lookups land here, are logged
						// with the exception text, and are then reported.
						LogHelper.WriteInfo(typeof(SCPICommand), "SetTCConfig Error " +ex.ToString() );
						AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
						return false;
					}
				}
			}
			AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
			return false;
		}

		/// <summary>
		/// Replies "sensorName,unitId,decimals,wires", where the unit is the temperature unit's id
		/// or the ohm id and wires is the integer value of Wire. The sensor is written with Name
		/// here, where the TC query uses OfficalName.
		/// </summary>
		private static bool GetCalibratorMeasureRTDConfig(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
                try
                {
                    var channel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
                    // A non-RTD channel falls out of the try and is reported as
                    // CalNotIn_SCPI_Mode.
                    if (channel.FunctionType == FunctionType.RTD)
                    {
                        RTDConfig config = channel.CurrentConfig as RTDConfig;
                        StringBuilder msg = new StringBuilder();
                        msg.Append(config.Sensor.Name); msg.Append(",");
                        msg.Append(config.Sensor.IsTemperatureConvertible ? config.TUnit.Id : ElectricUnit.ohm.Id); msg.Append(",");
                        msg.Append(config.DecimalsForSensor); msg.Append(",");
                        msg.Append((int)(config.Wire));

                        ScpiListener.Entity.WriteToOutBuffer(msg.ToString());
                        return true;
                    }
                }
                catch (System.Exception ex)
                {
                    LogHelper.WriteInfo(typeof(SCPICommand), "Get RTDConfig Error " + ex.ToString());
                    AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
                    return false;
                }				

			}
			AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
			return false;
		}

		/// <summary>
		/// The parameters are sensor name, unit id, decimals and wire count. A new RTDConfig
		/// replaces the current one through LoadChannel.
		/// </summary>
		private static bool SetCalibratorMeasureRTDConfig(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
				try
				{
				
					var channel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
					if (channel.FunctionType == FunctionType.RTD)
					{
						var config = channel.CurrentConfig as RTDConfig;
						var sensorName = commandInfo.ParamInfo[0].Value;
						int unitId = int.Parse(commandInfo.ParamInfo[1].Value);
						int decimalForSensor = int.Parse(commandInfo.ParamInfo[2].Value);
						//采用默认的属性值,如果用户选择了扩展属性，再赋值
						var sensor = GetRTDSensorBySensorName(sensorName);
						// Unit selection follows the TC setter, with ohm in place of mV. Here a
						// rejected unit is reported as InvalidSDCData.
						Unit tUnit = null;
						if (sensor.IsTemperatureConvertible)
						{
							tUnit = Units.GetUnitById(unitId) as TemperatureUnit;
						}
						else
						{
							if (unitId == ElectricUnit.ohm.Id)
							{
								tUnit = ElectricUnit.ohm;
							}
						}
						if (tUnit == null)
						{
							AddMessageToErrorQueue(ExecutionError.InvalidSDCData, commandInfo);
							return false;
						}
						int wireConfig = int.Parse(commandInfo.ParamInfo[3].Value);

						Wires wireType = Wires.Two;
						// Unlike the TC wire parameter, a wire count outside 2–4, such as 5, is
						// rejected with InvalidParameter instead of being ignored.
						switch (wireConfig)
						{
							case 2:
								wireType = Wires.Two;
								break;
							case 3:
								wireType = Wires.Three;
								break;
							case 4:
								wireType = Wires.Four;
								break;
							default:
								AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
								return false;
						}

						// Only these four properties are set, so any other RTDConfig property
						// takes the value the initializer leaves, not the current channel's.
						var en = new RTDConfig
						{
							Sensor = sensor,
							DecimalsForSensor = decimalForSensor,
							TUnit = sensor.IsTemperatureConvertible ? tUnit as TemperatureUnit : config.TUnit,
							Wire = wireType
						};
						return UI.Base.ChannelManager.Entity.LoadChannel(FunctionType.RTD, en);
					}
				}
				catch (System.Exception ex)
				{
					AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
					return false;
				}
			}
			AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
			return false;
		}

		/// <summary>
		/// Replies "1" when the pulse channel counts rising edges and "0" otherwise. The current
		/// channel must be Pulse, and it is cast to EMPulseChannel to read the flag.
		/// </summary>
		private static bool GetCalibratorMeasurePulseConfig(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
				try
				{
					//获取外部通道配置
					var extChannel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
					if (extChannel.FunctionType == FunctionType.Pulse)
					{
						bool result = ((EMPulseChannel)extChannel).IsRisingEdge;
						ScpiListener.Entity.WriteToOutBuffer(result ? "1" : "0");
						return true;
					}
				}
				catch (System.Exception ex)
				{
					AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
					return false;
				}
			}
			AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
			return false;
		}

		private static bool SetCalibratorMeasurePulseConfig(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
				try
				{
					// Only the exact string "1" selects rising edge; any other value, such as "0"
					// or "ON", clears it.
					var isRisingEdge = commandInfo.ParamInfo[0].Value.Equals("1");
					//获取外部通道配置
					var extChannel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
					if (extChannel.FunctionType == FunctionType.Pulse)
					{
						// The current config object is edited in place and then passed back
						// through SetConfig, whose result is returned.
						var exConfig = extChannel.CurrentConfig as EMPulseConfig;
						exConfig.IsRisingEdge = isRisingEdge;
						return extChannel.SetConfig(exConfig);
					}
				}
				catch (System.Exception ex)
				{
					AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
					return false;
				}
			}
			AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
			return false;
		}

		/// <summary>
		/// Zeroing is allowed only when the channel reports ZeroEnable; the result of Zero is
		/// returned as is.
		/// </summary>
		private static bool CalibratorFunctionZero(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
				try
				{
					var channel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
					if (channel.ZeroEnable)
					{
						//设置并使能零点校准
						return channel.Zero();
					}
					else
					{
						AddMessageToErrorQueue(ExecutionError.CalibrationNotAllowed, commandInfo);
						return false;
					}
				}
				catch (System.Exception ex)
				{
					AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
					return false;
				}
			}
			AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
			return false;
		}

		/// <summary>
		/// Unlike the other handlers here, this one runs without the calibrator-mode and MCH checks
		/// and acts on whatever channel is first in the list.
		/// </summary>
		private static bool CalibratorFunctionCancelZero(CommandInfo commandInfo)
		{
			try
			{
				var channel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
				if (channel.ZeroEnable)
				{
					return channel.CancelZero();
				}
				else
				{
					AddMessageToErrorQueue(ExecutionError.CalibrationNotAllowed, commandInfo);
					return false;
				}
			}
			catch (System.Exception ex)
			{
				AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
				return false;
			}
		}

		/// <summary>
		/// Replies "1" or "0" for the filter's Enable flag. It requires FilterSupport and a
		/// non-null FilterConfig; otherwise it reports CalibrationNotAllowed.
		/// </summary>
		private static bool GetCalibratorFilterEnable(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
				try
				{
					var currentChannel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
                    if (currentChannel.FilterSupport && currentChannel.ChannelSettings.FilterConfig != null)
					{
						bool result = currentChannel.ChannelSettings.FilterConfig.Enable;
						ScpiListener.Entity.WriteToOutBuffer(result ? "1" : "0");
						return true;
					}
                    else
					{
                        AddMessageToErrorQueue(ExecutionError.CalibrationNotAllowed, commandInfo);
						return false;
					}
				}
				catch (System.Exception ex)
				{
					AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
					return false;
				}
			}
			AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
			return false;		
		}

		/// <summary>
		/// A new FilterConfig is built from the current one with only Enable changed. Pressure
		/// channels keep the filter inside their PressureConfig and apply it through SetConfig.
		/// Other channels have it written straight into ChannelSettings and return true.
		/// </summary>
		private static bool SetCalibratorFilterEnable(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
				try
				{
					bool parameter = commandInfo.ParamInfo[0].Value.Equals("1");
					var currentChannel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
					// The pressure branch is taken first, so FilterSupport is not consulted for
					// pressure channels.
					if (currentChannel is PressureChannel)
					{
						PressureConfig config = (PressureConfig)currentChannel.CurrentConfig;
						var filterConfig = new FilterConfig(currentChannel.ChannelSettings.FilterConfig);
						filterConfig.Enable = parameter;
						config.FilterConfig = filterConfig;
						return currentChannel.SetConfig(config);
						
					}else
					{
						if (currentChannel.FilterSupport && currentChannel.ChannelSettings.FilterConfig != null)
						{
							var filterConfig = new FilterConfig(currentChannel.ChannelSettings.FilterConfig);
							filterConfig.Enable = parameter;
							currentChannel.ChannelSettings.FilterConfig = filterConfig;
							return true;
						}
						AddMessageToErrorQueue(ExecutionError.CalibrationNotAllowed, commandInfo);
						return false;
					}
				}
				catch (System.Exception ex)
				{
					AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
					return false;
				}
			}
            AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
			return false;
		}

		/// <summary>
		/// Replies "0,factor" when the mode is first-order and "1,window,extremum" for any other
		/// mode.
		/// </summary>
		private static bool GetCalibratorFilterConfig(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
				try
				{
					var currentChannel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
                    if (currentChannel.FilterSupport && currentChannel.ChannelSettings.FilterConfig != null)
					{
						var filterConfig = new FilterConfig(currentChannel.ChannelSettings.FilterConfig);
                        if (filterConfig.FilterMode == FilterType.FirstOrder)
                            ScpiListener.Entity.WriteToOutBuffer(string.Format("0,{0}", filterConfig.FirstOrderFilterFactor));
                        else
                            ScpiListener.Entity.WriteToOutBuffer(string.Format("1,{0},{1}", filterConfig.FilterWindow, filterConfig.ExtremumNumber));
						return true;
					}
					else
					{
                        AddMessageToErrorQueue(ExecutionError.CalibrationNotAllowed, commandInfo);
						return false;
					}
				}
				catch (System.Exception ex)
				{
					AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
					return false;
				}
			}
			AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
			return false;
		}

		/// <summary>
		/// A first parameter of "0" selects first-order filtering with a factor between 0.01 and
		/// 1.0. Any other first parameter selects SplineLine with a window of 1–100 and an extremum
		/// count of 0–10. For example, "1,20,2" is accepted and "0,1.5" is rejected.
		/// </summary>
		private static bool SetCalibratorFilterConfig(CommandInfo commandInfo)
		{
			if (IsCalibratorMode && IsMCHOnline)
			{
                try
                {
                    double firstOrder = 0.0;
                    int filterWindow = 0;
                    int extremumNumber = 0; 
                    // Parsing sits in its own try so that malformed numbers or missing parameters
                    // are reported as InvalidParameter instead of CanNotExecuteCommandNow.
                    try
                    {
                        if (commandInfo.ParamInfo[0].Value == "0")
                        {
                            firstOrder = double.Parse(commandInfo.ParamInfo[1].Value);
                            if (firstOrder < 0.01 || firstOrder > 1.0)
                            {
                                AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                                return false;
                            }
                        }
                        else
                        {
                            filterWindow = int.Parse(commandInfo.ParamInfo[1].Value);
                            extremumNumber = int.Parse(commandInfo.ParamInfo[2].Value);
                            if (filterWindow < 1 || filterWindow > 100 || extremumNumber < 0 || extremumNumber > 10)
                            {
                                AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                                return false;
                            }                        
                        }
                    }
                    catch
                    {
                        AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                        return false;
                    }

                    var currentChannel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
                    // Only the fields of the chosen mode are overwritten; the other mode's
                    // settings carry over from the current filter config.
                    var filterConfig = new FilterConfig(currentChannel.ChannelSettings.FilterConfig);
                    filterConfig.FilterMode = (commandInfo.ParamInfo[0].Value == "0") ? FilterType.FirstOrder : FilterType.SplineLine;
                    if (filterConfig.FilterMode == FilterType.FirstOrder)
                        filterConfig.FirstOrderFilterFactor = firstOrder;
                    else
                    {
                        filterConfig.FilterWindow = filterWindow;
                        filterConfig.ExtremumNumber = extremumNumber;
                    }

                    // As in the enable setter, pressure channels apply the filter through their
                    // PressureConfig and SetConfig; other channels need FilterSupport and are
                    // written directly.
                    if (currentChannel is PressureChannel)
                    {
                        PressureConfig config = (PressureConfig)currentChannel.CurrentConfig;
                        config.FilterConfig = filterConfig;
                        return currentChannel.SetConfig(config);
                    }
                    else
                    {
                        if (currentChannel.FilterSupport)
                        {
                            currentChannel.ChannelSettings.FilterConfig = filterConfig;
                            return true;
                        }
                        else
                        {
                            AddMessageToErrorQueue(ExecutionError.CalibrationNotAllowed, commandInfo);
                            return false;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
                    return false;
                }
			}
			AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
			return false;
		}

        /// <summary>
        /// Replies "1" or "0" for ScaleEnable. It requires ScaleSupport and a non-null ScaleConfig;
        /// otherwise it reports CalibrationNotAllowed.
        /// </summary>
        private static bool GetCalibratorScaleEnable(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {
                try
                {
                    var currentChannel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
                    if (currentChannel.ScaleSupport && currentChannel.ChannelSettings.ScaleConfig != null)
                    {
                        bool result = currentChannel.ChannelSettings.ScaleConfig.ScaleEnable;
                        ScpiListener.Entity.WriteToOutBuffer(result ? "1" : "0");
                        return true;
                    }
                    else
                    {
                        AddMessageToErrorQueue(ExecutionError.CalibrationNotAllowed, commandInfo);
                        return false;
                    }
                }
                catch (System.Exception ex)
                {
                    AddMessageToErrorQueue(ExecutionError.CanNotExecuteCommandNow, commandInfo);
                    return false;
                }
            }
            AddMessageToErrorQueue(ExecutionError.CalNotIn_SCPI_Mode, commandInfo);
            return false;		
        }

		#endregion

	}

}
