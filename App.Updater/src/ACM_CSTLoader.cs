/*
 * Drives a firmware loader over an I2C client. A lazily created shared instance talks to one fixed
 * slave. Each Cmd_ method sends one numbered loader command through the inherited Dispatcher and
 * turns the reply block into out values, while two methods use a separate CPPI V2 dispatcher on
 * the same Client. UpgradeFirmware checks the client type, calls PowerOn, drains stale input,
 * soft-resets the target, reopens the link after fixed pauses and hands the file to the inherited
 * DownloadFirmware.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using XmasCE.Comm;
using XmasCE.Conversion;
using XmasCE.Protocols;
using XmasCE.Protocols.Cppi;
using XmasCE.Comm.Core;

using SOLVIZA.Core.Platform;
using XmasCE.Protocols.CSTLoaderV2;

namespace App.Updater
{
  public class ACM_CSTLoader : CstV2Loader
  {
    private static object syncObject = new object();
    private static ACM_CSTLoader entity = null;

    /// <summary>
    /// Double-checked lazy creation: the unlocked null test skips the lock once the instance
    /// exists, and the second test inside the lock stops two threads that both saw null from
    /// building two instances.
    /// </summary>
    internal static ACM_CSTLoader Entity
    {
      get
      {
        if (entity == null)
        {
          lock (syncObject)
          {
            if (entity == null)
            {
              // By the constructor's parameter order this is port I2C3, a 7-bit slave address
              // 0x3D, 100000 Hz and a timeout of 1000.
              entity = new ACM_CSTLoader("I2C3", 7, 0x3D, 100000, 1000);
            }
          }
        }
        return entity;
      }
    }

    public ACM_CSTLoader(string portName, uint slaveAddressSize, uint slaveAddress, uint bitRateHz, uint timeout)
    {
      // Client is assigned first because the dispatcher is built around it; every command below
      // goes through one of these two inherited members.
      Client = new SOLVIZA.Core.Platform.iI2CSerialCommClient(portName, slaveAddressSize, slaveAddress, bitRateHz, timeout);
      Dispatcher = new CSTLoaderV2Dispatcher(Client);
    }

    /// <summary>
    /// Does nothing and reports success, so the PowerOn check in UpgradeFirmware always passes for
    /// this loader.
    /// </summary>
    public override bool PowerOn()
    {
      return true;
    }

    public override bool PowerOff()
    {
      return true;
    }

    public bool GetFirmwareVersion(out iVersion v)
    {
      v = new iVersion();
      // Uses the CPPI V2 telegram (1, 6) through a CPPI V2 dispatcher on the same client rather
      // than a loader command number.
      iCppiV2Dispatcher dispatcher = new iCppiV2Dispatcher(Client);
      iCppiV2Telegram response = dispatcher.Execute(new iCppiV2Telegram(1, 6), new iCppiV2Policy(1000)) as iCppiV2Telegram;
      // Text length is bounded by response.Length rather than the block size, and Trim drops NUL,
      // CR and LF from both ends, so "V1.0\0\r\n" yields "V1.0".
      if (response.Status == iCppiV2TelegramStatus.NONE)
      {
        string text = System.Text.Encoding.ASCII.GetString(response.Block, 0, (int)response.Length);
        v.Text = text.Trim(new char[] { '\0', '\r', '\n' });
        return true;
      }
      return false;
    }

    public override bool SoftReset()
    {
      iCppiV2Dispatcher dispatcher = new iCppiV2Dispatcher(Client);
      // Telegram (1, 200) with a 2000 ms policy; success is judged by IsStatusOk rather than by
      // comparing Status to NONE as GetFirmwareVersion does.
      iCppiV2Telegram response = dispatcher.Execute(new iCppiV2Telegram(1, 200), new iCppiV2Policy(2 * 1000)) as iCppiV2Telegram;
      if (iCppiV2Telegram.IsStatusOk(response))
      {
        return true;
      }
      return false;
    }

    public override bool Cmd_GetDownloadParams(byte type, out CstV2LoaderParam param)
    {
      param = null;

      // Command 1 carries the one-byte type as its only parameter, and the reply layout depends on
      // that byte.
      CSTLoaderV2Response response = Dispatcher.Execute(new CSTLoaderV2Command(MasterAddress, SlaveAddress, 1, new byte[] { type }), new CSTLoaderV2Policy(1500, 300)) as CSTLoaderV2Response;
      if (response.IsOK())
      {
        param = new CstV2LoaderParam();

        // Type 0 reply: three UInt16 fields at offsets 0, 2 and 4, then six UInt32 fields up to
        // offset 29, so the block needs at least 30 bytes; any other type reads three
        // external-flash UInt32 fields ending at offset 17, needing 18 bytes.
        if (type == 0)
        {
          param.PackageLength = IBitConverter.ToUInt16(response.Block, 0, false);
          param.PackageResponseTimeMilliSecond = IBitConverter.ToUInt16(response.Block, 2, false);
          param.FlashEraseResponseTimeMilliSecond = IBitConverter.ToUInt16(response.Block, 4, false);
          param.InterruptVectorTableStartAddress = IBitConverter.ToUInt32(response.Block, 6, false);
          param.InterruptVectorTableLength = IBitConverter.ToUInt32(response.Block, 10, false);
          param.InterruptVectorTableOffset_bin = IBitConverter.ToUInt32(response.Block, 14, false);
          param.InnerFlashStartAddress = IBitConverter.ToUInt32(response.Block, 18, false);
          param.InnerFlashLength = IBitConverter.ToUInt32(response.Block, 22, false);
          param.InnerFlashOffset_bin = IBitConverter.ToUInt32(response.Block, 26, false);
        }
        else
        {
          param.PackageLength = IBitConverter.ToUInt16(response.Block, 0, false);
          param.PackageResponseTimeMilliSecond = IBitConverter.ToUInt16(response.Block, 2, false);
          param.FlashEraseResponseTimeMilliSecond = IBitConverter.ToUInt16(response.Block, 4, false);
          param.ExtFlashStartAddress = IBitConverter.ToUInt32(response.Block, 6, false);
          param.ExtFlashLength = IBitConverter.ToUInt32(response.Block, 10, false);
          param.ExtFlashOffset_bin = IBitConverter.ToUInt32(response.Block, 14, false);
        }
        return true;
      }
      return false;
    }
    
    public bool Cmd_GetLoaderVersion(out string version)
    {
      version = string.Empty;
      CSTLoaderV2Response response = Dispatcher.Execute(new CSTLoaderV2Command(MasterAddress, SlaveAddress, 2), new CSTLoaderV2Policy(1500, 300)) as CSTLoaderV2Response;
      if (response.IsOK())
      {
        // The whole reply block is decoded as ASCII with no trimming, unlike GetFirmwareVersion;
        // command 3 below decodes its reply the same way.
        version = System.Text.Encoding.ASCII.GetString(response.Block, 0, response.Block.Length);
        return true;
      }
      return false;
    }

    public override bool Cmd_GetFirmwareVersion(out string version)
    {
      version = string.Empty;
      CSTLoaderV2Response response = Dispatcher.Execute(new CSTLoaderV2Command(MasterAddress, SlaveAddress, 3), new CSTLoaderV2Policy(1500, 300)) as CSTLoaderV2Response;
      if (response.IsOK())
      {
        version = System.Text.Encoding.ASCII.GetString(response.Block, 0, response.Block.Length);
        return true;
      }
      return false;
    }

    public override bool Cmd_GetFirmwareChecksum(uint start, uint length, out ushort crc)
    {
      crc = 0;
      List<byte> param = new List<byte>();
      // The 8-byte parameter is start followed by length, each encoded as four bytes with the same
      // flag used when decoding replies.
      param.AddRange(IBitConverter.GetBytes(start, false));
      param.AddRange(IBitConverter.GetBytes(length, false));

      CSTLoaderV2Response response = Dispatcher.Execute(new CSTLoaderV2Command(MasterAddress, SlaveAddress, 4, param.ToArray()), new CSTLoaderV2Policy(1500, 300)) as CSTLoaderV2Response;
      if (response.IsOK())
      {
        // Only the first two reply bytes are read as the CRC; crc stays 0 when the command fails.
        crc = IBitConverter.ToUInt16(response.Block, 0, false);
        return true;
      }
      return false;
    }

    public override bool Cmd_ChangeBaudRate(int baudRate)
    {
      // Command 5 sends the requested rate as four bytes; nothing here reconfigures Client to the
      // new rate.
      CSTLoaderV2Response response = Dispatcher.Execute(new CSTLoaderV2Command(MasterAddress, SlaveAddress, 5, IBitConverter.GetBytes(baudRate, false)), new CSTLoaderV2Policy(1500, 300)) as CSTLoaderV2Response;
      if (response.IsOK()) return true;
      
      return false;
    }

    public override bool Cmd_EraseFlash(int responseMilliSeconds)
    {
      // Command 10 has no parameter; the caller's responseMilliSeconds replaces the fixed 1500 as
      // the first policy argument.
      CSTLoaderV2Response response = Dispatcher.Execute(new CSTLoaderV2Command(MasterAddress, SlaveAddress, 10), new CSTLoaderV2Policy(responseMilliSeconds, 300)) as CSTLoaderV2Response;
      if (response.IsOK())
      {
        return true;
      }
      return false;
    }

    public override bool Cmd_DownloadData(uint address, byte[] data, int responseMilliSeconds)
    {
      List<byte> param = new List<byte>();
      // The payload is the 4-byte address followed by the data, so a 256-byte chunk becomes a
      // 260-byte command 11 parameter.
      param.AddRange(IBitConverter.GetBytes(address, false));
      param.AddRange(data);

      CSTLoaderV2Response response = Dispatcher.Execute(new CSTLoaderV2Command(MasterAddress, SlaveAddress, 11, param.ToArray()), new CSTLoaderV2Policy(responseMilliSeconds, 300)) as CSTLoaderV2Response;
      if (response.IsOK())
      {
        return true;
      }
      return false;
    }

    public override bool Cmd_Complete()
    {
      CSTLoaderV2Response response = Dispatcher.Execute(new CSTLoaderV2Command(MasterAddress, SlaveAddress, 12), new CSTLoaderV2Policy(1500, 500)) as CSTLoaderV2Response;
      if (response.IsOK())
      {
        return true;
      }
      return false;
    }

    public override bool Cmd_ExitLoader()
    {
      // Command 15 is sent with policy arguments 0 and 1000, unlike the other loader commands
      // here.
      CSTLoaderV2Response response = Dispatcher.Execute(new CSTLoaderV2Command(MasterAddress, SlaveAddress, 15), new CSTLoaderV2Policy(0, 1000)) as CSTLoaderV2Response;
      if (response.IsOK())
      {
        return true;
      }
      return false;
    }

    public override bool UpgradeFirmware(string fileName, bool softReset)
    {
      // The cast below and the Available and Read calls need an iI2CSerialCommClient, so any other
      // client type returns false before anything is sent.
      if (Dispatcher == null || Client == null || !(Client is iI2CSerialCommClient))
        return false;

      if (!PowerOn())
      {
        return false;
      }
      System.Threading.Thread.Sleep(500);

      iI2CSerialCommClient client = Client as iI2CSerialCommClient;
      if (File.Exists(fileName))
      {
        Open();
        if (softReset)
        {
          // Bytes already waiting on the client are read and discarded before the reset telegram
          // is sent.
          int left = client.Available;
          if (left > 0)
          {
            byte[] junk = new byte[left];
            client.Read(junk);
          }

          if (SoftReset())
          {
            // After a successful reset the link is closed, left idle 800 ms, reopened and given
            // another 1200 ms before the download starts.
            this.Close();
          
            System.Threading.Thread.Sleep(800);
            bool bOpened = this.Open();
            System.Threading.Thread.Sleep(1200);
            if (DownloadFirmware(fileName))
            {
              return true;
            }
          }
          else
            throw new TallaViaException(1, "soft reset failed");
        }
      }
      // Reached when the file is missing, softReset is false, or the download fails. A failed soft
      // reset throws TallaViaException instead.
      return false;
    }

    public static string GetFWVersion(string fileName)
    {
      const string FWPattern = @"ACM\s+V\d{1,10}\.\d{1,10}\.\d{1,10}\.\d{1,10}";
      return GetVersion(fileName, FWPattern);
    }

    public static string GetHWVersion(string fileName)
    {
      const string HWPattern = @"ACM\s+(?!V\d{1,10}\.\d{1,10}\.\d{1,10}\.\d{1,10})V\d{1,3}\.\d{1,3}(_\d{1,3})*";
      return GetVersion(fileName, HWPattern);
    }

  }
}
