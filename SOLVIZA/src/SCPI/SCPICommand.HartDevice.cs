/*
 * Answers the SCPI commands that read and write a connected HART field device and the external
 * clamp modules, writing each reply as text to the SCPI output buffer. Every handler takes a
 * parsed CommandInfo, puts failures on the error queue and returns false, and returns true once it
 * has written a reply or finished a write. The HART handlers go through one of two gates.
 * IsInHartChannel needs HART turned on in the host and the current channel set to HART, and
 * HartOperationEnabled also needs a live connection. Device values are found by name with
 * FindParam and then read or written by sending the parameter's read or write command.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SOLVIZA.Core;
using XmasCE.Conversion;
using XmasCE.Protocols.SCPI;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Pressure;
using XmasCE.Application.Core;
using SOLVIZA.UI.Setup;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.ElectricM.Hart;
using XmasCE.Formulae;
using HARTDD = SOLVIZA.FieldBus.HARTDD;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        /// <summary>
        /// query HART device output info
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryHartDeviceOutputInfo(CommandInfo commandInfo)
        {
            // Every output field is read from the device, so this query needs the channel in HART
            // mode and a live HART connection.
            if (!HartOperationEnabled(commandInfo))
            {
                return false;
            }
            
            // The reply is built here and written only after the switch. A query that produces no
            // text is therefore reported as an error instead of returning an empty answer.
            StringBuilder outInfo = new StringBuilder();
            string OP = null;
            // In "all" mode this separator goes after every field except the last. A field whose
            // read failed stays empty but keeps its place, so "all" always gives eight slots:
            // unit|lrv|urv|damping|xfunc|alarm|burstmode|burstcommand.
            string space = "|";
            // This flag makes each case fall through to the next one with goto. Without it, each
            // case breaks after appending its own single value.
            bool isALL = false;
            // The error stays null when the PV unit parameter is already good and no read is sent.
            // The check "param.IsGood || err.IsNoError" short-circuits, so that null is never
            // dereferenced.
            HartError err = null;
            // Any exception in the switch is handled by the catch below, including one thrown if
            // FindParam gives no parameter for a name.
            try
            {
                //PV unit
                switch (commandInfo.ParamInfo[0].Value.ToLower())
                {
                    // Both "all" and the empty keyword start the chain at the first field, the PV
                    // unit, and it then runs through every later case in order.
                    case "all":
                    case "":
                        isALL = true;
                        { } goto case "unit";
                    case "unit":
                        // Unlike the later fields, the unit sends a read only when the parameter
                        // does not already hold a good value. Otherwise the value already held by
                        // the parameter is used without talking to the device.
                        HARTDD.Parser.Common.Param param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("PVUnit");

                        if (!param.IsGood)
                            err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        // The value is appended if the parameter was already good or if the read
                        // just sent came back with no error.
                        if (param.IsGood || err.IsNoError)
                        {
                            OP = param.ToString();
                            outInfo.Append(OP);
                        }

                        // A single-field query stops here after its one value. In "all" mode the
                        // separator is added and control jumps to the next field.
                        if (isALL)
                            outInfo.Append(space);
                        else
                            break;
                        goto case "lrv";

                    //PV LinearR L
                    case "lrv":
                        // From here on, each field always sends its read command once. It sends
                        // the read a second time only when the parameter is still not good after
                        // the first.
                        param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("LRV");

                        err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (!param.IsGood)
                            err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (param.IsGood || err.IsNoError)
                        {
                            OP = param.ToString();
                            outInfo.Append(OP);
                        }
                        if (isALL)
                            outInfo.Append(space);
                        else
                            break;
                        goto case "urv";

                    //PV LinearR U
                    case "urv":
                        // This is the upper range value. Like the lower range value above, it is
                        // read fresh from the device each time.
                        param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("URV");

                        err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (!param.IsGood)
                            err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (param.IsGood || err.IsNoError)
                        {
                            OP = param.ToString();
                            outInfo.Append(OP);
                        }
                        if (isALL)
                            outInfo.Append(space);
                        else
                            break;
                        goto case "damping";

                    //PV Damping
                    case "damping":
                        // Damping is read with the same read-then-retry pattern as the range
                        // values.
                        param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("Damping");

                        err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (!param.IsGood)
                            err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (param.IsGood || err.IsNoError)
                        {
                            OP = param.ToString();
                            outInfo.Append(OP);
                        }
                        if (isALL)
                            outInfo.Append(space);
                        else
                            break;
                        goto case "xfunc";

                    //PV Transfer Function
                    case "transferfunction":
                    // "transferfunction" and "xfunc" are two spellings of the same query, and both
                    // look up the "TransferFunction" parameter.
                    case "xfunc":
                        param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("TransferFunction");

                        err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (!param.IsGood)
                            err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (param.IsGood || err.IsNoError)
                        {
                            OP = param.ToString();
                            outInfo.Append(OP);
                        }
                        if (isALL)
                            outInfo.Append(space);
                        else
                            break;
                        goto case "alarm";

                    //PV Alarm State
                    case "alarm":
                        // The alarm state is read with the same read-then-retry pattern, and in
                        // "all" mode it is followed by the two burst fields.
                        param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("AlarmState");
                        err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (!param.IsGood)
                            err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (param.IsGood || err.IsNoError)
                        {
                            OP = param.ToString();
                            outInfo.Append(OP);
                        }
                        if (isALL)
                            outInfo.Append(space);
                        else
                            break;
                        goto case "burstmode";

                    //PV Burst Mode
                    case "burstmode":
                        // The burst mode is looked up under the parameter name "BurstModeCode",
                        // not under the keyword.
                        param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("BurstModeCode");

                        err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (!param.IsGood)
                            err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (param.IsGood || err.IsNoError)
                        {
                            OP = param.ToString();
                            outInfo.Append(OP);
                        }
                        if (isALL)
                            outInfo.Append(space);
                        else
                            break;
                        goto case "burstcommand";

                    //PV Burst Command
                    case "burstcommand":

                        // Burst command is the last field in the chain. Both branches below break,
                        // so no trailing separator is ever appended after it.
                        param = HartService.Entity.HART.OnlineHartDDDevice.FindParam("BurstCommand");

                        err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (!param.IsGood)
                            err = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                        if (param.IsGood || err.IsNoError)
                        {
                            OP = param.ToString();
                            outInfo.Append(OP);
                        }
                        if (isALL)
                            break;
                        else
                            break;
   
                    // Any keyword outside the list above is a parameter error. Nothing is written
                    // to the output.
                    default:
                        AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Communication failures keep their device-side message in the error queue entry.
                // Every other exception is reported as a generic device error.
                if (ex is HartException)
                {
                    HartException hex = ex as HartException;
                    AddMessageToErrorQueue(CustomError.HART_Communication_error, commandInfo, hex.Error.Message);
                    return false;
                }
                AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                return false;
            }

            // This covers a single-field query whose read failed, and the case where every read in
            // "all" mode failed and only separators were appended. In the second case the length
            // is still above zero, so that reply is sent.
            if (outInfo.Length <= 0)
            {
                AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                return false;
            }

            ScpiListener.Entity.WriteToOutBuffer(outInfo.ToString());

            return true;

        }
        
        /// <summary>
        /// query HART device process variable
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryHartDeviceProcessVariable(CommandInfo commandInfo)
        {
            // Only the service's current selection is reported, yet the query still needs a live
            // HART connection to answer.
            if (!HartOperationEnabled(commandInfo))
            {
                return false;
            }

            // If the selected item matches none of the cases below, the reply is an empty string.
            string commandPrm = string.Empty;
            // Each item maps back to the same keyword that the process-value query and the set
            // command accept. A reply can therefore be sent back unchanged as a parameter, for
            // example PercentOfRange → "%" and PVAO → "AO".
            switch (HartService.Entity.ProccessItem)
            {
                case HartProcessItem.PV:
                    commandPrm = "PV";
                    break;
                case HartProcessItem.PVAO:
                    commandPrm = "AO";
                    break;
                case HartProcessItem.PercentOfRange:
                    commandPrm = "%";
                    break;
                case HartProcessItem.SV:
                    commandPrm = "SV";
                    break;
                case HartProcessItem.TV:
                    commandPrm = "TV";
                    break;
                case HartProcessItem.FV:
                    commandPrm = "FV";
                    break;
                case HartProcessItem.LoopCurrent:
                    commandPrm = "LoopCurrent";
                    break;

            }

            ScpiListener.Entity.WriteToOutBuffer(commandPrm);

            return true;
        }

        /// <summary>
        /// HART PV value, need set choice unit value
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryHartDeviceProcessValue(CommandInfo commandInfo)
        {
            // Only the channel check is done first, because the loop current is read from the
            // channel and needs no device connection. The connection check is added below once the
            // item is known.
            if (!IsInHartChannel(commandInfo))
            {
                return false;
            }

            HartProcessItem proccesitem = HartProcessItem.PV;
            // PV unit is the default.
            Unit unit = HartService.Entity.PVUnit;
            // A missing parameter list gives a null keyword, and the switch then sends it to the
            // default branch.
            string keyword = commandInfo.ParamInfo != null && commandInfo.ParamInfo.Length > 0 ? commandInfo.ParamInfo[0].Value : null;
            // The keyword match is case-sensitive. For example, "pv" does not match "PV" and falls
            // to the default branch.
            switch (keyword)
            {
                case "PV":
                    proccesitem = HartProcessItem.PV;
                    break;
                case "AO":
                    proccesitem = HartProcessItem.PVAO;
                    // The analog output and the loop current are always reported in mA, whatever
                    // units the device variables use.
                    unit = ElectricUnit.mA;
                    break;
                case "%":
                    proccesitem = HartProcessItem.PercentOfRange;
                    // Percent of range has no engineering unit, so a plain textual "%" unit is
                    // built just for the reply.
                    unit = new TextualUnit("%");
                    break;
                case "SV":
                    proccesitem = HartProcessItem.SV;
                    unit = HartService.Entity.SVUnit;
                    break;
                case "TV":
                    proccesitem = HartProcessItem.TV;
                    unit = HartService.Entity.TVUnit;
                    break;
                case "FV":
                    proccesitem = HartProcessItem.FV;
                    unit = HartService.Entity.FVUnit;
                    break;
                case "LoopCurrent":
                    proccesitem = HartProcessItem.LoopCurrent;
                    unit = ElectricUnit.mA;
                    break;
                // No keyword, or an unrecognised one (not an error), falls back to the currently
                // selected process item and that item's unit.
                default:
                    proccesitem = HartService.Entity.ProccessItem;
                    // This inner switch picks the unit for the stored item in the same way as the
                    // keyword cases above.
                    switch (proccesitem)
                    {
                        case HartProcessItem.PVAO:
                        case HartProcessItem.LoopCurrent:
                            unit = ElectricUnit.mA;
                            break;
                        case HartProcessItem.PV:
                            unit = HartService.Entity.PVUnit;
                            break;
                        case HartProcessItem.SV:
                            unit = HartService.Entity.SVUnit;
                            break;
                        case HartProcessItem.TV:
                            unit = HartService.Entity.TVUnit;
                            break;
                        case HartProcessItem.FV:
                            unit = HartService.Entity.FVUnit;
                            break;
                        case HartProcessItem.PercentOfRange:
                            unit = new TextualUnit("%");
                            break;
                    }
                    break;
            }

            // The loop current needs only the HART channel. Every other item is read from the
            // device, so it also needs a live connection.
            if (proccesitem == HartProcessItem.LoopCurrent)
            {
                if (!IsInHartChannel(commandInfo))
                    return false;
            }
            else
            {
                if (!HartOperationEnabled(commandInfo))
                {
                    return false;
                }
            }
            
            if (proccesitem == HartProcessItem.LoopCurrent)
            {
                // The loop current comes from the channel's own text and is not read from the
                // device, so no HART command is sent.
                ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1}", ElectricityM.Entity.HARTChannel.LoopCurrentText, unit.Name));
            }
            else
            {

                // The enum member's name is used as the device parameter name. For example,
                // HartProcessItem.SV looks up the parameter "SV".
                HARTDD.Parser.Common.Param param = HartService.Entity.HART.OnlineHartDDDevice.FindParam(proccesitem.ToString());

                // A fresh read is always sent, and the reply comes from the parameter only when
                // that read returns no error.
                HartError error = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand, null);

                if (error.IsNoError)
                {
                    // The parameter's text is parsed as a float and reformatted with the channel's
                    // digit and decimal settings. The reply is "value,unit", for example a PV read
                    // with unit name U gives "<formatted value>,U".
                    float readvalue = float.Parse(param.ToString());
                    ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1}", TextConverter.Format(readvalue, ElectricityM.Entity.HARTChannel.Digits, ElectricityM.Entity.HARTChannel.Decimals), unit.Name));
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.DeviceError, commandInfo);
                    return false;

                }
            }
            return true;
        }
        
        /// <summary>
        /// set HART device process variable
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool SetHartDeviceProcessVariable(CommandInfo commandInfo)
        {
            // Changing the selected item needs a live HART connection, just like the queries that
            // use it.
            if (!HartOperationEnabled(commandInfo))
            {
                return false;
            }

            string val = string.Empty;
            // The keyword is upper-cased before matching. The short forms "AO" and "%" are then
            // turned into the enum names "PVAO" and "PercentOfRange".
            switch (commandInfo.ParamInfo[0].Value.ToUpper())
            {
                case "PV":
                    val = "PV";
                    break;
                case "AO":
                    val = "PVAO";
                    break;
                case "%":
                    val = "PercentOfRange";
                    break;
                case "SV":
                    val = "SV";
                    break;
                case "TV":
                    val = "TV";
                    break;
                case "FV":
                    val = "FV";
                    break;
                case "LoopCurrent":
                    val = "LoopCurrent";
                    break;
                default:
                    // Any other text goes to the enum parse unchanged. Because that parse ignores
                    // case, full member names in any case, such as "loopcurrent", are also
                    // accepted.
                    val = commandInfo.ParamInfo[0].Value;
                    break;
            }
            HartProcessItem proccesitem = (HartProcessItem)Enum.Parse(typeof(HartProcessItem), val, true);

            // The second argument is passed as false. A refusal from the service is reported as an
            // execution error.
            if (!HartService.Entity.SetProccessItem(proccesitem, false))
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            return true;
        }

        /// <summary>
        /// query HART device parameter
        /// command:HARTRead "MaxPDUMasterValue"
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryHartDeviceParameters(CommandInfo commandInfo)
        {
            if (!HartOperationEnabled(commandInfo))
            {
                return false;
            }

            // The parameter name arrives in double quotes, and this strips the first and last
            // characters. For example, "LRV" (five characters with the quotes) gives Substring(1,
            // 3) = LRV.
            string commandPrm = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
            // No read command is sent here, so the reply is whatever value the parameter already
            // holds.
            HARTDD.Parser.Common.Param param = HartService.Entity.HART.OnlineHartDDDevice.FindParam(commandPrm);

            // An unknown name is not an error. The literal text "Null" is written as the reply
            // instead.
            ScpiListener.Entity.WriteToOutBuffer(param == null ? "Null" : param.ToString());
            return true;
        }
        
        /// <summary>
        /// query DD versions: count followed by each version
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryDDVersions(CommandInfo commandInfo)
        {
            // This query does not touch the HART channel or the device, so it answers even when
            // HART is not enabled.
            Dictionary<string, DDVersion> tbl = DDVersion.GetDDVersionList();

            // A null table is reported as a count of zero, with no version list after it.
            if (tbl == null)
            {
                ScpiListener.Entity.WriteToOutBuffer("0");
                return true;
            }

            StringBuilder ddListString = new StringBuilder();
            // The reply is the count followed by each version, comma-separated. For example, a
            // table with two entries gives "2,<version1>,<version2>".
            ddListString.Append(string.Format("{0}", tbl.Count));

            foreach (DDVersion ddInfo in tbl.Values)
            {
                ddListString.Append("," + ddInfo.Version);
            }

            ScpiListener.Entity.WriteToOutBuffer(ddListString.ToString());
            return true;
        }

        /// <summary>
        /// HART write operate
        /// command:HARTWrite "MaxPDUWireValue", 2560
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool SetHartDeviceParameters(CommandInfo commandInfo)
        {
            
            // Writing a parameter needs the same channel and connection checks as reading one.
            if (!HartOperationEnabled(commandInfo))
            {
                return false;
            }

            // This strips the surrounding quotes from the name, the same way the parameter query
            // does.
            string type = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
            HARTDD.Parser.Common.Param param = HartService.Entity.HART.OnlineHartDDDevice.FindParam(type);
            // An unknown name and a read-only parameter give the same "not found" error, and
            // nothing is sent to the device.
            if ((param == null) || !param.IsCanWrite)
            {
                AddMessageToErrorQueue(CustomError.HART_NotFoundParam, commandInfo);
                return false;
            }
           
            // The new value is set on the clone and sent from the clone's write command, not set
            // on the parameter that was looked up.
            HARTDD.Parser.Common.Param clonePram = param.Clone();
            string value = string.Empty;
            // A quoted value has its quotes stripped first. Any other value, such as 2560 in the
            // example above, is passed as it is.
            if (commandInfo.ParamInfo[1].Type == ParameterType.DoubleQuote)
            {
                value = commandInfo.ParamInfo[1].Value.Substring(1, commandInfo.ParamInfo[1].Value.Length - 2);
            }
            else
            {
                value = commandInfo.ParamInfo[1].Value;
            }
            // A return of zero from SetValue is treated as a rejected value, and nothing is
            // written to the device in that case.
            if (clonePram.SetValue(value) == 0)
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            
            // The clone's write command is sent together with the request data built from it. Any
            // device error is reported as a generic execution error.
            HartError error = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(clonePram.WriteCommand, clonePram.WriteCommand.GetRequestData());

            if (!error.IsNoError)
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            return true;

        }

        /// <summary>
        /// HART get HART loop Current
        /// </summary>
        /// <returns></returns>
        private static bool QueryLoopCurrent(CommandInfo commandInfo)
        {

            // The loop current comes from the HART channel's own text, so only the channel check
            // is needed and no connection is required.
            if (!IsInHartChannel(commandInfo))
            {
                return false;
            }

            // The reply is "value,unit". Here the unit part is the text of the mA unit object
            // itself, not its Name as in the process-value query.
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1}", ElectricityM.Entity.HARTChannel.LoopCurrentText, ElectricUnit.mA));
            return true;
        }

        /// <summary>
        /// HART enable?
        /// </summary>
        /// <returns></returns>
        private static bool IsInHartChannel(CommandInfo commandInfo)
        {

            // This is the first gate. When HART is turned off in the host, the function is
            // reported as not supported before the channel is looked at.
            if (!SOLVIZAHost.HARTEnable)
            {
                AddMessageToErrorQueue(CustomError.Function_Not_Support, commandInfo);
                return false;
            }

            ElectricityM electricityM = ElectricityM.Entity;

            // The current channel must be in HART mode. Otherwise the error raised is the same
            // "not initialized" error that a missing connection gives.
            if (electricityM.CurrentChannel.FunctionType != FunctionType.HART)
            {
                AddMessageToErrorQueue(CustomError.HART_NoInitialize, commandInfo);
                return false;
            }
            return true;
        }

        /// <summary>
        /// HART operate enable
        /// </summary>
        /// <returns></returns>
        private static bool HartOperationEnabled(CommandInfo commandInfo)
        {

            // These checks run in order. Channel errors come before the connection check, so only
            // one error is queued for each command.
            if (!IsInHartChannel(commandInfo))
            {
                return false;
            }

            // The connection state comes from the HART service, and it is checked only after the
            // channel is known to be in HART mode.
            if (!HartService.Entity.IsHartConnected)
            {
                AddMessageToErrorQueue(CustomError.HART_NoInitialize, commandInfo);
                return false;

            }
            return true;
        }

        #region ext easy command

        /// <summary>
        /// Q SN
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetSN(CommandInfo commandInfo)
        {
            // The channel name is matched exactly and with case. The four accepted names pick
            // clamp module A or B ("CC") or the other module type A or B ("CO").
            string Channel = commandInfo.ParamInfo[0].Value;
            string resout = string.Empty;
            // Any other channel name matches no case. The reply is then an empty string and the
            // command still returns true.
            switch (Channel)
            {
                case "Ext_CC_A":
                    if (!ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    // The reply is the serial number held in the module object. No command is sent
                    // to the module for this query.
                    resout = ExternalModules.Entity.ExtCCA.SN;
                    break;
                case "Ext_CC_B":
                    if (!ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    resout = ExternalModules.Entity.ExtCCB.SN;
                    break;
                case "Ext_CO_A":
                    if (!ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    resout = ExternalModules.Entity.ExtCOA.SN;
                    break;
                case "Ext_CO_B":
                    if (!ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    resout = ExternalModules.Entity.ExtCOB.SN;
                    break;
            }
            ScpiListener.Entity.WriteToOutBuffer(resout);
            return true;
        }

        /// <summary>
        /// SET SN
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool SetSN(CommandInfo commandInfo)
        {
            string Channel = commandInfo.ParamInfo[0].Value;
            // The new serial number is passed exactly as it arrived, including any quotes it may
            // carry.
            string sn = commandInfo.ParamInfo[1].Value;
            bool setresult = false;
            switch (Channel)
            {
                case "Ext_CC_A":
                    if (!ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    // Clamp modules are written through their clamp command set, while the "CO"
                    // modules use their general command set. The stored serial number changes only
                    // after the module accepts the write.
                    setresult = ExternalModules.Entity.ExtCCA.CClampCommands.SetSerialNumber(sn);
                    if (setresult)
                        ExternalModules.Entity.ExtCCA.SN = sn;
                    break;
                case "Ext_CC_B":
                    if (!ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    setresult = ExternalModules.Entity.ExtCCB.CClampCommands.SetSerialNumber(sn);
                    if (setresult)
                        ExternalModules.Entity.ExtCCB.SN = sn;
                    break;
                case "Ext_CO_A":
                    if (!ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    setresult = ExternalModules.Entity.ExtCOA.Commands.SetSerialNumber(sn);
                    if (setresult)
                        ExternalModules.Entity.ExtCOA.SN = sn;
                    break;
                case "Ext_CO_B":
                    if (!ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    setresult = ExternalModules.Entity.ExtCOB.Commands.SetSerialNumber(sn);
                    if (setresult)
                        ExternalModules.Entity.ExtCOB.SN = sn;
                    break;
            }
            // This also catches a channel name that matched no case, because the result then stays
            // false and is reported as a failed operation.
            if (!setresult)
            {
                AddMessageToErrorQueue(ExecutionError.FailedBuiltInOperation, commandInfo);
                return false;
            }
            return true;

        }

        /// <summary>
        /// is online
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetExtOnlingStatus(CommandInfo commandInfo)
        {
            // The reply is "onlineA,typeA,onlineB,typeB" with flags 1 or 0. An offline slot
            // reports the Unknown function type instead of its last known type.
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2},{3}",
                ExternalModules.Entity.ExtA_Online ? "1" : "0",
                ExternalModules.Entity.ExtA_Online ? ExternalModules.Entity.ExtA_Online_Type.ToString() : FunctionType.Unknown.ToString(),
                ExternalModules.Entity.ExtB_Online ? "1" : "0",
                ExternalModules.Entity.ExtB_Online ? ExternalModules.Entity.ExtB_Online_Type.ToString() : FunctionType.Unknown.ToString()
                ));
            return true;
        }

        /// <summary>
        /// Get Module
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetModule(CommandInfo commandInfo)
        {
            // The channel names are the same four as in the serial number commands. An unknown
            // name gives an empty reply and a return of true.
            string Channel = commandInfo.ParamInfo[0].Value;
            string resout = string.Empty;
            switch (Channel)
            {
                case "Ext_CC_A":
                    if (!ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    // The device type comes from the module object's stored value, without sending
                    // a request to the module.
                    resout = ExternalModules.Entity.ExtCCA.DeviceType;
                    break;
                case "Ext_CC_B":
                    if (!ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    resout = ExternalModules.Entity.ExtCCB.DeviceType;
                    break;
                case "Ext_CO_A":
                    if (!ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    resout = ExternalModules.Entity.ExtCOA.DeviceType;
                    break;
                case "Ext_CO_B":
                    if (!ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    resout = ExternalModules.Entity.ExtCOB.DeviceType;
                    break;
            }
            ScpiListener.Entity.WriteToOutBuffer(resout);
            return true;
        }

        /// <summary>
        /// Set Module
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool SetModule(CommandInfo commandInfo)
        {
            string Channel = commandInfo.ParamInfo[0].Value;
            // The new device type is passed to the module exactly as it arrived in the second
            // parameter.
            string para = commandInfo.ParamInfo[1].Value;
            bool setresult = false;
            switch (Channel)
            {
                case "Ext_CC_A":
                    if (!ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    // The stored device type is updated only after the module reports success, so
                    // the module object and the hardware stay in step.
                    setresult = ExternalModules.Entity.ExtCCA.CClampCommands.SetDeviceType(para);
                    if (setresult)
                        ExternalModules.Entity.ExtCCA.DeviceType = para;
                    break;
                case "Ext_CC_B":
                    if (!ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    setresult = ExternalModules.Entity.ExtCCB.CClampCommands.SetDeviceType(para);
                    if (setresult)
                        ExternalModules.Entity.ExtCCB.DeviceType = para;
                    break;
                case "Ext_CO_A":
                    if (!ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    setresult = ExternalModules.Entity.ExtCOA.Commands.SetDeviceType(para);
                    if (setresult)
                        ExternalModules.Entity.ExtCOA.DeviceType = para;
                    break;
                case "Ext_CO_B":
                    if (!ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    setresult = ExternalModules.Entity.ExtCOB.Commands.SetDeviceType(para);
                    if (setresult)
                        ExternalModules.Entity.ExtCOB.DeviceType = para;
                    break;
            }
            // A refused write and an unknown channel name both end here with a failed-operation
            // error.
            if (!setresult)
            {
                AddMessageToErrorQueue(ExecutionError.FailedBuiltInOperation, commandInfo);
                return false;
            }
            return true;

        }

        #endregion
    }
}
