/*
 * Carries out request and reply exchanges with a device at one station address. Each Get or Set
 * method builds an iCppiV2Telegram from the stored Address and a TelegramCode, passes it to the
 * Dispatcher, and reports success only when iCppiV2Telegram.IsStatusOk accepts the reply. Reads
 * decode the reply Block into their out parameter, either as ASCII text or as a four-byte date (a
 * big-endian year, then month, then day); if the call fails, the out parameter keeps the default
 * value it was given at the start. Writes encode their argument into the block, and some also pass
 * an iCppiV2Policy(400). ExecuteFunc is a generic retry loop, and SetBit and ClearBit edit single
 * bits of a byte.
 */
using System;
using System.Linq;
using System.Text;
using XmasCE.Comm.Core;
using XmasCE.Comm.Dispatcher;
using XmasCE.Protocols.Cppi;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.Base
{
    public class CppiCommands_V2
    {
        /// <summary>
        /// Every command method sends through Dispatcher.Execute, so a dispatcher assigned through
        /// the property applies to all commands sent after that.
        /// </summary>
        IDispatcher dispatcher = null;
        /// <summary>
        /// 通讯调度器
        /// </summary>
        public IDispatcher Dispatcher
        {
            get { return dispatcher; }
            set { dispatcher = value; }
        }

        /// <summary>
        /// Station address written into every telegram. Each constructor overwrites the default of
        /// 1, and there is no setter, so it stays fixed for the object's lifetime.
        /// </summary>
        byte address = 1;
        /// <summary>
        /// 站地址
        /// </summary>
        public byte Address
        {
            get { return address; }
        }

        /// <summary>
        /// Wraps the comm client in an AsyncICppiV2Dispatcher together with the continuous code,
        /// then defers to the dispatcher-based constructor.
        /// </summary>
        public CppiCommands_V2(IComm commClient, ushort continousCode, byte address)
            : this(new AsyncICppiV2Dispatcher(commClient, continousCode), address)
        {
        }

        public CppiCommands_V2(IDispatcher dispatcher, byte address)
        {
            this.dispatcher = dispatcher;
            this.address = address;
        }

        /// <summary>
        /// Like the continuous-code constructor, but wraps the client in a plain iCppiV2Dispatcher
        /// instead.
        /// </summary>
        public CppiCommands_V2(IComm commClient, byte address)
            : this(new iCppiV2Dispatcher(commClient), address)
        {
        }

        /// <summary>
        /// 置位
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bits"></param>
        public void SetBit(ref byte value, byte bits)
        {
            // bits is a bit position from 0 to 7. For example, value 0x01 with bits 3 gives 0x09.
            // Positions 8 to 31 shift the one out of the byte, the cast leaves a mask of 0, and
            // value is unchanged.
            value = (byte)(value | (byte)(1 << bits));
        }

        /// <summary>
        /// 清位
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bits"></param>
        public void ClearBit(ref byte value, byte bits)
        {
            // Builds an inverted one-bit mask. For example, value 0x0F with bits 1 uses mask 0xFD
            // and gives 0x0D.
            value = (byte)(value & (byte)(~(1 << bits)));
        }

        /// <summary>
        /// Calls function at most retries times and returns true at the first success. After each
        /// failed attempt, including the last, it sleeps intervalMillseconds. Negative arguments or
        /// a null function return false without calling anything, and retries of 0 also returns
        /// false. For example, retries 3 with interval 100 and all attempts failing makes three
        /// calls and sleeps about 300 ms in total.
        /// </summary>
        public bool ExecuteFunc(int retries, int intervalMillseconds, Func<bool> function)
        {
            if (retries < 0 || intervalMillseconds < 0 || function == null) return false;
            int i = 0;
            // The post-increment compares i before raising it, so the body runs exactly retries
            // times.
            while (i++ < retries)
            {
                if (function()) return true;
                System.Threading.Thread.Sleep(intervalMillseconds);
            }
            return false;
        }

        #region 设备信息读写

        /// <summary>
        /// 获取设备类型
        /// </summary>
        /// <param name="deviceType">设备类型</param>
        /// <returns>成功失败标识</returns>
        public bool GetDeviceType(out string deviceType)
        {
            deviceType = string.Empty;
            // A null block sends the request with no payload.
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.GetDeviceType, null)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                // Only the first telegram.Length bytes of Block are decoded, so any bytes past the
                // reported length are ignored.
                deviceType = Encoding.ASCII.GetString(telegram.Block, 0, telegram.Length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置设备类型
        /// </summary>
        /// <param name="deviceType"> 设备类型</param>
        /// <returns>成功失败标识</returns>
        public bool SetDeviceType(string deviceType)
        {
            byte[] blocks = Encoding.ASCII.GetBytes(deviceType);
            // This write passes iCppiV2Policy(400) to Execute, while the read commands use the
            // dispatcher's overload without a policy.
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.SetDeviceType, blocks),
                new iCppiV2Policy(400)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取当前设备SN码
        /// </summary>
        /// <param name="sn">设备返回的传感器SN码</param>
        /// <returns>成功失败标识</returns>
        public bool GetSerialNumber(out string sn)
        {
            sn = string.Empty;
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.GetSerialNumber, null)) as iCppiV2Telegram;

            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                sn = Encoding.ASCII.GetString(telegram.Block, 0, telegram.Length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 写入当前设备SN码
        /// </summary>
        /// <param name="value">传感器SN码</param>
        /// <returns></returns>
        public bool SetSerialNumber(string value)
        {
            byte[] blocks = Encoding.ASCII.GetBytes(value);
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.SetSerialNumber, blocks),
                new iCppiV2Policy(400)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取软件版本.
        /// </summary>
        /// <param name="v"> N.00 修订号</param>
        /// <returns></returns>
        public bool GetFirmwareVersion(out iVersion v)
        {
            v = new iVersion();
            // Uses the telegram constructor that takes no block argument.
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.GetFirmWareVersion)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                string version = Encoding.ASCII.GetString(telegram.Block, 0, telegram.Length);
                // Strips NULs and line breaks from both ends, so only the printable version text
                // is left in Text.
                v.Text = version.Trim('\0', '\r', '\n');  // like N.00
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取硬件版本
        /// </summary>
        /// <param name="v"> N.00 修订号</param>
        /// <returns></returns>
        public bool GetHardwareVersion(out iVersion v)
        {
            v = new iVersion();
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.GetHardwareVersion)) as iCppiV2Telegram;

            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                string version = Encoding.ASCII.GetString(telegram.Block, 0, telegram.Length);
                v.Text = version.Trim('\0', '\r', '\n');  // like N.00
                return true;
            }
            return false;
        }

        /// <summary>
        /// 写入硬件版本
        /// </summary>
        /// <param name="version"> N.00 修订号</param>
        /// <returns></returns>
        public bool SetHardwareVersion(string version)
        {
            iVersion iv = new iVersion();
            // The version always goes out as exactly 11 bytes. Shorter text is zero-padded and
            // longer text is cut to its first 11 bytes; for example, "1.02" becomes 4 characters
            // followed by 7 zero bytes.
            byte[] blocks = new byte[11];
            byte[] value = Encoding.ASCII.GetBytes(version);
            Array.Copy(value, blocks, Math.Min(value.Length, blocks.Length));
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.SetHardwareVersion, blocks)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取标注信息
        /// </summary>
        /// <param name="value"> 传感器标记</param>
        /// <returns></returns>
        public bool GetTag(out string value)
        {
            value = string.Empty;
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.GetTag, null)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                // The tag is read as NUL-terminated text: value is the bytes before the first zero
                // anywhere in Block, without regard to telegram.Length. If Block has no zero byte,
                // value stays empty while the method still returns true.
                for (int i = 0; i < telegram.Block.Length; i++)
                {
                    if (telegram.Block[i] == 0)
                    {
                        value = Encoding.ASCII.GetString(telegram.Block, 0, i);
                        break;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 写标注信息
        /// </summary>
        /// <param name="value"> 传感器标记</param>
        /// <returns></returns>
        public bool SetTag(string value)
        {
            byte[] blocks = Encoding.ASCII.GetBytes(value);
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.SetTag, blocks)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取版权信息
        /// </summary>
        /// <param name="cyInfo">版本信息</param>
        /// <returns></returns>
        public bool GetDeviceCopyrightInfo(out string cyInfo)
        {
            cyInfo = string.Empty;
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.GetCopyrightInfo, null)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                cyInfo = Encoding.ASCII.GetString(telegram.Block, 0, telegram.Length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 写版权信息
        /// </summary>
        /// <param name="cyInfo">版本信息</param>
        /// <returns></returns>
        public bool SetDevieCopyrightInfo(string cyInfo)
        {
            byte[] blocks = Encoding.ASCII.GetBytes(cyInfo);
            byte[] s;
            if (blocks.Length > 64)
            {
                s = new byte[64];
                Array.Copy(blocks, s, 64);
            }
            else
            {
                s = blocks;
            }
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.SetCopyrightInfo, s)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取生产日期
        /// </summary>
        /// <param name="value">生产日期</param>
        /// <returns></returns>
        public bool GetMfrDate(out DateTime value)
        {
            value = new DateTime();
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.GetMfrDate)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                // The year is big-endian in Block[0] and Block[1], followed by the month in
                // Block[2] and the day in Block[3]; for example, 0x07 and 0xD0 give the year 2000.
                // A month or day out of range makes the DateTime constructor throw, and nothing in
                // this method catches it.
                value = new DateTime((ushort)(telegram.Block[0] << 8 | telegram.Block[1]), telegram.Block[2], telegram.Block[3]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 写生产日期
        /// </summary>
        /// <param name="value">生产日期</param>
        /// <returns></returns>
        public bool SetMfrDate(DateTime value)
        {
            // Encodes the date in the same four-byte layout that GetMfrDate decodes, so a value
            // written here can be read back the same way.
            byte[] blocks = new byte[4]{ (byte)(value.Year >> 8), (byte)(value.Year), 
                (byte)(value.Month), (byte)value.Day };

            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.SetMfrDate, blocks)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取最后返修日期
        /// </summary>
        /// <param name="value">返修日期</param>
        /// <returns></returns>
        public bool GetLfrDate(out DateTime value)
        {
            value = new DateTime();
            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.GetLfrDate)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                // Uses the same four-byte date layout as GetMfrDate.
                value = new DateTime((ushort)(telegram.Block[0] << 8 | telegram.Block[1]), telegram.Block[2], telegram.Block[3]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 写最后返修日期
        /// </summary>
        /// <param name="value">返修日期</param>
        /// <returns></returns>
        public bool SetLfrDate(DateTime value)
        {
            // Uses the same four-byte date layout as SetMfrDate.
            byte[] blocks = new byte[4]{ (byte)(value.Year >> 8), (byte)(value.Year), 
                (byte)(value.Month), (byte)value.Day };

            iCppiV2Telegram telegram = Dispatcher.Execute(new iCppiV2Telegram(Address, (ushort)TelegramCode.SetLfrDate, blocks)) as iCppiV2Telegram;
            if (iCppiV2Telegram.IsStatusOk(telegram))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
