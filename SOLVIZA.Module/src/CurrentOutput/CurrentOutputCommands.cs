/*
 * Sends commands to a current-output module over CPPI V2, one method per command. Each method
 * builds a byte block and wraps it in an iCppiV2Telegram carrying this module's Address and a
 * CommandName code. It runs the telegram through the inherited Dispatcher and reports success only
 * when IsStatusOk accepts the reply. Some accepted commands also tell PowerManager whether auto
 * sleep may resume: a zero source target or slope state 0x03 passes true, and a nonzero target or
 * a slope start passes false. Calibration reads, writes and restores pass their own iCppiV2Policy,
 * and the other commands use the dispatcher default.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using SOLVIZA.Core.Power;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using XmasCE.Application.Core;
using XmasCE.Comm;
using XmasCE.Comm.Core;
using XmasCE.Comm.Dispatcher;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using XmasCE.Protocols.Cppi;

namespace SOLVIZA.Module.CurrentOutput
{
    public class CurrentOutputCommands : CppiCommands_V2
    {
        public CurrentOutputCommands(iSerialCommClient serialCommClient, byte address)
            : base(serialCommClient, (ushort)CommandMode.SysCalParamMode, address)
        { }

        /// <summary>
        /// The block is 6 bytes: enable and original as 1 or 0, then the interval as a 4-byte int
        /// from IBitConverter.
        /// </summary>
        public bool SetAutoUpload(bool enable, bool original, int millSeconds)
        {
            var block = new List<byte>();
            block.Add((byte)(enable ? 1 : 0));
            block.Add((byte)(original ? 1 : 0));
            block.AddRange(IBitConverter.GetBytes(millSeconds, false));

            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)CommandName.SetAutoUpload, block.ToArray())) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
                return true;
            return false;
        }

        /// <summary>
        /// The block is item, type, then target as a 4-byte float. After an accepted reply, a
        /// target that TextConverter.IsEqual finds equal to 0 passes true to ResetESAutoSleep and
        /// any other target passes false. A rejected reply leaves PowerManager untouched.
        /// </summary>
        public bool SetSourceItem(byte item, byte type, float target)
        {
            var block = new List<byte>();
            block.Add(item);
            block.Add(type);
            block.AddRange(IBitConverter.GetBytes(target, false));

            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)CommandName.SetSourceValue, block.ToArray())) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                if (TextConverter.IsEqual(target, 0f))
                    PowerManager.ResetESAutoSleep(true);
                else
                    PowerManager.ResetESAutoSleep(false);

                return true;
            }
            return false;
        }

        public bool StartSlope(SlopeConfig config)
        {
            var block = new List<byte>();
            // This leading 0x00 sits at the position where SetSlopeState, which uses the same
            // command name, puts its one-byte state.
            block.Add(0x00);
            block.AddRange(IBitConverter.GetBytes(config.CycleTime, false));
            // Upper and Lower go through NumericConverter.ConvertToFloat, so they are always sent
            // as 4-byte floats.
            block.AddRange(IBitConverter.GetBytes(NumericConverter.ConvertToFloat(config.Upper), false));
            block.AddRange(IBitConverter.GetBytes(NumericConverter.ConvertToFloat(config.Lower), false));
            block.AddRange(IBitConverter.GetBytes(config.LowerDwellTime, false));
            block.AddRange(IBitConverter.GetBytes(config.RiseTime, false));
            block.AddRange(IBitConverter.GetBytes(config.UpperDwellTime, false));
            block.AddRange(IBitConverter.GetBytes(config.FallTime, false));

            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)CommandName.StartSlopeMode, block.ToArray())) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                PowerManager.ResetESAutoSleep(false);
                return true;
            }
            return false;
        }

        public bool SetSlopeState(byte state)
        {
            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)CommandName.StartSlopeMode, new byte[] { state })) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                // Only state 0x03 re-enables auto sleep; other accepted states leave PowerManager
                // unchanged.
                if (state == 0x03)
                    PowerManager.ResetESAutoSleep(true);
                return true;
            }
            return false;
        }

        public bool GetLiveData(bool diagnosis, out CurrentOutPutLiveData liveData)
        {
            // The request is one byte, 1 to ask for diagnosis data and 0 otherwise. The return
            // value is whatever CurrentOutPutLiveData.Parse makes of the reply block.
            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)CommandName.GetProcessValue, new byte[] { (byte)(diagnosis ? 1 : 0) })) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
                return CurrentOutPutLiveData.Parse(response.Block, out liveData);
            liveData = default(CurrentOutPutLiveData);
            return false;
        }

        public bool SetCalibrationData(CalibrationRole role, CalibrationData data)
        {
            // DataType is written into the caller's object before sending, 0x55 for the factory
            // role and 0x46 for the user role, so the object keeps that value after the call.
            data.DataType = role == CalibrationRole.Factory ? (byte)0x55 : (byte)0x46;
            ushort name = (ushort)(role == CalibrationRole.Factory ? CommandName.FactorySetCalData : CommandName.UserSetCalData);
            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, name, CalibrationData.ConvertToTelegram(data)), new iCppiV2Policy(1000)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
                return true;
            return false;
        }

        public bool RestoreCalibrationData(CalibrationRole role, byte itemID)
        {
            ushort name = (ushort)(role == CalibrationRole.Factory ? CommandName.FactoryRestoreCalData : CommandName.UserRestoreCalData);
            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, name, new byte[] { itemID }), new iCppiV2Policy(1000)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
                return true;
            return false;
        }

        public bool GetCalibrationData(CalibrationRole role, byte itemID, out CalibrationData data)
        {
            data = null;
            ushort name = (ushort)(role == CalibrationRole.Factory ? CommandName.FactoryGetCalData : CommandName.UserGetCalData);
            // Reading passes a policy built with 2000, where set and restore pass 1000.
            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, name, new byte[] { itemID }),new iCppiV2Policy(2000)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                data = CalibrationData.ConvertToData(response.Block);
                return true;
            }
            return false;
        }

        public bool ClearCalibrationData(CalibrationRole role, byte itemID)
        {
            // The factory role restores factory data only. The user role restores user data first
            // and, only if that succeeds, restores factory data too. The result is that of the
            // last restore attempted.
            if (role == CalibrationRole.Factory)
                return RestoreCalibrationData(role, itemID);
            else
            {
                if (RestoreCalibrationData(role, itemID))
                    return RestoreCalibrationData(CalibrationRole.Factory, itemID);
                return false;
            }
        }

        public bool EnableDiagnosisMode(bool enable)
        {
            byte mode = enable ? (byte)1 : (byte)0;
            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)CommandName.EnableDiagnosisMode, new byte[] { mode })) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                return true;
            }
            return false;
        }

        public bool SetMCUSleep(bool enable)
        {
            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)CommandName.SetMCUSleepMode,new byte[]{ enable? (byte)1: (byte)0})) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                return true;
            }
            return false;
        }

        public bool GetMCUSleep(out bool enable)
        {
            enable = false;
            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)CommandName.GetMCUSleepMode)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                // A first reply byte of 1 means enabled, and any other value reads as disabled.
                enable = response.Block[0] == (byte)1;
                return true;
            }
            return false;
        }

        public bool SetBaudrate(int baudrate, StopBits stopBits)
        {
            // Only One and Two can be encoded, as 1 or 2 in the byte after the 4-byte baud rate.
            // None and OnePointFive return false without sending anything.
            if (stopBits == StopBits.None || stopBits == StopBits.OnePointFive)
                return false;

            var block = new List<byte>();
            block.AddRange(IBitConverter.GetBytes(baudrate, false));
            block.Add(stopBits == StopBits.One ? (byte)1 : (byte)2);
            var command = new iCppiV2Telegram(this.Address, (ushort)CommandName.SetBaudrate, block.ToArray());

            var response = Dispatcher.Execute(command) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                return true;
            }
            return false;
        }

        public bool Update()
        {
            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)CommandName.Update)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
                return true;
            return false;
        }

        public string GetLoaderInfo()
        {
            var response = Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)CommandName.GetLoaderInfo)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(response))
            {
                // The whole reply block is decoded as ASCII. A rejected reply yields an empty
                // string, not null.
                return System.Text.Encoding.ASCII.GetString(response.Block, 0, response.Block.Length);
            }
            return string.Empty;
        }
    }
}
