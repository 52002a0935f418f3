/*
 * Builds the instrument's whole SCPI surface in one call on the shared ScpiListener.Entity. It
 * registers a table that pairs header-and-parameter patterns with handler methods living in the
 * other parts of the SCPICommand partial class, then a set of voltage unit suffixes, then the
 * status, logging and callback settings. The listener matches incoming text against these patterns
 * and invokes the mapped handler. Several handlers serve more than one pattern: the connected,
 * disconnect, DD process and process name and value handlers are shared by PROFIBUS and FF,
 * GetPressureRange and GetTargetPressureModuleValue are registered under both "PRESsure" and
 * "PRESure", and GotoUpdate answers both "DIAGnostic:SYSTem:UPDAte" and "UPDate:STARt". A header
 * with a "#(...)" part, such as "PRESsure:MODule#(0:3):ONLine?", passes a numeric suffix that its
 * handler reads from CommandInfo.NumericSuffix.
 */
using System;
using System.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.Comm;
using XmasCE.Comm.Core;
using XmasCE.IO.Log;
using XmasCE.Protocols.SCPI;

namespace SOLVIZA.SCPI
{
	/// <summary>
	/// Scpi命令处理函数的自定义类
	/// </summary>
	public partial class SCPICommand
	{
		/// <summary>
		/// 初始化应用程序的所有SCPI命令及其执行函数
		/// </summary>
		public static void InitialApplicationCommands()
		{
			#region Commands

			// Headers use SCPI short and long forms. The uppercase letters are the short form, so
			// "CALibrator:MEASure:VALUE?" can also arrive as "CAL:MEAS:VALUE?", while "VALUE" must
			// be sent in full. A trailing "?" marks a query entry, so the set and query forms of a
			// node each need their own line. In parameter lists "|" separates literal choices,
			// "[...]" marks an optional part, and <Numeric>, <QuoteStr> and <UnquoStr> are typed
			// placeholders.
			ScpiListener.Entity.AddCommands(new[]
			{
				#region MEASURE
				new SCommand("CALibrator:MEASure:VALUE?", GetCalibratorMeasureValue),
				new SCommand("CALibrator:MEASure:FUNCtion?", GetCalibratorMeasureFunction),
				new SCommand("CALibrator:MEASure:FUNCtion <UnquoStr>", SetCalibratorMeasureFunction),
				new SCommand("CALibrator:MEASure:RANGe?", GetCalibratorMeasureRangeInfo),
				new SCommand("CALibrator:MEASure:PULSeconfig?", GetCalibratorMeasurePulseConfig),
				new SCommand("CALibrator:MEASure:PULSeconfig 0|1", SetCalibratorMeasurePulseConfig),

				new SCommand("MEASure:SWACtions?", GetSWACtions),

				new SCommand("CALibrator:MEASure:Frequency:Dutycycle?", GetHzDutycycle),

				new SCommand("CALibrator:MEASure:PRESsure:UNIT?", GetMeasureExtUnit),
				new SCommand("CALibrator:MEASure:PRESsure:UNIT <Numeric>", SetMeasureExtUnit),
				new SCommand("CALibrator:MEASure:PRESsure:RESolution?", GetMeasureExtDecimal),
				new SCommand("CALibrator:MEASure:PRESsure:RESolution <Numeric>", SetMeasureExtDecimal),
				new SCommand("CALibrator:MEASure:PRESsure:PTYPe?", GetMeasureExtPType),
				new SCommand("CALibrator:MEASure:PRESsure:PTYPe G|A|D", SetMeasureExtPType),
				new SCommand("CALibrator:MEASure:PRESsure:ZERO", SetExtModuleMeasureZero),
				new SCommand("CALibrator:MEASure:PRESsure:STABle?", QueryPressureStabled),
				new SCommand("CALibrator:MEASure:PRESsure:STABle:ENABle?", QueryPressureStabledEnable),
				new SCommand("CALibrator:MEASure:PRESsure:STABle:ENABle 0|1", SetPressureStabledEnable),
				new SCommand("CALibrator:MEASure:PRESsure:STABle:CONFigure?", QueryPressureStabledConfig),
				new SCommand("CALibrator:MEASure:PRESsure:STABle:CONFigure <Numeric>,<Numeric>", SetPressureStabledConfig),
				new SCommand("CALibrator:MEASure:PRESsure:TARE:ENABle?", QueryMeasurePressureTareEnable),
				new SCommand("CALibrator:MEASure:PRESsure:TARE:ENABle 0|1", SetMeasurePressureTareEnable),
				new SCommand("CALibrator:MEASure:PRESsure:TARE:CONFigure?", QueryMeasurePressureTareConfig),
				new SCommand("CALibrator:MEASure:PRESsure:TARE:CONFigure <Numeric>[,<Numeric>]", SetMeasurePressureTareConfig),

				new SCommand("CALibrator:MEASure:ZERO", CalibratorFunctionZero),
				new SCommand("CALibrator:MEASure:CZERo", CalibratorFunctionCancelZero),

				new SCommand("CALibrator:MEASure:FILTer:ENABle?", GetCalibratorFilterEnable),
				new SCommand("CALibrator:MEASure:FILTer:ENABle 0|1", SetCalibratorFilterEnable),
				new SCommand("CALibrator:MEASure:FILTer?", GetCalibratorFilterConfig),
				new SCommand("CALibrator:MEASure:FILTer 0|1,<Numeric>[,<Numeric>]", SetCalibratorFilterConfig),

				new SCommand("CALibrator:MEASure:SCALe:ENABle?", GetCalibratorScaleEnable),
				new SCommand("CALibrator:MEASure:SCALe:ENABle 0|1", SetCalibratorScaleEnable),
				new SCommand("CALibrator:MEASure:SCALe?", GetCalibratorScaleConfig),
				new SCommand("CALibrator:MEASure:SCALe 0|1|2,<Numeric>,<Numeric>,<Numeric>,<Numeric>, <Numeric>,<Numeric>", SetCalibratorScaleConfig),
				new SCommand("CALibrator:MEASure:SCALeName 0|1|2,<Numeric>,<Numeric>,<Numeric>,<Numeric>, <UnquoStr>,<Numeric>", SetCalibratorScaleNameConfig),

				new SCommand("CALibrator:MEASure:MINMax:ENABle?", GetCalibratorStatisticEnable),
				new SCommand("CALibrator:MEASure:MINMax:ENABle 0|1", SetCalibratorStatisticEnable),
				new SCommand("CALibrator:MEASure:MINMax:VALUe?", GetCalibratorStatisticValue),
				new SCommand("CALibrator:MEASure:MINMax:RESet", SetCalibratorStatisticReset),

				#endregion

				#region OUTPut
				new SCommand("CALibrator:OUTPut:VALUE?", GetCalibratorOutputValue),
				new SCommand("CALibrator:OUTPut:Target?", GetCalibratorTargetValue),
				new SCommand("CALibrator:OUTPut:VALUE <Numeric>[,<Numeric>]", SetCalibratorOutputValue),
				new SCommand("CALibrator:OUTPut:FUNCtion?", GetCalibratorOutputFunction),
				new SCommand("CALibrator:OUTPut:FUNCtion <UnquoStr>", SetCalibratorOutputFunction),
				new SCommand("CALibrator:OUTPut:RANGe?", GetCalibratorOutputRangeInfo),
				new SCommand("CALibrator:OUTPut:PULSeconfig?", GetCalibratorOutputPulseConfig),
				new SCommand("CALibrator:OUTPut:PULSeconfig <Numeric>,<Numeric>[,<Numeric>][,<Numeric>]", SetCalibratorOutputPulseConfig),

				new SCommand("CALibrator:OUTPut:PULStop", SetOutputPulseStop),
				new SCommand("CALibrator:OUTPut:Hzconfig?", GetCalibratorOutputFrequencyConfig),
				new SCommand("CALibrator:OUTPut:Hzconfig <Numeric>[,Square|Sine|Triangle][,<Numeric>]", SetCalibratorOutputFrequencyConfig),


				new SCommand("CALibrator:OUTPut:SETDacode <Numeric>", SetESDAcode),

				new SCommand("CALibrator:OUTPut:PRESsure:UNIT?", GetSourceExtUnit),
				new SCommand("CALibrator:OUTPut:PRESsure:UNIT <Numeric>", SetSourceExtUnit),
				new SCommand("CALibrator:OUTPut:PRESsure:RESolution?", GetSourceExtDecimal),
				new SCommand("CALibrator:OUTPut:PRESsure:RESolution <Numeric>", SetSourceExtDecimal),
				new SCommand("CALibrator:OUTPut:PRESsure:PTYPe?", GetSourceExtPType),
				new SCommand("CALibrator:OUTPut:PRESsure:PTYPe G|A|D", SetSourceExtPType),
				new SCommand("CALibrator:OUTPut:PRESsure:ZERO", SetExtModuleSourceZero),
				new SCommand("CALibrator:OUTPut:PRESsure:STABle?", QuerySourcePressureStabled),
				new SCommand("CALibrator:OUTPut:PRESsure:STABle:ENABle?", QuerySourcePressureStabledEnable),
				new SCommand("CALibrator:OUTPut:PRESsure:STABle:ENABle 0|1", SetSourcePressureStabledEnable),
				new SCommand("CALibrator:OUTPut:PRESsure:STABle:CONFigure?", QuerySourcePressureStabledConfig),
				new SCommand("CALibrator:OUTPut:PRESsure:STABle:CONFigure <Numeric>,<Numeric>", SetSourcePressureStabledConfig),
				new SCommand("CALibrator:OUTPut:PRESsure:TARE:ENABle?", QuerySourcePressureTareEnable),
				new SCommand("CALibrator:OUTPut:PRESsure:TARE:ENABle 0|1", SetSourcePressureTareEnable),
				new SCommand("CALibrator:OUTPut:PRESsure:TARE:CONFigure?", QuerySourcePressureTareConfig),
				new SCommand("CALibrator:OUTPut:PRESsure:TARE:CONFigure <Numeric>[,<Numeric>]", SetSourcePressureTareConfig),

				new SCommand("MEASure:VALUE? EM|TMS|ACM|EXTA|EXTB|EXTDIFF", GetMeasureValue),
				new SCommand("OUTPut:VALUE?", GetOutputValue),
				new SCommand("OUTPut:FUNCtion?", GetOutputFunction),
				new SCommand("MEASure:CHANnel:VALUE? [<QuoteStr>]", GetChannelMeasureValues),
				new SCommand("MEASure:CHANnel:Ranges? [<QuoteStr>]", GetChannelMeasureRanges),

				#endregion

				#region HART

				new SCommand("HART:SUPPLYMODE?", QueryHartSupplyMode),
				new SCommand("HART:SUPPLYMODE IPIR|EPER|0|1", SetHartSupplyMode),

				new SCommand("HART:SEARCH Start|Stop|Zero[,<Numeric>][,<Numeric>]", SetHartToSearch),
				new SCommand("HART:DEVICES?", QueryHartDevices),
				new SCommand("HART:CONnect <Numeric>", SetHartToConnectDevice),
				new SCommand("HART:ONLDEVice:CONNected?", QueryHartDeviceConnected),
				new SCommand("HART:ONLDEVice:INFO? [<UnquoStr>]", QueryHartDeviceInfo),
				new SCommand("HART:ONLDEVice:SENSor? [<UnquoStr>]", QueryHartDeviceSensorInfo),
				new SCommand("HART:ONLDEVice:OUTput? [<UnquoStr>]", QueryHartDeviceOutputInfo),
				new SCommand("HART:ONLDEVice:PROCess?", QueryHartDeviceProcessVariable),
				new SCommand("HART:ONLDEVice:PROCess:VALue? [PV|AO|%|SV|TV|FV|LoopCurrent]", QueryHartDeviceProcessValue),
				new SCommand("HART:ONLDEVice:PROCess PV|AO|%|SV|TV|FV|LoopCurrent", SetHartDeviceProcessVariable),
				new SCommand("HART:ONLDEVice:PARameter? <QuoteStr>", QueryHartDeviceParameters),
				new SCommand("HART:ONLDEVice:PARameter <QuoteStr>,<QuoteStr>", SetHartDeviceParameters),
				new SCommand("HART:DDVersion?", QueryDDVersions),

				new SCommand("HART:LoopCurrent?", QueryLoopCurrent),

				#endregion

				#region FIELD BUS
				new SCommand("FIELDBUS:FMWVersion?", GetFieldbusVersionInfo),

				new SCommand("FIELDBUS:LINKMODE?", QueryFieldbusLinkMode),
				new SCommand("FIELDBUS:LINKMODE <Numeric>", SetFieldbusLinkMode),

				new SCommand("PROFIBUS:SEARCH Start[,<Numeric>,<Numeric>]", SearchProfibusDevice),
				new SCommand("PROFIBUS:SETAddr <Numeric>,<Numeric>", SetProfibusDeviceAddr),
				new SCommand("PROFIBUS:DEVICES?", QueryProfibusDevices),
				new SCommand("PROFIBUS:ONLDEVice:INFO? [<Numeric>]", QueryProfibusOnlineDeviceInfo),
				new SCommand("PROFIBUS:CONnect <Numeric>", ConnectTargetPADevice),
				new SCommand("PROFIBUS:ONLDEVice:CONNected? [<Numeric>]", QueryFieldbusDeviceConnected),
				new SCommand("PROFIBUS:DISconnect [<Numeric>]", DisconnectFieldbusDevice),
				new SCommand("PROFIBUS:DD:PROCess? [<Numeric>]", GetProcessParams),
				new SCommand("PROFIBUS:ONLDEVice:PROCess? [<Numeric>]", GetFieldbusOnlineDeviceProcessName),
				new SCommand("PROFIBUS:ONLDEVice:PROCess:VALue? [<UnquoStr>[,<Numeric>]]", GetFieldbusOnlineDeviceProcessValue),
				new SCommand("PROFIBUS:ONLDEVice:PROCess <UnquoStr>[,<Numeric>]", SetFieldbusOnlineDeviceProcessName),
				new SCommand("PROFIBUS:DD:BLOCk? <UnquoStr>[,<Numeric>]", GetPABlockParams),
				new SCommand("PROFIBUS:ONLDEVice:PARAmeter? <UnquoStr>[,<Numeric>]", GetPAParamValue),
				new SCommand("PROFIBUS:FMWDownload 1|2|3,<Numeric>[,<Numeric>,<UnquoStr>]", PAFWDownload),



				new SCommand("FF:SEARCH Start[,<Numeric>,<Numeric>]", SearchFFDevice),
				new SCommand("FF:SETAddr <Numeric>,<Numeric>", SetFFDeviceAddr),
				new SCommand("FF:DEVICES?", QueryFFDevices),
				new SCommand("FF:ONLDEVice:INFO? [<Numeric>]", QueryFFOnlineDeviceInfo),
				new SCommand("FF:CONnect <Numeric>", ConnectTargetFFDevice),
				new SCommand("FF:ONLDEVice:CONNected? [<Numeric>]", QueryFieldbusDeviceConnected),
				new SCommand("FF:DISconnect [<Numeric>]", DisconnectFieldbusDevice),
				new SCommand("FF:DD:PROCess? [<Numeric>]", GetProcessParams),
				new SCommand("FF:ONLDEVice:PROCess? [<Numeric>]", GetFieldbusOnlineDeviceProcessName),
				new SCommand("FF:ONLDEVice:PROCess:VALue? [<UnquoStr>[,<Numeric>]]", GetFieldbusOnlineDeviceProcessValue),
				new SCommand("FF:ONLDEVice:PROCess <UnquoStr>[,<Numeric>]", SetFieldbusOnlineDeviceProcessName),
				new SCommand("FF:DD:BLOCk? <UnquoStr>[,<Numeric>]", GetFFBlockParams),
				new SCommand("FF:ONLDEVice:PARAmeter? <UnquoStr>[,<Numeric>]", GetFFParamValue),
				new SCommand("FF:FMWDownload 1|2|3,<Numeric>[,<Numeric>,<UnquoStr>]", FFFWDownload),
				#endregion

				#region System
				new SCommand("SYSTem:ERRor[:NEXT]?", QueryErrorMessage),
				new SCommand("SYSTem:LOCK?", QueryScreenLockState),
				new SCommand("SYSTem:LOCK 0|1|ON|OFF", SetScreenLockState),
				new SCommand("SYSTem:VERSion? [\"APPLication\"|\"OS:FIRMware\"|\"OS:HARDware\"|\"BT:FIRMware\"|\"EM:FIRMware\"|\"EM:HARDware\"|\"ES:FIRMware\"|\"ES:HARDware\"]", GetVersion),
				new SCommand("SYSTem:HOME", BackToHome),
				new SCommand("SYSTem:DATE?", GetSystemDate),
				new SCommand("SYSTem:DATE <Numeric>,<Numeric>,<Numeric>", SetSystemDate),
				new SCommand("SYSTem:TIME?", GetSystemTime),
				new SCommand("SYSTem:TIME <Numeric>,<Numeric>,<Numeric>", SetSystemTime),
				new SCommand("SYSTem:TIME:FORMat?", GetSystemTimeFormat),
				new SCommand("SYSTem:TIME:FORMat <Boolean>,<Numeric>", SetSystemTimeFormat),
				new SCommand("SYSTem:TBEEp?", QueryTouchBeepState),
				new SCommand("SYSTem:TBEEp <Boolean>|ON|OFF", SetTouchBeepState),
				new SCommand("SYSTem:PBEEp?", QueryPromptBeepState),
				new SCommand("SYSTem:PBEEp <Boolean>|ON|OFF", SetPromptBeepState),
				new SCommand("SYSTem:STBEep?", QueryStableBeepState),
				new SCommand("SYSTem:STBEep <Boolean>|ON|OFF", SetStableBeepState),
				new SCommand("SYSTem:ORBEep?", QueryOverRangeBeepState),
				new SCommand("SYSTem:ORBEep <Boolean>|ON|OFF", SetOverRangeBeepState),
				new SCommand("SYSTem:SHBEep?", QuerySnapshotBeepState),
				new SCommand("SYSTem:SHBEep <Boolean>|ON|OFF", SetSnapshotBeepState),
				new SCommand("SYSTem:VOLume?", GetSoundVolume),
				new SCommand("SYSTem:VOLume <Numeric>", SetSoundVolume),
				new SCommand("SYSTem:LANGuage?", QueryLanguage),
				new SCommand("SYSTem:LANGuage <UnquoStr>[,<Boolean>]", SetLanguage),
				new SCommand("SYSTem:LANGuage:CONFig?", QueryLanguageStr),
				new SCommand("SYSTem:LANGuage:CONFig <QuoteStr>", SetLanguageStr),
				new SCommand("SYSTem:BRIGhtness? Percentage|Value", QueryDisplayBrightness),
				new SCommand("SYSTem:BRIGhtness Percentage|Value,<Numeric>", SetDisplayBrightness),

				new SCommand("SYSTem:BATTery:ONLIne?", QueryBatteryOnline),
				new SCommand("SYSTem:BATTery:STATus?", QueryBatteryStatus),
				new SCommand("SYSTem:BATTery:CAPacity?", QueryBatteryCapacity),

				new SCommand("SYSTem:BLUEtooth:STATe?", QueryBlueToothState),
				new SCommand("SYSTem:BLUEtooth:STATe <Boolean>|ON|OFF", SetBlueToothState),
				new SCommand("SYSTem:BLUEtooth:NAMe?", QueryBlueToothName),
				new SCommand("SYSTem:BLUEtooth:NAMe <UnquoStr>", SetBlueToothName),

				#endregion

				#region Result Files Manage
				new SCommand("DATamanager:COUNt? [SNAPshot]", GetResultCount),
				new SCommand("DATamanager:INFo? [SNAPshot,]<Numeric>,<Numeric>", GetResultInfos),
				new SCommand("DATamanager:DEL [SNAPshot,]<UnquoStr>", DeleteResult),
				new SCommand("DATamanager:DEL:ALL [SNAPshot]", DeleteAllResult),
				new SCommand("DATamanager:LENGth? [SNAPshot,]DATA|IMAGe,<UnquoStr>", GetResultFileLength),
				new SCommand("DATamanager:DATa? [SNAPshot,]DATA|IMAGe,<UnquoStr>,<Numeric>,<Numeric>", GetResultFileData),
				#endregion

				#region calibration - ETMS
				new SCommand("CALibration:ETMS:DATA? 123456|3721,<Numeric>", GetETMSCalibrateData),
				new SCommand("CALibration:ETMS:DATA 123456|3721,<Numeric>,<Numeric>,<QuoteStr>,<QuoteStr>,<Numeric>,<Numeric>,<Numeric>",
					SetETMSCalibrateData),
				new SCommand("CALibration:ETMS:DATA:RESTore? <Numeric>",RestoreETMSCalibrateData),
				#endregion

				#region calibration - Barometer
				new SCommand("CALibration:BARosensor:DATA? 123456|3721,<Numeric>", QueryBarometerCalibration),
				new SCommand("CALibration:BARosensor:DATA 123456|3721,<Numeric>,<QuoteStr>,<QuoteStr>,<Numeric>,<Numeric>,<Numeric>",
					SetBarometerCalibration),
				new SCommand("CALibration:BARosensor:PRESet 123456|3721,<Numeric>", ResetBarometerCalibration),
				#endregion

				#region DIACommands
				new SCommand("DIAGnostic:ATM:RAW?", QueryBaRosensorRawValue),
				new SCommand("DIAGnostic:IDN?", GetSerialNumber),
				new SCommand("DIAGnostic:IDN <UnquoStr>", SetSerialNumber),
				new SCommand("DIAGnostic:MODel?", GetModel),
				new SCommand("DIAGnostic:MODel <UnquoStr>", SetModel),
				new SCommand("DIAGnostic:TAG?", GetTag),
				new SCommand("DIAGnostic:TAG <UnquoStr>", SetTag),
				new SCommand("DIAGnostic:NAME?", GetName),
				new SCommand("DIAGnostic:NAME <UnquoStr>", SetName),
				new SCommand("DIAGnostic:GUID?", GetGuid),
				new SCommand("DIAGnostic:GUID <UnquoStr>", SetGuid),
				new SCommand("DIAGnostic:PROFile? <QuoteStr>,<UnquoStr>,<UnquoStr>", QueryProfileFieldValue),
				new SCommand("DIAGnostic:PROFile <QuoteStr>,<UnquoStr>,<UnquoStr>,<QuoteStr>", SetProfileFieldValue),
				new SCommand("DIAGnostic:VERSion[:PRODuct]? [ALL|<QuoteStr>]", QureyAppVersion),
				new SCommand("DIAGnostic:APPlication:VISible? <QuoteStr>", GetApplicationVisible),
				new SCommand("DIAGnostic:APPlication:VISible <QuoteStr>,0|1", SetApplicationVisible),
				new SCommand("DIAGnostic:FEATures:ENABle? [0|1|2|3|4|5|6|7|8|9|10|11|12|13|ALL|HART|TASK|DATAlogger|BLE|Aging|AirTightness|FieldBus|Selmetra|Ext_CC|Ext_CO|ATM|Pressure|ACM]", QueryFunctionEnable),
				new SCommand("DIAGnostic:FEATures:ENABle [0|1|2|3|4|5|6|7|8|9|10|11|12|13|ALL|HART|TASK|DATAlogger|BLE|Aging|AirTightness|FieldBus|Selmetra|Ext_CC|Ext_CO|ATM|Pressure|ACM,]<Boolean>", SetFunctionEnable),
				new SCommand("DIAGnostic:LOGO?", GetExistLogoImagesName),
				new SCommand("DIAGnostic:LOGO <QuoteStr>", SetLogo),
				new SCommand("DIAGnostic:LOGO:DELete <UnquoStr>", DeleteLogo),
				new SCommand("DIAGnostic:MFRDate?", GetManufactureDate),
				new SCommand("DIAGnostic:MFRDate <UnquoStr>", SetManufactureDate),
				new SCommand("DIAGnostic:LFRDate?", GetProductionDate),
				new SCommand("DIAGnostic:LFRDate <UnquoStr>", SetProductionDate),
				new SCommand("DIAGnostic:SYSTem:UPDAte <QuoteStr>", GotoUpdate),

				new SCommand("DIAGnostic:SYSTem:VPID?", GetSystemVidPid),
				new SCommand("DIAGnostic:SYSTem:VPID MICRosoft|TelveRia", SetSystemVidPid),
				new SCommand("DIAGnostic:SYSTem:RESTore <UnquoStr>", RestoreSystem),
				new SCommand("DIAGnostic:SYSTem:INFOs:SCREen?", GetScreenPixels),
				new SCommand("DIAGnostic:SYSTem:REBoot", SystemReboot),
				new SCommand("DIAGnostic:MEMory?", GetSystemMemory),
				new SCommand("DIAGnostic:CPU?", QueryCpuPercent),
				new SCommand("SYSTem:BATTery:Backlight?", QueryBatteryBacklight),
				new SCommand("SYSTem:BATTery:Backlight 0|1", SetBatterryBacklightState),
				new SCommand("SYSTem:BATTery:BLOFf?", QueryBatteryBacklightTime),
				new SCommand("SYSTem:BATTery:BLOFf 0|1|2|3|4|5", SetBatteryBacklightTime),
				new SCommand("SYSTem:BATTery:ASLeep?", QueryBatterySleepTime),
				new SCommand("SYSTem:BATTery:ASLeep 0|1|2|3|4", SetBatterySleepTime),
				new SCommand("SYSTem:BATTery:POTime?", QueryBatteryPowerOffTime),
				new SCommand("SYSTem:BATTery:POTime 0|1|2|3|4|5", SetBatteryPowerOffTime),

				new SCommand("DIAGnostic:WRITe? <Numeric>", WriteOutBuffers),
				new SCommand("DIAGnostic:WRITe:CLEar", OutBufferClear),
				new SCommand("DIAGnostic:BLOGo <QuoteStr>", SetBootLogo),
				new SCommand("DIAGnostic:COMMunication:QUALity? <QuoteStr>", CommunicationQualityTest),

				new SCommand("DIAGnostic:BARosensor?", QueryBarometerValue),
				new SCommand("DIAGnostic:BARosensor:TEMPerature?", QueryBarometerTemperature),
				
				new SCommand("DIAGnostic:CALIbrator:UPPEr:VALUe?",GetCalibratorUpperMeasureValue),
				new SCommand("DIAGnostic:CALIbrator:LOWEr:VALUe?", GetCalibratorLowerOutputValue),
				new SCommand("DIAGnostic:CALIbrator:LOWEr:VALUe <Numeric>,0|1[,<Numeric>]", SetCalibratorOutputValueOrRaw),

				new SCommand("DIAGnostic:MODule:COMMand <UnquoStr>", SendPressureModuleCommand),

				new SCommand("DIAGnostic:EXCeption?", QueryException),
				new SCommand("PRESsure:MODule#(0:3):ONLine?", QueryPressureModuleOnline),
				new SCommand("Diagnosis:Mode:CAlIbrator?", QueryIsCalibratorMode),
				new SCommand("Diagnosis:USBTest <Numeric>", USBTestCommand),
				new SCommand("Diagnosis:USBTest:50K", USBtest100K),
				new SCommand("PRESsure:RANGe? EXTA|EXTB|EXTDIFF|ATM,0|1", GetPressureRange),
				new SCommand("PRESure:RANGe? EXTA|EXTB|EXTDIFF|ATM,0|1", GetPressureRange),
				new SCommand("PRESsure? 1|2|3|4", GetTargetPressureModuleValue),
				new SCommand("PRESure? 1|2|3|4", GetTargetPressureModuleValue),
				new SCommand("DIAGnostic:LOADer? EM|ES|TMS|CC|CO|ACM", GetModuleLoader),
				new SCommand("DIAGnostic:AUTHoriaztion:WRITe <UnquoStr>,<Numeric>,<QuoteStr>",SetDiagnosticAuthoriaztion),
				new SCommand("DIAGnostic:AUTHoriaztion:READ? <UnquoStr>,<Numeric>", GetDiagnosticAuthoriaztion),
				new SCommand("DIAGnostic:AUTHoriaztion:RESet <UnquoStr>,<Numeric>", ResetDiagnosticAuthoriaztion),
				new SCommand("DIAGnostic:AUTHoriaztion:ENABle <Boolean>", SetDiagnosticAuthoriaztionEnableState),
				new SCommand("DIAGnostic:AUTHoriaztion:ENABle?", GetDiagnosticAuthoriaztionEnableState),
				new SCommand("DIAGnostic:FORWard <QuoteStr>", ForwardBoardCommand),
				new SCommand("DIAGnostic:HART:MODE IPIR|EPER|NONE|0|1|255", EntryHARTRemote),
				new SCommand("DIAGnostic:HART:FORWard <QuoteStr>", ForwardHARTCommand),
				new SCommand("DISPlay:ACLOud:CAPTcha 0|1,<UnQuoStr>,<Numeric>", DisplayAcloudCaptcha),
				new SCommand("DIAGnostic:SN? Ext_CC_A|Ext_CC_B|Ext_CO_A|Ext_CO_B", GetSN),
				new SCommand("DIAGnostic:SN Ext_CC_A|Ext_CC_B|Ext_CO_A|Ext_CO_B,<UnquoStr>", SetSN),
				new SCommand("DIAGnostic:EXT?", GetExtOnlingStatus),
				new SCommand("DIAGnostic:DeviceModule? Ext_CC_A|Ext_CC_B|Ext_CO_A|Ext_CO_B", GetModule),
				new SCommand("DIAGnostic:DeviceModule Ext_CC_A|Ext_CC_B|Ext_CO_A|Ext_CO_B,<UnquoStr>", SetModule),
				new SCommand("DIAGnostic:SWVersion? Ext_CC_A|Ext_CC_B|Ext_CO_A|Ext_CO_B", GetSWVersion),
				new SCommand("DIAGnostic:HWVersion? Ext_CC_A|Ext_CC_B|Ext_CO_A|Ext_CO_B", GetHWVersion),
				new SCommand("DIAGnostic:CheckCode? Ext_CC_A|Ext_CC_B|Ext_CO_A|Ext_CO_B", GetCheckCode),
				new SCommand("DIAGnostic:ErrorCode? Ext_CC_A|Ext_CC_B|Ext_CO_A|Ext_CO_B", GetErrorCode),
				new SCommand("MMEMory:FREE[:ALL]?",QueryMMemoryFreeSize),
				new SCommand("MMEMory:DISK:FREE? <QuoteStr>", QueryDiskFreeSize ),
				new SCommand("MMEMory:CATalog? [<QuoteStr>]", QueryMMemoryCatalog),
				new SCommand("MMEMory:EXISt:FILE? <QuoteStr>", QueryFileIsExist),
				new SCommand("MMEMory:EXISt:DIREctory? <QuoteStr>", QueryDirectoryIsExist),
				new SCommand("MMEMory:DATA <QuoteStr>,<UnquoStr>,APPend|TRUNcate", WriteFile),
				new SCommand("MMEMory:DATA? <QuoteStr>", ReadFile),
				new SCommand("MMEMory:UNPAck <QuoteStr>,<QuoteStr>[,<QuoteStr>]", UnpackFile),
				new SCommand("MMEMory:DELete <QuoteStr>", DeleteFile),
				new SCommand("MMEMory:DELete:DIRectory <QuoteStr>[,<Boolean>]", DeleteDirectory),
				new SCommand("MMEMory:VALue <QuoteStr>,<QuoteStr>", WriteToConfigFile),
				new SCommand("MMEMory:VALue? <QuoteStr>,<QuoteStr>", ReadFromConfigFile),
				new SCommand("MMEMory:FILE <QuoteStr>,<UnquoStr>,<Numeric>", WriteFileWiCheck),
				new SCommand("MMEMory:CHECk? <QuoteStr>,MD5|CRC16", QueryFileMD5),
				new SCommand("MMEMory:USBDirectory?", QueryUsbDirectory),
				new SCommand("PROGram:RUN <QuoteStr>[,<QuoteStr>]", RunProgram),
				new SCommand("PROGram:EXIT [<QuoteStr>]", StopProgram),
				new SCommand("PROGram:STATe? [<QuoteStr>]", QueryProgramState),
				new SCommand("UPDate:INIt", DeleteHistoryUpdateFile),
				new SCommand("UPDate:STARt [<QuoteStr>, <Boolean>,<Boolean>]", GotoUpdate),
				new SCommand("UPDate:STARt:PATH <QuoteStr>,<Boolean>,<Boolean>", GotoUpdateByPath),
				new SCommand("UPDate:INFo? [<QuoteStr>]", GetUpdateInfo),
				new SCommand("UPDate:SYSTEm <QuoteStr>,<QuoteStr>", GotoUpdateSystem),
				new SCommand("UPDate:EXTRACt <QuoteStr>,<QuoteStr>", GotoExtract),
				new SCommand("TRACe:CATalog?", QueryTraceCatalog),
				new SCommand("TRACe#(-1)[:DATA]?", QueryTraceData),
				new SCommand("TRACe:STARt", StartTrace),
				new SCommand("TRACe:STOP", StopTrace),
				new SCommand("TRACe:STATe?", QueryTraceState),
				new SCommand("DATA:LIVe?", GetLiveData),
				new SCommand("DATA:LIVe:UPLoad <Boolean>[,<Numeric>]", SetUpLoadLiveData),
				new SCommand("DATA:DEViceinfo?", GetDeviceInfo),
				new SCommand("TEST:MBoard:ADAPter?", QueryPowerLine),
				new SCommand("DIAGnostic:SDCard?", QuerySDCardState),
				new SCommand("DIAGnostic:BAttery:CurrentVolt?", QueryBatteryCurrent),
				new SCommand("DIAGnostic:SCREen:CHECker <Numeric>[,<Numeric>][,<Numeric>]", xScreenAndAudioCheckCommand),
				new SCommand("DIAGnostic:24V?", Query24VState),
				new SCommand("Diagnosis:24V <Boolean>", Set24VState),
				new SCommand("MODE:CALIbrator 0|1", OpenOrCloseCalibrator)

				#endregion
			});

			#endregion

			#region Units
			// Each voltage suffix maps to volts by the factor given. For example, "250mv" maps to
			// 250 × 0.001 = 0.25 V and "3kv" to 3 × 1000 = 3000 V. "mav" uses 1e+06, so "2mav"
			// maps to 2 000 000 V. This call registers only voltage units.
			ScpiListener.Entity.AddUnits(new[]
			{
				new UnitInfo(UnitType.Voltage, "nv", "v", 1e-09),
				new UnitInfo(UnitType.Voltage, "uv", "v", 1e-06),
				new UnitInfo(UnitType.Voltage, "mv", "v", 0.001),
				new UnitInfo(UnitType.Voltage, "v", "v", 1d),
				new UnitInfo(UnitType.Voltage, "kv", "v", 1000d),
				new UnitInfo(UnitType.Voltage, "mav", "v", 1e+06)
			});
			#endregion

			#region Configs

			// At most 50 entries are kept in the error queue.
			ScpiListener.Entity.MaxCountOfErrorQueue = 50;
			// The status byte enable mask 0xEC is 128 + 64 + 32 + 8 + 4, which enables bits 7, 6,
			// 5, 3 and 2. Bit 4 (16, message available) and bits 0 and 1 stay masked, so a pending
			// response on its own raises no service request. Under IEEE 488.2, bit 6 of this mask
			// is ignored because it is the request bit itself.
			ScpiListener.Entity.StatusByteEnable = (StatusByteEnableRegister) 0xEC;
			// The event status enable 0xB9 is 128 + 32 + 16 + 8 + 1, which enables bits 7, 5, 4, 3
			// and 0. In IEEE 488.2 these are power-on, command error, execution error,
			// device-dependent error and operation complete. Query error (4), request control (2)
			// and user request (64) are not carried into status byte bit 5.
			ScpiListener.Entity.StandardEventStatusEnable = (StandardEventStatusEnableRegister)0xB9;
			// This ORs the power-on bit into any event bits already latched instead of overwriting
			// them. Bit 7 is enabled by 0xB9 and status byte bit 5 by 0xEC, so the first status
			// poll after start-up reports a pending power-on event.
			ScpiListener.Entity.StandardEventStatus = StandardEventStatusRegister.PowerOn | ScpiListener.Entity.StandardEventStatus;
			// The questionable data enable 0x203 is 512 + 2 + 1. Only bits 9, 1 and 0 of that
			// register feed its summary, which 0xEC passes on as status byte bit 3.
			ScpiListener.Entity.QuestionableDataStatusEnable = (QuestionableDataStatusEnableRegister) 0x203;
			// The operation status enable 0x10 (16) passes only bit 4. Its summary reaches the
			// status byte through bit 7, which 0xEC enables.
			ScpiListener.Entity.OperationStatusEnable = (OperationStatusEnableRegister) 0x10;
			// Listener info and error messages go through LogHelper. Both are assigned as method
			// groups, so their signatures must stay compatible with these delegate properties.
			ScpiListener.Entity.LogInfo = LogHelper.WriteInfo;
			// Error-level messages from the listener go to LogHelper.WriteError rather than to the
			// info writer assigned just above, so replacing either assignment redirects only that
			// one level.
			ScpiListener.Entity.LogError = LogHelper.WriteError;
			// Plain assignment replaces any handler held here, so assigning it again elsewhere
			// would displace ProcessForwardModuleCommand rather than add to it.
			ScpiListener.Entity.ProcessCommandHandle = ProcessForwardModuleCommand;
			// The listener's error beep runs BeepError.
			ScpiListener.Entity.BeepAction = BeepError;
			#endregion
		}
	}
}
