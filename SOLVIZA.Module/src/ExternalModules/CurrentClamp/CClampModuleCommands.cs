/*
 * Sends numbered commands to a current clamp module at one bus address and turns each reply into a
 * bool or a parsed value. Every method builds a small payload, wraps it in an iCppiV2Telegram with
 * the module address and a command code, and runs it synchronously through the base class
 * Dispatcher. A reply counts as success only when iCppiV2Telegram.IsStatusOk accepts it; otherwise
 * the method returns false, null, default or an empty string without throwing. Calibration and
 * linear-correction commands pass an extra iCppiV2Policy built with 1000 or 2000, and the other
 * commands use the dispatcher's plain call.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using XmasCE.Comm.Core;
using XmasCE.Comm.Dispatcher;
using XmasCE.Conversion;
using XmasCE.Protocols.Cppi;
using XmasCE.IO.Log;
using SOLVIZA.Module.CurrentClamp;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ExternalModules.CurrentClamp
{
     public class CClampModuleCommands : CppiCommands_V2
     {
         iSerialCommClient Client = null;

         /// <summary>
         /// The base class receives the client, the clamp's live-data command code from Define and
         /// the module address used by every telegram here.
         /// </summary>
         public CClampModuleCommands(iSerialCommClient serialCommClient, byte address)
             :base(serialCommClient, SOLVIZA.Module.Common.Define.CLAMP_CUSTOM_COMMAND_LIST.GetLiveData, address)
         {
             this.Client = serialCommClient;
         }
         /// <summary>
         /// Block order is enable, diagnosis, original, then the interval, which differs from the
         /// parameter order: enable true, original false, diagnosis true gives 01 01 00 followed by
         /// the four bytes of millSeconds. The interval uses the same IBitConverter encoding as the
         /// baud rate in SetBaudrate.
         /// </summary>
         public bool SetAutoUpload(bool enable, bool original, bool diagnosis, int millSeconds)
         {
             List<byte> blockList = new List<byte>();

             blockList.Add(enable ? (byte)0x01 : (byte)0x00);
             blockList.Add(diagnosis ? (byte)0x01 : (byte)0x00);
             blockList.Add(original ? (byte)0x01 : (byte)0x00);

             blockList.AddRange(IBitConverter.GetBytes(millSeconds, false));

             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)30, blockList.ToArray())) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response)) return true; else return false;
         }

         public bool SetRange(byte rangeId)
         {
             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)40,
                 new byte[] { rangeId })) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response))
             {
                 return true;
             }

             return false;
         }

         /// <summary>
         /// The option byte passes the diagnosis flag through base.SetBit with bit 0 and the
         /// original flag with bit 1, and is sent with the same live-data command code given to the
         /// base constructor. A reply with good status is decoded by CClampLiveData.Parse, whose
         /// result is returned; a bad status returns false with a default liveData.
         /// </summary>
         public bool GetLiveData(bool diagnosis, bool original, out CClampLiveData liveData)
         {
             byte option = (byte)0;

             if (diagnosis) base.SetBit(ref option, 0);
             if (original) base.SetBit(ref option, 1);

             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, SOLVIZA.Module.Common.Define.CLAMP_CUSTOM_COMMAND_LIST.GetLiveData
                 , new byte[] { option })) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response)) return CClampLiveData.Parse(response.Block, out liveData);
             else
             {
                 liveData = default(CClampLiveData);

                 return false;
             }
         }

         /// <summary>
         /// The payload is inverted relative to the parameter: 0x01 starts zeroing and 0x00 cancels
         /// it, sent with command 43.
         /// </summary>
         public bool Zero(bool cancel)
         {
             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)43,
                 new byte[] { (byte)(cancel ? 0x00 : 0x01) })) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response))
             {
                 return true;
             }

             return false;
         }

         public bool EnableDiagnosisMode(bool enable)
         {
             byte data = enable ? (byte)0x01 : (byte)0x00;

             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)60,
                 new byte[] { data })) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response))
             {
                 return true;
             }

             return false;
         }

         /// <summary>
         /// Writes into the caller's data object before sending: DataType becomes 85 for Master or
         /// 70 for Slave, and the command is 72 for Master or 71 for Slave, so the caller sees the
         /// changed DataType afterward.
         /// </summary>
         public bool SetCalibrationData(CalibrationRole role, CalibrationData data)
         {
             data.DataType = (byte)(role == CalibrationRole.Master ? 85 : 70);

             ushort commandCode = (ushort)(role == CalibrationRole.Master ? 72 : 71);

             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, commandCode, CalibrationData.ConvertToTelegram(data)), new iCppiV2Policy(1000)) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response)) return true; else return false;

         }

         /// <summary>
         /// Command 79 targets the Master copy and 78 the Slave copy of the calibration item.
         /// </summary>
         public bool RestoreCalibrationData(CalibrationRole role, byte itemID)
         {
             ushort commandCode = (ushort)(role == CalibrationRole.Master ? 79 : 78);

             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, commandCode, new byte[] { itemID }), new iCppiV2Policy(1000)) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response)) return true; else return false;
         }

         /// <summary>
         /// 清除校正数据：slave时发送，master、slave都需要复位
         /// </summary>
         public bool ClearCalibrationData(CalibrationRole role, byte itemID)
         {
             // Master needs a single restore, so its result is returned directly.
             if (role == CalibrationRole.Master) // master
             {
                 return this.RestoreCalibrationData(role, itemID);
             }
             else // slave
             {
                 // master和slave同时复位
                 if (this.RestoreCalibrationData(role, itemID))
                 {
                     // Reached only after the Slave restore succeeds; a failed Slave restore skips
                     // the Master restore and falls through to return false, so the result is true
                     // only when both restores succeed.
                     return this.RestoreCalibrationData(CalibrationRole.Master, itemID);
                 }
             }

             return false;
         }

         /// <summary>
         /// data stays null unless the status is good; command 82 reads the Master copy and 81 the
         /// Slave copy.
         /// </summary>
         public bool GetCalibrationData(CalibrationRole role, byte itemID, out CalibrationData data)
         {
             data = null;
             ushort commandCode = (ushort)(role == CalibrationRole.Master ? 82 : 81);

             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, commandCode, new byte[] { itemID }), new iCppiV2Policy(1000)) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response))
             {
                 data = CalibrationData.ConvertToData(response.Block);

                 return true;
             }

             return false;
         }

         /// <summary>
         /// Same request shape as GetCalibrationData but with command 83, a policy built with 2000
         /// and the linear-correction decoder for the reply.
         /// </summary>
         public bool GetLinearCorrectData(byte itemID, out CalibrationData data)
         {
             data = null;
             ushort commandCode = (ushort)83;

             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, commandCode, new byte[] { itemID }), new iCppiV2Policy(2000)) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response))
             {
                 data = CalibrationData.ConvertToLinearCorrectData(response.Block);

                 return true;
             }

             return false;
         }
         /// <summary>
         /// Logs the full telegram and the block as hex before sending with command 73, then logs
         /// the reply telegram only when one came back, so a missing reply leaves no third log
         /// line.
         /// </summary>
         public bool SetLinearCorrectData(CalibrationData data)
         {
             ushort commandCode = (ushort)73;

             iCppiV2Telegram temp = new iCppiV2Telegram(this.Address, commandCode, CalibrationData.ConvertToLinearCorrectTelegram(data));

             LogHelper.WriteDebug(typeof(CClampModuleCommands), BitConverter.ToString(temp.Telegram));
             LogHelper.WriteDebug(typeof(CClampModuleCommands), BitConverter.ToString(temp.Block));
             iCppiV2Telegram response = base.Dispatcher.Execute(temp, new iCppiV2Policy(1000)) as iCppiV2Telegram;

             if (response != null) LogHelper.WriteDebug(typeof(CClampModuleCommands), BitConverter.ToString(response.Telegram));
             if (iCppiV2Telegram.IsStatusOk(response)) return true; else return false;
         }
         public bool RestoreLinearCorrectData(byte itemID)
         {
             ushort commandCode = (ushort)74;

             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, commandCode, new byte[] { itemID }), new iCppiV2Policy(1000)) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response)) return true; else return false;
         }

         /// <summary>
         /// Command 80 with a payload of 1 to start and 0 to stop.
         /// </summary>
         public bool StartLinearCorrect(bool enabled)
         {
             ushort commandCode = (ushort)80;

             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, commandCode, new byte[] { (byte)(enabled ? 1 : 0) }), new iCppiV2Policy(1000)) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response)) return true; else return false;
         }
         /// <summary>
         /// Sends period then count as two raw bytes with command 100; GetDataRefreshRate reads
         /// them back in the same order.
         /// </summary>
         public bool SetDataRefreshRate(byte period, byte count)
         {
             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)100,
                 new byte[] { period, count })) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response))
             {
                 return true;
             }

             return false;
         }
         /// <summary>
         /// Both outputs are set to 0 first so the caller gets zeros on failure; on success the
         /// first two reply bytes are taken as period and count.
         /// </summary>
         public bool GetDataRefreshRate(out byte period, out byte count)
         {
             period = count = 0;

             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)101)) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response))
             {
                 period = response.Block[0];

                 count = response.Block[1];
                 return true;
             }

             return false;
         }

         /// <summary>
         /// Unsupported stop bits return false before anything is sent. The block is the 4-byte
         /// baud rate plus one stop-bit byte, 0x01 for One and 0x02 for anything else that passed
         /// the check, so 115200 with One gives five bytes ending in 0x01.
         /// </summary>
         public bool SetBaudrate(int baudrate, StopBits stopBits)
         {
             // Clamp不支持：
             if(stopBits == StopBits.None || stopBits == StopBits.OnePointFive)
             {
                 return false;
             }

             List<byte> blockList = new List<byte>();
             // 波特率(Big-Endian)
             blockList.AddRange(IBitConverter.GetBytes(baudrate, false));
             // 停止位
             blockList.Add(stopBits == StopBits.One ? (byte)0x01 : (byte)0x02);

             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)120, blockList.ToArray())) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response))
             {
                 return true;
             }

             return false;
         }
         /// <summary>
         /// Command 200 carries no payload; only the status of the reply is checked.
         /// </summary>
         public bool Update()
         {
             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)200)) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response))
             {
                 return true;
             }

             return false;
         }

         /// <summary>
         /// Reads the whole reply block of command 240 as ASCII text and returns string.Empty when
         /// the status is not good.
         /// </summary>
         public string GetLoaderInfo()
         {
             iCppiV2Telegram response = base.Dispatcher.Execute(new iCppiV2Telegram(this.Address, (ushort)240)) as iCppiV2Telegram;

             if (iCppiV2Telegram.IsStatusOk(response))
             {
                 return Encoding.ASCII.GetString(response.Block, 0, response.Block.Length);
             }

             return string.Empty;
         }
        
     }
}
