using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using XmasCE.Comm.Core;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using XmasCE.Protocols.Cppi;

namespace SOLVIZA.Module.ElectricM
{
    /// <summary>
    /// The Cppi V2 command codes of the measure board, numbered as the other boards' commands.
    /// </summary>
    public enum EMCmdId : ushort
    {
        SetAutoUpload = 30,
        GetLiveData = 31,
        SetMeasureItem = 50,
        Zero = 51,
        Set24VState = 52,
        Get24VState = 53,
        SetUserCalibration = 71,
        SetFactoryCalibration = 72,
        GetUserCalib = 78,
        GetFactoryCalib = 79,
        ClearUserCalibration = 81,
        ClearFactoryCalibration = 82,
        SetBaudrate = 120,
        GetLoaderInfo = 240
    }

    /// <summary>
    /// Commands of the measure board on COM1. Each returns true only when the reply status is OK.
    /// The live data the board uploads on its own come under GetLiveData.
    /// </summary>
    public class EMCommands : Base.CppiCommands_V2
    {
        public EMCommands(iSerialCommClient serialCommClient, byte address) : base(serialCommClient, (ushort)EMCmdId.GetLiveData, address) { }

        bool Execute(EMCmdId cmd, byte[] request, out iCppiV2Telegram response, int timeout = 0)
        {
            var telegram = new iCppiV2Telegram(Address, (ushort)cmd, request);
            response = (timeout > 0 ? Dispatcher.Execute(telegram, new iCppiV2Policy(timeout)) : Dispatcher.Execute(telegram)) as iCppiV2Telegram;
            return iCppiV2Telegram.IsStatusOk(response);
        }

        bool Execute(EMCmdId cmd, params byte[] request)
        {
            iCppiV2Telegram response;
            return Execute(cmd, request, out response);
        }

        /// <summary>
        /// Payload: enable, diagnosis, original (raw readings) flags, then the 4-byte interval.
        /// </summary>
        public bool SetAutoUpload(bool enable, bool diagnosis, bool original, int millSeconds)
        {
            var request = new List<byte> { (byte)(enable ? 1 : 0), (byte)(diagnosis ? 1 : 0), (byte)(original ? 1 : 0) };
            request.AddRange(IBitConverter.GetBytes(millSeconds, false));
            return Execute(EMCmdId.SetAutoUpload, request.ToArray());
        }

        public bool GetLiveData(bool original, bool diagnosis, out LiveData liveData)
        {
            liveData = new LiveData();
            try
            {
                iCppiV2Telegram response;
                if (Execute(EMCmdId.GetLiveData, new byte[] { (byte)(original ? 1 : 0), (byte)(diagnosis ? 1 : 0) }, out response))
                    return LiveData.Parse(response.Block, out liveData);
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(GetType(), "GetLiveData: " + ex.Message + ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Payload: the item, the pulse edge (1 rising) and the loop power flag.
        /// </summary>
        public bool SetMeasureItem(byte item, bool risingEdge, bool withLoopPower)
        {
            return Execute(EMCmdId.SetMeasureItem, item, (byte)(risingEdge ? 1 : 0), (byte)(withLoopPower ? 1 : 0));
        }

        /// <summary>
        /// Zeroes the current item; cancel takes the zero back.
        /// </summary>
        public bool Zero(bool cancel)
        {
            return Execute(EMCmdId.Zero, (byte)(cancel ? 1 : 0));
        }

        public bool Set24VState(bool enable)
        {
            return Execute(EMCmdId.Set24VState, (byte)(enable ? 1 : 0));
        }

        public bool Get24VState(out bool enable)
        {
            enable = false;
            iCppiV2Telegram response;
            if (!Execute(EMCmdId.Get24VState, null, out response) || response.Length < 1)
                return false;
            enable = response.Block[0] == 1;
            return true;
        }

        public bool GetFirmwareVersion(ref iVersion version)
        {
            iVersion v;
            if (!GetFirmwareVersion(out v))
                return false;
            version = v;
            return true;
        }

        public bool GetHardwareVersion(ref iVersion version)
        {
            iVersion v;
            if (!GetHardwareVersion(out v))
                return false;
            version = v;
            return true;
        }

        public bool GetSerialNumber(ref string sn)
        {
            string s;
            if (!GetSerialNumber(out s))
                return false;
            sn = s;
            return true;
        }

        /// <summary>
        /// The firmware takes one or two stop bits, sent as 1 or 2 after the 4-byte baud rate.
        /// </summary>
        public bool SetBaudrate(uint baudrate, StopBits stopBits)
        {
            if (stopBits == StopBits.None || stopBits == StopBits.OnePointFive)
                return false;
            var request = new List<byte>(IBitConverter.GetBytes(baudrate, false));
            request.Add(stopBits == StopBits.One ? (byte)1 : (byte)2);
            return Execute(EMCmdId.SetBaudrate, request.ToArray());
        }

        #region Calibration

        public bool SetCalibrationData(CalibrationRole role, CalibrationData data)
        {
            data.DataType = (byte)(role == CalibrationRole.User ? 1 : 0);
            iCppiV2Telegram response;
            return Execute(role == CalibrationRole.User ? EMCmdId.SetUserCalibration : EMCmdId.SetFactoryCalibration,
                CalibrationData.ConvertToTelegram(data), out response, 1000);
        }

        public bool GetCalibrationData(CalibrationRole role, byte itemID, out CalibrationData data)
        {
            data = null;
            iCppiV2Telegram response;
            if (!Execute(role == CalibrationRole.User ? EMCmdId.GetUserCalib : EMCmdId.GetFactoryCalib, new byte[] { itemID }, out response, 2000))
                return false;
            data = CalibrationData.ConvertToData(response.Block);
            return true;
        }

        public bool RestoreCalibrationData(CalibrationRole role, byte itemID)
        {
            iCppiV2Telegram response;
            return Execute(role == CalibrationRole.User ? EMCmdId.ClearUserCalibration : EMCmdId.ClearFactoryCalibration,
                new byte[] { itemID }, out response, 1000);
        }

        /// <summary>
        /// Clearing the user data clears the factory data of the item too, as on the source board.
        /// </summary>
        public bool ClearCalibrationData(CalibrationRole role, byte itemID)
        {
            if (role == CalibrationRole.Factory)
                return RestoreCalibrationData(role, itemID);
            return RestoreCalibrationData(role, itemID) && RestoreCalibrationData(CalibrationRole.Factory, itemID);
        }

        #endregion

        /// <summary>
        /// The loader's text; empty when the board does not answer.
        /// </summary>
        public string GetLoaderInfo()
        {
            iCppiV2Telegram response;
            if (Execute(EMCmdId.GetLoaderInfo, null, out response))
                return Encoding.ASCII.GetString(response.Block, 0, response.Block.Length);
            return string.Empty;
        }
    }
}
