/*
 * Sends requests to the ElectricS module as CPPI V2 telegrams through the dispatcher and reports
 * whether the reply carried an OK status. Each method packs its arguments into a byte payload,
 * mostly with IBitConverter, and executes it against the module address. Read commands then decode
 * the reply block into out values. After success, SetSourceItem, StartSlope and SetSlopeState can
 * reset the ES auto-sleep through PowerManager. Calibration and linear-correction calls pass an
 * iCppiV2Policy of 1000 or 2000 to Execute, while the other calls use the dispatcher's default.
 */
using System;
using System.Text;
using System.Collections.Generic;
using XmasCE.Comm.Dispatcher;
using XmasCE.Protocols.Cppi;
using XmasCE.Conversion;
using SOLVIZA.Module.Functions;
using XmasCE.Application.Core;
using System.Linq;
using SOLVIZA.Module.Output;
using SOLVIZA.Module.Common;
using XmasCE.Comm.Core;
using SOLVIZA.Core.Power;
using System.IO.Ports;
using XmasCE.IO.Log;

namespace SOLVIZA.Module.ElectricS
{
    public class ESCommands : Base.CppiCommands_V2
    {
        /// <summary>
        /// The module id is fixed to ElectricS; only the bus address varies between instances.
        /// </summary>
        public ESCommands(iSerialCommClient serialCommClient, byte address) : base(serialCommClient, (ushort)ModuleID.ElectricS, address) { }

        /// <summary>
        /// Payload order is the enable flag byte, the diagnosis flag byte, then the millisecond
        /// interval.
        /// </summary>
        public bool SetAutoUpload(bool enable, bool diagnosis, int millSeconds)
        {
            var request = new List<byte>();
            request.Add((byte)(enable ? 1 : 0));
            request.Add((byte)(diagnosis ? 1 : 0));
            request.AddRange(IBitConverter.GetBytes(millSeconds, false));

            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.SetAutoUpload, request.ToArray())) as iCppiV2Telegram;

            if (iCppiV2Telegram.IsStatusOk(response))
                return true;
            else return false;
        }

        public bool SetSourceItem(byte item, byte type, float target, float pulseAmplitude, float pulseFrequency, float dutyCycle)
        {
            var request = new List<byte>();
            request.Add(item);
            request.Add(type);
            request.AddRange(IBitConverter.GetBytes(target, false));
            request.AddRange(IBitConverter.GetBytes(pulseAmplitude, false));
            // The third float is the duty cycle when item is 3 and the pulse frequency for every
            // other item.
            request.AddRange(IBitConverter.GetBytes(item == 3 ? dutyCycle : pulseFrequency, false));

            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.SetSourceItem, request.ToArray())) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                // On success, a zero target while the current channel's output manager is in
                // Source mode resets auto-sleep with true; any other accepted setting resets it
                // with false. This needs ElectricityS.Entity.CurrentChannel and its
                // OutputManagerEntity to be set.
                if (TextConverter.IsEqual(target, 0f) && ElectricityS.Entity.CurrentChannel.OutputManagerEntity.Type == OutputType.Source)
                    PowerManager.ResetESAutoSleep(true);
                else PowerManager.ResetESAutoSleep(false);

                return true;
            }
            else return false;
        }

        /// <summary>
        /// Uses the same command id as SetSlopeState. Its payload is a leading 0 byte and then, in
        /// fixed order: cycle time, upper and lower (each converted to float), lower dwell, rise,
        /// upper dwell and fall time.
        /// </summary>
        public bool StartSlope(SlopeConfig config)
        {
            var requestBytes = new List<byte>();
            requestBytes.Add(0);
            requestBytes.AddRange(IBitConverter.GetBytes(config.CycleTime, false));
            requestBytes.AddRange(IBitConverter.GetBytes(NumericConverter.ConvertToFloat(config.Upper), false));
            requestBytes.AddRange(IBitConverter.GetBytes(NumericConverter.ConvertToFloat(config.Lower), false));
            requestBytes.AddRange(IBitConverter.GetBytes(config.LowerDwellTime, false));
            requestBytes.AddRange(IBitConverter.GetBytes(config.RiseTime, false));
            requestBytes.AddRange(IBitConverter.GetBytes(config.UpperDwellTime, false));
            requestBytes.AddRange(IBitConverter.GetBytes(config.FallTime, false));

            var telegram = new iCppiV2Telegram(Address, (ushort)CmdId.SetSlopeState, requestBytes.ToArray());
            var response = (Dispatcher.Execute(telegram) as iCppiV2Telegram);

            if (iCppiV2Telegram.IsStatusOk(response))
            {
                PowerManager.ResetESAutoSleep(false);
                return true;
            }
            else return false;
        }

        public bool SetSlopeState(byte state)
        {
            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.SetSlopeState, new byte[] { state })) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                // Only state 3 resets auto-sleep, with true. Other accepted states leave
                // auto-sleep as it was.
                if (state == 3)
                    PowerManager.ResetESAutoSleep(true);
                return true;
            }
            else return false;
        }

        public bool SetPulseOutPutState(byte state)
        {
            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.SetPulseOutPut, new byte[] { state })) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Any exception from the exchange or the parsing is logged and turned into false. A reply
        /// with a failed status also returns false, leaving liveData as a fresh LiveData.
        /// </summary>
        public bool GetLiveData(bool diagnosis, out LiveData liveData)
        {
            liveData = new LiveData();
            try
            {
                var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.GetLiveData, new byte[] { (byte)(diagnosis ? 1 : 0) })) as iCppiV2Telegram;
                if (iCppiV2Telegram.IsStatusOk(response))
                    return LiveData.Parse(response.Block, out liveData);
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(GetType(), "GetLiveData: " + ex.Message + ex.StackTrace);
            }
            return false;
        }

        public bool EnableDiagnosisMode(bool enable)
        {
            var request = enable ? (byte)1 : (byte)0;
            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.EnableDiagnosticMode, new byte[] { request })) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                return true;
            }
            else return false;
        }

        #region Calibration Methods

        /// <summary>
        /// Writes DataType into the caller's CalibrationData before sending, so the object passed
        /// in is changed. The role picks both that type tag and whether the user or the factory
        /// command is sent.
        /// </summary>
        public bool SetCalibrationData(CalibrationRole role, CalibrationData data)
        {
            data.DataType = (byte)(role == CalibrationRole.User ? DataType.User : DataType.Factory);
            ushort cmd = (ushort)(role == CalibrationRole.User ? CmdId.SetUserCalibration : CmdId.SetFactoryCalibration);

            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, cmd, CalibrationData.ConvertToTelegram(data)),
                new iCppiV2Policy(1000)) as iCppiV2Telegram;

            if (iCppiV2Telegram.IsStatusOk(response))
                return true;
            else return false;
        }

        /// <summary>
        /// Sends the clear command for one item, user or factory by role. ClearCalibrationData
        /// builds on it.
        /// </summary>
        public bool RestoreCalibrationData(CalibrationRole role, byte itemID)
        {
            ushort cmd = (ushort)(role == CalibrationRole.User ? CmdId.ClearUserCalibration : CmdId.ClearFactoryCalibration);

            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, cmd, new byte[] { itemID }), new iCppiV2Policy(1000)) as iCppiV2Telegram;

            if (iCppiV2Telegram.IsStatusOk(response))
                return true;
            else return false;
        }

        public bool GetCalibrationData(CalibrationRole role, byte itemID, out CalibrationData data)
        {
            data = null;

            // Both roles decode the reply with ConvertToData; only the command id differs.
            ushort cmd = (ushort)(role == CalibrationRole.User ? CmdId.GetUserCalib : CmdId.GetFactoryCalib);

            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, cmd, new byte[] { itemID }), new iCppiV2Policy(2000)) as iCppiV2Telegram;

            if (iCppiV2Telegram.IsStatusOk(response))
            {
                data = CalibrationData.ConvertToData(response.Block);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// The factory role clears only factory data. The user role clears user data and, only if
        /// that succeeds, factory data for the same item, and returns the result of that second
        /// clear.
        /// </summary>
        public bool ClearCalibrationData(CalibrationRole role, byte itemID)
        {
            if (role == CalibrationRole.Factory)
            {
                return RestoreCalibrationData(role, itemID);
            }
            else
            {
                if (RestoreCalibrationData(role, itemID))
                {
                    return RestoreCalibrationData(CalibrationRole.Factory, itemID);
                }
            }
            return false;
        }
        #endregion

        #region Linear Correct

        /// <summary>
        /// Linear correction has no role. The reply is decoded with ConvertToLinearCorrectData
        /// rather than ConvertToData.
        /// </summary>
        public bool GetLinearCorrectData(byte itemID, out CalibrationData data)
        {
            data = null;

            ushort cmd = (ushort)(CmdId.GetLinearCorrectCalibration);

            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, cmd, new byte[] { itemID }), new iCppiV2Policy(2000)) as iCppiV2Telegram;

            if (iCppiV2Telegram.IsStatusOk(response))
            {
                data = CalibrationData.ConvertToLinearCorrectData(response.Block);
                return true;
            }
            else return false;
        }

        public bool SetLinearCorrectData(CalibrationData data)
        {
            ushort cmd = (ushort)(CmdId.SetLinearCorrectCalibration);

            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, cmd, CalibrationData.ConvertToLinearCorrectTelegram(data)),
                new iCppiV2Policy(1000)) as iCppiV2Telegram;

            if (iCppiV2Telegram.IsStatusOk(response))
                return true;
            else return false;
        }

        public bool RestoreLinearCorrectData(byte itemID)
        {
            ushort cmd = (ushort)(CmdId.ClearLinearCalibration);

            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, cmd, new byte[] { itemID }), new iCppiV2Policy(1000)) as iCppiV2Telegram;

            if (iCppiV2Telegram.IsStatusOk(response))
                return true;
            else return false;
        }

        #endregion

        public bool SetMCUSleep(bool enable)
        {
            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.SetMcuSleep, new byte[] { (byte)(enable ? 1 : 0) })) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                return true;
            }
            else return false;
        }

        public bool GetMCUSleep(out bool enable)
        {
            enable = false;
            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.GetMcuSleepState)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                // The flag is the first reply byte; only the value 1 counts as enabled.
                enable = response.Block[0] == 1;
                return true;
            }
            else return false;
        }

        public bool SetBaudrate(uint baudrate, StopBits stopBits)
        {
            // Only one or two stop bits can be sent, as byte 1 or 2 after the baud rate. None and
            // OnePointFive are refused before anything is sent.
            if (stopBits == StopBits.None || stopBits == StopBits.OnePointFive)
                return false;

            var requestBytes = new List<byte>();
            requestBytes.AddRange(IBitConverter.GetBytes(baudrate, false));
            requestBytes.Add(stopBits == StopBits.One ? (byte)1 : (byte)2);
            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.SetBaudrate, requestBytes.ToArray())) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                return true;
            }
            else return false;
        }

        public bool SetBoardTypeNormal()
        {
            // Always sends the single byte 1.
            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.SetBoardTyupeNormal, new byte[] { 1 })) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                return true;
            }
            else return false;
        }

        public bool Update()
        {
            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.Update)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                return true;
            }
            else return false;
        }

        public string GetLoaderInfo()
        {
            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.GetLoaderInfo)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                // The whole reply block is read as ASCII text. A failed status gives an empty
                // string, not null.
                return Encoding.ASCII.GetString(response.Block, 0, response.Block.Length);
            }
            else return string.Empty;
        }

        public bool SetDACode(uint da)
        {
            // Built with the framework BitConverter and reversed on little-endian hosts, so the
            // four bytes go out most significant first. For example, 0x00001234 is sent as 00 00
            // 12 34.
            byte[] returnByte = BitConverter.GetBytes(da);
            if (BitConverter.IsLittleEndian)
            {
                returnByte = returnByte.Reverse().ToArray();
            }

            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.SetDACode, returnByte)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                return true;
            }
            else return false;
        }

        public bool ClockEnable(bool enable)
        {
            // One byte: 1 enables the clock and 0 disables it.
            var response = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)CmdId.ElectricityS_ClockEnable, new byte[] { (byte)(enable ? 1 : 0) })) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                return true;
            }
            else return false;
        }
    }
}
