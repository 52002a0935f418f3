/*
 * Holds the settings a CstV2Loader needs to send firmware: the packet length, two response
 * timeouts in milliseconds, and three memory regions. The regions are the interrupt vector table,
 * internal flash and external flash. Each region is described by the same three values: a device
 * start address, a length, and the offset in the BIN file where that region's bytes begin. Every
 * property reads and writes its own backing field with no checks, so each value stays 0 until a
 * caller sets it.
 */
namespace App.Updater
{
    /// <summary>
    /// CstV2Loader 参数
    /// </summary>
    public class CstV2LoaderParam
    {
        /// <summary>
        /// Stored as ushort, so a packet length can be at most 65535.
        /// </summary>
        private ushort _packageLength;
        /// <summary>
        /// Timeout in milliseconds; as a ushort it cannot exceed 65535 ms, about 65.5 seconds.
        /// </summary>
        private ushort _packageResponseTimeMilliSecond;
        /// <summary>
        /// Separate timeout for flash erase replies, with the same 65535 ms ceiling as the packet
        /// timeout.
        /// </summary>
        private ushort _flashEraseResponseTimeMilliSecond;

        /// <summary>
        /// Addresses and lengths are uint, so a region must lie within a 32-bit address space.
        /// </summary>
        private uint _interruptVectorTableStartAddress;
        private uint _interruptVectorTableLength;
        /// <summary>
        /// Position in the BIN file, not on the device; it says where this region's bytes are read
        /// from.
        /// </summary>
        private uint _interruptVectorTableOffset_bin;

        /// <summary>
        /// Internal flash uses the same address, length and BIN-offset triple as the vector table.
        /// </summary>
        private uint _innerFlashStartAddress;
        private uint _innerFlashLength;
        private uint _innerFlashOffset_bin;

        /// <summary>
        /// External flash repeats the same triple for a second flash region.
        /// </summary>
        private uint _extFlashStartAddress;
        private uint _extFlashLength;
        private uint _extFlashOffset_bin;

        /// <summary>
        /// 包长度
        /// </summary>
        public ushort PackageLength { get { return _packageLength; } set { _packageLength = value; } }

        /// <summary>
        /// 包响应时间:毫秒
        /// </summary>
        public ushort PackageResponseTimeMilliSecond { get { return _packageResponseTimeMilliSecond; } set { _packageResponseTimeMilliSecond = value; } }

        /// <summary>
        /// FLASH擦除响应时间
        /// </summary>
        public ushort FlashEraseResponseTimeMilliSecond { get { return _flashEraseResponseTimeMilliSecond; } set { _flashEraseResponseTimeMilliSecond = value; } }

        /// <summary>
        /// 中断向量表开始地址
        /// </summary>
        public uint InterruptVectorTableStartAddress { get { return _interruptVectorTableStartAddress; } set { _interruptVectorTableStartAddress = value; } }

        /// <summary>
        /// 中断向量表长度
        /// </summary>
        public uint InterruptVectorTableLength { get { return _interruptVectorTableLength; } set { _interruptVectorTableLength = value; } }

        /// <summary>
        /// 中断向量表的BIN文件偏移量
        /// </summary>
        public uint InterruptVectorTableOffset_bin { get { return _interruptVectorTableOffset_bin; } set { _interruptVectorTableOffset_bin = value; } }


        /// <summary>
        /// 内部FLASH起始地址
        /// </summary>
        public uint InnerFlashStartAddress { get { return _innerFlashStartAddress; } set { _innerFlashStartAddress = value; } }
        /// <summary>
        /// 内部FLASH长度
        /// </summary>
        public uint InnerFlashLength { get { return _innerFlashLength; } set { _innerFlashLength = value; } }
        /// <summary>
        /// 内部FLASH的BIN文件偏移量
        /// </summary>
        public uint InnerFlashOffset_bin { get { return _innerFlashOffset_bin; } set { _innerFlashOffset_bin = value; } }



        /// <summary>
        /// 外部FLASH起始地址
        /// </summary>
        public uint ExtFlashStartAddress { get { return _extFlashStartAddress; } set { _extFlashStartAddress = value; } }

        /// <summary>
        /// 外部FLASH长度
        /// </summary>
        public uint ExtFlashLength { get { return _extFlashLength; } set { _extFlashLength = value; } }

        /// <summary>
        /// 外部FLASH的BIN文件偏移量
        /// </summary>
        public uint ExtFlashOffset_bin { get { return _extFlashOffset_bin; } set { _extFlashOffset_bin = value; } }
    }
}
